/*
 * Orders strings as the Windows StrCmpLogicalW function does, comparing digit runs by numeric
 * value, so "item2" sorts before "item10"; pairs that are not both strings fall back to
 * Comparer.Default.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace brameRen.Common.Utils
{
    public class StringLogicalComparer : IComparer
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int StrCmpLogicalW(string strA, string strB);

        public int Compare(object x, object y)
        {
            if (x is string && y is string)
            {
                return CompareStrings(x as string, y as string);
            }

            return Comparer.Default.Compare(x, y);
        }

        public static int CompareStrings(string a, string b)
        {
            // Null sorts before any non-null string, and two nulls compare equal.
            if (a == null && b == null)
            {
                return 0;
            }

            if (a != null && b == null)
            {
                return 1;
            }

            if (a == null)
            {
                return -1;
            }

            return StrCmpLogicalW(a, b);
        }
    }
}
