// Stand-in for the engine's adjustment clipboard and variants (GARTARO.C1.Core.*; the engine framework is not served).
using System.Collections.Generic;
using System.Linq;
using ModelCoreWrapper;

namespace GARTARO.C1.Core.Adjustments
{
    // One copied adjustment: its values go into a style when pasted.
    public class AdjustmentsClipboardEntry
    {
        public string Name { get; set; }
        public bool IsChecked { get; set; }
        public IDictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void PasteToStylePropertySet(IPropertySet set, bool overwrite)
        {
            foreach (var pair in Values)
                if (overwrite || !set.Contains(pair.Key)) set.SetValue(pair.Key, pair.Value);
        }
    }

    public class AdjustmentsClipboardEntryList : List<AdjustmentsClipboardEntry>
    {
        public CoProcessingEngine ProcessingEngine { get; set; }

        public bool Contains(string name) => this.Any(e => e.Name == name);

        public bool Remove(string name) => RemoveAll(e => e.Name == name) > 0;
    }
}

namespace GARTARO.C1.Core.ICPEngineWrappers
{
    // A variant (one processed version of an image) of the engine.
    public interface ICoreVariant
    {
    }
}
