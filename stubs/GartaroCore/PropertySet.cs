// Stand-in for the engine's property sets (GARTARO.C1.Core; the engine framework is not served).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GARTARO.C1.Core
{
    public interface IPropertySet
    {
        void SetValue(string name, object value);
        T GetValue<T>(string name);
        bool Contains(string name);
        IEnumerable<KeyValuePair<string, object>> Values { get; }
    }

    // Named values; a value read back from a file as text converts to the asked type.
    public class PropertySet : IPropertySet
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetValue(string name, object value) => _values[name] = value;

        public bool Contains(string name) => _values.ContainsKey(name);

        public IEnumerable<KeyValuePair<string, object>> Values => _values;

        public T GetValue<T>(string name)
        {
            if (!_values.TryGetValue(name, out var value) || value == null) return default(T);
            if (value is T typed) return typed;
            if (typeof(T) == typeof(Guid)) return (T)(object)Guid.Parse(value.ToString());
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
