using System.Collections.Generic;


namespace brameRen.Common.Utils
{
    /// <summary>
    /// Keeps two maps in step so a pair can be looked up from either side. Keys and values must
    /// both be unique.
    /// </summary>
    public class BidirectionalDictionary<TKey, TValue> : System.Collections.IEnumerable
    {
        #region Fields

        private readonly Dictionary<TKey, TValue> m_key2Value = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TValue, TKey> m_value2Key = new Dictionary<TValue, TKey>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// Setting goes through Add, so assigning to a key that already exists throws instead of
        /// replacing it.
        /// </summary>
        public TValue this[TKey argKey]
        {
            get => m_key2Value[argKey];
            set => Add(argKey, value);
        }

        public TKey this[TValue argValue]
        {
            get => m_value2Key[argValue];
            set => Add(value, argValue);
        }

        #endregion Properties

        #region Methods

        public void Add(TKey argKey, TValue argValue)
        {
            m_key2Value.Add(argKey, argValue);
            m_value2Key.Add(argValue, argKey);
        }

        public bool TryGetByKey(TKey argKey, out TValue argValue) => m_key2Value.TryGetValue(argKey, out argValue);

        public bool TryGetByValue(TValue argValue, out TKey argKey) => m_value2Key.TryGetValue(argValue, out argKey);

        /// <summary>
        /// Yields KeyValuePair&lt;TKey, TValue&gt; entries from the key-to-value map.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator() => m_key2Value.GetEnumerator();

        #endregion Methods
    }
}
