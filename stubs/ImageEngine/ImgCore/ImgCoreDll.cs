// Stand-in for the image SDK's flat call table ImgCoreDll (native in the original): the calls the
// project makes, computed on the stand-in raw format by Engine.cs.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using StandIn.RawFormat;

namespace ImgCore
{
    public static class ImgCoreDll
    {
        static bool Closed(ImageCoreProcessorHandle h) => h == null || h.IsClosed || h.IsInvalid;

        /// <summary>supports gets 0x1 for a readable image and 0x8 for a raw file.</summary>
        public static IC_Result ICIF_CanHandle(string path, out uint supports)
        {
            var image = Engine.Open(path);
            supports = image == null ? 0 : image.Format == "RAW" ? Engine.CanRead | Engine.IsRaw : Engine.CanRead;
            return image == null ? IC_Result.IC_ERROR_IMAGE : IC_Result.IC_OK;
        }

        /// <summary>The stand-in has no OpenCL: switching it off succeeds, switching it on fails.</summary>
        public static IC_Result IC_SetOpenCLEnable(bool enable, string kernelCacheFile, string libraryFolder) =>
            enable ? IC_Result.IC_ERROR_FAILED : IC_Result.IC_OK;

        /// <summary>Decoded images stay cached in their image handles, so the sizes are only checked.</summary>
        public static IC_Result IC_SetCacheSizes(int rawCache, int proxyCache, int bitmapCache) =>
            rawCache < 0 || proxyCache < 0 || bitmapCache < 0 ? IC_Result.ValueRangeError : IC_Result.IC_OK;

        public static ImageCoreProcessorHandle ICP_Create(string name) => new ImageCoreProcessorHandle(name);

        /// <summary>The stand-in always renders from the source image itself; the proxy path is not needed.</summary>
        public static IC_Result ICP_SetSource(ImageCoreProcessorHandle h, ImageCoreImageHandle image, string proxyPath, int flags)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            if (image == null)
                return IC_Result.IC_ERROR_IMAGE;
            h.Source = image;
            return IC_Result.IC_OK;
        }

        public static IC_Result ICP_SetSourceProxy(ImageCoreProcessorHandle h, ImageCoreImageHandle image, string proxyPath, int flags) =>
            ICP_SetSource(h, image, proxyPath, flags);

