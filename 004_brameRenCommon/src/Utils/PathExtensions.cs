using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace brameRen.Common.Utils
{
    public static class PathExtensions
    {
        public static class LikeWinExplorer
        {
            /// <summary>
            /// Sorts the way Windows Explorer does: digit runs compare as numbers, so "img2" comes
            /// before "img10".
            /// </summary>
            [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
            private static extern int StrCmpLogicalW(string x, string y);

            public static int Compare(string x, string y)
            {
                return StrCmpLogicalW(x, y);
            }
        }

        public class WinExplorerComparer : IComparer<string>
        {
            #region IComparer<string> Members

            public int Compare(string x, string y)
            {
                return LikeWinExplorer.Compare(x, y);
            }

            #endregion IComparer<string> Members
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Only files are checked, not folders.
        /// </summary>
        public static string MakeUniqPath(this string path)
        {
            if (string.IsNullOrEmpty(path)) return path;

            int index = 0;
            var ext = Path.GetExtension(path);
            var name = Path.GetFileNameWithoutExtension(path);
            var dirPath = Path.GetDirectoryName(path);

            while (File.Exists(path))
            {
                // The suffix is always built from the original name, so it never stacks. If
                // "a.jpg" exists, this tries "a (1).jpg", then "a (2).jpg", and so on.
                path = Path.Combine(dirPath, string.Format("{0} ({1})", name, ++index) + ext);
            }

            return path;
        }
    }
}
