// Stand-in for the vendor 4-band library's images (IImage, ICameraImage): band buffers read from
// the stand-in raw format or TIFF/JPEG, written as TIFF/JPEG (8 bit) or the raw format (16 bit).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using StandIn.RawFormat;

namespace P1.FourBand
{
    public interface IImage : IDisposable
    {
        int GetRows();
        int GetColumns();
        /// <summary>Bytes per band sample: 1 (0..255) or 2 (0..65535).</summary>
        int GetBytesPerPixel();
        PO4BT_ImageOrientation GetOrientation();
        PO4BT_ImageType GetType();
        /// <summary>Writes the image as asType (default its own type; a Synthetic RGBI image can be written as RGB, IRG or NIR).
        /// .tif/.tiff/.jpg/.jpeg/.png are written 8 bit through System.Drawing, any other extension in the stand-in raw format.</summary>
        void Save(string path, PO4BT_ImageType? asType = null);
    }

    public interface ICameraImage : IImage
    {
        AustralisCalibration GetCalibrationModel();
    }

    internal sealed class PO4BandImage : ICameraImage
    {
        public readonly PO4BT_ImageType Type;
        public readonly int Rows, Cols, Bpp, Channels;
        public readonly PO4BT_ImageOrientation Orientation;
        public readonly AustralisCalibration Calibration;
        public readonly bool DistortionFree;
        public ushort[] Data;

        public PO4BandImage(PO4BT_ImageType type, int rows, int cols, int bpp, PO4BT_ImageOrientation orientation, AustralisCalibration calibration, bool distortionFree)
        {
            if (rows <= 0 || cols <= 0 || (bpp != 1 && bpp != 2))
                throw new ArgumentException($"4-band image: bad size {cols}x{rows} or bytes per pixel {bpp}");
            (Type, Rows, Cols, Bpp, Orientation, Calibration, DistortionFree) = (type, rows, cols, bpp, orientation, calibration, distortionFree);
            Channels = ChannelsOf(type);
            Data = new ushort[rows * cols * Channels];
        }

        public static int ChannelsOf(PO4BT_ImageType type) =>
            type == PO4BT_ImageType.PO4BT_ImageType_Synthetic ? 4 : type == PO4BT_ImageType.PO4BT_ImageType_NIR || type == PO4BT_ImageType.PO4BT_ImageType_NDVI ? 1 : 3;

        public double Max => Bpp == 1 ? 255 : 65535;
        public ushort this[int x, int y, int c] { get => Data[(y * Cols + x) * Channels + c]; set => Data[(y * Cols + x) * Channels + c] = value; }
        public bool Contains(double x, double y) => x > -0.5 && y > -0.5 && x < Cols - 0.5 && y < Rows - 0.5;

        /// <summary>Brightness 0..1: mean of R, G, B (or the one band).</summary>
        public double Lum(int x, int y)
        {
            int n = Math.Min(Channels, 3), s = 0;
            for (int c = 0; c < n; c++) s += this[x, y, c];
            return s / (n * Max);
        }

        /// <summary>Band c at pixel position (x, y) (pixel centres on whole numbers) scaled to 0..1; NaN outside the image.</summary>
        public double Sample(double x, double y, int c, PO4BT_ResamplingMethod method)
        {
            if (!Contains(x, y)) return double.NaN;
            if (method == PO4BT_ResamplingMethod.PO4BT_ResamplingMethod_NearestNeighbour)
                return this[Clamp((int)Math.Round(x), Cols), Clamp((int)Math.Round(y), Rows), c] / Max;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            double fx = x - x0, fy = y - y0;
            int xa = Clamp(x0, Cols), xb = Clamp(x0 + 1, Cols), ya = Clamp(y0, Rows), yb = Clamp(y0 + 1, Rows);
            return ((this[xa, ya, c] * (1 - fx) + this[xb, ya, c] * fx) * (1 - fy) + (this[xa, yb, c] * (1 - fx) + this[xb, yb, c] * fx) * fy) / Max;
        }

        static int Clamp(int v, int n) => v < 0 ? 0 : v >= n ? n - 1 : v;

        public void Set(int x, int y, int c, double value01) => this[x, y, c] = (ushort)Math.Round(Math.Max(0, Math.Min(1, value01)) * Max);

