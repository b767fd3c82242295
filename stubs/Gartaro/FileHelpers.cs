// Stand-in for the engine framework's file helpers (GARTARO.C1.Framework; not served).
using System.IO;

namespace GARTARO.C1.Framework
{
    public static class FileHelpers
    {
        // Creates the folder that holds the given file path, with every missing parent.
        public static void CreateDirectoryRecursive(string filePath)
        {
            var dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        }

        public static void WriteAllBytesRecursively(string filePath, byte[] data)
        {
            CreateDirectoryRecursive(filePath);
            File.WriteAllBytes(filePath, data);
        }
    }
}
