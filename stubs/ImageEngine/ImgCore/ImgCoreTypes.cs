// Stand-in for the image SDK's (ImgCore) types: result codes, enums, settings structs, handles and
// the status callback, as the project's code uses them. The SDK itself is native and can't be had.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using StandIn.RawFormat;

namespace ImgCore
{
    /// <summary>IC_OK is the one success value.</summary>
    public enum IC_Result
    {
        IC_OK = 0, IC_ERROR_UNKNOWN, IC_ERROR_FAILED, IC_ERROR_IMAGE, IC_ABORTED, IC_NOLENS, IC_PROXYISNEWER,
        IC_PROXY_NO_SUPPORT_RAW, ValueRangeError, NullPointer
    }

    /// <summary>Same names and values as the project's ImageCoreProcessor.ProcessQuality, so a cast maps one onto the other.</summary>
    public enum IC_ProcessQuality { Best = 0, PreviewHigh = 1, Preview = 2, PreviewLow = 3, Thumbnail = 4, ThumbnailLow = 5, ThumbnailEmbedded = 6 }

    public enum IC_ThreadPriority { Normal }
    public enum IC_CacheFlags { None }
    public enum IC_HistogramType { IC_HIST_ALL }
    public enum IC_InfoBlockType { IC_InfoBlockType_Metadata, IC_InfoBlockType_Defaults }
    public enum IC_FileType { IC_kTIFF, IC_kJPEG }
    public enum IC_LensType { Undefined, Defined }
    /// <summary>Canvas clip mode; its values come from the info block as plain numbers.</summary>
    public enum IC_CanvasClip_t { }

    public enum IC_CallbackType
    {
        IC_PRGCALLBACKTYPE_TOTALPERCENTDONE, IC_PRGCALLBACKTYPE_PHASE1COMPLETE, IC_PRGCALLBACKTYPE_PHASE2COMPLETE,
        IC_PRGCALLBACKTYPE_PHASE3COMPLETE, IC_PRGCALLBACKTYPE_PHASE4COMPLETE, IC_PRGCALLBACKTYPE_PHASE5COMPLETE,
        IC_PRGCALLBACKTYPE_COMPLETE
    }

    /// <summary>Abort is another name for IC_kStop.</summary>
    public enum IC_CallbackReturnValue { IC_kContinue = 0, IC_kStop = 1, Abort = IC_kStop }

    public delegate void ICPStatusCallback(IC_CallbackType messageType, int value, ref IC_CallbackReturnValue returnValue, IntPtr context);

    public struct IC_WhiteBalance { public float r, g, b; }

    public struct IC_LensLightFalloff { public int enable; public float amount; }

    /// <summary>Clean-long-exposure and falloff are kept but not applied by the stand-in renderer.</summary>
    public struct IC_ImageProcessSettings
    {
        public float CleanLongExposureAmount;
        public IC_LensLightFalloff lensLightFalloff;
        /// <summary>Per-channel gains applied to the raw values.</summary>
        public IC_WhiteBalance whiteBalance;
        public int rawWidth, rawHeight;
    }

    /// <summary>
    /// Crop centre and size are fractions of the raw frame when cropIsRelative, raw pixels otherwise;
    /// a crop of zero size means the whole frame. cropScaleView is output pixels per raw pixel.
    /// </summary>
    public struct IC_ProcessSettings
    {
        public IC_ImageProcessSettings imageProcessSettings;
        public SafeLCCSideCarHandle LccRef;
        public float cropCenterX, cropCenterY, cropWidth, cropHeight, cropScaleView;
        public bool cropIsRelative;
        /// <summary>Marks clipped shadows (blue) and highlights (red) in rendered bitmaps.</summary>
        public bool thresholdTestLower, thresholdTestUpper;

        public static IC_ProcessSettings CreateDefault()
        {
            var settings = new IC_ProcessSettings();
            ImgCoreDll.IC_GetDefaultProcessSettings(ref settings);
            return settings;
        }
    }

    public struct IC_RGBEx32F
    {
        public float r, g, b, rgb;
        public IC_RGBEx32F(float r, float g, float b, float rgb) { this.r = r; this.g = g; this.b = b; this.rgb = rgb; }
    }

