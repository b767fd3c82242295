// Stand-in for the engine framework's utility extensions (GARTARO.C1.Utils; not served).
using System;
using System.Collections.Generic;

namespace GARTARO.C1.Utils
{
    public static class EnumerableExtensions
    {
        // Keeps the first item of each key, in order.
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
                if (seen.Add(keySelector(item))) yield return item;
        }
    }
}
