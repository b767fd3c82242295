/*
 * Wraps a raw capture file as a viewable image. Static factories validate the file and build a
 * draft from its embedded thumbnail; later work runs against an on-disk proxy whose location comes
 * from the file path. Most instance operations first run checkForProxyAsync, which either finds a
 * ready proxy or creates one and fills ImageInfo. Their continuations then read the lazily built
 * ProcessingSettings and dispatch work to an image core processor (bitmap, histogram, preload or
 * export). CopeImage and ProcessingSettings are created once under locks and shared by all these
 * paths, and the first ProcessingSettings read also captures CropCanvasConstrained, which zooming
 * and white-balance picking rely on.
 */
using ExposureEvaluation;
using ImgCore;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using GARTARO.C1.Common;
using GARTARO.C1.Common.ImageCore;
using ModelCoreWrapper;
using P1.CaptureCore;
using P1.COPE.Core.Util;
using GARTARO.C1.Framework;
using GARTARO.C1.Core;
using ImageInfo = brameRen.Common.ImageCore.ImageInfo;
using System.Threading;
using System.Threading.Tasks;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using P1.COPE.Core;
using brameRen.Common.ImageCore;
using SafeHandle = System.Runtime.InteropServices.SafeHandle;
using ColorRGB = GARTARO.C1.Common.ColorRGB;

namespace brameRen.Common.Capturing
{
    public class CaptureImage : Image, ICaptureImage
    {
        #region private

        #region fields

        /// <summary>
        /// Set by Dispose. CopeImage checks it so that no new settings object is built after
        /// disposal, and a second Dispose call returns at once.
        /// </summary>
        private bool _isDisposed;
        private ICaptureImageProperties _captureImageProperties;

        /// <summary>
        /// Guards lazy creation of _copeImage so that concurrent first readers of CopeImage build
        /// only one SimpleImageSettings.
        /// </summary>
        private readonly object _copeImageCreationLocker = new object();

        private string _filename;
        private string _path;
        /// <summary>
        /// Proxy file location, always re-derived from _path by the Path setter.
        /// </summary>
        private string _proxyPath;
        private bool _isDarkCalibrated;

        /// <summary>
        /// Lazily created per-image settings and native handle. It stays null until CopeImage is
        /// first read and is reset to null by Dispose.
        /// </summary>
        private SimpleImageSettings _copeImage;

        /// <summary>
        /// Null until ProcessingSettings is first read. Being nullable keeps "not computed yet"
        /// distinct from a default struct, and Dispose releases the lens sidecar handle held in it.
        /// </summary>
        private IC_ProcessSettings? _processingSettings;

        /// <summary>
        /// Default proxy size passed to CreateFileProxy by most proxy checks;
        /// CompleteDraftImageAsync passes 640 instead.
        /// </summary>
        private const int PROXY_WIDTH = 2580;

        #endregion fields

        /// <summary>
        /// Private, so instances come only from the static factories. The flag is forwarded to the
        /// base Image constructor along with a new DefaultBitmapEngine.
        /// </summary>
        private CaptureImage(bool calculateHistogram)
            : base(new DefaultBitmapEngine(), calculateHistogram)
        {
        }

        /// <summary>
        /// Builds a bare instance. Assigning Path in the initializer runs the Path setter, which
        /// also derives ProxyPath, creates the proxy directory on disk and sets Filename. Style is
        /// left null and BatchFileType is fixed to Source_Rgb.
        /// </summary>
        private static CaptureImage CreateFromStyle(IStyle style, string path, bool calculateHistogram)
        {

            var that = new CaptureImage(calculateHistogram)

            {
                Style = null,
                BatchFileType = Processing.BatchJobFileType.Source_Rgb,
                Path = path
            };

            return that;
        }

        /// <summary>
        /// Returns null for a null path, a path ImgCore cannot handle, or a non-raw file. Otherwise
        /// it returns a draft with histogram calculation on and only Path set; there is no proxy,
        /// properties or dimensions yet.
        /// </summary>
        public static CaptureImage CreateDraftFromFile(string imageFilePath, IStyle style)
        {
            if (imageFilePath == null)
            {
                return null;
            }

            // Validate that Path leads to a supported image
            IC_Result result = ImgCoreDll.ICIF_CanHandle(imageFilePath, out uint supports);
            if (result != IC_Result.IC_OK)
            {
                // Path no in right format
                return null;
            }

            // Accepts a file whose capability flags include bit 0x8, or any file whose make tag
            // names IxdeVik. Anything else is rejected as non-raw.
            if ((supports & 0x8) != 0x8 && !imageFilePath.GetMakeTag().Contains("IxdeVik"))
            {
                // this is not raw
                return null;
            }

            // Create image
            return CreateFromStyle(style, imageFilePath, true);
        }

        /// <summary>
        /// A null path yields null itself rather than a task, so callers must check before
        /// awaiting. A rejected file yields a completed task whose result is null.
        /// </summary>
        public static Task<ICaptureImage> CreateFromFileAsync(string imageFilePath)
        {
            if (imageFilePath == null)
            {
                return null;
            }

            // Validate that Path leads to a supported image
            var newImage = CreateDraftFromFile(imageFilePath, null);
            // CompleteDraftImageAsync then checks or creates the small proxy and fills in
            // properties and dimensions.
            return newImage != null
                ? newImage.CompleteDraftImageAsync()
                : Task.FromResult((ICaptureImage)null);

        }

        /// <summary>
        /// Reuses an existing instance and only retargets Path, which re-derives the proxy path and
        /// file name and creates the proxy directory.
        /// </summary>
        internal static CaptureImage CreateFromImage(CaptureImage image, string imageFilePath)
        {
            image.Path = imageFilePath;
            return image;
        }

