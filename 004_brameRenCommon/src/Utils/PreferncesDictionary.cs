/*
 * Dictionary with a two-argument indexer that returns the supplied default for a missing key,
 * without adding that key.
 */
using System.Xml.Serialization;

namespace brameRen.Common.Utils
{
    public class PreferncesDictionary<TKey, TValue> : SerializableDictionary<TKey, TValue>
    {
        public TValue this[TKey key, TValue defautValue]
        {
            get
            {
                if (!ContainsKey(key))
                {
                    return defautValue;
                }

                return this[key];
            }
        }
    }
}
