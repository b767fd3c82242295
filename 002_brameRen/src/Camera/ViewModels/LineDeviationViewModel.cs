/*
 * Drives a lateral deviation indicator made of two equal rows of LEDs, whose count and colours
 * come from the current flight client. It also shows the ground track, the signed deviation, the
 * allowed maximum and the distance units. The constructor subscribes to the flight service's
 * Client changes and then registers the current client at once. Each registration rebuilds both
 * rows and subscribes to that client's navigation data. Deviation updates light a run of LEDs in
 * the right row for negative values or in the left row for positive ones, scaled so that the
 * allowed maximum fills a whole row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using brameRen.Common;
using brameRen.Common.Contracts;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.ViewModel.Services;
using LogoFX.Core;
using Screen = Caliburn.Micro.Screen;

namespace brameRen.Camera.ViewModels
{
    public sealed class LineDeviationViewModel : Screen
    {
        private readonly ObservableCollection<LineDeviationLedViewModel> _leftLeds = new ObservableCollection<LineDeviationLedViewModel>();

        private readonly ObservableCollection<LineDeviationLedViewModel> _rightLeds = new ObservableCollection<LineDeviationLedViewModel>();

        private readonly IViewModelCreatorService _viewModelCreatorService;

        /// <summary>
        /// Starts at the same value that RegisterNewClient restores when there is no client.
        /// </summary>
        private uint? _currentTrack = 360;

        private int? _currentDeviation;

        private uint _maximumAllowedDeviation;

        private DistanceUnits _distanceUnits;        

        public LineDeviationViewModel(IiXFlightService flightService, IAppCore appCore, IViewModelCreatorService viewModelCreatorService)
        {   
            _viewModelCreatorService = viewModelCreatorService;
            WeakEventHandler.PropertyChanged(flightService, this, (service, model, args) =>
            {
                if (args.PropertyName != nameof(IiXFlightService.Client))
                {
                    return;
                }

                model.RegisterNewClient(service.Client);
            });
            // Registering here covers a client that already exists before any Client change
            // notification arrives.
            RegisterNewClient(flightService.Client);
        }

        public uint? CurrentTrack
        {
            get
            {
                return _currentTrack;
            }
            private set
            {
                Set(ref _currentTrack, value);
            }
        }

        public int? CurrentDeviation
        {
            get { return _currentDeviation; }
            private set
            {
                // Set returns true only when the value changed, so the two derived flags are
                // re-announced just on real changes.
                if (Set(ref _currentDeviation, value))
                {
                    NotifyOfPropertyChange(() => IsNegativeDeviation);
                    NotifyOfPropertyChange(() => IsPositiveDeviation);
                }
            }
        }

        /// <summary>
        /// This is a lifted comparison: with a null deviation both this and IsPositiveDeviation are
        /// false, and with zero both are false as well.
        /// </summary>
        public bool IsNegativeDeviation => CurrentDeviation < 0;

        public bool IsPositiveDeviation => CurrentDeviation > 0;

        public uint MaximumAllowedDeviation
        {
            get { return _maximumAllowedDeviation; }
            private set
            {
                Set(ref _maximumAllowedDeviation, value);
            }
        }

        public DistanceUnits DistanceUnits
        {
            get { return _distanceUnits; }
            private set
            {
                Set(ref _distanceUnits, value);
            }
        }

        public IEnumerable<LineDeviationLedViewModel> LeftLeds => _leftLeds;

        public IEnumerable<LineDeviationLedViewModel> RightLeds => _rightLeds;

        /// <summary>
        /// The flag only chooses the LED's Context string, "Green" for true and "Yellow" otherwise;
        /// the caller decides which positions get which.
        /// </summary>
        private LineDeviationLedViewModel CreateDeviationLed(bool green)
        {
            var led = _viewModelCreatorService.CreateViewModel<LineDeviationLedViewModel>();
            led.Context = green ? "Green" : "Yellow";
            return led;
        }

        private void RegisterNewClient(IFlightDeviationSetup serviceClient)
        {
            // Both rows are emptied first, so a null client or a zero LED count leaves no LEDs at
            // all.
            _leftLeds.Clear();
            _rightLeds.Clear();
            if (serviceClient == null)
            {
                CurrentTrack = 360;
                CurrentDeviation = 0;
                DistanceUnits = DistanceUnits.Miles;
                return;
            }

            // Each row gets half the reported LEDs by integer division, so 9 gives 4 per side. A
            // count of 0 or 1 returns below without updating the maximum or the units, and without
            // subscribing to navigation data.
            var ledCount = serviceClient.LedCount / 2;
            if (0 == ledCount)
            {
                return;
            }
            // With ledCount 4, greenToYellow is 2, so the left row is Yellow, Yellow, Green, Green
            // and the right row is Green, Green, Yellow, Yellow: green sits at the left row's high
            // indexes and the right row's low indexes.
            var greenToYellow = ledCount / 2;
            Enumerable.Range(0, (int)ledCount).Select(i => CreateDeviationLed(i >= greenToYellow)).ForEach(
                model => _leftLeds.Add(model));
            Enumerable.Range(0, (int)ledCount).Select(i => CreateDeviationLed(i < greenToYellow)).ForEach(
                model => _rightLeds.Add(model));

            MaximumAllowedDeviation = serviceClient.AllowedHorizontalDeviation;

            DistanceUnits = serviceClient.DistanceUnits;

            // The handler captures ledCount from this registration, so the scale used for
            // deviation matches the rows built above.
            WeakEventHandler.PropertyChanged(serviceClient.NavigationData, this, (navigationData, model, args) =>
            {
                switch (args.PropertyName)
                {
                    case nameof(IFlightNavigationData.AircraftGroundTrack):
                        model.CurrentTrack = navigationData.AircraftGroundTrack;
                        break;
                    case nameof(IFlightNavigationData.AircraftDeviation):
                        model.CurrentDeviation = navigationData.AircraftDeviation;

                        // Every light is cleared first.
                        model._leftLeds.ForEach(m => m.IsSelected = false);
                        model._rightLeds.ForEach(m => m.IsSelected = false);

                        // Returning exits the handler with every LED off.
                        if (!model.CurrentDeviation.HasValue)
                        {
                            return;
                        }
                        // The deviation is negated, so negative values light the right row and
                        // positive ones the left. Math.Round's default rounds halves to even, so
                        // 0.5 gives 0 and nothing lights. For example, deviation 75 with ledCount
                        // 4 and maximum 100 gives round(-3) = -3.
                        var selectedIndex = (int)Math.Round((double) (-model.CurrentDeviation.Value)*ledCount/
                                                            model.MaximumAllowedDeviation);
                        if (selectedIndex > 0)
                        {
                            // Clamps to the row length, so any larger deviation lights the whole
                            // right row.
                            if (selectedIndex >= model._rightLeds.Count)
                            {
                                selectedIndex = model._rightLeds.Count;
                            }
                            model._leftLeds.ForEach(m => m.IsSelected = false);
                            // The right row fills outward from the centre: index 2 lights right
                            // 0..1, mirroring the left row.
                            model._rightLeds.ForEach((m, i) => m.IsSelected = (i < selectedIndex));
                        }
                        else if (selectedIndex < 0)
                        {
                            // Turns the negative count into a start index counted back from the
                            // left row's end. With 4 LEDs, -3 gives 1, lighting indexes 1 to 3;
                            // -10 clamps to 0 and lights all four.
                            selectedIndex = model._leftLeds.Count + selectedIndex;
                            if (selectedIndex < 0)
                            {
                                selectedIndex = 0;
                            }
                            model._rightLeds.ForEach(m => m.IsSelected = false);
                            model._leftLeds.ForEach((m, i) => m.IsSelected = (i >= selectedIndex));
                        }
                        break;
                }
            });
        }        
    }
}
