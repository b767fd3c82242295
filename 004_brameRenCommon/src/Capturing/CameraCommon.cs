/*
 * Base for camera classes: it passes camera events on to subscribers and writes per-image metadata
 * into three logs in the image's folder. The three logs are ExifLog.csv (comma-separated),
 * ExifTabLog.txt with the same columns (tab-separated), and ImageIdLog.txt, which pairs week
 * seconds with the file name. Logging is on by default and can be switched off through
 * IsExifLogEnabled. GetCaptureNumber picks a number for an image from its properties, and Dispose
 * releases the logs.
 */
namespace brameRen.Common.Capturing
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Common.DataLogging;
    using Common.Utils;
    using static Utils.GeoAngle.Format;
    using static Utils.DateTimeExtensions;

    internal class CameraCommon : NotifyPropertyDataChangedImpl<decimal>, IDisposable
    {
        protected void RaiseCameraEvent(IXCamera camera, CameraEventArgs args)
        {
            Events?.Invoke(camera, args);
        }

        public event brameRen.Utils.GenericEvent<IXCamera, CameraEventArgs>.Handler Events;

        protected CameraCommon()
        {
            // The 16 header columns match, in order, the 16 values built in AddFileToExifLog.
            _exifLog = new CsvLog("{0},")
            {
                Header = new[]
                {
                    "Filename",
                    "GPS Event",
                    "GPS Time",
                    "Weeks:Seconds",
                    "Line Number",
                    "Number in Line",
                    "Longitude",
                    "Latitude",
                    "Altitude",
                    "Pitch",
                    "Roll",
                    "Yaw",
                    "Yaw Type",
                    "ISO",
                    "Aperture",
                    "Shutter Speed 1/#",
                }
            };

            _exifTabLog = new CsvLog("{0}\t")
            {
                Header = new[]
                {
                    "Filename",
                    "GPS Event",
                    "GPS Time",
                    "Weeks:Seconds",
                    "Line Number",
                    "Number in Line",
                    "Longitude",
                    "Latitude",
                    "Altitude",
                    "Pitch",
                    "Roll",
                    "Yaw",
                    "Yaw Type",
                    "ISO",
                    "Aperture",
                    "Shutter Speed 1/#",
                }
            };

            _imageIdLog = new CsvLog("{0}\t")
            {
                Header = new[]
                {
                    "Week Seconds",
                    "Filename",
                }
            };

            // Logging starts enabled. Setting it through the property raises a notification, but
            // no handler can be attached yet.
            IsExifLogEnabled = true;
        }

        public bool IsExifLogEnabled
        {
            get { return _isExifLogEnabled; }
            set
            {
                if (value == _isExifLogEnabled)
                    return;
                _isExifLogEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the line number if the image has that property, otherwise the number in line,
        /// otherwise img.Id. Each property object is disposed once it has been read.
        /// </summary>
        public static uint GetCaptureNumber(global::P1.CaptureCore.ICaptureObject img)
        {
            uint id;
            using (var pt = img.GetProperty((uint) CameraManager.EnumObjectPropertyId.IMAGE_LINE_NUMBER))
            {
                if (pt == null)
                {
                    using (var p1 = img.GetProperty((uint)CameraManager.EnumObjectPropertyId.IMAGE_NUMBER_IN_LINE))
                        id = p1 != null ? p1.GetValueUInt32() : img.Id;
                }
                else
                {
                    id = pt.GetValueUInt32();
                }
            }
            return id;
        }

        /// <summary>
        /// Does nothing when logging is off or path is null. The log paths are reset on every call
        /// to the image's own folder, so images in different folders go to separate log files. Any
        /// exception is logged with the file name and not rethrown.
        /// </summary>
        protected void AddFileToExifLog(string path, ICaptureImageProperties prop)
        {
            if (!IsExifLogEnabled || path == null)
                return;
            try
            {
                _exifLog.Path = Path.Combine(Path.GetDirectoryName(path), "ExifLog.csv");
                _exifTabLog.Path = Path.Combine(Path.GetDirectoryName(path), "ExifTabLog.txt");
                _imageIdLog.Path = Path.Combine(Path.GetDirectoryName(path), "ImageIdLog.txt");

                // "1/500" gives "500"; a value with no slash, such as "2", is kept whole. A null
                // ShutterSpeed throws here, and the catch below then skips all three log lines.
                var shutterSpeedDenominator = prop.ShutterSpeed.Split('/').LastOrDefault();

                var logData = new[]
                {
                    Path.GetFileName(path),
                    prop.GpsId.ToString(),
                    prop.GpsDateTime.FormattedGpsTime(DateTimeExtensions.GpsTimeFormat.UtcTime),
                    prop.GpsDateTime.FormattedGpsTime(DateTimeExtensions.GpsTimeFormat.WeeksAndSeconds),
                    prop.LineNumber != uint.MaxValue ? prop.LineNumber.ToString(CultureInfo.InvariantCulture) : "XXXX",
                    prop.NumberInLine != uint.MaxValue
                        ? prop.NumberInLine.ToString(CultureInfo.InvariantCulture)
                        : "XXXX",
                    prop.Longitude.ToString(LOG),
                    prop.Latitude.ToString(LOG),
                    prop.Altitude,
                    prop.Pitch.ToString(),
                    prop.Roll.ToString(),
                    prop.Yaw.ToString(),
                    prop.YawRef,
                    prop.Iso,
                    prop.Aperture,
                    shutterSpeedDenominator
                };

                _exifLog.AddLine(logData);
                _exifTabLog.AddLine(logData);
                // This log gets a two-column line: week seconds and file name.
                _imageIdLog.AddLine(new[] { prop.GpsDateTime.FormattedGpsTime(DateTimeExtensions.GpsTimeFormat.WeekSecondsOnly), Path.GetFileName(path) });
            }
            catch (Exception e)
            {
                GARTARO.C1.Framework.Log.LogException(GARTARO.C1.Framework.Log.TraceLevel.Error, GARTARO.C1.Framework.Log.TraceTag.System, e, "Failed to log exif data for " + Path.GetFileName(path));
            }
        }

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            // The three logs are released only when disposing is true.
            if (disposing)
            {
                _exifLog?.Dispose();
                _exifTabLog?.Dispose();
                _imageIdLog?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly CsvLog _exifLog;
        private readonly CsvLog _exifTabLog;
        private readonly CsvLog _imageIdLog;
        private bool _isExifLogEnabled;
        #endregion
    }
}
