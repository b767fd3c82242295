using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// A latitude or longitude in signed decimal degrees (north and east positive).
    /// </summary>
    public struct GeoAngle : IEquatable<GeoAngle>
    {
        public enum Format
        {
            /// <summary>Engine/XMP text: "DDD,MM.mmmmH" or "DDD,MM,SS.sH" with H one of N, S, E, W.</summary>
            IC,
            /// <summary>Log text: signed decimal degrees with 8 decimals.</summary>
            LOG
        }

        static readonly Regex IcPattern = new Regex(@"^\s*(\d+(?:\.\d+)?)(?:,(\d+(?:\.\d+)?))?(?:,(\d+(?:\.\d+)?))?\s*([NSEW])\s*$", RegexOptions.IgnoreCase);

        public GeoAngle(double degrees) { Degrees = degrees; }

        public double Degrees { get; }

        public double ToDouble() => Degrees;

        public static GeoAngle FromString(string text, Format format)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            if (format == Format.LOG)
                return new GeoAngle(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
            var m = IcPattern.Match(text);
            if (!m.Success) throw new FormatException($"Not a geo angle: '{text}'");
            double Part(int i) => m.Groups[i].Success ? double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture) : 0;
            var value = Part(1) + Part(2) / 60 + Part(3) / 3600;
            var hemisphere = char.ToUpperInvariant(m.Groups[4].Value[0]);
            return new GeoAngle(hemisphere == 'S' || hemisphere == 'W' ? -value : value);
        }

        /// <summary>
        /// IC text of a latitude; a longitude needs ToString(Format.IC, true).
        /// </summary>
        public string ToString(Format format) => ToString(format, false);

        public string ToString(Format format, bool isLongitude)
        {
            if (format == Format.LOG) return Degrees.ToString("0.00000000", CultureInfo.InvariantCulture);
            var abs = Math.Abs(Degrees);
            var deg = Math.Floor(abs);
            var hemisphere = isLongitude ? (Degrees < 0 ? 'W' : 'E') : (Degrees < 0 ? 'S' : 'N');
            return string.Format(CultureInfo.InvariantCulture, "{0},{1:0.000000}{2}", deg, (abs - deg) * 60, hemisphere);
        }

        public override string ToString() => ToString(Format.LOG);

        public bool Equals(GeoAngle other) => Degrees.Equals(other.Degrees);

        public override bool Equals(object obj) => obj is GeoAngle other && Equals(other);

        public override int GetHashCode() => Degrees.GetHashCode();
    }

    /// <summary>
    /// An attitude angle (pitch, roll or yaw) in degrees; Empty when the file carries none.
    /// </summary>
    public struct FlightAngle
    {
        public static readonly FlightAngle Empty = new FlightAngle();

        private readonly double? _degrees;

        public FlightAngle(double degrees) { _degrees = degrees; }

        public bool IsEmpty => !_degrees.HasValue;

        public double Degrees => _degrees ?? 0;

        public override string ToString() => _degrees?.ToString("0.000", CultureInfo.InvariantCulture) ?? string.Empty;
    }
}
