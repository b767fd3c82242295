// Stand-in for the image SDK's native renderer: opens the stand-in raw format (and TIFF/JPEG via
// System.Drawing), reads its XMP, renders 16-bit pixels to 8-bit bitmaps with crop, scale and white
// balance, scans pixels for statistics and writes TIFF/JPEG files.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using StandIn.RawFormat;

namespace ImgCore
{
    internal static class Engine
    {
        internal const uint CanRead = 0x1, IsRaw = 0x8;
        internal static string LogFile;
        internal static bool EmbedXmp = true;

        internal static void Log(string line)
        {
            if (string.IsNullOrEmpty(LogFile))
                return;
            try { File.AppendAllText(LogFile, $"{DateTime.Now:O} {line}{Environment.NewLine}"); }
            catch (IOException) { }
        }

        /// <summary>Opens a stand-in raw file, or a TIFF/JPEG through System.Drawing; null when neither reads.</summary>
        internal static ImageCoreImageHandle Open(string path)
        {
            if (path == null || !File.Exists(path))
                return null;
            var header = RawFile.ReadHeader(path);
            if (header != null)
                return new ImageCoreImageHandle(path, header, "RAW", () => ReadPixels(path));
            try
            {
                using (var bitmap = new Bitmap(path))
                {
                    var image = FromBitmap(bitmap);
                    return new ImageCoreImageHandle(path, image, bitmap.RawFormat.Equals(ImageFormat.Tiff) ? "TIFF" : "JPEG", () => image);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is OutOfMemoryException || e is ExternalException)
            {
                return null;
            }
        }

        static RawFile ReadPixels(string path)
        {
            try
            {
                var image = RawFile.Read(path);
                if (image?.Pixels.Length == image?.Width * image?.Height * image?.Channels)
                    return image;
                Log($"reading {path} failed: pixel data cut short");
                return null;
            }
            catch (IOException e) { Log($"reading {path} failed: {e.Message}"); return null; }
        }

        static RawFile FromBitmap(Bitmap bitmap)
        {
            var image = new RawFile { Width = bitmap.Width, Height = bitmap.Height, Channels = 3, Xmp = PropertyText(bitmap, 700) };
            image.Pixels = new ushort[image.Width * image.Height * 3];
            var data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            var row = new byte[image.Width * 3];
            for (int y = 0; y < image.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                for (int x = 0; x < image.Width; x++)
                    for (int c = 0; c < 3; c++)
                        image.Pixels[(y * image.Width + x) * 3 + c] = (ushort)(row[x * 3 + 2 - c] * 257);
            }
            bitmap.UnlockBits(data);
            return image;
        }

        internal static string PropertyText(System.Drawing.Image image, int id)
        {
            var item = image.PropertyIdList.Contains(id) ? image.GetPropertyItem(id) : null;
            return item?.Value == null ? "" : Encoding.UTF8.GetString(item.Value).TrimEnd('\0');
        }

        /// <summary>XMP properties by local name, from attributes and leaf elements alike; empty for bad XML.</summary>
        internal static Dictionary<string, string> XmpValues(string xmp)
        {
            var values = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(xmp))
                return values;
            XDocument doc;
            try { doc = XDocument.Parse(xmp); }
            catch (System.Xml.XmlException) { return values; }
            XNamespace rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#", x = "adobe:ns:meta/";
            foreach (var e in doc.Descendants().Where(e => e.Name.Namespace != rdf && e.Name.Namespace != x))
            {
                values[e.Name.LocalName] = e.Value;
                foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
                    values[a.Name.LocalName] = a.Value;
            }
            foreach (var a in doc.Descendants(rdf + "Description").Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != rdf))
                values[a.Name.LocalName] = a.Value;
            return values;
        }

        /// <summary>XMP property (local name) to info block entry; IB_I_/IB_F_/IB_S_ give the value type.</summary>
        static readonly (string Xmp, string Block)[] InfoNames =
        {
            ("ImageWidth", "IB_I_WIDTH"), ("ImageLength", "IB_I_HEIGHT"), ("ISOSpeedRatings", "IB_I_ISO"),
            ("ExposureTime", "IB_F_EXP_SHUTTERSPEED"), ("FNumber", "IB_F_EXP_APERTURE"), ("FocalLength", "IB_F_EXP_FOCALLENGTH"),
            ("DateTimeOriginal", "IB_S_EXP_DATE"), ("SerialNumber", "IB_S_CAMERA_SERIAL"), ("GPSLatitude", "IB_S_GPS_LATITUDE"),
            ("GPSLongitude", "IB_S_GPS_LONGITUDE"), ("GPSAltitude", "IB_S_GPS_ALTITUDE")
        };

        /// <summary>Info block text, one "NAME=value" line per entry, from the XMP properties found.</summary>
        internal static string InfoBlock(string xmp)
        {
            var values = XmpValues(xmp);
            var text = new StringBuilder();
            foreach (var (name, block) in InfoNames)
                if (values.TryGetValue(name, out var value))
                    AddEntry(text, block, value);
            return text.ToString();
        }

