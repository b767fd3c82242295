using System;
using System.Collections.Generic;

namespace brameRen.Common.Utils
{
    public static class DictionaryExtensions
    {
        public static TValue ValueAtOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key,
            TValue defaultValue = default)
        {
            // A null dictionary counts as a missing key, so the default is returned.
            if (dict == null)
                return defaultValue;

            if (!dict.ContainsKey(key))
                return defaultValue;

            return dict[key];
        }

        public static TValue ValueAtOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key,
            Func<TValue> defaultFunc)
        {
            // defaultFunc runs only when the key is missing or the dictionary is null. A costly
            // default is never built otherwise.
            if (dict == null)
                return defaultFunc();

            if (!dict.ContainsKey(key))
                return defaultFunc();

            return dict[key];
        }
    }
}
