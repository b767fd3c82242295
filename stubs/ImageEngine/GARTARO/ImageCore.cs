// Stand-in for the engine's managed ImageCore layer (GARTARO.C1.Common.ImageCore) over the image
// SDK: engine start-up, opened images with their info blocks, rendered bitmaps and proxy checks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using ImgCore;
using StandIn.RawFormat;

namespace GARTARO.C1.Common.ImageCore
{
    public enum ProcessingEngine { ImgCore, HemisphereCoreScripting }

    /// <summary>The file kinds an image can be read from (info block IB_S_EXP_FORMAT).</summary>
    public enum FilteredFileTypes { Unknown, Raw, Tiff, Jpeg }

    public static class ImageCore
    {
        static int _heapSize;

        public static IC_Result StaticInit(int heapSize)
        {
            _heapSize = heapSize;
            return IC_Result.IC_OK;
        }

        /// <summary>The engine's log file; a fresh file unless append.</summary>
        public static void InitializeLogging(string logFile, bool append)
        {
            Engine.LogFile = logFile;
            try
            {
                if (!append && File.Exists(logFile))
                    File.Delete(logFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { }
            Engine.Log($"image engine stand-in started, heap size {_heapSize}");
        }

        /// <summary>The stand-in needs no configuration files; the folder is only checked.</summary>
        public static IC_Result LoadConfigFile(string configFolder) =>
            Directory.Exists(configFolder) ? IC_Result.IC_OK : IC_Result.IC_ERROR_FAILED;

        /// <summary>Lenses come from each image's XMP; the database file is only checked.</summary>
        public static IC_Result LoadLensDatabase(string path) => File.Exists(path) ? IC_Result.IC_OK : IC_Result.IC_ERROR_FAILED;

        public static bool ProxyExists(string proxyPath) => RawFile.IsRawFile(proxyPath);

        /// <summary>The stand-in's canvas is the raw frame itself (no rotation), so canvas and raw points are the same.</summary>
        public static PointF Canvas2Raw(ref IC_ProcessSettings settings, PointF canvasPoint) => canvasPoint;
    }

    public static class ImageGenerationInfo
    {
        /// <summary>Whether written files carry the XMP handed with their destination.</summary>
        public static void SetMetadataPreferences(bool includeMetadata, bool includeXmp) => Engine.EmbedXmp = includeMetadata && includeXmp;
    }

    /// <summary>An opened image and its info blocks.</summary>
    public sealed class ImageCoreImage
    {
        public ImgCore.ImageCoreImageHandle Handle { get; }

        ImageCoreImage(ImgCore.ImageCoreImageHandle handle) { Handle = handle; }

        /// <summary>Null when the file is not an image the engine reads.</summary>
        internal static ImageCoreImage Open(string path)
        {
            var handle = Engine.Open(path);
            return handle == null ? null : new ImageCoreImage(handle);
        }

        /// <summary>
        /// Metadata: the XMP's exposure, lens, date, serial and GPS entries plus size and format from the
        /// file. Defaults: the default orientation (XMP Orientation, degrees). One engine, so the engine
        /// argument changes nothing.
        /// </summary>
        public IEnumerable<InfoBlockEntry> ReadInfoBlock(IC_InfoBlockType type, ProcessingEngine engine)
        {
            var header = Handle.Header;
            var text = new StringBuilder();
            if (type == IC_InfoBlockType.IC_InfoBlockType_Metadata)
            {
                text.Append(Engine.InfoBlock(header.Xmp));
                Engine.AddEntry(text, "IB_I_WIDTH", header.Width.ToString());
                Engine.AddEntry(text, "IB_I_HEIGHT", header.Height.ToString());
                Engine.AddEntry(text, "IB_S_EXP_FORMAT", Handle.Format);
            }
            else if (Engine.XmpValues(header.Xmp).TryGetValue("Orientation", out var orientation))
                Engine.AddEntry(text, "IB_F_ORIENTATION_DEFAULT", orientation);
            return EnumerateInfoBlock(text.ToString());
        }

        /// <summary>Reads "NAME=value" lines; the name's IB_I_/IB_F_ prefix gives integer/float, anything else string.</summary>
        public static IEnumerable<InfoBlockEntry> EnumerateInfoBlock(string infoBlock) =>
            (infoBlock ?? "").Split('\n').Select(line => line.Split(new[] { '=' }, 2)).Where(p => p.Length == 2 && p[0].Length > 0)
                .Select(p => new InfoBlockEntry(p[0], p[1].TrimEnd('\r'))).ToList();

        public static FilteredFileTypes ProcessFileType(string format)
        {
            switch ((format ?? "").Trim().ToUpperInvariant())
            {
                case "RAW": return FilteredFileTypes.Raw;
                case "TIFF": return FilteredFileTypes.Tiff;
                case "JPEG": return FilteredFileTypes.Jpeg;
                default: return FilteredFileTypes.Unknown;
            }
        }

        public sealed class InfoBlockEntry
        {
            public enum EntryType { Integer, Float, String }

            public string BlockName { get; }
            public string BlockValue { get; }
            public EntryType BlockValueType { get; }

            public InfoBlockEntry(string name, string value)
            {
                BlockName = name;
                BlockValue = value;
                BlockValueType = name.StartsWith("IB_I_") ? EntryType.Integer : name.StartsWith("IB_F_") ? EntryType.Float : EntryType.String;
            }
        }
    }

    /// <summary>A bitmap a processor renders into.</summary>
    public sealed class ImageCoreBitmap : IDisposable
    {
        public ImageCoreBitmapHandle Handle { get; } = new ImageCoreBitmapHandle();

        /// <summary>A copy of the last rendered bitmap (24-bit RGB), null before anything was rendered.</summary>
        public Bitmap ToClonedBitmap()
        {
            var bitmap = Handle.Bitmap;
            return bitmap?.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), bitmap.PixelFormat);
        }

        public void Dispose() => Handle.Dispose();
    }
}