        /// <summary>
        /// Builds from a live capture: a thumbnail-based draft preview and histogram, the
        /// dark-calibration flag, properties and display dimensions. With a null capture only Path
        /// is set, and dimensions and properties stay unassigned.
        /// </summary>
        internal static CaptureImage CreateFromImage(global::P1.CaptureCore.ICaptureImage iImage, ICaptureImageProperties imageProperties, string path, bool afterDarkCalibration, IStyle style, bool calculateHistogram)
        {
            var that = CreateFromStyle(style, path, calculateHistogram);

            if (iImage == null)
            {
                return that;
            }

            // Runs before the properties are set. Any failure inside it is logged and leaves a
            // null thumbnail rather than stopping construction.
            that.DraftFromImage(iImage);
            that.IsDarkCalibrated = afterDarkCalibration;
            that.CaptureImageProperties = imageProperties;

            // Update Dimensions
            using (IProperty p = iImage.GetProperty(19857506u))
            using (IProperty o = iImage.GetProperty(19857514u))
            {
                // The first property supplies the pixel area and the second an orientation value.
                // Both are disposed by the using blocks even when one is null.
                if (p != null)
                {
                    Size valueArea = p.GetValueArea();
                    if (o != null)
                    {
                        var orientation = o.GetValueEnum();
                        // Quarter turns swap the axes. For example, an area of 6000x4000 with
                        // orientation 90 gives Dimensions 4000x6000, while 0 or 180 keeps
                        // 6000x4000.
                        if (orientation == 90 || orientation == 270)
                            that.Dimensions = new Size(valueArea.Height, valueArea.Width);
                        else
                            that.Dimensions = valueArea;
                    }
                    else
                        that.Dimensions = valueArea;
                }
                else
                {
                    Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.Viewer, "Failed to get Image Dimensions from capture image!");
                    // Falls back to an empty size so that Dimensions is still assigned when the
                    // area property is missing.
                    that.Dimensions = System.Drawing.Size.Empty;
                }
            }
            return that;
        }

        /// <summary>
        /// Disposal releases the non-empty lens sidecar handle, disposes the cached settings and
        /// clears both caches. After this, icImage is null, and a later ProcessingSettings read
        /// hits the catch and installs defaults.
        /// </summary>
        public override void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            if (_processingSettings.HasValue && SafeLCCSideCarHandle.Empty != _processingSettings.Value.LccRef)
            {
                ((SafeHandle)_processingSettings.Value.LccRef).Dispose();
            }

