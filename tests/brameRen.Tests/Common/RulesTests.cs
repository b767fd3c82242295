using System;
using System.IO;
using brameRen.Common.Utils;
using Xunit;

namespace brameRen.Tests.Common
{
    public class RulesTests
    {
        [Fact]
        public void GpsTimeFormatsCountTheLeapSeconds()
        {
            DateTimeExtensions.GpsLeapSeconds = 18;
            var utc = new DateTime(2020, 5, 1, 10, 15, 30, 250, DateTimeKind.Utc);

            Assert.Equal("2020-05-01 10:15:30.250", utc.FormattedGpsTime(DateTimeExtensions.GpsTimeFormat.UtcTime));
            // 2020-05-01 is a Friday of GPS week 2103: 5 days + 10:15:48.250 (UTC + 18 s).
            Assert.Equal("2103 468948.250", utc.FormattedGpsTime(DateTimeExtensions.GpsTimeFormat.WeeksAndSeconds));
            Assert.Equal("468948.250", utc.FormattedGpsTime(DateTimeExtensions.GpsTimeFormat.WeekSecondsOnly));
            Assert.Equal(1588328130250000L, DateTimeExtensions.ToUnixMicroseconds(utc));
        }

        [Fact]
        public void GeoAngleReadsEngineTextAndWritesLogText()
        {
            var latitude = GeoAngle.FromString("47,30.6S", GeoAngle.Format.IC);
            var longitude = GeoAngle.FromString("8,15,36E", GeoAngle.Format.IC);

            Assert.Equal(-47.51, latitude.ToDouble(), 9);
            Assert.Equal("8.26000000", longitude.ToString(GeoAngle.Format.LOG));
            Assert.Equal(latitude, GeoAngle.FromString(latitude.ToString(GeoAngle.Format.IC), GeoAngle.Format.IC));
            Assert.Throws<FormatException>(() => GeoAngle.FromString("47.5", GeoAngle.Format.IC));
        }

        [Fact]
        public void ApexShutterSpeedSnapsToTheNearestThirdStop()
        {
            Assert.Equal(Math.Pow(2, -8), Apex.RealShutterSpeed(0.004));
            Assert.Equal(32, Apex.RealShutterSpeed(30));
        }

        [Fact]
        public void MakeUniqPathNumbersFromTheOriginalName()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var path = Path.Combine(dir, "a.jpg");
            Assert.Equal(path, path.MakeUniqPath());

            File.WriteAllText(path, "");
            File.WriteAllText(Path.Combine(dir, "a (1).jpg"), "");
            Assert.Equal(Path.Combine(dir, "a (2).jpg"), path.MakeUniqPath());
        }
    }
}
