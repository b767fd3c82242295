/*
 * Drives a settings screen that shows one preferences view model per camera, keeps the active one
 * in step with a shared camera selection service, and exposes capture, live view, timer and
 * removal commands. The constructor subscribes to the selection service and the app core so that
 * SelectedCameraCaptureInterval follows the selected camera and the trigger mode. Camera
 * collection changes pass through CamerasOnCollectionChanged, which picks which item becomes
 * ActiveCamera; the ActiveCamera setter then deactivates the old item, activates the new one and
 * writes the camera back to the selection service. The proxy properties used by the commands are
 * only assigned in OnInitializeAsync, so the command getters rely on initialization having run
 * first.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.Interfaces;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.Notifications;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Model;
using brameRen.Common.Utils;
using brameRen.ControlPanel.ViewModels;
using brameRen.MessageBox;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Client.Mvvm.ViewModel.Services;
using brameRen.Shell.ViewModels;
using System.Windows;

namespace brameRen.Settings.ViewModels
{
    public partial class SettingsViewModel
            : Screen, ISettingsViewModel, IMainScreenContent
    {
        private readonly IDataModelsFactory _dataModelsFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppCore _appCore;
        private readonly brameRen.Client.Common.UIServices.IProcessingService _processingService;
        private readonly IViewModelCreatorService _viewModelCreatorService;
        private readonly IDataService _dataService;
        private readonly ISelectionSynchService _selectionSynchService;
        /// <summary>
        /// Camera waiting to be activated: it starts as the service's selection and is replaced by
        /// ActivateCamera when no view model for it exists yet, then cleared once
        /// CamerasOnCollectionChanged activates its view model.
        /// </summary>
        private ICameraPropertyProvider _selectedCamera;
        private ICommand _captureBlackReferenceCommand;
        private ICommand _toggleLiveViewCommand;
        private ICommand _captureImageCommand;
        private ICommand _autoCaptureImageCommand;
        private ICommand _closeItemCommand;
        private WrappingCollection _cameraCollection;
        private IEnumerable _cameras;
        private ISystemPreferencesViewModel _activeCamera;
        private double _selectedCameraCaptureInterval;
        private CaptureModeViewModel _captureMode;
        private IGpsDataViewModel _gpsData;
        /// <summary>
        /// Serial of the active camera at the moment its view model was removed, so a re-added view
        /// model with the same serial becomes active again; cleared when it is used or when
        /// ActivationProcess switches between two non-null items.
        /// </summary>
        private string _lastRemovedCameraSerial;

        public SettingsViewModel(
                IAppCore appCore,
                brameRen.Client.Common.UIServices.IProcessingService processingService,
                IViewModelCreatorService viewModelCreatorService,
                IDataService dataService)
        {
            _appCore = appCore;
            _processingService = processingService;
            _viewModelCreatorService = viewModelCreatorService;
            _dataService = dataService;

            // Maps the hardware control flag to a label: true shows "H/W", false shows "S/W".
            TriggerKind = PropertyProxy.Create(_appCore, c => c.UseHardwareControl,
                isHwControl => isHwControl ? "H/W" : "S/W");
            _selectionSynchService = UIServicesContext.Current.GetService<ISelectionSynchService>();
            _selectedCamera = _selectionSynchService.SelectedCamera;
            // The handler reaches the view model through its second parameter rather than a
            // captured this. With no selected camera it zeroes the interval and falls back to the
            // first item in the list; otherwise it activates the matching view model and follows
            // the camera's CaptureInterval.
            Action<ISelectionSynchService, SettingsViewModel, PropertyChangedEventArgs> onSelectionSynchServicePropertyChanged =
                (service, @this, arg3) =>
                {
                    if (arg3.PropertyName == nameof(_selectionSynchService.SelectedCamera))
                    {
                        var camera = service.SelectedCamera;
                        if (camera == null)
                        {
                            @this.UpdateCaptureInterval(camera);
                            // In the constructor _cameras is still null, so this fallback only
                            // applies once Cameras has been read.
                            if (@this._cameras != null)
                            {
                                @this.ActiveCamera = @this._cameras.OfType<ISystemPreferencesViewModel>().FirstOrDefault();
                            }
                            return;
                        }
                        var viewModel =
                            @this._cameras?
                                .OfType<CameraSettingsViewModel>()
                                .FirstOrDefault(x=>x.Model==camera);

                        // If the matching view model is already active, the setter sees no change,
                        // so the round trip started by ActivationProcess writing SelectedCamera
                        // stops here.
                        if (viewModel != null)
                        {
                            @this.ActiveCamera = viewModel;
                        }
                        // Each newly selected camera gets its own weak subscription. Subscriptions
                        // to earlier cameras are not removed here, so the handler only follows the
                        // camera selected now.
                        Action<IXCamera, SettingsViewModel, PropertyChangedEventArgs> onCameraPropertyChanged =
                            (camera1, model1, args1) =>
                            {
                                if (args1.PropertyName == nameof(camera1.CaptureInterval) && model1._selectionSynchService.SelectedCamera == camera1)
                                {
                                    model1.UpdateCaptureInterval(camera1);
                                }
                            };
                        WeakEventHandler.PropertyChanged(camera, @this, onCameraPropertyChanged);
                        // Runs the handler once at once so the interval reflects the new camera
                        // without waiting for its next CaptureInterval change.
                        onCameraPropertyChanged(camera, @this, new PropertyChangedEventArgs(nameof(camera.CaptureInterval)));
                    }
                };
            WeakEventHandler.PropertyChanged(_selectionSynchService, this, onSelectionSynchServicePropertyChanged);

            // A change of trigger mode or hardware interval alters which source
            // UpdateCaptureInterval reads, so the value is recomputed for the current selection.
            WeakEventHandler.PropertyChanged(
                _appCore, this, (_, model, args) =>
                {
                    if (args.PropertyName == nameof(model._appCore.UseHardwareControl) ||
                        args.PropertyName == nameof(model._appCore.HardwareCaptureInterval))
                    {
                        model.UpdateCaptureInterval(model._selectionSynchService.SelectedCamera);
                    }
                });

            // Replays a selection change to sync with whatever the service already holds; at this
            // point _cameras is null, so only the interval and the camera subscription are set up.
            onSelectionSynchServicePropertyChanged(_selectionSynchService, this, new PropertyChangedEventArgs(nameof(_selectionSynchService.SelectedCamera)));
            _dataModelsFactory = UIServicesContext.Current.GetService<IDataModelsFactory>();
            _eventAggregator = UIServicesContext.Current.GetService<IEventAggregator>();
        }

        #region Commands

        #region CaptureBlackReferenceCommand

        public ICommand CaptureBlackReferenceCommand
        {
            get
            {
                // Built once and cached. Black reference capture is allowed only with at least one
                // camera, live view off and some camera able to take it; the requery hooks
                // re-evaluate this when any of those values change.
                return _captureBlackReferenceCommand ??
                       (_captureBlackReferenceCommand =
                           ActionCommand
                               .When(() => CamerasCounter.Value > 0 && _appCore != null &&
                                           !_appCore.IsLiveViewEnabled && _appCore.IsAnyCameraCanTakeBlackReference)
                               .Do(() => _appCore.CaptureBlackReferenceAllCameras())
                               .RequeryOnPropertyChanged(_appCore, () => _appCore.IsLiveViewEnabled)
                               .RequeryOnPropertyChanged(_appCore, () => _appCore.IsAnyCameraCanTakeBlackReference)
                               .RequeryOnPropertyChanged(CamerasCounter, () => CamerasCounter.Value));
            }
        }

        #endregion

        #region ToggleLiveViewCommand

        public ICommand ToggleLiveViewCommand
        {
            get
            {
                // Live view can be toggled only while it is available and the capture timer is
                // stopped, which keeps it from being switched during timed capture.
                return _toggleLiveViewCommand ??
                       (_toggleLiveViewCommand =
                           ActionCommand
                               .When(() => CamerasCounter.Value > 0 && _appCore != null &&
                                           _appCore.IsLiveViewAvailable && !_appCore.IsTimerRunning)
                               .Do(() => _appCore.ToggleLiveView())
                               .RequeryOnPropertyChanged(_appCore, () => _appCore.IsLiveViewAvailable)
                               .RequeryOnPropertyChanged(_appCore, () => _appCore.IsTimerRunning)
                               .RequeryOnPropertyChanged(CamerasCounter, () => CamerasCounter.Value));
            }
        }

        #endregion

        #region CaptureImageCommand

        public ICommand CaptureImageCommand
        {
            get
            {
                // Enabled whenever at least one camera exists. The notification is published
                // without awaiting it, then images are captured from all cameras.
                return _captureImageCommand ??
                    (_captureImageCommand =
                        ActionCommand.When(() => CamerasCounter.Value > 0 && _appCore != null)
                            .Do(() =>
                                {
                                    _eventAggregator.PublishOnUIThreadAsync(new DeferredActionExecutionNotification(()=>{}));

                                    _appCore.CaptureAllCamerasImages();
                                })
                            .RequeryOnPropertyChanged(CamerasCounter, () => CamerasCounter.Value));
            }
        }

        #endregion

        #region AutoCaptureImageCommand

        public ICommand AutoCaptureImageCommand
        {
            get
            {
                // Starts or stops timed capture by flipping IsTimerRunning. It is disabled while
                // live view is on, and ToggleLiveViewCommand is disabled while the timer runs, so
                // the two modes exclude each other.
                return _autoCaptureImageCommand ??
                       (_autoCaptureImageCommand =
                           ActionCommand
                               .When(() => CamerasCounter.Value > 0 && _appCore != null && !_appCore.IsLiveViewEnabled)
                               .Do(() =>
                               {
                                   _appCore.IsTimerRunning = !_appCore.IsTimerRunning;
                               })
                               .RequeryOnPropertyChanged(_appCore, () => _appCore.IsLiveViewEnabled)
                               .RequeryOnPropertyChanged(CamerasCounter, () => CamerasCounter.Value));
            }
        }

        #endregion

        #region CloseItemCommand

        public ICommand CloseItemCommand
        {
            get
            {
                // Acts only on items that report both IsRemovable and CanBeRemoved and that are
                // camera view models with a camera; the user must confirm with OK before the app
                // core removes the camera's preferences.
                return _closeItemCommand ??
                       (_closeItemCommand = ActionCommand<IRemovable>.Do(
                           async i =>
                           {
                               if (i.IsRemovable && i.CanBeRemoved)
                               {
                                   var cameraViewModel = i as CameraSettingsViewModel;
                                   var camera = cameraViewModel?.Camera;
                                   if (camera != null)
                                   {
                                       var result = await UIServicesContext.Current
                                           .GetService<IbrameRenMessageBox>()
                                           .Show(
                                                "Delete Data",
                                                $"Preferences of \"{camera.CameraName}\" will be deleted permanently.",
                                                MessageBoxButton
                                                .OKCancel);

                                       if (result == MessageBoxResult.OK)
                                       {
                                           await _appCore.RemoveCameraPropertyProvider(camera);
                                       }
                                   }
                               }
                           }));
            }
        }

        #endregion

        #endregion

        #region Properties

        public PropertyProxy<string> TriggerKind { get; }

        public IEnumerable Cameras
        {
            // Created lazily by CreateCameras on first read and cached until a closing
            // deactivation resets it.
            get { return _cameras ?? (_cameras = CreateCameras()); }
        }

        public ISystemPreferencesViewModel ActiveCamera
        {
            get { return _activeCamera; }
            set
            {
                var oldItem = _activeCamera;
                // Set returns true only when the value actually changes, so assigning the current
                // item does no activation work.
                if (Set(ref _activeCamera, value))
                {
                    DebugWriteCamera("Set " + nameof(ActiveCamera), _activeCamera);
                    ActivationProcess(oldItem, _activeCamera);
                }
            }
        }

        public PropertyProxy<bool> IsLiveViewEnabled { get; private set; }

        public PropertyProxy<CameraCaptureMode> CameraCaptureMode { get; private set; }

        public PropertyProxy<int> CamerasCounter { get; private set; }

        public double SelectedCameraCaptureInterval
        {
            get { return _selectedCameraCaptureInterval; }
            set { Set(ref _selectedCameraCaptureInterval, value); }
        }

        /// <summary>
        /// Produces the interval shown for the selected camera: 0 with no camera, otherwise the
        /// hardware interval under hardware control or the camera's own interval. Both branches
        /// divide by 1000, e.g. a hardware value of 2500 gives 2.5, and a software CaptureInterval
        /// of 1.5 s gives 1500 / 1000 = 1.5.
        /// </summary>
        private void UpdateCaptureInterval(ICameraPropertyProvider camera)
        {
            if (camera == null)
            {
                SelectedCameraCaptureInterval = 0;
                return;
            }
            if (_appCore.UseHardwareControl)
            {
                SelectedCameraCaptureInterval = _appCore.HardwareCaptureInterval / 1000d;
            }
            else
            {
                SelectedCameraCaptureInterval = camera.CaptureInterval.TotalMilliseconds / 1000;
            }
        }

        public CaptureModeViewModel CaptureMode
        {
            get { return _captureMode ?? (_captureMode = new CaptureModeViewModel()); }
        }

        public IGpsDataViewModel GPSData
        {
            get
            {
                return _gpsData ??
                       (_gpsData = _viewModelCreatorService.CreateViewModel<IGpsDataViewModel>());
            }
        }

        public PropertyProxy<bool> IsTimerRunning { get; private set; }

        public PropertyProxy<bool> HasPendingImages { get; private set; }

        #endregion

        #region Members

        private void DebugWriteCamera(string method, ISystemPreferencesViewModel camera)
        {
        }

        /// <summary>
        /// Returns null when the active item is not a camera view model.
        /// </summary>
        private string GetActiveCameraSerial()
        {
            var cameraViewModel = ActiveCamera as CameraSettingsViewModel;
            return cameraViewModel?.Camera.CameraSerial;
        }

        /// <summary>
        /// Chooses the active item after the camera list changes. Removed items are closed, and if
        /// one was active its serial is remembered. For added items the order of preference is: a
        /// pending _selectedCamera match, then the first new item when nothing is active, then a
        /// new item whose serial matches the last removed camera, then a new item for the active
        /// camera's serial whose online state differs.
        /// </summary>
        private void CamerasOnCollectionChanged(
                object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            Debug.WriteLine($"{nameof(CamerasOnCollectionChanged)} notifyCollectionChangedEventArgs.Action:{notifyCollectionChangedEventArgs.Action}");
            if (notifyCollectionChangedEventArgs.OldItems != null)
            {
                foreach (ISystemPreferencesViewModel item in notifyCollectionChangedEventArgs.OldItems)
                {
                    DebugWriteCamera("Remove Camera", item);

                    var systemPreferencesViewModel = item as CameraSettingsViewModel;
                    // Matching is by serial, so a removal counts as removing the active camera
                    // even when the active object is a different view model for the same device.
                    if (systemPreferencesViewModel != null
                        && GetActiveCameraSerial() == systemPreferencesViewModel.Camera.CameraSerial)
                    {
                        _lastRemovedCameraSerial = systemPreferencesViewModel.Camera.CameraSerial;
                    }
                    // Removed items are deactivated with close set to true, unlike the non-closing
                    // deactivation in ActivationProcess.
                    ScreenExtensions.TryDeactivateAsync(item, true);
                }
            }

            if (notifyCollectionChangedEventArgs.NewItems != null)
            {
                if (_selectedCamera != null)
                {
                    var cameraSettingsViewModel =
                        notifyCollectionChangedEventArgs
                            .NewItems
                            .OfType<CameraSettingsViewModel>()
                            .FirstOrDefault(x => x.Camera == _selectedCamera);
                    if (cameraSettingsViewModel != null)
                    {
                        ActivateCamera(cameraSettingsViewModel);
                        // Clears the pending request so it cannot capture a later addition.
                        _selectedCamera = null;
                        return;
                    }
                }
                if (ActiveCamera == null)
                {
                    ActivateCamera(notifyCollectionChangedEventArgs.NewItems.OfType<ISystemPreferencesViewModel>().FirstOrDefault());
                }
                else
                {

                    // The first matching item wins and returns; any remaining new items are not
                    // checked.
                    foreach (CameraSettingsViewModel item in notifyCollectionChangedEventArgs.NewItems.OfType<CameraSettingsViewModel>())
                    {
                        DebugWriteCamera("Add Camera", item);

                        if (_lastRemovedCameraSerial != null && item.Camera.CameraSerial == _lastRemovedCameraSerial)
                        {
                            _lastRemovedCameraSerial = null;
                            ActivateCamera(item);
                            return;
                        }
                        var cameraSettingsViewModel = ActiveCamera as CameraSettingsViewModel;
                        // Same serial with a different online state means the device's view model
                        // was replaced, e.g. online to offline, so the display switches to the new
                        // one.
                        if (cameraSettingsViewModel != null
                            && item.Model.CameraSerial == cameraSettingsViewModel.Model.CameraSerial
                            && item.IsCameraOnline != cameraSettingsViewModel.IsCameraOnline)
                        {
                            ActivateCamera(item);
                            return;
                        }
                    }
                }
            }
        }

        private void ActivateCamera(ISystemPreferencesViewModel cameraViewModel)
        {
            DebugWriteCamera(nameof(ActivateCamera), cameraViewModel);
            Debug.WriteLine($"{nameof(ActivateCamera)} {cameraViewModel?.DisplayName}");
            ActiveCamera = cameraViewModel;
        }

        /// <summary>
        /// Activates the view model whose Model is the given provider. If none exists yet, the
        /// provider is stored as pending and picked up when its view model arrives. SingleOrDefault
        /// throws if two items share the same model.
        /// </summary>
        public void ActivateCamera(ICameraPropertyProvider cameraPropertyProvider)
        {
            var cameraSettingsViewModel =
                Cameras.OfType<CameraSettingsViewModel>().SingleOrDefault(x => x.Model == cameraPropertyProvider);
            if (cameraSettingsViewModel != null)
            {
                ActivateCamera(cameraSettingsViewModel);
                return;
            }

            _selectedCamera = cameraPropertyProvider;
        }


        /// <summary>
        /// Order matters: the old item is deactivated without closing before the new one is
        /// activated. Only a camera view model whose Camera is an IXCamera is written back to the
        /// selection service, which in turn raises the selection handler.
        /// </summary>
        private void ActivationProcess(ISystemPreferencesViewModel oldItem, ISystemPreferencesViewModel newItem)
        {
            if (oldItem != null && newItem != null)
            {
                _lastRemovedCameraSerial = null;
            }

            if (oldItem != null)
            {
                ScreenExtensions.TryDeactivateAsync(oldItem, false);
            }
            if (newItem != null)
            {
                ScreenExtensions.TryActivateAsync(newItem);
            }

            var cameraSettingsViewModel = newItem as CameraSettingsViewModel;
            if (cameraSettingsViewModel == null)
                return;
            if (!(cameraSettingsViewModel.Camera is IXCamera camera))
                return;
            _selectionSynchService.SelectedCamera = camera;
        }

        #endregion

        #region Overrides

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Replays the existing items as one Add event so the initial active camera is chosen
            // by the same rules used for later additions; only items deriving from Screen are
            // included.
            CamerasOnCollectionChanged(Cameras, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, Cameras.OfType<Screen>().ToList()));

            // These proxies are first assigned here, so the commands that read CamerasCounter
            // depend on initialization having happened.
            IsLiveViewEnabled = PropertyProxy.Create(_appCore, s => s.IsLiveViewEnabled);
            CamerasCounter = PropertyProxy.Create(_dataService, s => s.CameraCount);

            CameraCaptureMode = PropertyProxy.Create(_appCore, s => s.CaptureMode);

            IsTimerRunning = PropertyProxy.Create(_appCore, s => s.IsTimerRunning);
            HasPendingImages = PropertyProxy.Create(_processingService, s => s.HasPendingImages);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            // The GPS and capture mode children are created on first access and activated together
            // with this screen.
            await ScreenExtensions.TryActivateAsync(GPSData);
            await ScreenExtensions.TryActivateAsync(CaptureMode);

        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Children are deactivated first, passing on whether this is a close.
            await ScreenExtensions.TryDeactivateAsync(GPSData, close);
            await ScreenExtensions.TryDeactivateAsync(CaptureMode, close);

            // On close the camera collection is emptied, unsubscribed and disposed, and both
            // fields are nulled so the next read of Cameras builds a fresh list.
            if (close && _cameraCollection != null)
            {
                _cameraCollection.ClearSources();
                _cameraCollection.CollectionChanged -= CamerasOnCollectionChanged;
                _cameraCollection.Dispose();
                _cameraCollection = null;
                _cameras = null;
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion

        /// <summary>
        /// Casts the Caliburn Parent to IMainViewModel; a non-null parent of another type throws
        /// InvalidCastException.
        /// </summary>
        IMainViewModel IMainScreenContent.Parent => (IMainViewModel)Parent;
    }
}