            _copeImage?.Dispose();
            _copeImage = null;
            _processingSettings = null;
            _isDisposed = true;
        }

        /// <summary>
        /// The finalizer runs the same Dispose path; the _isDisposed flag keeps this a no-op if
        /// Dispose already ran.
        /// </summary>
        ~CaptureImage()
        {
            Dispose();
        }

        #region backing_members

        /// <summary>
        /// Captured as a side effect of the first ProcessingSettings read. GetZoomedImageAsync uses
        /// its origin and PickWhiteBalance its size, so both read ProcessingSettings first.
        /// </summary>
        private CropRectangle CropCanvasConstrained { get; set; }

        private IStyle Style { get; set; }

        /// <summary>
        /// Set by checkForProxyAsync once a proxy is ready or has been created. ProcessingSettings,
        /// CompleteDraftImageAsync and CheckForXmpData dereference it.
        /// </summary>
        private ImageInfo ImageInfo { get; set; }

        #endregion backing_members

        #region backingField_props

        /// <summary>
        /// Assigned only by CreateFromStyle in this class.
        /// </summary>
        public BatchJobFileType BatchFileType { get; private set; }

        public ICaptureImageProperties CaptureImageProperties
        {
            get
            {
                return _captureImageProperties;
            }
            private set
            {
                // Equal values are ignored, so no new subscription is added and no notification is
                // raised.
                if (Object.Equals(value, _captureImageProperties))
                {
                    return;
                }

                // ensure update of underlying when markers changed
                _captureImageProperties = value;
                // Forwards nested changes under a dotted name. For example, a change to property X
                // on the properties object raises "CaptureImageProperties.X" on this image. The
                // handler is weak, so it does not keep this image alive.
                WeakEventHandler.PropertyChanged<ICaptureImageProperties, CaptureImage>(_captureImageProperties, this,
                    (properties, image, args) => image.OnPropertyChanged("CaptureImageProperties." + args.PropertyName));
                OnPropertyChanged(nameof(CaptureImageProperties));
            }
        }

        /// <summary>
        /// Caching image over-rides/settings here
        /// </summary>
        public SimpleImageSettings CopeImage
        {
            get
            {
                // Fast path without locking once the settings exist.
                if (_copeImage != null)
                {
                    return _copeImage;
                }

                lock (_copeImageCreationLocker)
                {
                    // Re-checked inside the lock because another thread may have created it while
                    // this one waited.
                    if (_copeImage != null)
                    {
                        return _copeImage;
                    }

                    // After disposal no new native settings are created, so icImage reads as null
                    // and processing paths log or throw instead of running.
                    if (_isDisposed)
                    {
                        return null;
                    }

                    // Built from the current Path, so Path must be set before the first access.
                    _copeImage = new SimpleImageSettings(Path, ProcessingEngine.ImgCore, false);

                    return _copeImage;
                }
            }
        }

        /// <summary>
        /// Reading this creates CopeImage on first use. It is null after Dispose, which is the case
        /// every processing path checks for.
        /// </summary>
        private ImageCoreImage icImage => CopeImage?.Handle;

        private IC_ProcessSettings ProcessingSettings
        {
            get
            {
                // Same double-checked pattern as CopeImage, but it locks on the Filename string.
                // Filename must already be set through Path, because locking on null throws.
                if (_processingSettings.HasValue)
                {
                    return _processingSettings.Value;
                }

                lock (Filename)
                {
                    if (_processingSettings.HasValue)
                    {
                        return _processingSettings.Value;
                    }

                    try
                    {
                        // Starts from the bitmap settings at index 0 of the cached image settings.
                        var temp = CopeImage.GetBitmapICProcessSettings(0);
                        // Side effect that other methods depend on: the constrained canvas crop is
                        // captured here, not elsewhere.
                        CropCanvasConstrained = CopeImage.GetGeometryTransformer(0).CropCanvasConstrained;

                        // Needs ImageInfo from a completed proxy check. If it is still null, this
                        // throws and the catch installs defaults.
                        var xmpHelper = new XmpHelper(ImageInfo.XmpMetadata);
                        // Metric calibrations in the XMP mark a dual-head capture, which selects
                        // the stronger falloff amount in ApplyCommonProcessingSettings.
                        bool isDualHead = xmpHelper.HasMetricCalibrations;
                        ApplyCommonProcessingSettings(ref temp, true, isDualHead);

                        _processingSettings = temp;

                    }
                    catch (Exception ex)
                    {
                        Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ECI, ex, $"!! Failed to initialize IC_ProcessSettings for image {Path}");
                        // Any failure, including a null ImageInfo or a disposed CopeImage, is
                        // cached as defaults. A later read then does not retry.
                        _processingSettings = IC_ProcessSettings.CreateDefault();
                    }

                    return _processingSettings.Value;
                }
            }

            // Replaces the whole cached struct. SetWhiteBalanceDirect uses this because the getter
            // returns a copy.
            set { _processingSettings = value; }
        }

        /// <summary>
        /// Returns an open lens handle on success. It returns null without logging when the image
        /// reports no lens. A null image handle or any other result is logged as an error and
        /// returns null with a default lens setting.
        /// </summary>
        private static LensHandle LensDbOpenDefault(ImgCore.ImageCoreImageHandle imgHandle, out IC_LensSetting argLensSetting)
        {
            if (imgHandle != null)
            {
                IC_Result result = ImgCoreDll.IC_LensDBOpenDefault2(imgHandle, out LensHandle lensHandle, out argLensSetting);
                if (result == IC_Result.IC_OK)
                {
                    return lensHandle;
                }
                if (result == IC_Result.IC_NOLENS)
                {
                    return null;
                }
            }

            Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.LensDB, "ImageCoreLensHandle: Failed LensDBOpenDefault on image");
            argLensSetting = default;
            return null;
        }

        private static int DefaultCleanLongExposureAmount => _defaultCleanLongExposureAmount.Value;

        /// <summary>
        /// Read from app settings once, on first use, and shared by all instances.
        /// </summary>
        private static readonly Lazy<int> _defaultCleanLongExposureAmount = new Lazy<int>(() =>
        {
            int parsed;
            try
            {
                // The setting Value can be in the range 0-100
                parsed = int.Parse(System.Configuration.ConfigurationManager.AppSettings["DefaultCleanLongExposureAmount"]);
                // Clamped to the documented range. For example, a configured 150 becomes 100 and
                // -5 becomes 0.
                parsed = Math.Max(0, Math.Min(100, parsed));
            }
            catch (Exception ex)
            {
                // Probably wrong configured.
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Default, ex, "Failed to read default Clean Long Exposure amount from app settings. ");
                // A missing key makes int.Parse throw on null, and non-numeric text throws too.
                // Both land here and disable the default.
                parsed = 0;
            }
            return parsed;
        });

        /// <summary>
        /// Fills in the configured clean-long-exposure default and decides lens falloff correction.
        /// When correction is refused, only the amount is zeroed and the enable flag is left as it
        /// was.
        /// </summary>
        public void ApplyCommonProcessingSettings(ref IC_ProcessSettings settings, bool shouldCorrectFalloff, bool isDualHead)
        {
            // The default applies only when the current amount is effectively zero. A configured
            // 35 becomes 0.35, because the settings use a 0..1 fraction.
            if (Math.Abs(settings.imageProcessSettings.CleanLongExposureAmount) < double.Epsilon && DefaultCleanLongExposureAmount > 0)
            {
                settings.imageProcessSettings.CleanLongExposureAmount = (DefaultCleanLongExposureAmount / 100f);
            }

            if (!shouldCorrectFalloff)
            {
                settings.imageProcessSettings.lensLightFalloff.amount = 0;
                return;
            }

            // If no lens handle comes back, whether there is no lens or the open failed,
            // correction stays on.
            bool shouldCorrect = true; // unless proven otherwise

            { // check if it's a defined lens.
                // Opens the lens database against the cached image, so CopeImage must be available
                // here.
                LensHandle lens = LensDbOpenDefault(CopeImage.Handle.Handle, out IC_LensSetting _);
                try
                {
                    if (lens != null)
                    {
                        ImgCoreDll.IC_LensInfo(lens, out IC_LensInformation li);
                        // Only a lens whose type is defined in the database is corrected.
                        shouldCorrect = li.lensType != IC_LensType.Undefined;
                        if (!shouldCorrect)
                        {
                            Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.LensDB, $"WARNING: can't correct falloff for undefined lens {li.longName}");
                        }
                    }
                }
                finally
                {
                    // The lens is disposed in finally, so the native handle is released even if
                    // the lookup throws.
                    lens?.Dispose();
                }
            }

            if (!shouldCorrect)
            {
                settings.imageProcessSettings.lensLightFalloff.amount = 0;
                return;
            }

            // It's defined lens. Check the amount

            settings.imageProcessSettings.lensLightFalloff.enable = 1;
            // Dual-head captures get 120 and all others 80.
            settings.imageProcessSettings.lensLightFalloff.amount = isDualHead ? 120 : 80;
        }

        /// <summary>
        /// path to original (non-proxy) image file
        /// </summary>
        public string Filename
        {
            get
            {
                return _filename;
            }

            private set
            {
                // Raises a notification on every assignment, even with an unchanged value.
                _filename = value;
                OnPropertyChanged(nameof(Filename));
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }

            private set
            {
                // An unchanged path returns early, so the directory is not created again and no
                // notifications are raised.
                if (_path == value)
                {
                    return;
                }

                _path = value;
                // ProxyPath and Filename are updated before the Path notification, so listeners
                // see consistent values.
                ProxyPath = ProxyPathForPath(_path);
                // Creates the proxy directory on disk as soon as a path is assigned, so setting
                // Path performs file-system I/O.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(ProxyPath));
                Filename = System.IO.Path.GetFileName(_path);

                OnPropertyChanged(nameof(Path));
            }
        }

        private string ProxyPath
        {
            get
            {
                return _proxyPath;
            }

            set
            {
                if (_proxyPath == value)
                {
                    return;
                }

                _proxyPath = value;
                OnPropertyChanged(nameof(ProxyPath));
            }
        }

        public bool IsDarkCalibrated
        {
            get
            {
                return _isDarkCalibrated;
            }

            private set
            {
                // An unchanged flag skips the notification.
                if (_isDarkCalibrated == value)
                {
                    return;
                }

                _isDarkCalibrated = value;
                OnPropertyChanged(nameof(IsDarkCalibrated));
            }
        }

        #endregion backingField_props

        #region utils

        /// <summary>
        /// Places the proxy in a fixed nested cache folder beside the image and adds ".cop" to the
        /// full file name. For example, dir\a.raw maps to dir\&lt;cache folders&gt;\a.raw.cop.
        /// </summary>
        private static string ProxyPathForPath(string path)
        {
            return System.IO.Path.Combine(
                System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(path),
                    "CaptureOne",
                    "Cache",
                    "Proxies"),
                    System.IO.Path.GetFileName(path) + ".cop");
        }

        // Extract minimalistic data from image for draft
        private void DraftFromImage(global::P1.CaptureCore.ICaptureImage img)
        {
            try
            {
                using (var jpg = img.GetThumbnail())
                {
                    // Without a thumbnail, or if it cannot be converted to 24-bit BGR, nothing is
                    // drawn and no histogram or exposure is computed.
                    if (jpg == null || !jpg.SetColorType(EnumColorType.COLORTYPE_BGR888_DIRECT_XYZ))
                    {
                        return;
                    }

                    using (var timer = new StopwatchTimerWithLog("DRAFT preview (native building):", Log.TraceTag.Viewer))
                    using (var bitmap = jpg.ToBitmap())
                    {
                        // The thumbnail is built before the Hist check, so a draft preview appears
                        // even when no histogram is kept.
                        CreateThumbnail(bitmap);
                    }

                    // With no histogram object, the pixel copy and exposure metering below are
                    // skipped entirely.
                    if (Hist == null)
                    {
                        return;
                    }

                    var thumbnailHeight = jpg.Height;
                    var thumbnailWidth = jpg.Width;

                    // Copies the converted pixels into a pinned managed buffer. Both the histogram
                    // and the native meter read this buffer.
                    var bitmapSize = jpg.ImageSize();
                    byte[] data = new byte[bitmapSize];
                    unsafe
                    {
                        fixed (byte* p = data)
                        {
                            IntPtr ptr = (IntPtr)p;
                            jpg.CopyPixels(ptr, bitmapSize);
                        }
                    }

                    using (new StopwatchTimerWithLog("DRAFT histogram:", Log.TraceTag.Viewer))
                    {
                        // Bgr24 matches the BGR888 conversion applied above, so the bytes are read
                        // in the layout they were written.
                        var values = Processing.Histogram.BuildFromPixels(data, System.Windows.Media.PixelFormats.Bgr24);

                        if (values != null)
                        {
                            RenderHistogramValues(values);
                        }
                    }

                    // calculate FStop
                    using (new StopwatchTimerWithLog("DRAFT exposure level:", Log.TraceTag.Viewer))
                    {
                        unsafe
                        {
                            float exposure = 0.0f;
                            fixed (byte* p = data)
                            {
                                // The native meter writes its result through a pointer to the
                                // local float, which lives on the stack of this unsafe block.
                                ExposureEvaluation.ExposureMeter.CalculateExposureLevel((IntPtr)p, new IntPtr(&exposure), thumbnailWidth, thumbnailHeight);
                            }

                            // The value is copied into a local before posting, so the UI-thread
                            // lambda captures a plain value.
                            float uiExposure = exposure;
                            UiUpdater.Post(() => FstopExposureLevel = uiExposure);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ECI, ex, "Can't create BitmapSource from Bitmap. Exception: ");
                // Any failure in the draft path leaves the thumbnail cleared rather than
                // half-built.
                CreateThumbnail(null);
            }
        }

        /// <summary>
        /// Static check that needs only a path, with no instance or image core handle.
        /// </summary>
        public static bool HasProxyForPath(string path)
        {
            return global::GARTARO.C1.Common.ImageCore.ImageCore.ProxyExists(ProxyPathForPath(path));
        }

        private Task<bool> checkForProxyAsync(CancellationTokenSource cancellation = null, int proxyWidth = PROXY_WIDTH)
        {
            // Without a synchronization context, the current scheduler is reused; otherwise work
            // is pushed to the thread pool.
            TaskScheduler taskScheduler = (SynchronizationContext.Current == null) ? TaskScheduler.Current : TaskScheduler.Default;
            return checkForProxyAsync(taskScheduler, cancellation, proxyWidth);
        }

        private Task<bool> checkForProxyAsync(TaskScheduler ts, CancellationTokenSource cancellation, int proxyWidth = PROXY_WIDTH)
        {
            // The same token is passed as state and as the cancellation token. If it is cancelled
            // before the task starts, the task ends cancelled rather than returning false.
            return Task<bool>.Factory.StartNew(param =>
                    {
                        var cancellationToken = (CancellationToken)param;
                        // Only logs; the work still proceeds when a synchronization context is
                        // present.
                        if (SynchronizationContext.Current != null) Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ECI, "PROXY on MAIN thread");

                        if (cancellationToken.IsCancellationRequested)
                        {
                            return false;
                        }

                        // Runs on the proxy processor, and its IC_Result is reduced to true only
                        // for IC_OK.
                        return ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Proxy, proxyProcessor =>
                        {
                            IC_Result result = proxyProcessor.ProxyReady(ProxyPath, false);
                            // A proxy that is ready, or newer than the source, counts as usable,
                            // and no new proxy is made.
                            if (result == IC_Result.IC_OK || IC_Result.IC_PROXYISNEWER == result)
                            {
                                // proxy already exists => if not already done, try to create an image to initialize the following fields
                                if (this.ImageInfo == null)
                                {
                                    ImageInfo = ImageInfo.Create(icImage, Path);
                                }
                                return IC_Result.IC_OK;
                            }

                            // Reset so that a null icImage reports failure.
                            result = IC_Result.IC_ERROR_UNKNOWN;

                            if (this.icImage != null)
                            {
                                // Lets a cancelled token abort proxy creation through the native
                                // status callback.
                                proxyProcessor.SetStatusCallback(
                                    (IC_CallbackType messageType, int value, ref IC_CallbackReturnValue returnValue, IntPtr context) =>
                                    {
                                        if (cancellationToken.IsCancellationRequested)
                                        {
                                            returnValue = IC_CallbackReturnValue.Abort;
                                        }
                                    });

                                proxyProcessor.SetSource(new ImageCoreProcessor.SourceSettings(this.icImage, this.ProxyPath));

                                // Overwrites any stale proxy and caches raw data at the requested
                                // width.
                                result =
                                    proxyProcessor.CreateFileProxy(
                                        ProxyPath,
                                        IC_CacheFlags.None,
                                        overwrite: true,
                                        cacheRawData: true,
                                        proxySize: proxyWidth);

                                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.ECI, $"Create proxy result:{result}");

                                if (result == IC_Result.IC_OK)
                                {
                                    // ImageInfo is refreshed only after a successful creation.
                                    ImageInfo = ImageInfo.Create(this.icImage, this.Path);
                                }
                            }
                            else
                            {
                                Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ECI, $"InitializeProxyAsync() failed to obtain IC image for path {Path}");
                            }

                            return result;
                        }) == IC_Result.IC_OK;
                    }, cancellation?.Token ?? CancellationToken.None, cancellation?.Token ?? CancellationToken.None, TaskCreationOptions.LongRunning, ts);
        }

        /// <summary>
        /// Public entry point that uses the default scheduler choice and pauses the batch processor
        /// while it runs.
        /// </summary>
        public Task<bool> CheckForProxyAsync(CancellationTokenSource cancellation = null, int proxyWidth = PROXY_WIDTH)
        {
            return CooperateWithBatchProcessor(checkForProxyAsync(cancellation, proxyWidth));
        }

        public Task<ICaptureImage> CompleteDraftImageAsync()
        {
            // An image that already has properties is complete, so a finished task is returned.
            if (CaptureImageProperties != null)
            {
                return Task.FromResult((ICaptureImage)this);
            }

            // Uses a 640-wide proxy on the thread pool with no cancellation. A later call with the
            // default width finds this proxy through ProxyReady.
            return checkForProxyAsync(TaskScheduler.Default, null, 640).ContinueWith(task =>
            {
                // A failed or false proxy check completes with a null image rather than faulting.
                if (task.IsFaulted || !task.IsCompleted || !task.Result)
                {
                    return null;
                }

                CaptureImageProperties = brameRen.Common.Capturing.CaptureImageProperties.CreateFromImageInfo(ImageInfo);
                // Taken directly from ImageInfo width and height, replacing any dimensions set
                // earlier.
                Dimensions = new Size(ImageInfo.ImageWidth, ImageInfo.ImageHeight);

                return (ICaptureImage)this;
            }, TaskContinuationOptions.LongRunning);
        }

        public Task ProcessToBitmapAsync()
        {
            return CooperateWithBatchProcessor(checkForProxyAsync(null, PROXY_WIDTH)
                .ContinueWith(proxyTask =>
                {
                    // Reading Result on a faulted proxy task rethrows, which faults this
                    // continuation.
                    if (!proxyTask.Result)
                    {
                        return;
                    }

                    if (icImage != null)
                    {
                        // The struct is copied, so the scale change below affects only this
                        // render.
                        IC_ProcessSettings settings = ProcessingSettings;

                        ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Bitmap, bitmapProcessor =>
                        {
                            using (var bitmap = new ImageCoreBitmap())
                            {
                                bitmapProcessor.SetSource(new ImageCoreProcessor.SourceSettings(this.icImage, ProxyPath));

                                // Scales the render to 1920 pixels wide. For example, a raw width
                                // of 7680 gives a scale of 0.25.
                                settings.cropScaleView = (float)1920.0f / settings.imageProcessSettings.rawWidth;

                                var result = bitmapProcessor.ProcessToBitmap(
                                    bitmap,
                                    ref settings,
                                    ImageCoreProcessor.ProcessQuality.PreviewHigh,
                                    System.Drawing.Size.Empty,
                                    forceLoad: true,
                                    argOnlyProcessOverlays: false);

                                // A cloned bitmap is handed over because the native bitmap is
                                // disposed when the using block ends.
                                CreateThumbnail(bitmap.ToClonedBitmap());

                                return result;
                            }
                        });
                    }
                    else
                    {
                        Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ECI, "ProcessToBitmapAsync() failed to obtain IC image for path " + Path);
                    }
                }, TaskContinuationOptions.LongRunning));
        }

        /// <summary>
        /// Calculate a zoomed in image
        /// </summary>
        /// <param name="sourceRect">Area to crop from source image</param>
        /// <param name="destRect">Destination area on destination bitmap</param>
        /// <returns>Zoomed in bitmap</returns>
        protected override Task<System.Drawing.Bitmap> GetZoomedImageAsync(System.Drawing.Rectangle sourceRect, System.Drawing.Rectangle destRect, out CancellationTokenSource cancelaSource)
        {
            // Each call gets a fresh token source for the caller to cancel. Any previous zoomed
            // image is reset first.
            cancelaSource = new CancellationTokenSource();
            ResetZoomedImage();

            // NotOnCanceled and NotOnFaulted make this continuation cancelled, not run, when the
            // proxy check is cancelled or faults, and the returned task then ends cancelled.
            return CooperateWithBatchProcessor(checkForProxyAsync(TaskScheduler.Default, cancelaSource, PROXY_WIDTH).ContinueWith((proxyTask, param) =>
            {
                if (!proxyTask.Result)
                {
                    return null;
                }

                // The token arrives as continuation state and is checked before and after
                // processing.
                var cancellation = (CancellationToken)param;
                using (new StopwatchTimerWithLog("Total zoom:", Log.TraceTag.Viewer))
                {
                    if (icImage != null)
                    {
                        // The value is a local copy, so the crop fields set below do not alter the
                        // cached settings.
                        IC_ProcessSettings settings = ProcessingSettings;

                        return ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Bitmap, bitmapProcessor =>
                        {
                            using (var bitmap = new ImageCoreBitmap())
                            {
                                try
                                {
                                    cancellation.ThrowIfCancellationRequested();

                                    IC_Exception.Check(bitmapProcessor.SetSource(new ImageCoreProcessor.SourceSettings(this.icImage, this.ProxyPath)));

                                    // sourceRect is the rectangle to crop, in rendering Canvas. We need to pass to the image processor proper crop Rect values
                                    // in relation to raw image:
                                    // - add the constrained Canvas origin, because we currently do crop using cropCenterX/Y properties, which are offset to an origin (0, 0) that currently ignores the
                                    //   current cropping and is the outer bound of the rendering canvas
                                    // - transform to raw coordinates by using the Canvas2Raw() the function to do so

                                    // finally turn the sourceRect into modelcore-based crop rectangle of the cropped image
                                    var canvasRect = new RectangleF(
                                        new PointF(sourceRect.Left, sourceRect.Top),
                                        new SizeF(sourceRect.Width, sourceRect.Height));
                                    // Shifts from canvas to the outer canvas origin. For example,
                                    // source (100,50,200x100) with constrained origin (30,20)
                                    // gives (130,70,200x100), whose centre (230,120) is then
                                    // mapped to raw coordinates with its size kept.
                                    canvasRect.Offset(CropCanvasConstrained.Left, CropCanvasConstrained.Top);
                                    CropRectangle icCropRect = CropRectangle.FromRectangle(canvasRect);

                                    // Canvas -> raw is linear - just translate the rectangle
                                    icCropRect = new CropRectangle(global::GARTARO.C1.Common.ImageCore.ImageCore.Canvas2Raw(ref settings, icCropRect.Center), icCropRect.Size);

                                    settings.cropCenterX = icCropRect.CenterX;
                                    settings.cropCenterY = icCropRect.CenterY;
                                    settings.cropWidth = icCropRect.Width;
                                    settings.cropHeight = icCropRect.Height;
                                    // Absolute coordinates at a scale of 1.0 render the cropped
                                    // region at full resolution.
                                    settings.cropIsRelative = false;
                                    settings.cropScaleView = 1.0f;

                                    bitmapProcessor.SetStatusCallback((IC_CallbackType messageType, int value, ref IC_CallbackReturnValue returnValue, IntPtr context) =>
                                    {
                                        // Cancelling the token makes the native render abort,
                                        // which surfaces as IC_ABORTED.
                                        if (cancellation.IsCancellationRequested) returnValue = IC_CallbackReturnValue.Abort;
                                    });

                                    IC_Exception.Check(bitmapProcessor.ProcessToBitmap(
                                        bitmap,
                                        ref settings,
                                        ImageCoreProcessor.ProcessQuality.Best,
                                        System.Drawing.Size.Empty,
                                        forceLoad: true,
                                        argOnlyProcessOverlays: false));

                                    // A cancel arriving during rendering discards the finished
                                    // bitmap instead of returning it.
                                    cancellation.ThrowIfCancellationRequested();

                                    using (var cloned = bitmap.ToClonedBitmap())
                                    {
                                        // A fresh Bitmap copy outlives the disposal of both the
                                        // clone and the native bitmap.
                                        return new System.Drawing.Bitmap(cloned);
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.ECI, "Zoom operation has canceled.");
                                }
                                catch (IC_Exception ex)
                                {
                                    // An abort caused by cancellation is logged as info; any other
                                    // result is logged as an error.
                                    if (ex.Result == IC_Result.IC_ABORTED)
                                    {
                                        Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.ECI, $"Zoom operation aborted. Rect {sourceRect} ");
                                    }
                                    else
                                    {
                                        Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ECI, ex, "GetZoomedImageAsync failed! Exception:");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ECI, ex, "GetZoomedImageAsync failed! Exception:");
                                }

                                // Every caught failure yields a null bitmap rather than a faulted
                                // task.
                                return null;
                            }
                        });
                    }
                    else
                    {
                        Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ECI, "ProcessToBitmapAsync() failed to obtain IC image for path " + Path);
                    }
                }

                return null;
            }, cancelaSource.Token, cancelaSource.Token, TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.LongRunning, TaskScheduler.Default));
        }

        /// <summary>
        /// Internal alias that exposes the protected zoom to other code in the assembly.
        /// </summary>
        internal Task<System.Drawing.Bitmap> GetZoomedBitmapAsync(System.Drawing.Rectangle sourceRect, System.Drawing.Rectangle destRect, out CancellationTokenSource cancelaSource) =>
            GetZoomedImageAsync(sourceRect, destRect, out cancelaSource);

        /// <summary>
        /// Without a histogram object no exposure is computed. Otherwise the whole image is metered
        /// and the result is posted to the UI thread.
        /// </summary>
        public Task UpdateExposureLevelAsync()
        {
            if (Hist == null)
            {
                return Task.CompletedTask;
            }

            // An empty rectangle means no crop, so the meter uses the full image.
            return CalculateExposureLevelAsync(RectangleF.Empty)
                .ContinueWith(elTask =>
                {
                    // Faults from the proxy check or the meter are dropped silently, and the
                    // previous level stays shown.
                    if (elTask.IsFaulted)
                    {
                        return;
                    }

                    UiUpdater.Post(() => FstopExposureLevel = elTask.Result);
                });
        }

        public Task<double> CalculateExposureLevelAsync(RectangleF canvasProcessRect)
        {
            // Failures throw inside the continuation, so the returned task faults instead of
            // producing a value.
            return CooperateWithBatchProcessor(checkForProxyAsync(null, PROXY_WIDTH).ContinueWith(proxyTask =>
            {
                if (!proxyTask.Result)
                {
                    throw new Exception("Proxy task failed.");
                }

                if (icImage == null)
                {
                    throw new Exception($"Failed to create IC image for {Path}");
                }

                IC_ProcessSettings settings = ProcessingSettings;

                // if input crop rectangle is not empty - need to compose the data source for calculations the same way
                // the preview is composed (not the final image - note policy for proxies here, since we overwrite settings
                // here!)
                CropRectangle cropRect = CropRectangle.FromRectangle(canvasProcessRect);
                if (!cropRect.IsEmpty)
                {
                    // The view scale is the smaller of the two ratios. For example, Dimensions
                    // 6000x4000 with a rect of 1500x1200 gives 4 and 3.33, and 3.33 is used.
                    double scaleWidthAmount = (double)Dimensions.Width / canvasProcessRect.Width;
                    double scaleHeightAmount = (double)Dimensions.Height / canvasProcessRect.Height;

                    // canvas -> raw is linear - just translate the rectangle
                    cropRect = new CropRectangle(global::GARTARO.C1.Common.ImageCore.ImageCore.Canvas2Raw(ref settings, cropRect.Center), cropRect.Size);

                    settings.cropScaleView = (float)Math.Min(scaleWidthAmount, scaleHeightAmount);
                    settings.cropCenterX = cropRect.CenterX;
                    settings.cropCenterY = cropRect.CenterY;
                    settings.cropWidth = cropRect.Width;
                    settings.cropHeight = cropRect.Height;
                    settings.cropIsRelative = false;
                }

                // !!! this processor use the underlying ImageCore instance - which may not be the same as the preview (settings)
                return ImageCoreProcessor.Factory.DispatchAsync(ImageCoreProcessor.Factory.ProcessorType.Histogram, histogramProcessor =>
                 {
                     // set source or ProcessToBitmap() will fail
                     histogramProcessor.SetSource(new ImageCoreProcessor.SourceSettings(icImage, ProxyPath));

                     // Tick marks come from here and the meter position from the next call; both
                     // are needed for the interpolation.
                     IC_Result result = histogramProcessor.GetHistogramExposureData(ref settings, out IC_HistogramExposureData histogramData);
                     if (result != IC_Result.IC_OK)
                     {
                         Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ECI, "Failed to calculate Exposure Level for file " + Path + ". Error: " + result);
                         throw new Exception($"GetHistogramExposureData failed. Error {result}");
                     }

                     result = histogramProcessor.GetExposureMeterWithAttributes(
                         ref settings,
                         out float meterPosition,
                         out float meterShadow,
                         out float meterHilite,
                         out float meterExposure,
                         out float isFrontlit);

                     // A zero tick count is rejected, because the interpolation reads indexes 0
                     // and count-1.
                     if (result != IC_Result.IC_OK || histogramData.count <= 0)
                     {
                         Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ECI, "Failed to calculate Exposure Level for file " + Path + ". Error: " + result);
                         throw new Exception($"GetExposureMeterWithAttributes failed. Error {result}");
                     }

                     // find two tick markers which surrounds meterPosition

                     IC_TickMarks previousTick = histogramData.TickMarks[0];
                     // Starts with the outer ticks; the loop narrows them to the pair around
                     // meterPosition.
                     IC_TickMarks nextPositionTick = histogramData.TickMarks[histogramData.count - 1];

                     // Tick positions are scanned in ascending order, stopping at the first tick
                     // at or past meterPosition.
                     for (int i = 1; i < histogramData.count; i++)
                     {
                         if (histogramData.TickMarks[i].position < meterPosition)
                         {
                             previousTick = histogramData.TickMarks[i];
                         }
                         else
                         {
                             nextPositionTick = histogramData.TickMarks[i];
                             break;
                         }
                     }

                     // Linear interpolation between the two ticks. For example, ticks (0.2,-1) and
                     // (0.4,0) with a meter at 0.3 give 0.1*1/0.2-1 = -0.5.
                     return ((double)(meterPosition - previousTick.position) * (nextPositionTick.value - previousTick.value) / (nextPositionTick.position - previousTick.position) + previousTick.value);
                 }).Result;
            }, TaskContinuationOptions.LongRunning));
        }

        /// <summary>
        /// Samples white balance at a canvas point, normalizes it, stores it and re-renders the
        /// thumbnail. Neutral (default) values are returned when the proxy is missing.
        /// </summary>
        public Task<ColorRGB> PickWhiteBalance(Point wbPoint)
        {
            return CooperateWithBatchProcessor(checkForProxyAsync(TaskScheduler.Default, null, PROXY_WIDTH)
                .ContinueWith(proxyTask =>
                {
                    // Stays default when the proxy check fails or there is no image handle; in
                    // those cases nothing is stored.
                    var wb = default(ColorRGB);
                    if (!proxyTask.Result)
                    {
                        return wb;
                    }

                    if (icImage != null)
                    {
                        IC_ProcessSettings settings = ProcessingSettings;

                        wb = ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Histogram, histogramProcessor =>
                        {
                            histogramProcessor.SetSource(new ImageCoreProcessor.SourceSettings(icImage, ProxyPath));

                            // Converts to 0..1 using the constrained canvas size captured when
                            // ProcessingSettings was first read.
                            PointF normalizedPoint = new PointF(wbPoint.X, wbPoint.Y);
                            normalizedPoint.X /= CropCanvasConstrained.Width;
                            normalizedPoint.Y /= CropCanvasConstrained.Height;
                            wb = histogramProcessor.PickWhiteBalance(
                                settings, normalizedPoint, 3);

                            // A zero channel cannot be normalized, so a neutral balance is used.
                            if (wb.R == 0 || wb.G == 0 || wb.B == 0)
                            {
                                wb = new ColorRGB(1f, 1f, 1f);
                            }
                            else
                            {
                                // Divides by the smallest channel so that it becomes 1. For
                                // example, (0.5,0.8,0.4) becomes (1.25,2,1).
                                var max = Math.Min(wb.R, Math.Min(wb.G, wb.B));
                                wb = new ColorRGB(wb.R / max, wb.G / max, wb.B / max);
                            }

                            return wb;
                        });

                        Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.ECI, $"Picked WB: ({wb.R}, {wb.G}, {wb.B})");

                        // Persists the picked balance and re-renders the thumbnail.
                        SetWhiteBalanceDirect(wb);
                    }

                    return wb;
                }));
        }

        /// <summary>
        /// Fire-and-forget. The balance is applied even when the proxy check returns false, which
        /// is logged first.
        /// </summary>
        public void SetWhiteBalance(ColorRGB wb)
        {
            _ = CooperateWithBatchProcessor(checkForProxyAsync(TaskScheduler.Default, null, PROXY_WIDTH)
                .ContinueWith(proxyTask =>
                {
                    if (!proxyTask.Result)
                    {
                        Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.ECI, $"SetWhiteBalance(): failed to create proxy for image {this.Path}");
                    }

                    SetWhiteBalanceDirect(wb);
                }));
        }


        /// <summary>
        /// Copies the cached settings, writes the channels and stores the struct back, so later
        /// renders see the new balance.
        /// </summary>
        private void SetWhiteBalanceDirect(ColorRGB wb)
        {
            IC_ProcessSettings settings = ProcessingSettings;

            settings.imageProcessSettings.whiteBalance.b = wb.B;
            settings.imageProcessSettings.whiteBalance.g = wb.G;
            settings.imageProcessSettings.whiteBalance.r = wb.R;

            ProcessingSettings = settings;
            // The re-render is started without waiting, so this returns before the thumbnail
            // updates.
            _ = ProcessToBitmapAsync();
        }

        /// <summary>
        /// Not wrapped in CooperateWithBatchProcessor, so the batch processor is not paused. A
        /// missing proxy returns a result code, while a null image faults the task.
        /// </summary>
        public Task<IC_Result> PreloadImage(IC_ProcessSettings settings, IC_FileDestination destination)
        {
            return checkForProxyAsync(null, PROXY_WIDTH).ContinueWith(proxyTask =>
             {
                 if (!proxyTask.Result)
                 {
                     // no proxy, can't fastload:
                     return IC_Result.IC_PROXY_NO_SUPPORT_RAW;
                 }

                 if (icImage == null)
                 {
                     throw new IC_Exception(IC_Result.IC_ERROR_IMAGE);
                 }

                 return ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Preload, processor =>
                 {
                     // The source is set before the destinations; a failure here is returned
                     // without touching them.
                     var pRes = processor.SetSource(new ImageCoreProcessor.SourceSettings(icImage, ProxyPath));
                     if (pRes != IC_Result.IC_OK)
                     {
                         return pRes;
                     }

                     processor.ClearFileDestinations();
                     // Ensures the destination carries XMP bytes before it is registered.
                     CheckForXmpData(ref destination);
                     processor.AddFileDestination(destination);

                     return processor.PreLoadForImpendingProcessing(Path, ProxyPath, ref settings, IC_ProcessQuality.Best);
                 });
             }, TaskContinuationOptions.LongRunning);
        }

        /// <summary>
        /// Keeps a valid existing XMP handle. Otherwise it disposes any invalid one and replaces it
        /// with the image's XMP as UTF-8.
        /// </summary>
        private void CheckForXmpData(ref IC_FileDestination destination)
        {
            if (destination.xmpMetadata != null && !destination.xmpMetadata.IsInvalid)
            {
                return;
            }

            destination.xmpMetadata?.Dispose();
            // If ImageInfo has no XMP string, the new handle is zero and therefore reports itself
            // invalid.
            destination.xmpMetadata = new UTF8BytyesSafeHandle(ImageInfo.XmpMetadata);
        }

        /// <summary>
        /// Bounds are written by the histogram lambda through captured locals and returned only
        /// when the processor reports success.
        /// </summary>
        public async Task<Tuple<bool, IC_RGBEx32F, IC_RGBEx32F>> GetAutoLevels()
        {
            IC_RGBEx32F lower = default;
            IC_RGBEx32F upper = default;
            // Not wrapped in CooperateWithBatchProcessor. A null image throws, and the await
            // rethrows it to the caller.
            var result = await checkForProxyAsync(null, PROXY_WIDTH).ContinueWith(proxyTask =>
            {
                if (!proxyTask.Result)
                {
                    return IC_Result.IC_PROXY_NO_SUPPORT_RAW;
                }

                if (this.icImage == null)
                {
                    throw new IC_Exception(IC_Result.IC_ERROR_IMAGE);
                }

                IC_ProcessSettings settings = ProcessingSettings;

                var success = ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Histogram, histogramProcessor =>
                {
                    histogramProcessor.SetSource(new ImageCoreProcessor.SourceSettings(icImage, ProxyPath));
                    return histogramProcessor.GetAutoLevels(settings, 0.1f, 0.1f, out lower, out upper);
                });

                return success ? IC_Result.IC_OK : IC_Result.IC_ERROR_FAILED;
            });

            // Any non-OK code, including a missing proxy, returns false with default bounds.
            return result == IC_Result.IC_OK
                    ? new Tuple<bool, IC_RGBEx32F, IC_RGBEx32F>(true, lower, upper)
                    : new Tuple<bool, IC_RGBEx32F, IC_RGBEx32F>(false, default, default);
        }

        /// <summary>
        /// Exports with the caller's settings, not the cached ones. Destinations and the optional
        /// callback are registered before the source is set.
        /// </summary>
        public Task<IC_Result> ProcessToFile(IC_ProcessSettings settings, IC_FileDestination destination, ICPStatusCallback callback = null)
        {
            return checkForProxyAsync(null, PROXY_WIDTH).ContinueWith(proxyTask =>
            {
                if (!proxyTask.Result)
                {
                    // no proxy, can't fastload:
                    return IC_Result.IC_PROXY_NO_SUPPORT_RAW;
                }

                if (icImage == null)
                {
                    throw new IC_Exception(IC_Result.IC_ERROR_IMAGE);
                }

                return
                        ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Export, processor =>
                        {
                            processor.ClearFileDestinations();
                            CheckForXmpData(ref destination);
                            processor.AddFileDestination(destination);

                            // Without a callback, any status callback already on the processor is
                            // left as it was.
                            if (callback != null)
                            {
                                processor.SetStatusCallback(callback);
                            }

                            // A source failure is returned without processing.
                            var pRes = processor.SetSource(new ImageCoreProcessor.SourceSettings(icImage, ProxyPath));
                            if (pRes != IC_Result.IC_OK)
                            {
                                return pRes;
                            }

                            var result = processor.ProcessToFiles(settings, IC_ProcessQuality.Best);

                            return result;
                        });
            }, TaskContinuationOptions.LongRunning);
        }

        /// <summary>
        /// Skips the work when no histogram object exists, and stops silently on a failed proxy
        /// check or a missing image handle.
        /// </summary>
        public Task UpdateHistogramAsync()
        {
            if (Hist == null)
            {
                return Task.CompletedTask;
            }

            return checkForProxyAsync(null, PROXY_WIDTH)
                .ContinueWith(proxyTask =>
                {
                    if (!proxyTask.Result)
                    {
                        return;
                    }

                    if (icImage == null)
                    {
                        return;
                    }

                    IC_ProcessSettings settings = ProcessingSettings;

                    // Builds the histogram from the proxy with the current cached settings.
                    RenderHistogramValues(Processing.Histogram.BuildFromFile(this.icImage, ProxyPath, settings));
                }, TaskContinuationOptions.LongRunning);
        }

        /// <summary>
        /// Pauses the batch processor and resumes it when the source task ends in any state. The
        /// source is returned unchanged, so callers still see its result or fault.
        /// </summary>
        private static TResult CooperateWithBatchProcessor<TResult>(TResult source) where TResult : Task
        {
            var tcs = Processing.BatchProcessor.Instance.Pause("CooperateWithBatchProcessor");
            // The continuation has no options, so it runs on success, fault and cancellation
            // alike.
            source.ContinueWith(t => tcs.SetResult(null));
            return source;
        }
        #endregion utils

        #endregion private

        /// <summary>
        /// Owns a null-terminated UTF-8 copy of a string in unmanaged memory for native XMP
        /// parameters.
        /// </summary>
        public class UTF8BytyesSafeHandle : SafeHandle
        {
            public UTF8BytyesSafeHandle(string str)
                : base(IntPtr.Zero, true)
            {
                // A null string leaves a zero handle, which IsInvalid reports.
                if (str == null)
                {
                    handle = IntPtr.Zero;
                    return;
                }

                // The terminator is appended before encoding. For example, "abc" takes 4 bytes.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str + "\0");
                handle = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes.Length);
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, handle, bytes.Length);
            }

            /// <summary>
            /// Frees the global allocation and clears the handle. The runtime calls this only for a
            /// handle that is not invalid.
            /// </summary>
            protected override bool ReleaseHandle()
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(handle);
                handle = IntPtr.Zero;
                return true;
            }

            /// <summary>
            /// Validity is defined only by a non-zero handle.
            /// </summary>
            public override bool IsInvalid => handle == IntPtr.Zero;
        }
    }
}
