using System;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Identifies the capture event of an image: the GPS event id and the GPS time. Two images
    /// from one event (e.g. the heads of a multi-head system) are near to each other.
    /// </summary>
    public struct GpsImageId : IComparable<GpsImageId>
    {
        /// <summary>
        /// Images whose GPS times differ by less than this belong to one event.
        /// </summary>
        public static readonly TimeSpan NearTolerance = TimeSpan.FromMilliseconds(100);

        public GpsImageId(ulong eventId, DateTime gpsTime)
        {
            EventId = eventId;
            GpsTime = gpsTime;
        }

        public ulong EventId { get; }

        public DateTime GpsTime { get; }

        /// <summary>
        /// Same non-zero event id, or (without ids) GPS times within NearTolerance.
        /// </summary>
        public bool IsNearTo(GpsImageId other)
        {
            if (EventId != 0 && other.EventId != 0) return EventId == other.EventId;
            return (GpsTime - other.GpsTime).Duration() < NearTolerance;
        }

        public int CompareTo(GpsImageId other)
        {
            var byTime = GpsTime.CompareTo(other.GpsTime);
            return byTime != 0 ? byTime : EventId.CompareTo(other.EventId);
        }
    }
}
