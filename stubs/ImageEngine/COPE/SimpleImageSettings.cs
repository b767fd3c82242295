// Stand-in for the engine's COPE layer (P1.COPE.Core): an image's settings object with its engine
// image, processing settings and geometry, the COPE environment start-up, and the make-tag reader.
using System;
using System.Drawing;
using System.IO;
using GARTARO.C1.Common.ImageCore;
using ImgCore;

namespace P1.COPE.Core
{
    /// <summary>Settings of one image file; Handle is null when the engine can't read the file.</summary>
    public sealed class SimpleImageSettings : IDisposable
    {
        public ImageCoreImage Handle { get; private set; }

        /// <summary>The stand-in keeps no settings file beside the image, so persist changes nothing.</summary>
        public SimpleImageSettings(string path, ProcessingEngine engine, bool persist)
        {
            Handle = ImageCoreImage.Open(path);
        }

        /// <summary>Default settings for the variant, with the raw size of the image.</summary>
        public IC_ProcessSettings GetBitmapICProcessSettings(int variant)
        {
            var header = (Handle ?? throw new InvalidOperationException("No image to take settings from.")).Handle.Header;
            var settings = IC_ProcessSettings.CreateDefault();
            settings.imageProcessSettings.rawWidth = header.Width;
            settings.imageProcessSettings.rawHeight = header.Height;
            return settings;
        }

        public GeometryTransformer GetGeometryTransformer(int variant) =>
            new GeometryTransformer(Handle ?? throw new InvalidOperationException("No image to take geometry from."));

        public void Dispose() => Handle = null;
    }

    public sealed class GeometryTransformer
    {
        internal GeometryTransformer(ImageCoreImage image)
        {
            CropCanvasConstrained = global::ModelCoreWrapper.CropRectangle.FromRectangle(new RectangleF(0, 0, image.Handle.Header.Width, image.Handle.Header.Height));
        }

        /// <summary>The crop canvas in raw pixels: the whole frame, as the stand-in neither rotates nor crops by default.</summary>
        public global::ModelCoreWrapper.CropRectangle CropCanvasConstrained { get; }
    }

    public static class COSEnvironment
    {
        /// <summary>Starts the COPE log file; the stand-in needs nothing from the application folder.</summary>
        public static void Initialize(string applicationFolder, string logFile)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logFile)));
                File.AppendAllText(logFile, $"{DateTime.Now:O} COPE stand-in started in {applicationFolder}{Environment.NewLine}");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) { }
        }
    }
}

namespace P1.COPE.Core.Util
{
    public static class MakeTagExtensions
    {
        /// <summary>The camera make of an image file (XMP Make, or the EXIF Make of a TIFF/JPEG); "" when there is none.</summary>
        public static string GetMakeTag(this string path)
        {
            var image = Engine.Open(path);
            if (image == null)
                return "";
            if (Engine.XmpValues(image.Header.Xmp).TryGetValue("Make", out var make))
                return make;
            if (image.Format == "RAW")
                return "";
            using (var bitmap = System.Drawing.Image.FromFile(path))
                return Engine.PropertyText(bitmap, 0x010F);
        }
    }
}
