using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Caliburn.Micro;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.Interfaces;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common;
using brameRen.Common.Capturing;
using brameRen.Common.Context;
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
    /// <summary>
    /// Wraps the core camera collection in per-camera view models and keeps exactly one of them
    /// active, following the shared selection service.
    /// </summary>
    public class CaptureDataViewModel : Screen
    {
        private readonly IAppCore _appCore;
        private readonly IViewModelCreatorService _viewModelCreatorService;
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
            _cameras = CreateCameras();
        }

        public IEnumerable Cameras => _cameras;

        /// <summary>
        /// Swapping deactivates the previous camera without closing it before activating the new
        /// one; assigning the same instance or null twice does nothing.
        /// </summary>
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
                _activeCamera?.TryDeactivate(false);
                _activeCamera = value;
                _activeCamera?.TryActivate();
                NotifyOfPropertyChange(() => ActiveCamera);
            }
        }

        /// <summary>
        /// Created on first access, so OnActivate is what first builds the processing view model.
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

        /// <summary>
        /// Each core camera is wrapped by the factory; the handler is attached before AddSource so
        /// cameras already present also raise CollectionChanged and can become active.
        /// </summary>
        private IEnumerable CreateCameras()
        {
            var result = new WrappingCollection
                             { FactoryMethod = i => new CameraDataViewModel(new CameraData((ICameraData)(i as ICameraPropertyProvider))) };

            // Held weakly so the collection does not keep this screen alive.
            result.CollectionChanged += WeakDelegate.From(new NotifyCollectionChangedEventHandler(CamerasOnCollectionChanged));

            result.AddSource(_appCore.Cameras);
            return result;
        }

        private void CamerasOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var old = args.OldItems;
            // Removed cameras are closed (TryDeactivate(true)), not just deactivated.
            old?.OfType<CameraDataViewModel>().ForEach(item => item.TryDeactivate(true));
                // strictly to release associated resources
            var items = args.NewItems;
            // Only the first camera added while none is active becomes active; later additions
            // leave the current choice alone.
            items?.OfType<CameraDataViewModel>().ForEach(
                item =>
                    {
                        if (ActiveCamera == null)
                        {
                            ActiveCamera = item;
                        }
                    });
        }

        private void SelectionSynchServiceOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedCamera")
            {
                if (_selectionSynchService.SelectedCamera != null)
                {
                    // Cameras are matched by comparing the model Id with the selected camera's
                    // hash code, so both must agree for a match; with no match ActiveCamera
                    // becomes null.
                    var selId = _selectionSynchService.SelectedCamera.GetHashCode();
                    ActiveCamera = Cameras.Cast<CameraDataViewModel>()
                                          .FirstOrDefault(camera => camera.Model.Id == selId);
                }
                else
                {
                    ActiveCamera = null;
                }
            }
        }

        /// <summary>
        /// The selection subscription is made here and removed only when the screen closes, so
        /// plain deactivation keeps following the selection.
        /// </summary>
        protected override void OnInitialize()
        {
            _selectionSynchService.PropertyChanged += SelectionSynchServiceOnPropertyChanged;
            FormattedContext = "AutoExposureVertical2";
            base.OnInitialize();
        }

        protected override void OnActivate()
        {
            ProcessingData.TryActivate();

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                _selectionSynchService.PropertyChanged -= SelectionSynchServiceOnPropertyChanged;
            }
            base.OnDeactivate(close);
        }
    }
}
