/*
 * Mirrors the app core's cameras as camera view models and keeps one of them as the active camera,
 * activating it and deactivating the one it replaces. A wrapping collection builds a
 * CameraDataViewModel for each source camera, and its change events close removed items and pick
 * the initial active camera. After initialization, changes to the selection service's
 * SelectedCamera switch the active camera by matching each model's Id to the selected object's
 * hash code, and that subscription ends when the screen closes. The processing data screen is
 * created on first use and activated with this screen.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.Interfaces;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Client.Common.ViewModels;
using brameRen.Common;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Model;
using brameRen.Common.Processing;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Client.Mvvm.ViewModel.Services;
using LogoFX.Core;
using GARTARO.C1.Framework;

namespace brameRen.Camera.ViewModels
{
    public class CaptureDataViewModel : Screen
    {
        private readonly IAppCore _appCore;
        private readonly IViewModelCreatorService _viewModelCreatorService;
        /// <summary>
        /// Resolved from the UI services context rather than injected, and read by both change
        /// handlers.
        /// </summary>
        private readonly ISelectionSynchService _selectionSynchService;

        private IEnumerable _cameras;
        private CameraDataViewModel _activeCamera;
        private IScreen _processingDataViewModel;
        private string _formattedContext;

        public CaptureDataViewModel(IAppCore appCore, IViewModelCreatorService viewModelCreatorService, IDataService dataService)
        {
            _appCore = appCore;
            _viewModelCreatorService = viewModelCreatorService;
            _selectionSynchService = UIServicesContext.Current.GetService<ISelectionSynchService>();
            // Runs after the selection service is set, because the collection-changed handler
            // reads SelectedCamera if adding the source raises events for existing cameras.
            _cameras = CreateCameras();
        }

        public IEnumerable Cameras => _cameras;

        public CameraDataViewModel ActiveCamera
        {
            get
            {
                return _activeCamera;
            }
            private set
            {
                if (_activeCamera == value)
                {
                    return;
                }
                // Deactivates without closing, so the previous camera can be activated again
                // later; the Try helpers pass over values that are not activatable, including null
                // on first selection or after a failed lookup.
                ScreenExtensions.TryDeactivateAsync(_activeCamera, false);
                _activeCamera = value;
                ScreenExtensions.TryActivateAsync(_activeCamera);
                NotifyOfPropertyChange(() => ActiveCamera);
            }
        }

        /// <summary>
        /// Created on first read and cached; OnActivateAsync reads it, so it exists once this
        /// screen has been activated.
        /// </summary>
        public IScreen ProcessingData => _processingDataViewModel
                                         ?? (_processingDataViewModel = _viewModelCreatorService.CreateViewModel<IProcessingDataViewModel>());

        public string FormattedContext
        {
            get
            {
                return _formattedContext;
            }
            private set
            {
                if (_formattedContext == value)
                {
                    return;
                }
                _formattedContext = value;
                NotifyOfPropertyChange(() => FormattedContext);
            }
        }

        private IEnumerable CreateCameras()
        {
            // Each item the app core supplies is cast to ICameraData through
            // ICameraPropertyProvider and wrapped in a CameraData model and a CameraDataViewModel.
            var result = new WrappingCollection
                             { FactoryMethod = i => new CameraDataViewModel(new CameraData((brameRen.Common.Capturing.ICameraData)(i as ICameraPropertyProvider))) };

            result.CollectionChanged += WeakDelegate.From(new NotifyCollectionChangedEventHandler(CamerasOnCollectionChanged));

            // The handler is attached before the source is added, so any change events raised
            // while adding the source reach CamerasOnCollectionChanged.
            result.AddSource(_appCore.Cameras);
            return result;
        }

        private void CamerasOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var old = args.OldItems;
            old?.OfType<CameraDataViewModel>().ForEach(item => item.DeactivateAsync(true));
                // strictly to release associated resources
            var items = args.NewItems;
            // The selected camera's data becomes active (the first camera's while none is
            // selected); later additions leave the current choice alone.
            var selected = _selectionSynchService.SelectedCamera;
            items?.OfType<CameraDataViewModel>().ForEach(
                item =>
                    {
                        // Ids are compared with the selected object's hash code, the same key
                        // SelectionSynchServiceOnPropertyChanged uses; once ActiveCamera is set,
                        // the condition fails for the rest of the batch.
                        if (ActiveCamera == null && (selected == null || item.Model.Id == selected.GetHashCode()))
                        {
                            ActiveCamera = item;
                        }
                    });
        }

        private void SelectionSynchServiceOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the SelectedCamera property is handled; other property changes on the service
            // are ignored.
            if (e.PropertyName == "SelectedCamera")
            {
                if (_selectionSynchService.SelectedCamera != null)
                {
                    var selId = _selectionSynchService.SelectedCamera.GetHashCode();
                    // If no camera has a matching Id, FirstOrDefault yields null and the current
                    // camera is deactivated with nothing active in its place.
                    ActiveCamera = Cameras.Cast<CameraDataViewModel>()
                                          .FirstOrDefault(camera => camera.Model.Id == selId);
                }
                else
                {
                    ActiveCamera = null;
                }
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Subscribed once at initialization and removed only when the screen closes, so plain
            // deactivation keeps the active camera following the selection.
            _selectionSynchService.PropertyChanged += SelectionSynchServiceOnPropertyChanged;
            // A fixed context string is set here and nowhere else in this class.
            FormattedContext = "AutoExposureVertical2";
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The processing data screen is activated before this screen's base activation runs.
            await ScreenExtensions.TryActivateAsync(ProcessingData);

            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (close)
            {
                _selectionSynchService.PropertyChanged -= SelectionSynchServiceOnPropertyChanged;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
