using System.Configuration;
using System.Xml.Serialization;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// A single-level name-to-value map. Use the two-argument indexer to read a value with a
    /// default.
    /// </summary>
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public partial class SystemSettingsContainer : PreferncesDictionary<string, string>
    {
    }
}
