/*
 * Presents one camera as a screen: it holds the camera through a weak reference and builds its
 * image, exposure, info and data view models lazily on first access. Layout changes and
 * picture-width changes flow into LayoutLogic, which decides whether the picture, camera info and
 * exposure section show, and where the exposure section docks. OnInitializeAsync creates the
 * property proxies, subscribes to camera and layout events and binds preferences. A later
 * OnDeactivateAsync with close set undoes those steps. Missing-image-id camera events raise one
 * error box at a time and acknowledge the camera message once it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Capture.ViewModels;
using brameRen.Client.Common.UIServices;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Shared.Behaviors;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Preferences;
using brameRen.Common.Utils;
using brameRen.ExposureLevel.ViewModels;
using brameRen.MessageBox;
using brameRen.Settings.ViewModels;
using brameRen.Utils;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Contracts;
using LogoFX.Client.Mvvm.ViewModel.Services;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.ViewModels;
using brameRen.Common.Model;

namespace brameRen.Camera.ViewModels
{
    using LogoFX.Core;

    /// <summary>
    /// Represent a camera in the list of cameras
    /// </summary>
    [CamerasContainer(typeof(Properties.Settings), "Default.Cameras")]
    public partial class CameraViewModel : Screen, IMovableViewModel
    {
        private readonly IProcessingService _processingService;
        private readonly IDataService _dataService;
        private readonly IViewModelCreatorService _viewModelCreatorService;
        private readonly ICameraListParent _cameraListParent;
        private readonly ILayoutAgent _layoutAgent;
        private readonly ICaptureModeAgent _captureModeAgent;
        private readonly IbrameRenMessageBox _messageBoxService;
        private readonly IAppCore _appCore;
        
        #region Fields

        private bool _isCustomPlace;

        private double _top;

        private double _left;

        private int _column;

        private int _row;

        private IObjectViewModel _exposureSection;

        private ImageViewModel _imageViewModel;

        private CameraInfoViewModel _cameraInfo;

        private WeakReference<IXCamera> _weakCamera;

        private bool _isImageExpanded;

        private Dock _exposureSectionPosition;

        private Orientation _exposureSectionOrientation;

        private bool _showCameraInfo;

        private bool _showPicture;
        private bool _showExposureSection = true;
        private double _pictureWidth = -1;
        private bool _isImageTooSmall;
        private CaptureDataViewModel _captureData;
        private CameraDataViewModel _cameraData;
        private ICommand _freezePlayModeStateCommand;
        private ICommand _unFreezePlayModeStateCommand;
        private ActionCommand _toggleMeasuringWhiteBalanceCommand;
        private LayoutLogicData _layoutLogicData;
        private IDisposable _boundCameraPropertyDestroyer;
        /// <summary>
        /// Maps every EventType value to false; an entry is true while a message box for that event
        /// type is open, so repeated events of the same type do not stack boxes.
        /// </summary>
        private readonly Dictionary<CameraEventArgs.EventType, bool> _isMessagePresenting = Enum.GetNames(typeof(CameraEventArgs.EventType)).Select(s => (CameraEventArgs.EventType)Enum.Parse(typeof(CameraEventArgs.EventType), s)).ToDictionary(et => et, _ => false);

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
		public CameraViewModel(IAppCore appCore, IProcessingService processingService, IXCamera camera, IDataService dataService, IViewModelCreatorService viewModelCreatorService, ICameraListParent cameraListParent)
        {
            // Checked first because every later step, including the capture mode agent and the
            // preference proxy, reads the camera.
            if (camera == null)
            {
                throw new ArgumentNullException(nameof(camera));
            }

            _processingService = processingService;
			_dataService = dataService;
            _viewModelCreatorService = viewModelCreatorService;
	        _cameraListParent = cameraListParent;
	        // Any property change on the parent re-raises IsCameraInfoVisible, since that value is
	        // read straight from the parent.
	        _cameraListParent.PropertyChanged += WeakDelegate.From(CameraListParentPropertyChanged);

            _layoutAgent = UIServicesContext.Current.GetService<ILayoutAgent>();
            _layoutAgent.PropertyChanged += WeakDelegate.From(LayoutAgentPropertyChanged);

			_appCore = appCore;
            _messageBoxService = UIServicesContext.Current.GetService<IbrameRenMessageBox>();

			// Must precede the CaptureModeAgent construction, because Camera reads its target from
			// WeakCamera; the setter also hooks the white-balance and camera-message handlers.
			WeakCamera = WeakReference<IXCamera>.Create(camera);
            _captureModeAgent = new CaptureModeAgent(Camera);

            // Created in the constructor, unlike the other proxies, so it exists before
            // OnInitializeAsync binds preferences to this instance.
            PreferableIndex = PropertyProxy.Create(camera, c => c.PreferableIndex);
        }

	    private void CameraListParentPropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    NotifyOfPropertyChange(() => IsCameraInfoVisible);
	    }
        #endregion

        #region Placement

        /// <summary>
		/// Indicates whether the camera info is visible.
		/// </summary>
		public bool IsCameraInfoVisible => _cameraListParent.IsSingleSmallCamera;

        public bool IsCustomPlace
        {
            get => _isCustomPlace;
            set => Set(ref _isCustomPlace, value);
        }

        public double Top
        {
            get => _top;
            set => Set(ref _top, value);
        }

        public double Left
        {
            get => _left;
            set => Set(ref _left, value);
        }

        /// <summary>
        /// Column
        /// </summary>
        public int Column
        {
            get => _column;
            set => Set(ref _column, value);
        }
        /// <summary>
        /// Row
        /// </summary>
        public int Row
        {
            get => _row;
            set => Set(ref _row, value);
        }

        #endregion

        #region Presentation

        /// <summary>
        /// Created on first read from the camera at that moment and kept afterwards.
        /// </summary>
        public IObjectViewModel ExposureSection => _exposureSection ?? (_exposureSection = new ExposureSectionViewModel(_appCore, Camera, _dataService));

        public ImageViewModel Image
        {
            get
            {
                // Reading Image always yields an instance, so IsSelected and activation never see
                // null here.
                GetOrCreateImage();
                return _imageViewModel;
            }
        }

        private void GetOrCreateImage()
        {
            if (_imageViewModel != null)
            {
                return;
            }

            _imageViewModel = new ImageViewModel(Camera, _processingService, _captureModeAgent, _dataService, _appCore);
            // Lets selection changes inside the image surface as IsSelected on this view model.
            _imageViewModel.PropertyChanged += Image_PropertyChanged;

            // A fresh image may carry a different selection state than before, so bindings on
            // IsSelected are refreshed.
            NotifyOfPropertyChange(() => IsSelected);
        }

        private void ResetImage()
        {
            if (_imageViewModel == null)
            {
                return;
            }

            // Unsubscribes before disposing, so the disposed image can no longer call back into
            // this view model.
            _imageViewModel.PropertyChanged -= Image_PropertyChanged;
            _imageViewModel.Dispose();          
            _imageViewModel = null;

            NotifyOfPropertyChange(() => IsSelected);
        }

        private void Image_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsSelected))
            {
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        /// <summary>
        /// Camera selection state.
        /// </summary>
        public bool IsSelected
        {
            get => Image.IsSelected;
			// Reading or writing selection creates the image if it does not exist yet.
			set => Image.IsSelected = value;
		}

        /// <summary>
        /// Camera properties.
        /// </summary>
        public CameraInfoViewModel CameraInfo => _cameraInfo ?? (_cameraInfo = new CameraInfoViewModel(Camera));

        private WeakReference<IXCamera> WeakCamera
        {
            get => _weakCamera;
            set
            {
                // Set returns true only when the reference actually changes, so handlers are
                // hooked once per new camera.
                if (Set(ref _weakCamera, value))
                {
                    CameraWillChange(value);
                    NotifyOfPropertyChange(() => Camera);
                }
            }
        }

        /// <summary>
        /// Can be null once the referenced camera is no longer alive; callers such as the
        /// message-box continuation guard with a null check.
        /// </summary>
        public IXCamera Camera => WeakCamera.Target;

        /// <summary>
        /// Expand the camera to fit the whole screen.
        /// </summary>
        public bool IsImageExpanded
        {
            get => _isImageExpanded;
			set
            {
	            if (Set(ref _isImageExpanded, value))
	            {
		            // Passes this camera when expanding and null when collapsing, so the layout
		            // agent holds at most the camera passed last.
		            _layoutAgent.ExpandLayout(_isImageExpanded ? this : null);
				}
            }
        }

        /// <summary>
        /// Specifies if there a camera expanded to whole screen
        /// </summary>
        public bool LayoutIsInExpandMode => _layoutAgent.IsInExpandedMode;

        private void LayoutAgentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters agent notifications so only the expanded-mode flag is re-raised here.
            if (e.PropertyName == nameof(LayoutAgent.IsInExpandedMode))
            {
                NotifyOfPropertyChange(() => LayoutIsInExpandMode);
            }
        }

        /// <summary>
        /// Represent the <see cref="ExposureSection"/> position
        /// </summary>
        public Dock ExposureSectionPosition
		{
            get => _exposureSectionPosition;
			set => Set(ref _exposureSectionPosition, value);
		}

        /// <summary>
        /// Represent the <see cref="ExposureSection"/> orientation
        /// </summary>
        public Orientation ExposureSectionOrientation
        {
            get => _exposureSectionOrientation;
            set => Set(ref _exposureSectionOrientation, value);
        }
        
        /// <summary>
        /// The property controls the displaying of the camera info.
        /// </summary>
		public bool ShowCameraInfo
        {
            get => _showCameraInfo;
			set => Set(ref _showCameraInfo, value);
		}

        /// <summary>
        /// The property controls the displaying of the camera image.
        /// </summary>
        public bool ShowPicture
        {
            get => _showPicture;
            set => Set(ref _showPicture, value);
        }

        public bool ShowExposureSection
        {
            get => _showExposureSection;
            set => Set(ref _showExposureSection, value);
        }

        #endregion

        /// <summary>
		/// Gets or sets the width of the Picture
		/// </summary>
		public double PictureWidth
        {
            get => _pictureWidth;
            set
            {
                // Layout recalculation runs only when the width really changes, not on every
                // identical assignment.
                if (Set(ref _pictureWidth, value))
                {
                    OnPictureWidthChanged(value);
                }
            }
        }
        public bool IsImageTooSmall
        {
            get => _isImageTooSmall;
            private set => Set(ref _isImageTooSmall,value);
        }

        /// <summary>
        /// Built by the creator service on first read and cached afterwards.
        /// </summary>
        public CaptureDataViewModel CaptureData => _captureData ?? (_captureData = _viewModelCreatorService
            .CreateViewModel<CaptureDataViewModel>());
        /// <summary>
        /// Wraps whichever camera is alive at first access; the wrapper is not rebuilt if the
        /// camera reference changes.
        /// </summary>
        public CameraDataViewModel CameraData => _cameraData ?? (_cameraData = 
            new CameraDataViewModel(new CameraData(WeakCamera.Target)));


        /// <summary>
        /// IsFmcOn through IsMeasuringWhiteBalance (except PreferableIndex) stay null until
        /// OnInitializeAsync assigns them.
        /// </summary>
        public PropertyProxy<bool> IsFmcOn { get; private set; }
        public PropertyProxy<bool> IsInResponsiveMode { get; private set; }
        public PropertyProxy<bool> IsExpandAvailable { get; private set; }

        public PropertyProxy<bool> IsPlayMode { get; set; }

        public PropertyProxy<bool> NotInZoom { get; set; }

        public PropertyProxy<bool> IsAuxControlsVisible { get; private set; }

        public PropertyProxy<int> CamerasCount { get; private set; }

        /// <summary>
        /// The property controls the order the cameras should be shown
        /// </summary>
        [PrefsProperty("brameRen.Client.Screens.Camera.ViewModels.CameraViewModel.PreferableIndex", typeof(ICameraPropertyProvider), nameof(ICameraPropertyProvider.PreferableIndex), DefaultPreferenceValue = "-1")]
        public PropertyProxy<int> PreferableIndex { get; private set; }

        public PropertyProxy<bool> IsMeasuringWhiteBalance { get; private set; }

        public ICommand FreezePlayModeStateCommand =>
            _freezePlayModeStateCommand ?? (_freezePlayModeStateCommand =
                ActionCommand.Do(() => 
                {
                    // Stopping the timer keeps the play-mode controls in their current visibility,
                    // for example while the pointer is over them.
                    _captureModeAgent.StopPlayModeVisibilityTimer();
                }));
        public ICommand UnFreezePlayModeStateCommand =>
            _unFreezePlayModeStateCommand ?? (_unFreezePlayModeStateCommand =
                ActionCommand.Do(() => 
                {
                    // Restarts the timer so the play-mode visibility logic resumes.
                    _captureModeAgent.StartPlayModeVisibilityTimer();
                }));

        /// <summary>
        /// Enabled only when live view is off and the camera exposes a white-balance mode that is
        /// both available and enabled. Requery fires when WeakCamera or IsLiveViewEnabled changes,
        /// and also from the white-balance handler hooked in CameraWillChange.
        /// </summary>
        public ICommand ToggleMeasuringWhiteBalanceCommand
            => _toggleMeasuringWhiteBalanceCommand ?? (_toggleMeasuringWhiteBalanceCommand =
                ActionCommand.When(() => _appCore != null 
                                         && !_appCore.IsLiveViewEnabled
                                         && WeakCamera.Target != null 
                                         && WeakCamera.Target.WhiteBalanceMode != null 
                                         && WeakCamera.Target.WhiteBalanceMode.IsAvailable
                                         && WeakCamera.Target.WhiteBalanceMode.IsEnabled)
                    .Do(() =>
                    {
                        // Flips the capture mode agent's measuring flag through the proxy created
                        // in OnInitializeAsync.
                        IsMeasuringWhiteBalance.Value = !IsMeasuringWhiteBalance.Value;
                    })
                    .RequeryOnPropertyChanged(this, () => WeakCamera)
                    .RequeryOnPropertyChanged(_appCore, () => _appCore.IsLiveViewEnabled));


        #region ViewModelBase

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // The image is activated after the base screen, so it follows the screen's lifecycle.
            await ScreenExtensions.TryActivateAsync(Image);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Deactivates the image first, while it still exists; ResetImage below disposes it
            // only on close.
            await ScreenExtensions.TryDeactivateAsync(Image, close);

            if (close)
            {
                Camera.Events -= CameraOnEvents;
                // Assigning null disposes the preference binding created in OnInitializeAsync.
                BoundCameraPropertyDestroyer = null;
                ResetImage();
                _layoutAgent.LayoutChanged -= LayoutAgentOnLayoutChanged;
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Subscribed once here and removed only when the screen is closed.
            Camera.Events += CameraOnEvents;
            IsInResponsiveMode = PropertyProxy.Create(_layoutAgent, c => c.IsInResponsiveMode);
            IsFmcOn = PropertyProxy.Create(Camera.FmcMode, m => m.IsOn);
            CamerasCount = PropertyProxy.Create(_dataService, c => c.CameraCount);
            IsExpandAvailable = PropertyProxy.Create(_layoutAgent, a => a.IsExpandAvailable);
            IsPlayMode = PropertyProxy.Create(_captureModeAgent, a => a.IsPlayMode);
            NotInZoom = PropertyProxy.Create(_captureModeAgent, a => a.NotInZoom);
            IsAuxControlsVisible = PropertyProxy.Create(_captureModeAgent, a => a.IsAuxControlsVisible);
            IsMeasuringWhiteBalance = PropertyProxy.Create(_captureModeAgent, s => s.IsMeasuringWhiteBalance);

            // Subscribed before the first ReOrderLayout call, so layout changes that follow it are
            // also handled.
            _layoutAgent.LayoutChanged += LayoutAgentOnLayoutChanged;
            
            // Applies the agent's current responsive statuses now, since no LayoutChanged event
            // may arrive before the view is shown.
            ReOrderLayout(_layoutAgent.VerticalResponsiveStatus, _layoutAgent.HorizontalResponsiveStatus);

            // Keeps the returned disposable; assigning it through the setter disposes any earlier
            // binding.
            BoundCameraPropertyDestroyer = AppPreferences.BindProperties(this, Camera);
        }

        private void CameraOnEvents(IXCamera sender, CameraEventArgs cameraEventArgs)
        {
            switch (cameraEventArgs.Reason)
            {
                case CameraEventArgs.EventType.MissingImageId:
                    // Only MissingImageId raises a box; other event types are ignored.
                    if (_isMessagePresenting[cameraEventArgs.Reason])
                    {
                        return;
                    }
                    
                    // Any unit type other than PhysicalRight, including unknown ones, is reported as
                    // the left back.
                    var backName = cameraEventArgs.CamData.CameraType == CameraEventArgs.UnitType.PhysicalRight
                        ? "RIGHT"
                        : "LEFT";
                    // The text names the back side and the camera's name; it is built only when no
                    // box of this type is already open.
                    var messageText = Environment.NewLine
                                      + string.Format("No event ID found in captured image from {0} digital back of {1}. ", backName,
                                          sender.CameraName)
                                      + Environment.NewLine
                                      +
                                      "Check camera settings and/or GPS configuration/connection." +
                                      Environment.NewLine + Environment.NewLine +
                                      "Images have been recorded, however no automatic fusion will be possible." + Environment.NewLine + Environment.NewLine
                                      +"Click OK to close the error window." + Environment.NewLine;
                    
                    // Set before Show so that events arriving while the box is open hit the early
                    // return above.
                    _isMessagePresenting[cameraEventArgs.Reason] = true;
                    // When the box task completes, the flag is cleared and the camera message is
                    // acknowledged, if the camera is still alive and exposes that property.
                    _messageBoxService.Show("ERROR - Missing Synchronization Information", messageText, MessageBoxButton.OK, true,false).ContinueWith(_ =>
                    {
                        _isMessagePresenting[cameraEventArgs.Reason] = false;
                        var acknowledge = Camera?.CameraMessageAcknowledge;
                        if (acknowledge != null)
                        {
                            acknowledge.Value = true;
                        }
                    });
                    break;
            }
        }

        #endregion

        private void LayoutAgentOnLayoutChanged(object sender, LayoutManagerEventArgs e)
        {
            // Forwards the new responsive statuses into the same path used at initialization.
            ReOrderLayout(e.VerticalResponsiveStatus, e.HorizontalResponsiveStatus);
        }

        private void ReOrderLayout(ResponsiveModeEnum vertical, ResponsiveModeEnum horizontal)
        {
            // Only the responsive statuses change here; the stored width from the last
            // picture-width change is kept.
            _layoutLogicData.Vertical = vertical;
            _layoutLogicData.Horizontal = horizontal;

            LayoutLogic(_layoutLogicData);
        }

        private void OnPictureWidthChanged(double newWidth)
        {
            _layoutLogicData.WidthOfCamView = newWidth;
            // Set before LayoutLogic runs, because LayoutLogic branches on IsImageTooSmall; for
            // example, a width of 179.5 marks the image too small, while 180 does not.
            IsImageTooSmall = newWidth < 180;
            LayoutLogic(_layoutLogicData);
        }

        private void LayoutLogic(LayoutLogicData layoutLogicData)
        {
            // Skips layout while the recorded width is the -1 sentinel, the same value
            // PictureWidth starts with.
            if (Math.Abs(layoutLogicData.WidthOfCamView - -1) < double.Epsilon)
            {
                return;
            }

            // The camera count is read fresh from the data service on every pass rather than taken
            // from the stored data.
            layoutLogicData.CamerasCount = _dataService.CameraCount;

            // A too-small image hides the picture and keeps only a vertical exposure section
            // docked to the right; no other rule runs.
            if (IsImageTooSmall)
            {
                ShowExposureSection = true;
                ExposureSectionOrientation = Orientation.Vertical;
                ExposureSectionPosition = Dock.Right;
                
                ShowPicture = false;
                
                return;
            }

            ShowPicture = true;


            // Camera info appears only in full screen with a camera count other than one; for
            // example, full screen with three cameras shows it, and a single camera hides it.
            if (layoutLogicData.IsInFullScreen() && layoutLogicData.CamerasCount != 1)
            {
                ShowCameraInfo = true;
            }
            else
            {
                ShowCameraInfo = false;
            }

            // Outside full screen with several cameras, the exposure section goes on top
            // horizontally and the remaining rules are skipped.
            if (!layoutLogicData.IsInFullScreen() && !IsImageTooSmall && layoutLogicData.CamerasCount != 1)
            {
                ShowExposureSection = true;
                ExposureSectionPosition = Dock.Top;
                ExposureSectionOrientation = Orientation.Horizontal;
                return;
            }

            ShowExposureSection = true;
            // Reached in full screen, or with exactly one camera. Top placement needs either one
            // camera with a vertical status of at least ResponsiveMode3, or full screen with
            // exactly two cameras. For example, full screen with three cameras fails both tests
            // and docks the section to the right, vertically.
            if (layoutLogicData.Vertical >= ResponsiveModeEnum.ResponsiveMode3 && layoutLogicData.CamerasCount == 1 ||
                layoutLogicData.IsInFullScreen() && layoutLogicData.CamerasCount == 2)
            {
                ExposureSectionPosition = Dock.Top;
                ExposureSectionOrientation = Orientation.Horizontal;
            }
            else
            {
                ExposureSectionPosition = Dock.Right;
                ExposureSectionOrientation = Orientation.Vertical;
            }
        }

        private void CameraWillChange(WeakReference<IXCamera> value)
        {
            // Hooks handlers only when the new reference still has a live target.
            if (value != null && value.IsAlive)
            {
                // A weak handler on the white-balance mode passes this instance in as @this.
                WeakEventHandler.PropertyChanged(value.Target?.WhiteBalanceMode, this, 
                    (wbProperty, @this, args) =>
                    {
                        // Only availability or enabled changes can alter the toggle command's
                        // CanExecute, so other properties are ignored.
                        if (args.PropertyName != nameof(wbProperty.IsAvailable) &&
                            args.PropertyName != nameof(wbProperty.IsEnabled))
                        {
                            return;
                        }

                        var command = @this._toggleMeasuringWhiteBalanceCommand;
                        // The command is created lazily; if nobody has read it yet, there is
                        // nothing to requery.
                        if (command == null)
                        {
                            return;
                        }

                        // Requery is posted through ForegroundActionBlock rather than run on the
                        // thread that raised the change.
                        ForegroundActionBlock.InvokeAsync(() =>
                        {
                            command.RequeryCanExecute();  
                        });                                        
                    });    
                // Runs the message handler once with the current message before subscribing, so an
                // existing message is handled without waiting for a change.
                CameraMessageChanged(value.Target?.CameraMessage, this, new PropertyChangedEventArgs("Value"));
                WeakEventHandler.PropertyChanged<IBindingCameraProperty<string>, CameraViewModel>(value.Target.CameraMessage, this, CameraMessageChanged);
           }
        }

        /// <summary>
        /// Write-only holder: every assignment first disposes the previous binding, so at most one
        /// binding is kept at a time.
        /// </summary>
        private IDisposable BoundCameraPropertyDestroyer
        {
            set
            {
                _boundCameraPropertyDestroyer?.Dispose();
                _boundCameraPropertyDestroyer = value;
            }
        }

        /// <summary>
        /// The movement has been started.
        /// </summary>
        public void StartMoving()
        {
        }

        /// <summary>
        /// The movement has been ended.
        /// </summary>
        public void EndMoving()
        {
        }

        /// <summary>
        /// Handles the Click event.
        /// </summary>
        public void Click()
        {
            // Forwards to Image, creating the image view model if needed.
            IsSelected = true;
        }

        /// <summary>
        /// Gathers the inputs LayoutLogic needs: camera count, vertical and horizontal responsive
        /// statuses, and the measured picture width.
        /// </summary>
        private struct LayoutLogicData
        {
            public int CamerasCount;
            public ResponsiveModeEnum Vertical;
            public ResponsiveModeEnum Horizontal;
            public double WidthOfCamView;

            public bool IsInFullScreen()
            {
                // Full screen means neither direction is in any responsive mode; for example, a
                // vertical status of ResponsiveMode3 with a horizontal status of None does not
                // count.
                return Vertical == ResponsiveModeEnum.None && Horizontal == ResponsiveModeEnum.None;
            }
        }
    }
}
