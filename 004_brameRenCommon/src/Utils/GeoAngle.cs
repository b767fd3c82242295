using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// A latitude or longitude in signed decimal degrees (north and east positive).
    /// </summary>
    public struct GeoAngle
    {
        public enum Format
        {
            /// <summary>Engine/XMP text: "DDD,MM.mmmmH" or "DDD,MM,SS.sH" with H one of N, S, E, W.</summary>
            IC,
            /// <summary>Log text: signed decimal degrees with 8 decimals.</summary>
            LOG
        }

        static readonly Regex IcPattern = new Regex(@"^\s*(\d+(?:\.\d+)?)(?:,(\d+(?:\.\d+)?))?(?:,(\d+(?:\.\d+)?))?\s*([NSEW])\s*$", RegexOptions.IgnoreCase);

        private readonly double _degrees;
        private readonly bool _isLongitude;

        private GeoAngle(double degrees, bool isLongitude)
        {
            _degrees = degrees;
            _isLongitude = isLongitude;
        }

        public double ToDouble() => _degrees;

        public static GeoAngle FromString(string text, Format format)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            if (format == Format.LOG)
                return new GeoAngle(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), false);
            var m = IcPattern.Match(text);
            if (!m.Success) throw new FormatException($"Not a geo angle: '{text}'");
            double Part(int i) => m.Groups[i].Success ? double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture) : 0;
            var value = Part(1) + Part(2) / 60 + Part(3) / 3600;
            var hemisphere = char.ToUpperInvariant(m.Groups[4].Value[0]);
            return new GeoAngle(hemisphere == 'S' || hemisphere == 'W' ? -value : value, hemisphere == 'E' || hemisphere == 'W');
        }

        /// <summary>
        /// IC text keeps the hemisphere kind the angle was read with (a LOG value counts as a latitude).
        /// </summary>
        public string ToString(Format format)
        {
            if (format == Format.LOG) return _degrees.ToString("0.00000000", CultureInfo.InvariantCulture);
            var abs = Math.Abs(_degrees);
            var deg = Math.Floor(abs);
            var hemisphere = _isLongitude ? (_degrees < 0 ? 'W' : 'E') : (_degrees < 0 ? 'S' : 'N');
            return string.Format(CultureInfo.InvariantCulture, "{0},{1:0.000000}{2}", deg, (abs - deg) * 60, hemisphere);
        }

        public override string ToString() => ToString(Format.LOG);
    }

    /// <summary>
    /// An attitude angle (pitch, roll or yaw) in degrees; Empty (no text) when the file carries none.
    /// </summary>
    public struct FlightAngle
    {
        public static readonly FlightAngle Empty = new FlightAngle();

        private readonly double? _degrees;

        public FlightAngle(double degrees) { _degrees = degrees; }

        public override string ToString() => _degrees?.ToString("0.000", CultureInfo.InvariantCulture) ?? string.Empty;
    }
}
