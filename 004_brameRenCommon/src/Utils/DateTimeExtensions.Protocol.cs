using brameRen.WebProtocol;

namespace brameRen.Common.Utils
{
    public static partial class DateTimeExtensions
    {
        /// <summary>
        /// Takes the GPS date and the leap seconds sent by the flight-management peer.
        /// </summary>
        public static void UpdateGpsDateTime(IxFlightProtocol.GpsDateTimeSetup data)
        {
            GpsDate = UnixEpoch.AddTicks(data.UtcMicroSeconds * 10).Date;
            GpsLeapSeconds = data.LeapSeconds;
        }
    }
}
