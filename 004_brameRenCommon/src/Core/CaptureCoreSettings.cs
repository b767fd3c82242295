using System;
using System.IO;

namespace brameRen.Common.Core
{
    /// <summary>
    /// Fixed folders of the application.
    /// </summary>
    public static class CaptureCoreSettings
    {
        /// <summary>
        /// %LOCALAPPDATA%\brameRen\Logs; callers create it before writing.
        /// </summary>
        public static string ApplicationLogsFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "brameRen", "Logs");

        /// <summary>
        /// The user's pictures folder; captures go to its Images subfolder unless configured.
        /// </summary>
        public static string DefaultImagesPath => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
    }
}
