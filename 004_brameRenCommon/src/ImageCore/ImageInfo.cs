/*
 * Builds an ImageInfo snapshot of an image's shooting data and processing defaults from ImgCore
 * info blocks and XMP. Create reads the metadata block, the defaults block and the raw XMP block
 * from an ImageCoreImage, returning null if any is missing, while a background task reads the
 * capture number from the file path. The private constructor routes each entry by block name
 * through the static Parser table, and any table key not filled that way is looked up in the info
 * block derived from XMP. ParseXmp then fills the GPS time and IMU angle fields, and the raw XMP
 * text and capture number are stored last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelvaTo;
using brameRen.Common.Utils;
using GARTARO.C1.Common.ImageCore;
using GARTARO.C1.Framework;

namespace brameRen.Common.ImageCore
{
    /// <summary>
    /// All properties have private setters, so values are assigned only by the parser lambdas,
    /// ParseXmp and Create; a property whose block is absent from every source keeps its type's
    /// default value.
    /// </summary>
    internal class ImageInfo
    {
        public int Iso { get; private set; }
        public float ShutterSpeed { get; private set; }
        public float Aperture { get; private set; }
        public float Exposure { get; private set; }
        public float Contrast { get; private set; }
        public float Brightness { get; private set; }
        public float Saturation { get; private set; }
        public float HighlightRecovery { get; private set; }
        public float ShadowRecovery { get; private set; }
        public float UsmAmount { get; private set; }
        public float UsmRadius { get; private set; }
        public float UsmThreshold { get; private set; }
        public float ColorNoiseReductionAmount { get; private set; }
        public float CleanNoiseAmount { get; private set; }
        public float NoiseReductionAmount { get; private set; }
        public int NoiseDetailsAmount { get; private set; }
        public int SurfaceSmoothnessAmount { get; private set; }
        public int FineGrainAmount { get; private set; }
        public int BandingReductionAmount { get; private set; }
        public float KeystoneAmount { get; private set; }
        public float KeystoneAspect { get; private set; }
        public float KeystoneTiltX { get; private set; }
        public float KeystoneTiltY { get; private set; }
        public float KeystoneFocalLength { get; private set; }
        public float FocalLength { get; private set; }
        public float LensShift { get; private set; }
        public float LensShiftDirection { get; private set; }
        public float LensTilt { get; private set; }
        public float LensTiltDirection { get; private set; }
        public int ImageWidth { get; private set; }
        public int ImageHeight { get; private set; }
        public float PixelWidth { get; private set; }
        public float PixelHeight { get; private set; }
        public float MoireAmount { get; private set; }
        public float MoireRadius { get; private set; }
        public int ClarityMethod { get; private set; }
        public float ClarityAmount { get; private set; }
        public float ClarityStructureAmount { get; private set; }
        public float ClarityPunchAmount { get; private set; }
        public ImgCore.IC_CanvasClip_t CanvasClip { get; private set; }
        public float Rotation { get; private set; }
        public string ExposureDate { get; private set; }
        public string CameraSerial { get; private set; }
        public GeoAngle Latitude { get; private set; }
        public GeoAngle Longitude { get; private set; }
        public string Altitude { get; private set; }
        public DateTime GpsDateTime { get; private set; }
        public FlightAngle Pitch { get; private set; }
        public FlightAngle Roll { get; private set; }
        public FlightAngle Yaw { get; private set; }
        public string YawRef { get; private set; }
        public ulong GpsId { get; private set; }
        public string GpsTimescale { get; private set; }
        public string XmpMetadata { get; private set; }
        public FilteredFileTypes FileType { get; private set; }
        public uint CaptureNumber { get; private set; }
        /// <summary>
        /// Maps an info-block name to the action that converts its text value and stores it on an
        /// ImageInfo; names not in the table are ignored, and the key set also defines which values
        /// the constructor tries to recover from XMP.
        /// </summary>
        static readonly IReadOnlyDictionary<string, Action<GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry, ImageInfo>> Parser;
        static ImageInfo()
        {
            // Most entries store the parsed value unchanged; the noise detail, surface smoothness
            // and fine-grain amounts are floored to int (2.7 becomes 2, -0.5 becomes -1), the
            // banding amount is truncated by the cast instead (-0.5 becomes 0), the canvas clip
            // int is cast to the enum, latitude and longitude are parsed by GeoAngle in its IC
            // format, and the file format string goes through ImageCoreImage.ProcessFileType.
            Parser = new Dictionary<string, Action<GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry, ImageInfo>>
            {
                ["IB_F_EXP_APERTURE"] = CreateParser<float>((float val, ImageInfo ii) => ii.Aperture = val),
                ["IB_F_EXPOSURE_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.Exposure = val),
                ["IB_F_CONTRAST_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.Contrast = val),
                ["IB_F_BRIGHTNESS_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.Brightness = val),
                ["IB_F_SATURATION_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.Saturation = val),
                ["IB_F_EXP_FOCALLENGTH"] = CreateParser<float>((float val, ImageInfo ii) => ii.FocalLength = val),
                ["IB_F_HIGHLIGHTRECOVERY_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.HighlightRecovery = val),
                ["IB_F_SHADOWRECOVERY_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.ShadowRecovery = val),
                ["IB_F_USMAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.UsmAmount = val),
                ["IB_F_USMRADIUS_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.UsmRadius = val),
                ["IB_F_USMTHRESHOLD_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.UsmThreshold = val),
                ["IB_F_CNRAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.ColorNoiseReductionAmount = val),
                ["IB_F_CLEANLONGEXPOSUREAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.CleanNoiseAmount = val),
                ["IB_F_NOISEREDUCTIONAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.NoiseReductionAmount = val),
                ["IB_F_DETAILSAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.NoiseDetailsAmount = (int)Math.Floor(val)),
                ["IB_F_BANDINGREDUCTIONAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.BandingReductionAmount = (int) val),
                ["IB_F_SURFACESMOOTHNESSAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.SurfaceSmoothnessAmount = (int)Math.Floor(val)),
                ["IB_F_FINEGRAINAMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.FineGrainAmount = (int)Math.Floor(val)),
                ["IB_F_KEYSTONE_AMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.KeystoneAmount = val),
                ["IB_F_KEYSTONE_ASPECT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.KeystoneAspect = val),
                ["IB_F_KEYSTONE_TILTX_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.KeystoneTiltX = val),
                ["IB_F_KEYSTONE_TILTY_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.KeystoneTiltY = val),
                ["IB_F_KEYSTONE_FLEN_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.KeystoneFocalLength = val),
                ["IB_F_LENS_SHIFT"] = CreateParser<float>((float val, ImageInfo ii) => ii.LensShift = val),
                ["IB_F_LENS_SHIFTDIR"] = CreateParser<float>((float val, ImageInfo ii) => ii.LensShiftDirection = val),
                ["IB_F_LENS_TILT"] = CreateParser<float>((float val, ImageInfo ii) => ii.LensTilt = val),
                ["IB_F_LENS_TILTDIR"] = CreateParser<float>((float val, ImageInfo ii) => ii.LensTiltDirection = val),
                ["IB_I_WIDTH"] = CreateParser<int>((int val, ImageInfo ii ) => ii.ImageWidth = val),
                ["IB_I_HEIGHT"] = CreateParser<int>((int val, ImageInfo ii) => ii.ImageHeight = val),
                ["IB_F_PIXELWIDTH"] = CreateParser<float>((float val, ImageInfo ii) => ii.PixelWidth = val),
                ["IB_F_PIXELHEIGHT"] = CreateParser<float>((float val, ImageInfo ii) => ii.PixelHeight = val),
                ["IB_F_MOIRE_AMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.MoireAmount = val),
                ["IB_F_MOIRE_RADIUS_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.MoireRadius = val),
                ["IB_I_CLARITY_METHOD_DEFAULT"] = CreateParser<int>((int val, ImageInfo ii) => ii.ClarityMethod = val),
                ["IB_F_CLARITY_AMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.ClarityAmount = val),
                ["IB_F_STRUCTURE_AMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.ClarityStructureAmount = val),
                ["IB_F_PUNCH_AMOUNT_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.ClarityPunchAmount = val),
                ["IB_F_ORIENTATION_DEFAULT"] = CreateParser<float>((float val, ImageInfo ii) => ii.Rotation = val),
                ["IB_I_CANVASCLIP_DEFAULT"] = CreateParser<int>((int val, ImageInfo ii) => ii.CanvasClip = (ImgCore.IC_CanvasClip_t)val),
                ["IB_S_EXP_DATE"] = CreateParser<string>((string val, ImageInfo ii) => ii.ExposureDate = val),
                ["IB_S_CAMERA_SERIAL"] = CreateParser<string>((string val, ImageInfo ii) => ii.CameraSerial = val),
                ["IB_I_ISO"] = CreateParser<int>((int val, ImageInfo ii) => ii.Iso = val),
                ["IB_F_EXP_SHUTTERSPEED"] = CreateParser<float>((float val, ImageInfo ii) => ii.ShutterSpeed = val),
                ["IB_S_GPS_LATITUDE"] = CreateParser<string>((string val, ImageInfo ii) => ii.Latitude = GeoAngle.FromString(val,GeoAngle.Format.IC)),
                ["IB_S_GPS_LONGITUDE"] = CreateParser<string>((string val, ImageInfo ii) => ii.Longitude = GeoAngle.FromString(val, GeoAngle.Format.IC)),
                ["IB_S_GPS_ALTITUDE"] = CreateParser<string>((string val, ImageInfo ii) => ii.Altitude = val),
                ["IB_S_EXP_FORMAT"] = CreateParser<string>((string val, ImageInfo ii) => ii.FileType = ImageCoreImage.ProcessFileType(val)),

            };

        }

        /// <summary>
        /// Metadata and defaults entries take precedence: each one parsed without an exception sets
        /// its property and removes its name from keys, so the XMP pass only fills what is left.
        /// </summary>
        private ImageInfo(
            IEnumerable<GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry> metadataInfoBlock,
            IEnumerable<GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry> xmpInfoBlock)

        {
            var keys = new List<string>(Parser.Keys);

            foreach (GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry info in metadataInfoBlock)
            {
                try
                {
                    // A name seen more than once is parsed each time, so with metadata
                    // concatenated before defaults the last occurrence wins; the second Remove
                    // finds nothing and changes nothing.
                    if (Parser.TryGetValue(info.BlockName, out var infoParser))
                    {
                        // If the setter throws, for example when an Integer-typed entry reaches a
                        // float parser and unboxing the int as float raises InvalidCastException,
                        // Remove is skipped and the key stays open for the XMP pass. An entry with
                        // a null value returns without setting anything yet is still removed here,
                        // so XMP is not consulted for it.
                        infoParser(info,this);
                        keys.Remove(info.BlockName);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged per entry at Info level and parsing continues with the
                    // next entry.
                    Log.LogException(Log.TraceLevel.Info, Log.TraceTag.XMLReading, ex,"Exception during parsing defaults metadata info block.");
                }
            }

            // Materialized once so the repeated First searches below do not enumerate the source
            // again.
            var xmpCache = xmpInfoBlock.ToList();
            // Iterates over a copy because keys is modified inside the loop, which would
            // invalidate an enumerator over the list itself.
            foreach (var key in keys.ToList())
            {
                try
                {
                    var parser = Parser[key];
                    // First throws InvalidOperationException when the XMP block has no entry of
                    // that name; the catch below logs it and the property keeps its value, so one
                    // log line is written for every table key found in neither source.
                    var info = xmpCache.First(be => be.BlockName.Equals(key));
                    parser(info,this);
                    keys.Remove(key);
                }
                catch (Exception ex)
                {
                    Log.LogException(Log.TraceLevel.Info, Log.TraceTag.XMLReading, ex, $"Exception during parsing xmp metadata info block (key {key}).");
                }
            }
        }

        /// <summary>
        /// Wraps a typed setter into a parser that follows the entry's declared type rather than
        /// TResult: the text is parsed as int or float with the invariant culture, or passed
        /// through as a string, then boxed and cast to TResult. The cast only succeeds when the
        /// declared type matches TResult, so a mismatch throws to the caller.
        /// </summary>
        private static Action<GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry, ImageInfo> CreateParser<TResult>(Action<TResult, ImageInfo> setResult)
        {
            return (ibe, ii) =>
            {
                // A null value leaves the property untouched and does not throw.
                if (ibe.BlockValue == null)
                {
                    return;
                }
                switch (ibe.BlockValueType)
                {
                    case GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry.EntryType.Integer:
                        // NumberStyles.Float with the invariant culture accepts a sign, exponent
                        // notation and a '.' decimal separator whatever the machine's locale is.
                        if (!Int32.TryParse(ibe.BlockValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out int intRes))
                        {
                            // Unparseable integer text is stored as Int32.MaxValue instead of
                            // failing, so a width of "abc" reads back as 2147483647.
                            intRes = Int32.MaxValue;
                        }
                        setResult((TResult)(object)intRes, ii);
                        break;
                    case GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry.EntryType.Float:
                        if (!Single.TryParse(ibe.BlockValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float floatRes))
                        {
                            // Unparseable float text is stored as NaN rather than raising an
                            // error.
                            floatRes = Single.NaN;
                        }
                        setResult((TResult)(object)floatRes, ii);
                        break;
                    case GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry.EntryType.String:
                        string strRes = ibe.BlockValue;
                        setResult((TResult)(object)strRes, ii);
                        break;
                    default:
                        // An unrecognized entry type only logs; nothing is set and no exception
                        // reaches the constructor, so the key still counts as handled there.
                        Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "Unknown info block entry type. Block name: " + ibe.BlockName);
                        break;
                }
            };
        }

        /// <summary>
        /// Reads GPS time and date, IMU pitch, roll, yaw, yaw reference and GPS event id from the
        /// image's XMP block. Each read has its own try, so an absent field only logs a line and
        /// keeps its default while the others are still read; the finally block assigns all fields
        /// even if building the XmpHelper itself fails.
        /// </summary>
        private static void ParseXmp(global::GARTARO.C1.Common.ImageCore.ImageCoreImage ici, ImageInfo ii)
        {
            // Defaults used when a field cannot be read: DateTime.MinValue converted to UTC for
            // time and date, empty strings, FlightAngle.Empty and an id of 0.
            DateTime time = DateTime.MinValue.ToUniversalTime();
            string timescale = "";
            DateTime date = DateTime.MinValue.ToUniversalTime();
            FlightAngle pitch = FlightAngle.Empty;
            FlightAngle roll = FlightAngle.Empty;
            FlightAngle yaw = FlightAngle.Empty;
            string yawRef = String.Empty;
            ulong gpsId = 0;
            try
            {
                var xmp = new XmpHelper(ImgCore.ImgCoreDll.IC_GetXMPBlock(ici.Handle));

                // The timescale comes back through the out parameter of the same call that returns
                // the time.
                try{time = xmp.GpsTime(out timescale);}
                catch (Exception) { Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "No GPS Time Stamp in file.");}

                try { date = xmp.GpsDate(); }
                catch (Exception) { Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "No GPS Date Stamp in file."); }

                try { pitch = xmp.ImuPitch(); }
                catch (Exception) { Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "No IMU Pitch angle in file."); }

                try { roll = xmp.ImuRoll(); }
                catch (Exception) { Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "No IMU Roll angle in file."); }

                try { yaw = xmp.ImuYaw(); }
                catch (Exception) { Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "No IMU Yaw angle in file."); }

                try { yawRef = xmp.ImuYawRef(); }
                catch (Exception) { Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "No IMU Yaw Ref in file."); }

                try { gpsId = xmp.GpsEventId(); }
                catch (Exception) { Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "No GPS Event ID in file."); }
            }
            catch (Exception ex)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading,"Failed to parse XMP data.");
                Log.LogException(Log.TraceLevel.Info, Log.TraceTag.ImageCore, ex, "Exception: ");
            }
            finally
            {
                // The stamp takes year, month and day from the date read and hour through
                // millisecond from the time read, marked as UTC; if only one was found, the other
                // half comes from the MinValue-based default.
                ii.GpsDateTime = new DateTime(date.Year,date.Month,date.Day,time.Hour,time.Minute,time.Second,time.Millisecond, DateTimeKind.Utc);
                ii.GpsTimescale = timescale;
                ii.Pitch = pitch;
                ii.Roll = roll;
                ii.Yaw = yaw;
                ii.YawRef = yawRef;
                ii.GpsId = gpsId;
            }
        }

        /// <summary>
        /// Returns null, after logging, when ici is null or when the metadata block, defaults
        /// block, XMP text or the info block derived from XMP cannot be obtained; otherwise the
        /// constructor, ParseXmp and the final assignments run in that order.
        /// </summary>
        public static ImageInfo Create(global::GARTARO.C1.Common.ImageCore.ImageCoreImage ici, string path)
        {
            // Started before the checks below so reading the capture number from the file at path
            // overlaps with the ImgCore work; the task creates and disposes its own CaptureImage.
            Task<uint> captureNumberTask = Task.Factory.StartNew(() =>
            {
                using (var image = new CaptureImage(path))
                {
                    return image.GetCaptureNumber();
                }
            });
            if (ici == null)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "Create(ImageCoreImage ici) image is NULL! "); 
                return null;
            }

            // Both blocks are read through the HemisphereCoreScripting engine; metadata entries
            // come before defaults when the two are concatenated below.
            var md = ici.ReadInfoBlock(ImgCore.IC_InfoBlockType.IC_InfoBlockType_Metadata, global::GARTARO.C1.Common.ImageCore.ProcessingEngine.HemisphereCoreScripting);
            if (md == null)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "Failed to retrieve metadata info block.");
                return null;
            }
            var dfl = ici.ReadInfoBlock(ImgCore.IC_InfoBlockType.IC_InfoBlockType_Defaults, global::GARTARO.C1.Common.ImageCore.ProcessingEngine.HemisphereCoreScripting);
            if (dfl == null)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "Failed to retrieve defaults info block.");
                return null;
            }
            // The raw XMP text is fetched once here and reused both for the derived info block and
            // for XmpMetadata.
            var xmpBlock = ImgCore.ImgCoreDll.IC_GetXMPBlock(ici.Handle);
            if (String.IsNullOrEmpty(xmpBlock))
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "Failed to retrieve XMP block.");
                return null;
            }
            var xmp = EnumerateMetadataInfoBlockFromXMP(xmpBlock);
            if (xmp == null)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.XMLReading, "Failed to retrieve info block from XMP.");
                return null;
            }
            // ParseXmp sets only the GPS time, timescale, IMU and event-id properties, none of
            // which the Parser table touches, so the two stages fill separate fields.
            var ii = new ImageInfo(md.Concat(dfl),xmp);
            ParseXmp(ici, ii);
            ii.XmpMetadata = xmpBlock;
            // Result blocks until the background read finishes; an exception thrown in the task
            // surfaces here wrapped in an AggregateException.
            ii.CaptureNumber = captureNumberTask.Result;

            return ii;
        }

        /// <summary>
        /// Converts XMP text into ImgCore's info-block text with the native call, then splits it
        /// into entries with ImageCoreImage.EnumerateInfoBlock; returns null for empty input or an
        /// empty conversion result so callers can test for null.
        /// </summary>
        public static IEnumerable<GARTARO.C1.Common.ImageCore.ImageCoreImage.InfoBlockEntry> EnumerateMetadataInfoBlockFromXMP(string xmpContents)
        {
            if (String.IsNullOrEmpty(xmpContents))
                return null;

            string infoBlock = ImgCore.ImgCoreDll.IC_GetInfoBlockFromXMP(xmpContents);
            if (String.IsNullOrEmpty(infoBlock))
                return null;

            return GARTARO.C1.Common.ImageCore.ImageCoreImage.EnumerateInfoBlock(infoBlock);
        }
    }
}