    /// <summary>Bins per channel in width; the four arrays stay owned by the processor until its next histogram.</summary>
    public struct IC_HistogramInfo { public int width; public IntPtr histogramR, histogramG, histogramB, histogramL; }

    public struct IC_TickMarks { public float position; public float value; }

    /// <summary>Tick marks map a mean level (0..1) to stops from middle grey, sorted by position.</summary>
    public struct IC_HistogramExposureData { public int count; public IC_TickMarks[] TickMarks; }

    public struct IC_LensSetting { }

    public struct IC_LensInformation { public IC_LensType lensType; public string longName; }

    /// <summary>A path as UTF-8 bytes, limited like the SDK's fixed path buffer.</summary>
    public struct Utf8Marshaled_IC_MAX_PATH
    {
        const int IC_MAX_PATH = 260;
        byte[] _utf8;

        public static Utf8Marshaled_IC_MAX_PATH Create(string path)
        {
            var bytes = Encoding.UTF8.GetBytes(path ?? "");
            if (bytes.Length >= IC_MAX_PATH)
                throw new PathTooLongException(path);
            return new Utf8Marshaled_IC_MAX_PATH { _utf8 = bytes };
        }

        public override string ToString() => _utf8 == null ? "" : Encoding.UTF8.GetString(_utf8);
    }

    /// <summary>Output file; the format follows its extension (.tif/.tiff or .jpg/.jpeg). xmpMetadata holds NUL-terminated UTF-8.</summary>
    public struct IC_FileDestination
    {
        public Utf8Marshaled_IC_MAX_PATH fileName;
        public SafeHandle xmpMetadata;
    }

    /// <summary>Reference to a lens-cast-calibration side car; the stand-in never creates one, so it is always Empty.</summary>
    public sealed class SafeLCCSideCarHandle : SafeHandle
    {
        public static readonly SafeLCCSideCarHandle Empty = new SafeLCCSideCarHandle();
        SafeLCCSideCarHandle() : base(IntPtr.Zero, true) { }
        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle() => true;
    }

    public sealed class LensHandle : IDisposable
    {
        internal readonly string Name;
        internal LensHandle(string name) { Name = name; }
        public void Dispose() { }
    }

    /// <summary>An opened image: its file, header (pixels loaded on first use) and format name.</summary>
    public sealed class ImageCoreImageHandle
    {
        internal readonly string Path;
        internal readonly RawFile Header;
        internal readonly string Format;
        readonly Lazy<RawFile> _image;

        internal ImageCoreImageHandle(string path, RawFile header, string format, Func<RawFile> load)
        {
            Path = path;
            Header = header;
            Format = format;
            _image = new Lazy<RawFile>(load);
        }

        internal RawFile Image => _image.Value;
    }

    /// <summary>One processor: its source, file destinations, status callback and histogram buffers.</summary>
    public sealed class ImageCoreProcessorHandle : SafeHandle
    {
        static int _lastId;
        internal readonly string Name;
        internal ImageCoreImageHandle Source;
        internal readonly System.Collections.Generic.List<IC_FileDestination> Destinations = new System.Collections.Generic.List<IC_FileDestination>();
        internal ICPStatusCallback Callback;
        internal IntPtr CallbackContext;
        internal readonly StringBuilder Performance = new StringBuilder();
        internal readonly IntPtr[] Histogram = new IntPtr[4];

        internal ImageCoreProcessorHandle(string name) : base(IntPtr.Zero, true)
        {
            Name = name;
            SetHandle((IntPtr)Interlocked.Increment(ref _lastId));
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        internal void FreeHistogram()
        {
            for (int i = 0; i < Histogram.Length; i++)
            {
                if (Histogram[i] != IntPtr.Zero)
                    Marshal.FreeHGlobal(Histogram[i]);
                Histogram[i] = IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            FreeHistogram();
            return true;
        }
    }

    /// <summary>Holds the bitmap a processor renders into.</summary>
    public sealed class ImageCoreBitmapHandle : IDisposable
    {
        internal Bitmap Bitmap;

        public void Dispose()
        {
            Bitmap?.Dispose();
            Bitmap = null;
        }
    }
}