        public static IC_Result ICP_SetStatusCallback(ImageCoreProcessorHandle h, ICPStatusCallback callback, IntPtr context)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            h.Callback = callback;
            h.CallbackContext = context;
            return IC_Result.IC_OK;
        }

        /// <summary>Jobs run on the caller's queue thread, so there is no engine thread to prioritise.</summary>
        public static IC_Result ICP_SetThreadPriority(ImageCoreProcessorHandle h, IC_ThreadPriority priority) =>
            Closed(h) ? IC_Result.NullPointer : IC_Result.IC_OK;

        /// <summary>Whole frame, neutral white balance, scale 1, threshold marks off.</summary>
        public static IC_Result IC_GetDefaultProcessSettings(ref IC_ProcessSettings s)
        {
            s.imageProcessSettings.whiteBalance = new IC_WhiteBalance { r = 1, g = 1, b = 1 };
            s.cropIsRelative = true;
            s.cropCenterX = s.cropCenterY = 0.5f;
            s.cropWidth = s.cropHeight = 1;
            s.cropScaleView = 1;
            s.thresholdTestLower = s.thresholdTestUpper = false;
            s.LccRef = SafeLCCSideCarHandle.Empty;
            return IC_Result.IC_OK;
        }

        /// <summary>Quality is not used: every quality renders the same way. Width and height, when both given, fit the output.</summary>
        public static IC_Result ICP_ProcessToBitmap(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, IC_ProcessQuality quality, ImageCoreBitmapHandle bitmap, int width, int height, bool forceLoad) =>
            ICP_ProcessToBitmapScaled(h, ref s, quality, bitmap, width, height, forceLoad, 1f);

        public static IC_Result ICP_ProcessToBitmapScaled(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, IC_ProcessQuality quality, ImageCoreBitmapHandle bitmap, int width, int height, bool forceLoad, float upscale)
        {
            if (Closed(h) || bitmap == null)
                return IC_Result.NullPointer;
            var rendered = Engine.Render(h, ref s, width, height, upscale, out var result);
            if (rendered != null)
            {
                bitmap.Bitmap?.Dispose();
                bitmap.Bitmap = rendered;
                Engine.Report(h, IC_CallbackType.IC_PRGCALLBACKTYPE_COMPLETE, 100);
            }
            return result;
        }

        public static IC_Result ICP_AddFileDestination(ImageCoreProcessorHandle h, ref IC_FileDestination destination)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            if (destination.fileName.ToString().Length == 0)
                return IC_Result.ValueRangeError;
            h.Destinations.Add(destination);
            return IC_Result.IC_OK;
        }

        public static IC_Result ICP_ClearFileDestinations(ImageCoreProcessorHandle h)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            h.Destinations.Clear();
            return IC_Result.IC_OK;
        }

        /// <summary>Decodes the source's pixels now so the processing that follows starts at once.</summary>
        public static IC_Result ICP_Preload(ImageCoreProcessorHandle h, string rawFileName, string proxyFileName, ref IC_ProcessSettings s, IC_ProcessQuality quality)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            return h.Source?.Image != null ? IC_Result.IC_OK : IC_Result.IC_ERROR_IMAGE;
        }

        /// <summary>Renders the whole output once and writes it to every destination added.</summary>
        public static IC_Result ICP_ProcessToFiles(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, IC_ProcessQuality quality)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            if (h.Destinations.Count == 0)
                return IC_Result.IC_ERROR_FAILED;
            using (var bitmap = Engine.Render(h, ref s, 0, 0, 1f, out var result))
            {
                if (bitmap == null)
                    return result;
                if (!Engine.Report(h, IC_CallbackType.IC_PRGCALLBACKTYPE_PHASE1COMPLETE, 100))
                    return IC_Result.IC_ABORTED;
                foreach (var destination in h.Destinations)
                    if ((result = Engine.Write(bitmap, destination)) != IC_Result.IC_OK)
                        return result;
                Engine.Report(h, IC_CallbackType.IC_PRGCALLBACKTYPE_COMPLETE, 100);
                return IC_Result.IC_OK;
            }
        }

        /// <summary>Writes only this destination; those added before stay as they are.</summary>
        public static IC_Result ICP_ProcessToFile(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, IC_ProcessQuality quality, ref IC_FileDestination destination)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            var kept = h.Destinations.ToList();
            h.Destinations.Clear();
            h.Destinations.Add(destination);
            var result = ICP_ProcessToFiles(h, ref s, quality);
            h.Destinations.Clear();
            h.Destinations.AddRange(kept);
            return result;
        }

        public static string ICP_GetPerformanceDataEx(ImageCoreProcessorHandle h) => Closed(h) ? "" : h.Performance.ToString();

        /// <summary>256-style counts per channel over the crop at raw resolution (after white balance), width bins each.</summary>
        public static IC_Result ICP_GetPreviewHistogram(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, int width, int height, out IC_HistogramInfo histogram, IC_HistogramType type)
        {
            histogram = default;
            if (Closed(h))
                return IC_Result.NullPointer;
            int bins = width > 0 ? width : 256;
            var counts = new int[4][];
            for (int c = 0; c < 4; c++)
                counts[c] = new int[bins];
            if (!Engine.Scan(h.Source?.Image, ref s, false, (r, g, b) =>
                {
                    counts[0][r * bins / 256]++;
                    counts[1][g * bins / 256]++;
                    counts[2][b * bins / 256]++;
                    counts[3][Engine.Luma(r, g, b) * bins / 256]++;
                }))
                return IC_Result.IC_ERROR_IMAGE;
            h.FreeHistogram();
            for (int c = 0; c < 4; c++)
            {
                h.Histogram[c] = Marshal.AllocHGlobal(bins * sizeof(int));
                Marshal.Copy(counts[c], 0, h.Histogram[c], bins);
            }
            histogram = new IC_HistogramInfo { width = bins, histogramR = h.Histogram[0], histogramG = h.Histogram[1], histogramB = h.Histogram[2], histogramL = h.Histogram[3] };
            return IC_Result.IC_OK;
        }

        static float Position(int stops) => 0.18f * (float)Math.Pow(2, stops);

        /// <summary>A tick per stop from -6 to +2 around middle grey (mean level 0.18), plus full white.</summary>
        public static IC_Result ICP_GetHistogramExposureData(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, out IC_HistogramExposureData data)
        {
            var ticks = Enumerable.Range(-6, 9).Select(ev => new IC_TickMarks { position = Position(ev), value = ev })
                .Concat(new[] { new IC_TickMarks { position = 1f, value = (float)Math.Log(1 / 0.18, 2) } }).ToArray();
            data = new IC_HistogramExposureData { count = ticks.Length, TickMarks = ticks };
            return Closed(h) ? IC_Result.NullPointer : h.Source == null ? IC_Result.IC_ERROR_IMAGE : IC_Result.IC_OK;
        }

        /// <summary>exposure is the mean level (0..1); the limits are the levels one and two stops either side of middle grey.</summary>
        public static IC_Result ICP_GetExposureMeterWithAttributes(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, out float exposure, out float maxUnderExpLevel, out float minNormalExpLevel, out float maxNormalExpLevel, out float minOverExpLevel)
        {
            maxUnderExpLevel = Position(-2);
            minNormalExpLevel = Position(-1);
            maxNormalExpLevel = Position(1);
            minOverExpLevel = Position(2);
            if (Closed(h))
            {
                exposure = 0;
                return IC_Result.NullPointer;
            }
            return Engine.MeanLevel(h, ref s, out exposure) ? IC_Result.IC_OK : IC_Result.IC_ERROR_IMAGE;
        }

        /// <summary>Stops of the mean level from middle grey.</summary>
        public static IC_Result ICP_GetExposureMeter(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, out float exposure)
        {
            var result = ICP_GetExposureMeterWithAttributes(h, ref s, out float mean, out _, out _, out _, out _);
            exposure = (float)Math.Log(Math.Max(mean, 1e-4f) / 0.18, 2);
            return result;
        }

        /// <summary>Exposure correction in stops that brings the mean level to middle grey.</summary>
        public static IC_Result ICP_GetAutoExposure(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, out float autoExposure)
        {
            var result = ICP_GetExposureMeter(h, ref s, out float level);
            autoExposure = -level;
            return result;
        }

        /// <summary>Per channel (and luma in rgb), the levels (0..1) clipping lowerPct and upperPct percent of the pixels.</summary>
        public static IC_Result ICP_GetAutoLevels(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, IC_RGBEx32F lowerPct, IC_RGBEx32F upperPct, out IC_RGBEx32F lower, out IC_RGBEx32F upper)
        {
            lower = upper = default;
            if (Closed(h))
                return IC_Result.NullPointer;
            var counts = new int[4, 256];
            long n = 0;
            if (!Engine.Scan(h.Source?.Image, ref s, false, (r, g, b) => { counts[0, r]++; counts[1, g]++; counts[2, b]++; counts[3, Engine.Luma(r, g, b)]++; n++; }) || n == 0)
                return IC_Result.IC_ERROR_IMAGE;
            float Level(int c, float pct, bool fromTop)
            {
                long sum = 0;
                for (int i = 0; i < 256; i++)
                    if ((sum += counts[c, fromTop ? 255 - i : i]) * 100.0 / n > pct)
                        return (fromTop ? 255 - i : i) / 255f;
                return fromTop ? 0 : 1;
            }
            lower = new IC_RGBEx32F(Level(0, lowerPct.r, false), Level(1, lowerPct.g, false), Level(2, lowerPct.b, false), Level(3, lowerPct.rgb, false));
            upper = new IC_RGBEx32F(Level(0, upperPct.r, true), Level(1, upperPct.g, true), Level(2, upperPct.b, true), Level(3, upperPct.rgb, true));
            return IC_Result.IC_OK;
        }

        /// <summary>Gains (G/R, 1, G/B) neutralising a patch around (x, y), given as 0..1 of the frame.</summary>
        public static IC_Result ICP_GetWhiteBalance(ImageCoreProcessorHandle h, float x, float y, int sampleSize, out float r, out float g, out float b)
        {
            r = g = b = 0;
            return Closed(h) ? IC_Result.NullPointer : Engine.PickWhiteBalance(h, x, y, sampleSize, out r, out g, out b);
        }

        public static IC_Result ICP_PickWhiteBalance(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, float x, float y, int sampleSize, out float r, out float g, out float b) =>
            ICP_GetWhiteBalance(h, x, y, sampleSize, out r, out g, out b);

        /// <summary>Grey-world gains over the crop's raw values.</summary>
        public static IC_Result ICP_GetAutoWhiteBalance(ImageCoreProcessorHandle h, ref IC_ProcessSettings s, out float r, out float g, out float b)
        {
            r = g = b = 0;
            if (Closed(h))
                return IC_Result.NullPointer;
            double sr = 0, sg = 0, sb = 0;
            if (!Engine.Scan(h.Source?.Image, ref s, true, (pr, pg, pb) => { sr += pr; sg += pg; sb += pb; }))
                return IC_Result.IC_ERROR_IMAGE;
            Engine.Neutralise(sr, sg, sb, out r, out g, out b);
            return IC_Result.IC_OK;
        }

        /// <summary>
        /// Writes the proxy: the source in the stand-in raw format, scaled down so its long edge is at most
        /// proxySize. An existing proxy is kept unless overwrite. The decoded source stays cached in its
        /// image handle whatever cacheRawData says.
        /// </summary>
        public static IC_Result ICP_CreateFileProxy(ImageCoreProcessorHandle h, string proxyFileName, IC_CacheFlags cacheFlags, bool overwrite, bool cacheRawData, int proxySize)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            if (!overwrite && RawFile.IsRawFile(proxyFileName))
                return IC_Result.IC_OK;
            var source = h.Source?.Image;
            if (source?.Pixels == null)
                return IC_Result.IC_ERROR_IMAGE;
            float scale = proxySize > 0 ? Math.Min(1f, (float)proxySize / Math.Max(source.Width, source.Height)) : 1f;
            var proxy = new RawFile
            {
                Width = Math.Max(1, (int)(source.Width * scale)), Height = Math.Max(1, (int)(source.Height * scale)),
                Channels = source.Channels, CaptureNumber = source.CaptureNumber, Xmp = source.Xmp
            };
            proxy.Pixels = new ushort[proxy.Width * proxy.Height * proxy.Channels];
            for (int y = 0; y < proxy.Height; y++)
            {
                if (y % Math.Max(1, proxy.Height / 10) == 0 && !Engine.Report(h, IC_CallbackType.IC_PRGCALLBACKTYPE_TOTALPERCENTDONE, 100 * y / proxy.Height))
                    return IC_Result.IC_ABORTED;
                int sy = y * source.Height / proxy.Height;
                for (int x = 0; x < proxy.Width; x++)
                    Array.Copy(source.Pixels, (sy * source.Width + x * source.Width / proxy.Width) * source.Channels,
                        proxy.Pixels, (y * proxy.Width + x) * proxy.Channels, proxy.Channels);
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(proxyFileName)));
                proxy.Write(proxyFileName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Engine.Log($"writing proxy {proxyFileName} failed: {e.Message}");
                return IC_Result.IC_ERROR_FAILED;
            }
            Engine.Report(h, IC_CallbackType.IC_PRGCALLBACKTYPE_COMPLETE, 100);
            return IC_Result.IC_OK;
        }

        /// <summary>IC_OK when a readable proxy is there. The stand-in's proxies hold no focus mask, so checkFocusmask changes nothing.</summary>
        public static IC_Result IC_ProxyReadyRef(ImageCoreProcessorHandle h, string proxyFileName, bool checkFocusmask)
        {
            if (Closed(h))
                return IC_Result.NullPointer;
            return RawFile.IsRawFile(proxyFileName) ? IC_Result.IC_OK : IC_Result.IC_ERROR_FAILED;
        }

        public static string IC_GetXMPBlock(ImageCoreImageHandle image) => image?.Header.Xmp ?? "";

        /// <summary>The info block ("NAME=value" lines) of the XMP properties the engine knows.</summary>
        public static string IC_GetInfoBlockFromXMP(string xmp) => Engine.InfoBlock(xmp);

        /// <summary>Finds the lens named in the image's XMP (aux:Lens); IC_NOLENS when it names none.</summary>
        public static IC_Result IC_LensDBOpenDefault2(ImageCoreImageHandle image, out LensHandle lens, out IC_LensSetting setting)
        {
            setting = default;
            lens = null;
            if (image == null)
                return IC_Result.IC_ERROR_IMAGE;
            if (!Engine.XmpValues(image.Header.Xmp).TryGetValue("Lens", out var name) || string.IsNullOrWhiteSpace(name))
                return IC_Result.IC_NOLENS;
            lens = new LensHandle(name.Trim());
            return IC_Result.IC_OK;
        }

        public static IC_Result IC_LensInfo(LensHandle lens, out IC_LensInformation info)
        {
            info = new IC_LensInformation { lensType = lens == null ? IC_LensType.Undefined : IC_LensType.Defined, longName = lens?.Name ?? "" };
            return lens == null ? IC_Result.NullPointer : IC_Result.IC_OK;
        }
    }
}