        internal static void AddEntry(StringBuilder text, string block, string value)
        {
            if (!block.StartsWith("IB_S_") && TryNumber(value, out double number))
                value = (block.StartsWith("IB_I_") ? Math.Round(number) : number).ToString(CultureInfo.InvariantCulture);
            text.Append(block).Append('=').Append(value.Replace('\n', ' ').Replace('\r', ' ')).Append('\n');
        }

        /// <summary>Reads "5.6" as well as XMP rationals such as "1/500".</summary>
        internal static bool TryNumber(string text, out double number)
        {
            var parts = text.Trim().Split('/');
            number = 0;
            if (parts.Length > 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            if (parts.Length == 2)
            {
                if (!double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double d) || d == 0)
                    return false;
                number /= d;
            }
            return true;
        }

        /// <summary>Calls the processor's status callback; false when it asks to stop.</summary>
        internal static bool Report(ImageCoreProcessorHandle h, IC_CallbackType type, int value)
        {
            if (h.Callback == null)
                return true;
            var answer = IC_CallbackReturnValue.IC_kContinue;
            h.Callback(type, value, ref answer, h.CallbackContext);
            return answer != IC_CallbackReturnValue.IC_kStop;
        }

        /// <summary>The settings' crop in raw pixels, clipped to the frame; false when nothing of it lies inside.</summary>
        internal static bool TryCrop(RawFile image, ref IC_ProcessSettings s, out RectangleF crop)
        {
            crop = new RectangleF(0, 0, image.Width, image.Height);
            if (s.cropWidth <= 0 || s.cropHeight <= 0)
                return true;
            float sx = s.cropIsRelative ? image.Width : 1, sy = s.cropIsRelative ? image.Height : 1;
            crop.Intersect(new RectangleF((s.cropCenterX - s.cropWidth / 2) * sx, (s.cropCenterY - s.cropHeight / 2) * sy, s.cropWidth * sx, s.cropHeight * sy));
            return crop.Width >= 1 && crop.Height >= 1;
        }

        static float Gain(float g) => g > 0 && !float.IsInfinity(g) ? g : 1f;

        static byte To8Bit(ushort value, float gain) => (byte)Math.Min(255, (int)(value * gain / 257f + 0.5f));

        /// <summary>Pixel at raw (x, y) as 8-bit R, G, B with the white balance gains; one band reads as grey.</summary>
        static void Pixel(RawFile image, int x, int y, ref IC_WhiteBalance wb, out byte r, out byte g, out byte b)
        {
            int i = (y * image.Width + x) * image.Channels, step = image.Channels == 1 ? 0 : 1;
            r = To8Bit(image.Pixels[i], Gain(wb.r));
            g = To8Bit(image.Pixels[i + step], Gain(wb.g));
            b = To8Bit(image.Pixels[i + 2 * step], Gain(wb.b));
        }

