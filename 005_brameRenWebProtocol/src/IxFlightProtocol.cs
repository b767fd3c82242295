using System;
using brameRen.Common.Contracts;

namespace brameRen.WebProtocol
{
    /// <summary>
    /// IXFlight message catalogue. The id values are this project's own choice (the peer's
    /// specification is not at hand); the framing is described on WebProtocol.
    /// </summary>
    public static class IxFlightProtocol
    {
        public enum IxFlightMessageId
        {
            FlightDeviationSetup = 1,
            NavigationData = 2,
            TakenImageData = 3,
            IoControlStatusRequest = 4,
            IoControlStatusResponse = 5,
            IoControlCommandRequest = 6,
            IoControlCommandResponse = 7,
            ProtocolError = 8,
            GpsDateTimeSetup = 9,
            SavedImageData = 10
        }

        public enum ProtocolErrorCode
        {
            Malformed = 1,
            NotImplemented = 2
        }

        /// <summary>MessageType and Id of the refused message, -1 where unknown.</summary>
        public class ProtocolError
        {
            public ProtocolErrorCode Code;
            public int MessageType;
            public int Id;
        }

        /// <summary>Flight-plan data for the next exposure.</summary>
        public class TakenImageData
        {
            public uint LineNumber;
            public uint NumberInLine;
            public ulong GpsEventId;
            public long UtcMicroSeconds;
        }

        public class SavedImageData
        {
            public string ImageName;
            public ulong GpsEventId;
            public long UtcMicroSeconds;
            public double Longitude;
            public double Latitude;
        }

        /// <summary>GPS date and time as microseconds since 1970-01-01, and the GPS-UTC leap seconds.</summary>
        public class GpsDateTimeSetup
        {
            public long UtcMicroSeconds;
            public ushort LeapSeconds;
        }

        public class FlightDeviationSetup
        {
            public uint LedCount;
            public DistanceUnits DistanceUnits;
            public string ProjectName;
            public uint AllowedHorizontalDeviation;
        }

        /// <summary>Null values mean "not available".</summary>
        public class NavigationData
        {
            public uint? LineNumber;
            public uint? LineGroundTrack;
            public uint? AircraftGroundSpeed;
            public uint? AircraftGroundTrack;
            public int? AircraftDeviation;
            public int? LineAltitude;
            public TimeSpan? TimeToStartPass;
            public TimeSpan? TimeToEndPass;
        }

        // No caller reads or writes IoControl contents yet.
        public class IoControlStatusRequest { }
        public class IoControlStatusResponse { }
        public class IoControlCommandRequest { }
        public class IoControlCommandResponse { }
    }
}
