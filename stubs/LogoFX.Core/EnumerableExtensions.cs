// Stand-in for LogoFX.Core's enumerable extensions (the LogoFX library is not served).
using System;
using System.Collections.Generic;

namespace LogoFX.Core
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (items == null) return;
            foreach (var item in items) action(item);
        }

        // Passes each item with its position.
        public static void ForEach<T>(this IEnumerable<T> items, Action<T, int> action)
        {
            if (items == null) return;
            var index = 0;
            foreach (var item in items) action(item, index++);
        }
    }
}
