/*
 * Live flight navigation values that raise change notifications; each value is nullable, so any of
 * them may be absent.
 */
using System;
using System.ComponentModel;

namespace brameRen.Common.Contracts
{
    public interface IFlightNavigationData : INotifyPropertyChanged
    {
        uint? LineNumber { get; }
        uint? LineGroundTrack { get; }
        uint? AircraftGroundSpeed { get; }
        uint? AircraftGroundTrack { get; }
        /// <summary>
        /// Signed, unlike the track and speed values, so it can go negative.
        /// </summary>
        int? AircraftDeviation { get; } 
        int? LineAltitude { get; }
        TimeSpan? TimeToStartPass { get; }
        TimeSpan? TimeToEndPass { get; }
    }
}
