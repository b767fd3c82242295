using System;
using System.Globalization;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// GPS and Unix time helpers. GPS time runs ahead of UTC by the leap seconds.
    /// </summary>
    public static partial class DateTimeExtensions
    {
        public enum GpsTimeFormat
        {
            UtcTime,
            WeeksAndSeconds,
            WeekSecondsOnly
        }

        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly DateTime GpsEpoch = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// GPS minus UTC in seconds (18 since the start of 2017); settable from the preferences.
        /// </summary>
        public static ushort GpsLeapSeconds { get; set; } = 18;

        /// <summary>
        /// The GPS date last set through the flight-management link (UTC); MinValue until then.
        /// </summary>
        public static DateTime GpsDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// UtcTime: "yyyy-MM-dd HH:mm:ss.fff"; WeeksAndSeconds: "week seconds"; WeekSecondsOnly: seconds of the GPS week.
        /// </summary>
        public static string FormattedGpsTime(this DateTime utc, GpsTimeFormat format)
        {
            if (format == GpsTimeFormat.UtcTime)
                return utc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            var sinceEpoch = ToUtc(utc) - GpsEpoch + TimeSpan.FromSeconds(GpsLeapSeconds);
            var week = (long)Math.Floor(sinceEpoch.TotalDays / 7);
            var seconds = (sinceEpoch - TimeSpan.FromDays(week * 7)).TotalSeconds;
            var secondsText = seconds.ToString("0.000", CultureInfo.InvariantCulture);
            return format == GpsTimeFormat.WeekSecondsOnly ? secondsText : week.ToString(CultureInfo.InvariantCulture) + " " + secondsText;
        }

        public static long ToUnixMicroseconds(DateTime time) => (ToUtc(time) - UnixEpoch).Ticks / 10;

        private static DateTime ToUtc(DateTime time) => time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
    }
}