        public int GetRows() => Rows;
        public int GetColumns() => Cols;
        public int GetBytesPerPixel() => Bpp;
        public PO4BT_ImageOrientation GetOrientation() => Orientation;
        public new PO4BT_ImageType GetType() => Type;
        public AustralisCalibration GetCalibrationModel() => Calibration;
        public void Dispose() => Data = null;

        public static PO4BandImage Read(string path, PO4BT_ImageType type, PO4BT_ImageOrientation orientation, AustralisCalibration calibration)
        {
            var raw = RawFile.IsRawFile(path) ? RawFile.Read(path) : null;
            Bitmap bitmap = raw == null ? new Bitmap(path) : null;
            try
            {
                int cols = raw?.Width ?? bitmap.Width, rows = raw?.Height ?? bitmap.Height, srcChannels = raw?.Channels ?? 3;
                var image = new PO4BandImage(type, rows, cols, raw != null ? 2 : 1, orientation, calibration, false);
                var src = raw?.Pixels ?? Read8Bit(bitmap);
                for (int i = 0; i < rows * cols; i++)
                {
                    int sum = 0;
                    for (int k = 0; k < srcChannels; k++) sum += src[i * srcChannels + k];
                    for (int c = 0; c < image.Channels; c++) // one band from several: their mean
                        image.Data[i * image.Channels + c] = image.Channels == 1 ? (ushort)(sum / srcChannels) : src[i * srcChannels + Math.Min(c, srcChannels - 1)];
                }
                return image;
            }
            finally { bitmap?.Dispose(); }
        }

        static ushort[] Read8Bit(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var bytes = new byte[data.Stride * data.Height];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            bitmap.UnlockBits(data);
            var rgb = new ushort[bitmap.Width * bitmap.Height * 3];
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    for (int c = 0; c < 3; c++)
                        rgb[(y * bitmap.Width + x) * 3 + c] = bytes[y * data.Stride + x * 4 + 2 - c];
            return rgb;
        }

        public void Save(string path, PO4BT_ImageType? asType = null)
        {
            var bands = BandsAs(asType ?? Type);
            var format = FormatOf(Path.GetExtension(path));
            if (format == null)
            {
                var raw = new RawFile { Width = Cols, Height = Rows, Channels = bands.Length, Pixels = new ushort[Rows * Cols * bands.Length] };
                for (int i = 0; i < Rows * Cols; i++)
                    for (int b = 0; b < bands.Length; b++)
                        raw.Pixels[i * bands.Length + b] = (ushort)Math.Round(Data[i * Channels + bands[b]] * 65535 / Max);
                raw.Write(path);
                return;
            }
            var pixelFormat = bands.Length == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
            int step = bands.Length == 4 ? 4 : 3;
            using (var bitmap = new Bitmap(Cols, Rows, pixelFormat))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, Cols, Rows), ImageLockMode.WriteOnly, pixelFormat);
                var bytes = new byte[data.Stride * Rows];
                for (int y = 0; y < Rows; y++)
                    for (int x = 0; x < Cols; x++)
                        for (int k = 0; k < step; k++)
                        {
                            // bitmap byte order is B, G, R(, A): byte k takes band 2 - k, and A (k = 3) the fourth band
                            int band = bands[bands.Length == 1 ? 0 : k == 3 ? 3 : 2 - k];
                            bytes[y * data.Stride + x * step + k] = (byte)Math.Round(this[x, y, band] * 255 / Max);
                        }
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
                bitmap.UnlockBits(data);
                bitmap.Save(path, format);
            }
        }

        static ImageFormat FormatOf(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".tif": case ".tiff": return ImageFormat.Tiff;
                case ".jpg": case ".jpeg": return ImageFormat.Jpeg;
                case ".png": return ImageFormat.Png;
                default: return null;
            }
        }

        /// <summary>Which of this image's bands make up an image of the given type.</summary>
        int[] BandsAs(PO4BT_ImageType type)
        {
            if (type == Type) return Enumerable.Range(0, Channels).ToArray();
            if (Type == PO4BT_ImageType.PO4BT_ImageType_Synthetic)
                switch (type)
                {
                    case PO4BT_ImageType.PO4BT_ImageType_RGB: return new[] { 0, 1, 2 };
                    case PO4BT_ImageType.PO4BT_ImageType_IRG: return new[] { 3, 0, 1 };
                    case PO4BT_ImageType.PO4BT_ImageType_NIR: return new[] { 3 };
                }
            throw new ArgumentException($"4-band image: a {Type} image can't be saved as {type}");
        }
    }
}