        /// <summary>
        /// Renders the crop to a 24-bit bitmap: fitted into fitWidth x fitHeight when both are given,
        /// else scaled by cropScaleView times upscale. Nearest-neighbour sampling.
        /// </summary>
        internal static Bitmap Render(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, int fitWidth, int fitHeight, float upscale, out IC_Result result)
        {
            var image = h.Source?.Image;
            if (image == null || image.Pixels == null)
            {
                result = IC_Result.IC_ERROR_IMAGE;
                return null;
            }
            if (!TryCrop(image, ref s, out var crop))
            {
                result = IC_Result.ValueRangeError;
                return null;
            }
            float scale = fitWidth > 0 && fitHeight > 0
                ? Math.Min(fitWidth / crop.Width, fitHeight / crop.Height)
                : Gain(s.cropScaleView) * Gain(upscale);
            int width = Math.Max(1, (int)Math.Round(crop.Width * scale)), height = Math.Max(1, (int)Math.Round(crop.Height * scale));
            var started = DateTime.UtcNow;
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[width * 3];
            var wb = s.imageProcessSettings.whiteBalance;
            for (int y = 0; y < height; y++)
            {
                if (y % Math.Max(1, height / 10) == 0 && !Report(h, IC_CallbackType.IC_PRGCALLBACKTYPE_TOTALPERCENTDONE, 100 * y / height))
                {
                    bitmap.UnlockBits(data);
                    bitmap.Dispose();
                    result = IC_Result.IC_ABORTED;
                    return null;
                }
                int sy = Math.Min(image.Height - 1, (int)(crop.Y + (y + 0.5f) * crop.Height / height));
                for (int x = 0; x < width; x++)
                {
                    int sx = Math.Min(image.Width - 1, (int)(crop.X + (x + 0.5f) * crop.Width / width));
                    Pixel(image, sx, sy, ref wb, out byte r, out byte g, out byte b);
                    if (s.thresholdTestUpper && (r == 255 || g == 255 || b == 255)) { r = 255; g = b = 0; }
                    else if (s.thresholdTestLower && r == 0 && g == 0 && b == 0) b = 255;
                    row[x * 3] = b;
                    row[x * 3 + 1] = g;
                    row[x * 3 + 2] = r;
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            bitmap.UnlockBits(data);
            h.Performance.AppendLine($"{h.Name}: render {width}x{height} in {(DateTime.UtcNow - started).TotalMilliseconds:0} ms");
            result = IC_Result.IC_OK;
            return bitmap;
        }

        /// <summary>
        /// Visits every raw pixel of the crop: raw 16-bit values when raw, else 8-bit values with the
        /// white balance applied. False when there is no source or the crop is outside the frame.
        /// </summary>
        internal static bool Scan(RawFile image, ref IC_ProcessSettings s, bool raw, Action<int, int, int> visit)
        {
            if (image?.Pixels == null || !TryCrop(image, ref s, out var crop))
                return false;
            var wb = s.imageProcessSettings.whiteBalance;
            int step = image.Channels == 1 ? 0 : 1;
            for (int y = (int)crop.Top; y < (int)crop.Bottom; y++)
                for (int x = (int)crop.Left; x < (int)crop.Right; x++)
                {
                    if (raw)
                    {
                        int i = (y * image.Width + x) * image.Channels;
                        visit(image.Pixels[i], image.Pixels[i + step], image.Pixels[i + 2 * step]);
                        continue;
                    }
                    Pixel(image, x, y, ref wb, out byte r, out byte g, out byte b);
                    visit(r, g, b);
                }
            return true;
        }

        internal static int Luma(int r, int g, int b) => (r * 306 + g * 601 + b * 117) >> 10;

        /// <summary>Mean luma of the crop as 0..1 (after white balance).</summary>
        internal static bool MeanLevel(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, out float mean)
        {
            long sum = 0, count = 0;
            bool ok = Scan(h.Source?.Image, ref s, false, (r, g, b) => { sum += Luma(r, g, b); count++; });
            mean = count == 0 ? 0 : (float)(sum / (255.0 * count));
            return ok && count > 0;
        }

        /// <summary>White balance gains (G/R, 1, G/B) that make the raw means neutral; 0 for a channel with no signal.</summary>
        internal static void Neutralise(double r, double g, double b, out float gr, out float gg, out float gb)
        {
            gr = r > 0 ? (float)(g / r) : 0;
            gg = g > 0 ? 1f : 0;
            gb = b > 0 ? (float)(g / b) : 0;
        }

        /// <summary>Gains neutralising a size x size patch of raw pixels around (x, y), given as 0..1 of the frame.</summary>
        internal static IC_Result PickWhiteBalance(ImageCoreProcessorHandle h, float x, float y, int size, out float r, out float g, out float b)
        {
            r = g = b = 0;
            var image = h?.Source?.Image;
            if (image?.Pixels == null)
                return IC_Result.IC_ERROR_IMAGE;
            if (!(x >= 0 && x <= 1 && y >= 0 && y <= 1))
                return IC_Result.ValueRangeError;
            size = Math.Max(1, size);
            int cx = (int)(x * (image.Width - 1)), cy = (int)(y * (image.Height - 1));
            var s = new IC_ProcessSettings { cropCenterX = cx + 0.5f, cropCenterY = cy + 0.5f, cropWidth = size, cropHeight = size };
            double sr = 0, sg = 0, sb = 0;
            Scan(image, ref s, true, (pr, pg, pb) => { sr += pr; sg += pg; sb += pb; });
            Neutralise(sr, sg, sb, out r, out g, out b);
            return IC_Result.IC_OK;
        }

        /// <summary>Writes the bitmap as TIFF or JPEG by the destination's extension, with its XMP where the platform can embed it.</summary>
        internal static IC_Result Write(Bitmap bitmap, IC_FileDestination destination)
        {
            var file = destination.fileName.ToString();
            var extension = Path.GetExtension(file).ToLowerInvariant();
            var format = extension == ".tif" || extension == ".tiff" ? ImageFormat.Tiff
                : extension == ".jpg" || extension == ".jpeg" ? ImageFormat.Jpeg : null;
            if (format == null)
                return IC_Result.ValueRangeError;
            if (EmbedXmp && destination.xmpMetadata != null && !destination.xmpMetadata.IsInvalid)
                SetXmp(bitmap, destination.xmpMetadata.DangerousGetHandle());
            try
            {
                bitmap.Save(file, format);
                return IC_Result.IC_OK;
            }
            catch (Exception e) when (e is IOException || e is ExternalException || e is UnauthorizedAccessException)
            {
                Log($"writing {file} failed: {e.Message}");
                return IC_Result.IC_ERROR_FAILED;
            }
        }

        /// <summary>Sets the XMP tag (700); GDI+ on Windows keeps it, libgdiplus refuses property items and the file goes without.</summary>
        static void SetXmp(Bitmap bitmap, IntPtr utf8)
        {
            int length = 0;
            while (Marshal.ReadByte(utf8, length) != 0)
                length++;
            var item = (PropertyItem)FormatterServices.GetUninitializedObject(typeof(PropertyItem));
            item.Id = 700;
            item.Type = 1;
            item.Value = new byte[length];
            item.Len = length;
            Marshal.Copy(utf8, item.Value, 0, length);
            try { bitmap.SetPropertyItem(item); }
            catch (Exception e) when (e is NotSupportedException || e is ArgumentException || e is ExternalException) { }
        }
    }
}
