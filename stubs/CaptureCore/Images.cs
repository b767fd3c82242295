// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): captured images, live-view
// frames, their thumbnails and pixel data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace P1.CaptureCore
{
    public enum EnumColorType { COLORTYPE_RGB888_DIRECT_XYZ, COLORTYPE_BGR888_DIRECT_XYZ }

    public interface ICaptureObject : IDisposable
    {
        /// <summary>The capture number (live view: the frame number).</summary>
        uint Id { get; }
        /// <summary>Null when the object has no such property (CaptureObjectProperty ids).</summary>
        IProperty GetProperty(uint id);
    }

    public interface ICaptureImage : ICaptureObject
    {
        /// <summary>The XMP text written into the raw file (empty for live view).</summary>
        string Xmp { get; }
        IThumbnail GetThumbnail();
        /// <summary>8-bit pixels in RGB order.</summary>
        IImageData GetImageData();
    }

    public interface ILiveViewImage : ICaptureImage
    {
    }

    /// <summary>8-bit, 3 bytes a pixel, tightly packed; RGB order until SetColorType picks BGR.</summary>
    public interface IThumbnail : IDisposable
    {
        int Width { get; }
        int Height { get; }
        bool SetColorType(EnumColorType colorType);
        /// <summary>A 24 bpp bitmap.</summary>
        Bitmap ToBitmap();
        uint ImageSize();
        void CopyPixels(IntPtr destination, uint size);
    }

    /// <summary>8-bit RGB, 3 bytes a pixel, lines of Width * 3 bytes (the flag is accepted and ignored).</summary>
    public interface IImageData : IDisposable
    {
        uint Width { get; }
        uint Height { get; }
        uint PixelSize(bool aligned);
        uint ImageSize(bool aligned);
        uint LineSize(bool aligned);
        void CopyPixels(IntPtr destination, uint size);
    }

    internal sealed class ImageObject : ILiveViewImage
    {
        readonly Dictionary<uint, PropertyState> _props = new Dictionary<uint, PropertyState>();
        readonly byte[] _rgb, _thumb;
        readonly int _w, _h, _tw, _th;

        public ImageObject(uint id, string xmp, byte[] rgb, int w, int h, byte[] thumb, int tw, int th)
        {
            Id = id;
            Xmp = xmp ?? "";
            (_rgb, _w, _h, _thumb, _tw, _th) = (rgb, w, h, thumb, tw, th);
        }

        public uint Id { get; }
        public string Xmp { get; }

        public void Set(uint id, EnumValueType type, object value) =>
            _props[id] = new PropertyState { Id = id, Group = "Image", Name = id.ToString(), Type = type, Value = value };

        public IProperty GetProperty(uint id) => _props.TryGetValue(id, out var s) ? new Property(s) : null;
        public IThumbnail GetThumbnail() => _thumb == null ? null : new Pixels(_thumb, _tw, _th);
        public IImageData GetImageData() => _rgb == null ? null : new Pixels(_rgb, _w, _h);
        public void Dispose() { }
    }

    internal sealed class Pixels : IThumbnail, IImageData
    {
        readonly byte[] _rgb;
        readonly int _w, _h;
        bool _bgr;

        public Pixels(byte[] rgb, int w, int h) => (_rgb, _w, _h) = (rgb, w, h);

        int IThumbnail.Width => _w;
        int IThumbnail.Height => _h;
        uint IImageData.Width => (uint)_w;
        uint IImageData.Height => (uint)_h;
        public uint PixelSize(bool aligned) => 3;
        public uint LineSize(bool aligned) => (uint)_w * 3;
        public uint ImageSize(bool aligned) => (uint)_rgb.Length;
        public uint ImageSize() => (uint)_rgb.Length;

        public bool SetColorType(EnumColorType colorType)
        {
            _bgr = colorType == EnumColorType.COLORTYPE_BGR888_DIRECT_XYZ;
            return true;
        }

        byte[] Ordered(bool bgr)
        {
            if (!bgr)
                return _rgb;
            var d = (byte[])_rgb.Clone();
            for (int i = 0; i + 2 < d.Length; i += 3)
                (d[i], d[i + 2]) = (d[i + 2], d[i]);
            return d;
        }

        public void CopyPixels(IntPtr destination, uint size) =>
            Marshal.Copy(Ordered(_bgr), 0, destination, (int)Math.Min(size, (uint)_rgb.Length));

        public Bitmap ToBitmap()
        {
            var bmp = new Bitmap(_w, _h, PixelFormat.Format24bppRgb);
            var data = bmp.LockBits(new Rectangle(0, 0, _w, _h), ImageLockMode.WriteOnly, bmp.PixelFormat);
            var bgr = Ordered(true);
            for (int y = 0; y < _h; y++)
                Marshal.Copy(bgr, y * _w * 3, data.Scan0 + y * data.Stride, _w * 3);
            bmp.UnlockBits(data);
            return bmp;
        }

        public void Dispose() { }
    }
}
