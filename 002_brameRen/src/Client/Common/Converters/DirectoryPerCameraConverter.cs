using System;
using System.IO;
using brameRen.Common.Capturing;

namespace brameRen.Client.Common.Converters
{
    /// <summary>
    /// Maps a capture folder preference to the camera's own folder (a sub-folder named by its serial
    /// number) and back.
    /// </summary>
    public static class DirectoryPerCameraConverter
    {
        public static string Convert(string directory, ICameraPropertyProvider camera)
        {
            var folder = Folder(camera);
            if (string.IsNullOrEmpty(directory) || folder == null || IsCameraFolder(directory, folder)) return directory;
            return Path.Combine(directory, folder);
        }

        public static string ConvertBack(string directory, ICameraPropertyProvider camera)
        {
            var folder = Folder(camera);
            if (string.IsNullOrEmpty(directory) || folder == null || !IsCameraFolder(directory, folder)) return directory;
            return Path.GetDirectoryName(directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        private static string Folder(ICameraPropertyProvider camera) =>
            string.IsNullOrEmpty(camera?.CameraSerial) ? null : camera.CameraSerial;

        private static bool IsCameraFolder(string directory, string folder) =>
            string.Equals(Path.GetFileName(directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)), folder,
                StringComparison.OrdinalIgnoreCase);
    }
}
