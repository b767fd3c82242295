using GARTARO.C1.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace brameRen.Common.Utils
{
    public static class DirectoryExtensions
    {
        #region Nested types

        /// <summary>
        /// Used only to unwind the recursion when the error handler asks to stop.
        /// </summary>
        private class OperationCancelledException : AggregateException
        {
            #region Constructors

            public OperationCancelledException(Exception innerException) : base("Operation cancelled ", innerException)
            {
            }

            #endregion Constructors
        }

        #endregion Nested types

        #region Methods

        /// <summary>
        /// Walks depth-first and threads one list through every call. Progress is reported before
        /// each directory is listed.
        /// </summary>
        private static List<string> GetDirectoriesSafe(string dir, List<string> result, Func<string, Exception, bool> errorHandler, Action<string> progress)
        {
            try {
                progress?.Invoke(dir);
                var subDirs = Directory.GetDirectories(dir);
                result.AddRange(subDirs);
                result = subDirs.Aggregate(result, (res, subDir) => GetDirectoriesSafe(subDir, res, errorHandler, progress));
            }
            catch (Exception e) {
                // With no handler, or a handler that returns false, the failing directory's
                // subtree is skipped and the walk continues.
                if (errorHandler?.Invoke(dir, e) == true) {
                    throw new OperationCancelledException(e);
                }
            }

            return result;
        }

        public static IEnumerable<string> GetDirectoriesSafe(string dir, Func<string, Exception, bool> errorHandler = null, Action<string> progress = null)
        {
            var result = new List<string>();
            try {
                // result is replaced only on success. After a cancel, an empty list is returned
                // and the directories found before it are dropped.
                result = GetDirectoriesSafe(dir, new List<string>(), errorHandler, progress);
            }
            catch (OperationCancelledException e) {
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Capture, e.InnerException, $"GetDirectoriesSafe(\"{dir}\") has been canceled by customer due to following exception: ");
            }

            return result;
        }

        /// <summary>
        /// Copies only the top-level files, not subfolders. dest must already exist, and files with
        /// the same name there are overwritten.
        /// </summary>
        public static async Task CopyDirectoryAsync(string source, string dest)
        {
            foreach (string file in Directory.EnumerateFiles(source))
            {
                // FileShare.ReadWrite lets a file be read while another process still has it open
                // for writing.
                using (var sourceStream = new System.IO.FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (System.IO.FileStream destinationStream = File.Create(dest + Path.DirectorySeparatorChar + Path.GetFileName(file)))
                {
                    await sourceStream.CopyToAsync(destinationStream);
                }
            }
        }

        public static string CreateTemporaryDirectory()
        {
            // Builds a random name under the temp folder, which is then created.
            string result = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Directory.CreateDirectory(result);
            return result;
        }

        #endregion Methods
    }
}
