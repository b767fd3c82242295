using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Reads capture fields from an XMP packet. A field is found by its local name, as an attribute
    /// or as an element, in any namespace. Getters throw when the field is missing or malformed.
    /// Fields: GPSTimeStamp ("HH:mm:ss[.fff]" or ISO date-time), GpsTimescale, GPSDateStamp
    /// ("yyyy:MM:dd"; else the date of an ISO GPSTimeStamp), ImuPitch, ImuRoll, ImuYaw, ImuYawRef,
    /// GpsEventId, SystemSerialNumber, UnitNumber, HasMetricCalibrations.
    /// </summary>
    public class XmpHelper
    {
        private readonly XDocument _doc;

        public XmpHelper(string xmp)
        {
            _doc = string.IsNullOrWhiteSpace(xmp) ? new XDocument() : XDocument.Parse(xmp);
        }

        private string Field(string localName)
        {
            foreach (var element in _doc.Descendants())
            {
                var attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == localName);
                if (attribute != null) return attribute.Value;
                if (element.Name.LocalName == localName) return element.Value.Trim();
            }
            return null;
        }

        private string Required(string localName) => Field(localName) ?? throw new FormatException($"XMP field {localName} is missing.");

        public DateTime GpsTime(out string timescale)
        {
            var text = Required("GPSTimeStamp");
            timescale = Field("GpsTimescale") ?? "UTC";
            var formats = new[] { "HH:mm:ss", "HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy-MM-ddTHH:mm:ssK" };
            return DateTime.ParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public DateTime GpsDate()
        {
            var text = Field("GPSDateStamp") ?? Required("GPSTimeStamp");
            return DateTime.ParseExact(text.Length > 10 ? text.Substring(0, 10) : text, new[] { "yyyy:MM:dd", "yyyy-MM-dd" },
                CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public FlightAngle ImuPitch() => Angle("ImuPitch");

        public FlightAngle ImuRoll() => Angle("ImuRoll");

        public FlightAngle ImuYaw() => Angle("ImuYaw");

        public string ImuYawRef() => Required("ImuYawRef");

        public ulong GpsEventId() => ulong.Parse(Required("GpsEventId"), CultureInfo.InvariantCulture);

        public string SystemSerialNumber() => Field("SystemSerialNumber") ?? string.Empty;

        /// <summary>
        /// The file carries the metric calibration of a multi-head system.
        /// </summary>
        public bool HasMetricCalibrations => bool.TryParse(Field("HasMetricCalibrations"), out var has) && has;

        /// <summary>
        /// Head number of a multi-head capture (1 or 2); 0 when absent.
        /// </summary>
        public int UnitNumber() => int.TryParse(Field("UnitNumber"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;

        private FlightAngle Angle(string name) => new FlightAngle(double.Parse(Required(name), NumberStyles.Float, CultureInfo.InvariantCulture));
    }
}
