/*
 * Wraps one native ImageCore processor handle and runs work on it through a per-processor queue,
 * plus a Factory that lazily creates one shared set of five processors, one for each
 * ProcessorType. Callers pass a function to DispatchSync or DispatchAsync; ScheduleTask wraps it
 * in an unstarted Task and posts it to that processor's ActionBlock, which runs posted tasks one
 * at a time in order. The first factory access does the one-time native setup (heap, logging,
 * config and lens files, cache sizes) before any processor is created, since ICP_Create follows
 * StaticInit. Most instance methods forward to a native call on the handle and return its result
 * code, or a bool meaning IC_OK.
 */
using System;

using ImgCore;

using brameRen.Common.Core;
using brameRen.Web;
using GARTARO.C1.Common;
using GARTARO.C1.Common.ImageCore;
using GARTARO.C1.Core;
using GARTARO.C1.Framework;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Threading.Tasks.Schedulers;

namespace brameRen.Common.ImageCore
{
    internal class ImageCoreProcessor : IDisposable
    {
        /// <summary>
        /// Cdecl calling convention so a delegate of this shape can be marshalled as a native
        /// function pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LogCallback(ref StringBuilder sb, int messageType);

        /// <summary>
        /// ProcessToBitmap casts these values straight to IC_ProcessQuality by number, so each
        /// value here must keep the same number as its native counterpart.
        /// </summary>
        public enum ProcessQuality
        {
            Best = 0,
            PreviewHigh = 1,
            Preview = 2,
            PreviewLow = 3,
            Thumbnail = 4,
            ThumbnailLow = 5,
            ThumbnailEmbedded = 6
        }

        /// <summary>
        /// Pairs the opened image with the proxy file path that SetSource and SetSourceProxy hand
        /// to the native processor together.
        /// </summary>
        public struct SourceSettings
        {
            public ImageCoreImage Image;
            public string ProxyPath;
            public SourceSettings(ImageCoreImage image, string proxyPath)
            {
                Image = image;
                ProxyPath = proxyPath;
            }
        }

        /// <summary>
        /// Owns the process-wide processors; every public entry point goes through SharedInstance,
        /// so the native library is initialized before any dispatch.
        /// </summary>
        public class Factory
        {
            /// <summary>
            /// Each type maps to its own processor and queue, so for example a slow Export job does
            /// not delay Histogram requests.
            /// </summary>
            public enum ProcessorType { Proxy, Bitmap, Histogram, Preload, Export }

            // The dedicated dispatcher for this ProcessorType
            readonly Dictionary<ProcessorType, ImageCoreProcessor> _processors = new Dictionary<ProcessorType, ImageCoreProcessor>(5);

            static readonly object CreationLock = new object();
            // ReSharper disable once InconsistentNaming
            private static volatile Factory _sharedInstance;
            public static void Initialize()
            {
                SharedInstance();
            }

            /// <summary>
            /// The settings only take effect if this is the first call to reach SharedInstance;
            /// once an instance exists the initializer is ignored and the default paths stay in
            /// use.
            /// </summary>
            public static void Initialize(string configFolderPath, string imgCoreLogFile, int heapSize = -1)
            {
                SharedInstance(f => { f.InitOnce(configFolderPath, imgCoreLogFile, heapSize); });
            }

            public static TResult DispatchSync<TResult>(ProcessorType type, Func<ImageCoreProcessor, TResult> f)
            {
                // Blocks the caller until the queued function has run on the processor's worker;
                // an exception from the function surfaces through Task.Result wrapped in an
                // AggregateException.
                return SharedInstance().ScheduleTask(type, f).Result;
            }

            public static Task<TResult> DispatchAsync<TResult>(ProcessorType type, Func<ImageCoreProcessor, TResult> f)
            {
                return SharedInstance().ScheduleTask(type, f);
            }

            public static Task<bool> SetOpenCLEnable(bool argEnable)
            {
                // Runs on the thread pool rather than on a processor queue, so it does not wait
                // behind queued image work.
                return Task<bool>.Factory.StartNew(() =>
                {
                    return SharedInstance().SetOpenCLAvialability(argEnable);
                });
            }

