using System;
using System.ComponentModel;
using System.Globalization;
using brameRen.Common.ImageCore;
using brameRen.Common.Utils;
using GARTARO.C1.Common.ImageCore;

namespace brameRen.Common.Capturing
{
    /// <summary>
    /// The capture metadata of one image file, read from its ImageInfo or copied from another
    /// image's properties.
    /// </summary>
    public class CaptureImageProperties : ICaptureImageProperties
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string CameraSerial { get; set; }
        public string Iso { get; set; }
        public string Aperture { get; set; }
        public string ShutterSpeed { get; set; }
        public string FocalLength { get; set; }
        public GeoAngle Latitude { get; set; }
        public GeoAngle Longitude { get; set; }
        public string Altitude { get; set; }
        public FlightAngle Pitch { get; set; }
        public FlightAngle Roll { get; set; }
        public FlightAngle Yaw { get; set; }
        public string YawRef { get; set; }
        public ulong GpsId { get; set; }
        public string GpsTimescale { get; set; }
        public DateTime GpsDateTime { get; set; }
        public DateTime CameraTime { get; set; }
        public string FmcMode { get; set; } = string.Empty;
        public string FmcGsd { get; set; } = string.Empty;
        public string FmcGroundSpeed { get; set; } = string.Empty;
        public string XmpMetadata { get; set; }
        public FilteredFileTypes FileType { get; set; }
        public GpsImageId GpsImageId => new GpsImageId(GpsId, GpsDateTime);
        // uint.MaxValue marks a value the file does not carry.
        public uint LineNumber { get; set; } = uint.MaxValue;
        public uint NumberInLine { get; set; } = uint.MaxValue;
        public uint CaptureNumber { get; set; }
        public float Rotation { get; set; }

        internal static CaptureImageProperties CreateFromImageInfo(ImageInfo info)
        {
            var c = CultureInfo.InvariantCulture;
            return new CaptureImageProperties
            {
                CameraSerial = info.CameraSerial,
                Iso = info.Iso.ToString(c),
                Aperture = info.Aperture.ToString(c),
                // Exposure time in seconds; fractions as "1/N", the form the EXIF log splits.
                ShutterSpeed = info.ShutterSpeed > 0 && info.ShutterSpeed < 1 ? "1/" + Math.Round(1 / info.ShutterSpeed).ToString(c) : info.ShutterSpeed.ToString(c),
                FocalLength = info.FocalLength.ToString(c),
                Latitude = info.Latitude,
                Longitude = info.Longitude,
                Altitude = info.Altitude,
                Pitch = info.Pitch,
                Roll = info.Roll,
                Yaw = info.Yaw,
                YawRef = info.YawRef,
                GpsId = info.GpsId,
                GpsTimescale = info.GpsTimescale,
                GpsDateTime = info.GpsDateTime,
                CameraTime = DateTime.TryParse(info.ExposureDate, c, DateTimeStyles.None, out var time) ? time : DateTime.MinValue,
                XmpMetadata = info.XmpMetadata,
                FileType = info.FileType,
                CaptureNumber = info.CaptureNumber,
                Rotation = info.Rotation
            };
        }

        /// <summary>
        /// A copy of source (empty properties for null) with the changes made by modify.
        /// </summary>
        public static CaptureImageProperties CreateFromCaptureImageProperties(ICaptureImageProperties source, Action<CaptureImageProperties> modify)
        {
            var copy = source == null ? new CaptureImageProperties() : new CaptureImageProperties
            {
                CameraSerial = source.CameraSerial, Iso = source.Iso, Aperture = source.Aperture, ShutterSpeed = source.ShutterSpeed,
                FocalLength = source.FocalLength, Latitude = source.Latitude, Longitude = source.Longitude, Altitude = source.Altitude,
                Pitch = source.Pitch, Roll = source.Roll, Yaw = source.Yaw, YawRef = source.YawRef, GpsId = source.GpsId,
                GpsTimescale = source.GpsTimescale, GpsDateTime = source.GpsDateTime, CameraTime = source.CameraTime,
                FmcMode = source.FmcMode, FmcGsd = source.FmcGsd, FmcGroundSpeed = source.FmcGroundSpeed, XmpMetadata = source.XmpMetadata,
                FileType = source.FileType, LineNumber = source.LineNumber, NumberInLine = source.NumberInLine,
                CaptureNumber = source.CaptureNumber, Rotation = source.Rotation
            };
            modify?.Invoke(copy);
            return copy;
        }
    }
}
