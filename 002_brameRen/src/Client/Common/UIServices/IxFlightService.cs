using System;
using Caliburn.Micro;
using brameRen.Common.Contracts;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using brameRen.WebProtocol;

namespace brameRen.Client.Common.UIServices
{
    /// <summary>
    /// The flight-management peer's deviation setup as the screens see it: published as Client when
    /// the peer sends FlightDeviationSetup, cleared when the peer goes. Changes reach the UI thread.
    /// </summary>
    public class IxFlightService : PropertyChangedBase, IiXFlightService
    {
        private IWebProtocol _followed;
        private IFlightDeviationSetup _client;

        public IxFlightService(IAppCore appCore)
        {
            if (appCore == null) return;
            WeakEventHandler.PropertyChanged(appCore, this, (core, @this, e) =>
            {
                if (e.PropertyName == nameof(core.IxFlightClient)) @this.Follow(core.IxFlightClient);
            });
            Follow(appCore.IxFlightClient);
        }

        public IFlightDeviationSetup Client
        {
            get => _client;
            private set => Set(ref _client, value);
        }

        private void Follow(IWebProtocol protocol)
        {
            if (ReferenceEquals(protocol, _followed)) return;
            _followed = protocol;
            var navigationData = new FlightNavigationData();
            Execute.BeginOnUIThread(() => Client = null);
            if (protocol == null) return;
            protocol.RegisterForMessage<IxFlightService, IxFlightProtocol.FlightDeviationSetup>(this, (@this, setup) =>
                Execute.BeginOnUIThread(() =>
                {
                    if (ReferenceEquals(@this._followed, protocol)) @this.Client = new FlightDeviationSetup(setup, navigationData = new FlightNavigationData());
                }));
            protocol.RegisterForMessage<IxFlightService, IxFlightProtocol.NavigationData>(this, (@this, data) =>
                Execute.BeginOnUIThread(() => navigationData.Update(data)));
        }
    }

    public class FlightDeviationSetup : IFlightDeviationSetup
    {
        public FlightDeviationSetup(IxFlightProtocol.FlightDeviationSetup setup, IFlightNavigationData navigationData)
        {
            LedCount = setup.LedCount;
            DistanceUnits = setup.DistanceUnits;
            ProjectName = setup.ProjectName;
            AllowedHorizontalDeviation = setup.AllowedHorizontalDeviation;
            NavigationData = navigationData;
        }

        public uint LedCount { get; }
        public DistanceUnits DistanceUnits { get; }
        public string ProjectName { get; }
        public uint AllowedHorizontalDeviation { get; }
        public IFlightNavigationData NavigationData { get; }
    }

    /// <summary>
    /// The last navigation data received; each value raises a change only when it differs.
    /// </summary>
    public class FlightNavigationData : PropertyChangedBase, IFlightNavigationData
    {
        private uint? _lineNumber, _lineGroundTrack, _aircraftGroundSpeed, _aircraftGroundTrack;
        private int? _aircraftDeviation, _lineAltitude;
        private TimeSpan? _timeToStartPass, _timeToEndPass;

        public uint? LineNumber { get => _lineNumber; private set => Set(ref _lineNumber, value); }
        public uint? LineGroundTrack { get => _lineGroundTrack; private set => Set(ref _lineGroundTrack, value); }
        public uint? AircraftGroundSpeed { get => _aircraftGroundSpeed; private set => Set(ref _aircraftGroundSpeed, value); }
        public uint? AircraftGroundTrack { get => _aircraftGroundTrack; private set => Set(ref _aircraftGroundTrack, value); }
        public int? AircraftDeviation { get => _aircraftDeviation; private set => Set(ref _aircraftDeviation, value); }
        public int? LineAltitude { get => _lineAltitude; private set => Set(ref _lineAltitude, value); }
        public TimeSpan? TimeToStartPass { get => _timeToStartPass; private set => Set(ref _timeToStartPass, value); }
        public TimeSpan? TimeToEndPass { get => _timeToEndPass; private set => Set(ref _timeToEndPass, value); }

        public void Update(IxFlightProtocol.NavigationData data)
        {
            LineNumber = data.LineNumber;
            LineGroundTrack = data.LineGroundTrack;
            AircraftGroundSpeed = data.AircraftGroundSpeed;
            AircraftGroundTrack = data.AircraftGroundTrack;
            AircraftDeviation = data.AircraftDeviation;
            LineAltitude = data.LineAltitude;
            TimeToStartPass = data.TimeToStartPass;
            TimeToEndPass = data.TimeToEndPass;
        }
    }
}