            /// <summary>
            /// Returns true only when the native call reports IC_OK; any exception is logged and
            /// false is returned instead of propagating.
            /// </summary>
            private bool SetOpenCLAvialability(bool argEnable)
            {
                var resultAvailable = false;

                try
                {
                    // Get the folder of the OpenCL Kernel Cache stored in brameRen.
                    var programDataCommon = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    // If the \IxdeVik\brameRen\ImageCore folder does not exist, create it
                    var imageCoreCacheFolder = Path.Combine(programDataCommon, "IxdeVik", "brameRen", "ImageCore");

                    // The native call writes its kernel cache file into this folder, so it must
                    // exist before the call.
                    if (!Directory.Exists(imageCoreCacheFolder))
                    {
                        Helpers.SharedDirectory.CreateSharedDirectory(imageCoreCacheFolder);
                    }

                    // Passes the OpenCL kernel cache file path and the folder of the entry
                    // assembly; the comparison turns the native result into the bool this method
                    // returns.
                    resultAvailable = ImgCoreDll.IC_SetOpenCLEnable(argEnable, Path.Combine(imageCoreCacheFolder, @"ICOCL.bin"), Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)) == IC_Result.IC_OK;
                    Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ImageCore, resultAvailable ? $"Successfully set the OpenCL setting to {argEnable}" : $"Error: Failed to set OpenCL setting to {argEnable}");
                }
                catch (Exception e)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ImageCore, e, $"Failed to set OpenCL setting to {argEnable} ");

                }

                return resultAvailable;
            }

            /// <summary>
            /// The processor is passed as the task's state object, and the task is created
            /// unstarted so that only the worker block starts it.
            /// </summary>
            private Task<TResult> ScheduleTask<TResult>(ProcessorType type, Func<ImageCoreProcessor, TResult> f)
            {
                ImageCoreProcessor imgCoreProcessor = _processors[type];

                var t = new Task<TResult>(proc =>
                {
                    ImageCoreProcessor ip = proc as ImageCoreProcessor;
                    TResult result = f(ip);
                    // Clears any status callback the function registered, so the next queued job
                    // on this processor does not receive its progress reports; this runs only when
                    // f returns normally.
                    ip.SetStatusCallback(null);
                    return result;
                }, imgCoreProcessor);

                // Post only enqueues; the task's body runs later when the block reaches it, so the
                // returned task may still be pending.
                imgCoreProcessor.Worker.Post(t);
                return t;
            }

            private static void InitializeImageCore(string conFigDir)
            {
                // A trailing backslash is appended to the folder, so the config loader receives a
                // directory path rather than a file name.
                GARTARO.C1.Common.ImageCore.ImageCore.LoadConfigFile(conFigDir + @"\");

                var lensDatabaseFilePath = Path.Combine(conFigDir, @"lensDatabase.cdx");
                var lensDatabaseHumanReadableFilePath = Path.Combine(conFigDir, @"lensDatabase.humanReadable.cdx");

                // When the human-readable lens database is present it is loaded instead of the
                // default one.
                if(File.Exists(lensDatabaseHumanReadableFilePath))
                {
                    lensDatabaseFilePath = lensDatabaseHumanReadableFilePath;

                }
                GARTARO.C1.Common.ImageCore.ImageCore.LoadLensDatabase(lensDatabaseFilePath);

                // A failure here is only logged; initialization continues with whatever cache
                // sizes the library already has.
                IC_Result result = ImgCoreDll.IC_SetCacheSizes(1, 1, 4);
                if (result != IC_Result.IC_OK)
                    Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ImageCore, "IC_SetCacheSizes failed " + result);

                ImageGenerationInfo.SetMetadataPreferences(true, true);
            }

            private void InitOnce(string configFolderPath, string imgCoreLogFile, int heapSize = -1)
            {
                IC_Result result;

                // Any negative heapSize reaches StaticInit as -1, for example -5 becomes -1; zero
                // or larger values pass through unchanged.
                if (heapSize < 0)
                    result = GARTARO.C1.Common.ImageCore.ImageCore.StaticInit(-1);
                else
                    result = GARTARO.C1.Common.ImageCore.ImageCore.StaticInit(heapSize);

                // Throwing here leaves the Factory unpublished, because SharedInstance assigns
                // _sharedInstance only after the initializer returns, so a later call tries the
                // whole initialization again.
                if (result != IC_Result.IC_OK)
                    throw new Exception("Failed to initialize ImageCore");

                GARTARO.C1.Common.ImageCore.ImageCore.InitializeLogging(imgCoreLogFile, true);
                InitializeImageCore(configFolderPath);
                // Only the Export processor gets an explicit thread priority; the others keep
                // whatever the native default is.
                var arbiter = new ImageCoreProcessor("Export Processor");
                result = arbiter.SetThreadPriority(IC_ThreadPriority.Normal);

                _processors.Add(ProcessorType.Export, arbiter);
                _processors.Add(ProcessorType.Preload, new ImageCoreProcessor("Export Processor"));
                _processors.Add(ProcessorType.Bitmap, new ImageCoreProcessor("IC_External"));
                _processors.Add(ProcessorType.Proxy, new ImageCoreProcessor("COPE Proxy Processor"));
                _processors.Add(ProcessorType.Histogram, new ImageCoreProcessor("Histogram Processor"));
            }

            /// <summary>
            /// Double-checked locking: the volatile field allows a lock-free fast path, and the
            /// second check inside the lock stops two racing threads from both creating and
            /// initializing a Factory.
            /// </summary>
            private static Factory SharedInstance(Action<Factory> initializer = null)
            {
                if (_sharedInstance != null) return _sharedInstance;

                lock (CreationLock)
                {
                    if (_sharedInstance != null) return _sharedInstance;

                    Factory f = new Factory();
                    if (initializer == null)
                    {
                        // Default setup used when no explicit paths were supplied: config files
                        // are read from the folder of the process's main module, and the native
                        // log goes to the application logs folder.
                        initializer = (Factory fa) =>
                        {
                            string configPath;
                            string imgCoreLogFile;

                            try
                            {
                                configPath = Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName).FullName;
                                Directory.CreateDirectory(CaptureCoreSettings.ApplicationLogsFolder);
                                imgCoreLogFile = Path.Combine(CaptureCoreSettings.ApplicationLogsFolder, "ImgCoreLog.txt");
                            }
                            catch (Exception e)
                            {
                                // On failure the paths are blanked and InitOnce still runs, so a
                                // bad path does not stop the processors from being created.
                                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ImageCore, e, "Failed to obtain default directory of ImageCore configuration files. Exception: ");
                                configPath = "";
                                imgCoreLogFile = "";
                            }

                            fa.InitOnce(configPath, imgCoreLogFile);
                        };
                    }
                    initializer(f);

                    // Publishing happens only after the initializer has finished, so other threads
                    // never observe a partly built Factory.
                    _sharedInstance = f;
                }

                return _sharedInstance;
            }

        }

        // ReSharper disable once InconsistentNaming
        private readonly ImageCoreProcessorHandle _handle;
        /// <summary>
        /// Holds a reference to the delegate given to native code, so the garbage collector cannot
        /// reclaim it while the native side may still call through its function pointer.
        /// </summary>
        private ICPStatusCallback _statusCallbackKeepAlive;
        /// <summary>
        /// Single-consumer queue: each posted Task is run synchronously inside the block's action,
        /// and MaxDegreeOfParallelism 1 keeps jobs for this handle from overlapping.
        /// </summary>
        internal ActionBlock<Task> Worker { get; private set; }

        public bool IsExternalProcessor { get; private set; }

        private CancellationTokenSource workerCancelation;

        /// <summary>
        /// Private so processors are created only by the Factory, after the native library has been
        /// initialized.
        /// </summary>
        private ImageCoreProcessor(string name)
        {
            IsExternalProcessor = false;

            _handle = ImgCoreDll.ICP_Create(name);

            // A handle the native side could not create is rejected at once, so the instance
            // methods can assume the handle was valid at creation.
            if (_handle.IsInvalid)
                throw new Exception("Could not create ImageCoreProcessor: " + name);

            workerCancelation = new CancellationTokenSource();
            Action<Task> wrapped = f => { f.RunSynchronously(); };
            Worker = new ActionBlock<Task>(wrapped, new ExecutionDataflowBlockOptions()
                                                    {
                                                        TaskScheduler = new CurrentThreadTaskScheduler(),
                                                        MaxDegreeOfParallelism = 1,
                                                        CancellationToken = workerCancelation.Token
                                                    });
        }

        private ImageCoreProcessorHandle Handle
        {
            get { return _handle; }
        }

        /// <summary>
        /// The guard makes repeated Dispose calls skip native work; the callback is unregistered
        /// before the handle is released.
        /// </summary>
        public void Dispose()
        {
            if (_handle != null && !_handle.IsInvalid && !_handle.IsClosed)
            {
                SetStatusCallback(null);

                _handle.Dispose();
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A null image returns ValueRangeError without calling into native code.
        /// </summary>
        public IC_Result SetSource(SourceSettings settings)
        {
            if (settings.Image == null)
                return IC_Result.ValueRangeError;

            return ImgCoreDll.ICP_SetSource(_handle, settings.Image.Handle, settings.ProxyPath, 0);
        }

        public IC_Result SetSourceProxy(SourceSettings settings)
        {
            if (settings.Image == null)
                return IC_Result.ValueRangeError;

            return ImgCoreDll.ICP_SetSourceProxy(_handle, settings.Image.Handle, settings.ProxyPath, 0);
        }

        public IC_Result ProcessToBitmap(ImageCoreBitmap bitmap, ref IC_ProcessSettings processSettings, ProcessQuality quality, System.Drawing.Size proxySize, bool forceLoad, bool argOnlyProcessOverlays = false)
        {
            // The quality is converted to the native enum by its numeric value, and the proxy size
            // is passed as separate width and height.
            return ImgCoreDll.ICP_ProcessToBitmap(_handle, ref processSettings, (IC_ProcessQuality)quality, bitmap.Handle, proxySize.Width, proxySize.Height, forceLoad);
        }

        public IC_Result ProcessToBitmapScaled(ImageCoreBitmap bitmap, ref IC_ProcessSettings processSettings, ProcessQuality quality, System.Drawing.Size proxySize, bool forceLoad, float upscale)
        {
            return ImgCoreDll.ICP_ProcessToBitmapScaled(_handle, ref processSettings, (IC_ProcessQuality)quality, bitmap.Handle, proxySize.Width, proxySize.Height, forceLoad, upscale);
        }


        /// <summary>
        /// Lists every public instance field of the object as "Name = value" and, while
        /// recursionLevels is above zero, descends into each field's value with one level less and
        /// prefixes the nested output with tabs; recursionLevels 0 lists only the top-level fields.
        /// </summary>
        static string DebugPrintStructure<T>(T argObj, int recursionLevels)
        {
            StringBuilder retval = new StringBuilder();

            foreach (var field in argObj.GetType().GetFields())
            {
                if (!field.IsStatic)
                {
                    object value = field.GetValue(argObj);
                    retval.AppendLine(field.Name + " = " + value);

                    if (recursionLevels > 0)
                    {
                        var reader = new StringReader(DebugPrintStructure(value, recursionLevels - 1));
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            retval.Append("\t");
                            retval.Append(line);
                        }
                    }
                }
            }

            return retval.ToString();
        }

        public IC_Result AddFileDestination(IC_FileDestination fileDestination)
        {
            return ImgCoreDll.ICP_AddFileDestination(_handle, ref fileDestination);
        }

        public IC_Result ClearFileDestinations()
        {
            return ImgCoreDll.ICP_ClearFileDestinations(_handle);
        }

        public IC_Result PreLoadForImpendingProcessing(string rawFileName, string proxyFileName, ref IC_ProcessSettings processSettings, IC_ProcessQuality quality)
        {
            return ImgCoreDll.ICP_Preload(_handle, rawFileName, proxyFileName, ref processSettings, quality);
        }

        /// <summary>
        /// Each percentage is copied into all four channels of the native colour struct, for
        /// example 0.5 becomes (0.5, 0.5, 0.5, 0.5); the out values come from the native call and
        /// the bool is true only for IC_OK.
        /// </summary>
        public bool GetAutoLevels(IC_ProcessSettings processSettings, float argLowerPct, float argUpperPct, out IC_RGBEx32F argLowerValue,
                                  out IC_RGBEx32F argUpperValue)
        {
            IC_RGBEx32F argLowerPct_rgb = new IC_RGBEx32F(argLowerPct, argLowerPct, argLowerPct, argLowerPct);
            IC_RGBEx32F argUpperPct_rgb = new IC_RGBEx32F(argUpperPct, argUpperPct, argUpperPct, argUpperPct);

            var result = ImgCoreDll.ICP_GetAutoLevels(_handle, ref processSettings, 
                                                      argLowerPct_rgb, argUpperPct_rgb, out argLowerValue, out argUpperValue);
            return result == IC_Result.IC_OK;
        }




        public IC_Result ProcessToFiles(IC_ProcessSettings processSettings, IC_ProcessQuality quality)
        {
            return ImgCoreDll.ICP_ProcessToFiles(_handle, ref processSettings, quality);
        }

        /// <summary>
        /// Convenience overload that always renders at Best quality.
        /// </summary>
        public IC_Result ProcessToFile(IC_ProcessSettings processSettings, IC_FileDestination fileDestination)
        {
            return ImgCoreDll.ICP_ProcessToFile(_handle, ref processSettings, IC_ProcessQuality.Best, ref fileDestination);
        }

        public IC_Result ProcessToFile(IC_ProcessSettings processSettings, IC_ProcessQuality quality, IC_FileDestination fileDestination)
        {
            return ImgCoreDll.ICP_ProcessToFile(_handle, ref processSettings, quality, ref fileDestination);
        }


        public string GetPerformanceData()
        {
            return ImgCoreDll.ICP_GetPerformanceDataEx(_handle);
        }

        /// <summary>
        /// Unlike Dispose, this releases the handle without unregistering the status callback
        /// first.
        /// </summary>
        public void ReleaseHandle()
        {
            _handle.Dispose();
        }

        /// <summary>
        /// The keep-alive reference is updated before the handle check, so the delegate stays
        /// referenced even when the native call is skipped; passing null unregisters, as
        /// ScheduleTask and Dispose do.
        /// </summary>
        public IC_Result SetStatusCallback(ICPStatusCallback statusCallback)
        {
            _statusCallbackKeepAlive = statusCallback;
            if (!_handle.IsClosed && !_handle.IsInvalid)
            {
                return ImgCoreDll.ICP_SetStatusCallback(_handle, statusCallback, IntPtr.Zero);
            }

            // A closed or invalid handle is reported as NullPointer without calling native code.
            return IC_Result.NullPointer;
        }

        public IC_Result SetThreadPriority(IC_ThreadPriority threadPriority)
        {
            return ImgCoreDll.ICP_SetThreadPriority(_handle, threadPriority);
        }

        public bool GetPreviewHistogram(ref IC_ProcessSettings settings, System.Drawing.Size size, out IC_HistogramInfo histogram, IC_HistogramType type)
        {
            IC_Result result = ImgCoreDll.ICP_GetPreviewHistogram(_handle, ref settings, size.Width, size.Height, out histogram, type);
            // The two failure cases are logged separately: a native error code, and a result of
            // IC_OK with a histogram width below 1.
            if (result != IC_Result.IC_OK)
            {
                Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ImageCore, "GetPreviewHistogram histogram failed: " + result);
            }
            else if (histogram.width < 1)
            {
                Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ImageCore, "GetPreviewHistogram histogram failed: too small: " + histogram.width);
            }

            // True only when both checks pass; for example IC_OK with width 0 logs "too small" and
            // returns false.
            return result == IC_Result.IC_OK && histogram.width > 0;
        }

        public IC_Result GetHistogramExposureData(ref IC_ProcessSettings settings, out IC_HistogramExposureData histogramExposureData)
        {
            return ImgCoreDll.ICP_GetHistogramExposureData(_handle, ref settings, out histogramExposureData);
        }

        public IC_Result GetEmbeddedThumb(out ImageCoreBitmap argImageCoreBitmap, System.Drawing.Size argDesiredThumbSize)
        {
            // The bitmap is created before the native call, so the caller always receives a bitmap
            // object, even when the returned result is an error.
            argImageCoreBitmap = new ImageCoreBitmap();
            var settings = GetDefaultProcessSettings(ProcessQuality.ThumbnailEmbedded);

            // forceLoad is true, so the embedded thumbnail is requested at the desired size using
            // the defaults prepared for ThumbnailEmbedded.
            var result = ProcessToBitmap(argImageCoreBitmap, ref settings, ProcessQuality.ThumbnailEmbedded, argDesiredThumbSize, true, false);

            return result;
        }

        public static IC_ProcessSettings GetDefaultProcessSettings(ProcessQuality quality)
        {
            // Starts from the managed default, lets the native library fill in its own defaults,
            // and then turns off both threshold tests on the result.
            IC_ProcessSettings processSettings = IC_ProcessSettings.CreateDefault();
            ImgCoreDll.IC_GetDefaultProcessSettings(ref processSettings);
            processSettings.thresholdTestLower = false;
            processSettings.thresholdTestUpper = false;
            return processSettings;
        }

        public ColorRGB GetWhiteBalance(System.Drawing.PointF point, int sampleSize)
        {
            // The colour is built from the three channel values the native call writes to its out
            // parameters.
            ImgCoreDll.ICP_GetWhiteBalance(_handle, point.X, point.Y, sampleSize, out float r, out float g, out float b);
            ColorRGB color = new ColorRGB(r, g, b);
            return color;
        }

        public ColorRGB PickWhiteBalance(IC_ProcessSettings processSettings, System.Drawing.PointF point, int sampleSize)
        {
            ImgCoreDll.ICP_PickWhiteBalance(_handle, ref processSettings, point.X, point.Y, sampleSize, out float r, out float g, out float b);
            ColorRGB color = new ColorRGB(r, g, b);
            return color;
        }




        public bool GetAutoWhiteBalance(IC_ProcessSettings processSettings, out ColorRGB autoWhiteBalance)
        {
            // The colour is set from the native out values whether or not the call succeeded; the
            // bool tells the caller whether it can use them.
            IC_Result result = ImgCoreDll.ICP_GetAutoWhiteBalance(_handle, ref processSettings, out float r, out float g, out float b);
            autoWhiteBalance = new ColorRGB(r, g, b);

            return result == IC_Result.IC_OK;
        }

        public bool GetAutoExposure(IC_ProcessSettings processSettings, out float autoExposure)
        {
            return ImgCoreDll.ICP_GetAutoExposure(_handle, ref processSettings, out autoExposure) == IC_Result.IC_OK;
        }

        public IC_Result GetExposureMeter(ImgCore.IC_ProcessSettings settings, out float exposure)
        {
            return ImgCoreDll.ICP_GetExposureMeter(_handle, ref settings, out exposure); 
        }

        public IC_Result GetExposureMeterWithAttributes(ref IC_ProcessSettings settings, out float exposure, out float maxUnderExpLevel, out float minNormalExpLevel, out float maxNormalExpLevel, out float minOverExpLevel)
        {
            return ImgCoreDll.ICP_GetExposureMeterWithAttributes(_handle, ref settings, out exposure, out maxUnderExpLevel, out minNormalExpLevel, out maxNormalExpLevel, out minOverExpLevel);
        }

        public IC_Result CreateFileProxy(string proxyFileName, IC_CacheFlags cacheFlags, bool overwrite, bool cacheRawData, int proxySize)
        {
            return ImgCoreDll.ICP_CreateFileProxy(_handle, proxyFileName, cacheFlags, overwrite, cacheRawData, proxySize);
        }

        public IC_Result ProxyReady(string proxyFilename, bool checkFocusmask)
        {
            // Checks the handle's state before the native call and returns NullPointer when it is
            // already closed or invalid.
            ImageCoreProcessorHandle handle = Handle;
            if (handle.IsInvalid || handle.IsClosed) return IC_Result.NullPointer;
            return ImgCoreDll.IC_ProxyReadyRef(Handle, proxyFilename, checkFocusmask);
        }
    }
}
