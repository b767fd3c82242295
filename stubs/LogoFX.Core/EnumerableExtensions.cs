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
    }
}
