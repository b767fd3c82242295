/*
 * Backs the view of one camera's image. It converts the camera's focus distance between meters,
 * feet and encoder steps, and edits the focus encoder target by drag, keys and step commands. It
 * also tracks zoom and white-balance state, which feed the capture mode agent's play mode and
 * presentation logic. The camera is held through a weak reference, and its property changes become
 * notifications on the derived properties here. Dispose removes the ordinary event handlers and
 * cancels any pending zoomed-image request.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common;
using brameRen.Client.Common.Helpers;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.Notifications;
using brameRen.Client.Common.UIServices;
using brameRen.Client.Common.ViewModels;
using brameRen.Client.Shared.Controls.Zoomer;
using brameRen.Common.Capturing;
using brameRen.Common.Contracts;
using brameRen.Common.Core;
using brameRen.Common.Model;
using brameRen.Common.Utils;
using brameRen.Settings.ViewModels;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Extensions;
using LogoFX.Client.Mvvm.ViewModel.Services;
using GARTARO.C1.Framework;

#endregion

namespace brameRen.Camera.ViewModels
{
	public class ImageViewModel : ScreenObjectViewModel<IActiveImage>, IHandle<DeferredActionExecutionNotification>
	{
		/// <summary>
		/// Largest drag offset on each axis that still counts as a click: a drag of (1, -2) is a
		/// click, one of (3, 0) is not.
		/// </summary>
		private const int ClickGap = 2;
		/// <summary>
		/// Encoder target value saved when a drag starts; written back on a click, on Escape and by
		/// DisableFocusValueInputCommand.
		/// </summary>
		private uint _oldFocusValue = 0;
		/// <summary>
		/// Meters are multiplied by this to get feet, so 2 m shows as 6.56168 ft; feet are divided
		/// by it on the way back.
		/// </summary>
		private const double KMetersToFeetRatio = 3.28084;
		
		private ICommand _focusStartDragCommand;
		public ICommand FocusStartDragCommand
		{
			get
			{
				// Created once on first read; it snapshots the encoder target before the drag so
				// that a click can undo changes made while dragging.
				return _focusStartDragCommand
				       ?? (_focusStartDragCommand = ActionCommand.Do(
					       () =>
					       {
						       _oldFocusValue = FocusEncoderTarget.Value;
						       IsDragging = true;
					       }));
			}
		}

		private ICommand _focusEndDragCommand;
		public ICommand FocusEndDragCommand
		{
			get
			{
				return _focusEndDragCommand
				       ?? (_focusEndDragCommand = ActionCommand<DragCompletedEventArgs>.Do(
					       (e =>
					       {
						       IsDragging = false;

						       // Treated as a click rather than a drag: the snapshot is restored
						       // and direct text entry of the focus value is opened.
						       if (Math.Abs(e.HorizontalChange) <= ClickGap &&
						           Math.Abs(e.VerticalChange) <= ClickGap)
						       {
							       FocusEncoderTarget.Value = _oldFocusValue;
							       FocusValueInputEnabled = true;
						       }
					       })));
			}
		}

		private ICommand _disableFocusValueInputCommand;
		public ICommand DisableFocusValueInputCommand
		{
			get
			{
				return _disableFocusValueInputCommand
				       ?? (_disableFocusValueInputCommand = ActionCommand.Do(
					       () =>
					       {
						       // Does nothing unless text entry is open, so a closed editor never
						       // overwrites the current target with an old snapshot.
						       if (!FocusValueInputEnabled)
						       {
							       return;
						       }

						       FocusValueInputEnabled = false;
						       FocusEncoderTarget.Value = _oldFocusValue;
					       }));
			}
		}

		private ICommand _focusKeyUpCommand;
		public ICommand FocusKeyUpCommand
		{
			get
			{
				return _focusKeyUpCommand
				       ?? (_focusKeyUpCommand = ActionCommand<KeyEventArgs>.Do(
					       (e) =>
					       {
						       if (!FocusValueInputEnabled)
						       {
							       return;
						       }

						       // Return keeps the typed value and Escape reverts to the snapshot;
						       // both mark the key handled, while other keys are ignored and left
						       // unhandled.
						       switch (e.Key)
						       {
							       case Key.Return:
								       e.Handled = true;
								       FocusValueInputEnabled = false;
								       break;
							       case Key.Escape:
								       e.Handled = true;
								       FocusValueInputEnabled = false;
								       FocusEncoderTarget.Value = _oldFocusValue;
								       break;
						       }
					       }));
			}
		}


		private ICommand _decreaseFocusCommand;
		public ICommand DecreaseFocusCommand
		{
			get
			{
				// Enabled while the target exists and Min <= Value < Max, then raises Value by one
				// step; with Min 0, Max 100 and Value 100 it is disabled. The requery hooks
				// re-evaluate this on Value, MinValue and MaxValue changes of the target read when
				// the command is built.
				return _decreaseFocusCommand
				       ?? (_decreaseFocusCommand = ActionCommand.When(() => FocusEncoderTarget != null && FocusEncoderTarget.Value < FocusEncoderTarget.MaxValue && FocusEncoderTarget.Value >= FocusEncoderTarget.MinValue).Do(() => { if (FocusEncoderTarget != null) FocusEncoderTarget.Value++; }).RequeryOnPropertyChanged(FocusEncoderTarget,
						   () => FocusEncoderTarget.Value).RequeryOnPropertyChanged(FocusEncoderTarget,
							   () => FocusEncoderTarget.MinValue).RequeryOnPropertyChanged(FocusEncoderTarget, () => FocusEncoderTarget.MaxValue));
			}
		}


		private ICommand _increaseFocusCommand;
		public ICommand IncreaseFocusCommand
		{
			get
			{
				// Enabled while Min < Value <= Max, then lowers Value by one step; because Value
				// must exceed MinValue, the uint never drops below zero here.
				return _increaseFocusCommand
				       ?? (_increaseFocusCommand = ActionCommand.When(() => FocusEncoderTarget != null && FocusEncoderTarget.Value > FocusEncoderTarget.MinValue && FocusEncoderTarget.Value <= FocusEncoderTarget.MaxValue).Do(() => { if (FocusEncoderTarget != null) FocusEncoderTarget.Value--; }).RequeryOnPropertyChanged(FocusEncoderTarget,
						   () => FocusEncoderTarget.Value).RequeryOnPropertyChanged(FocusEncoderTarget,
							   () => FocusEncoderTarget.MinValue).RequeryOnPropertyChanged(FocusEncoderTarget,
							   () => FocusEncoderTarget.MaxValue));
			}
		}

	    private bool _focusValueInputEnabled;
	    public bool FocusValueInputEnabled
	    {
	        get { return _focusValueInputEnabled; }
	        private set { this.Set(ref _focusValueInputEnabled, value); }
	    }

	    private bool _isDragging;
	    public bool IsDragging
	    {
	        get { return _isDragging; }
	        private set { this.Set(ref _isDragging, value); }
	    }

	    /// <summary>
	    /// Null when _camera.Target is null; the focus commands and InitializeFocusControl check
	    /// for that.
	    /// </summary>
	    public IBindingCameraProperty<uint> FocusEncoderTarget
	    {
	        get { return _camera.Target?.FocusDriveEncoderTarget; }
	    }

	    /// <summary>
	    /// Both this and FocusDistanceTarget read the camera's measured FocusDistance in the
	    /// selected unit; only the FocusDistanceTarget setter writes to the camera, through
	    /// FocusDistanceToCamera.
	    /// </summary>
	    public double FocusDistance
	    {
	        get { return FocusDistanceFromCamera().Value;}
	        
	    }

	    public double FocusDistanceTarget
	    {
	        get { return FocusDistanceFromCamera().Value; }
	        set { FocusDistanceToCamera(value); }
	    }

	    /// <summary>
	    /// The bounds come from FocusDriveDistanceTarget for meters and feet, and from the encoder
	    /// target for steps.
	    /// </summary>
	    public double FocusDriveDistanceTargetMin
	    {
	        get
	        {
                return FocusDistanceFromCamera().Min;
	        }
	    }

	    public double FocusDriveDistanceTargetMax
	    {
	        get
	        {
                return FocusDistanceFromCamera().Max;
	        }
	    }

        /// <summary>
        /// Its CurrentItem selects the display unit; it is assigned only in InitializeFocusControl,
        /// and the two conversion helpers read it.
        /// </summary>
        public ICollectionView FocusDistanceUnits { get; private set; }

        private readonly IDataService _dataService;

		/// <summary>
		/// Source for the most recent zoomed-image request, cancelled before a new request, on
		/// reset and in Dispose.
		/// </summary>
		private CancellationTokenSource _lastZoomCancellationTokenSource = null;
		private readonly ICaptureModeAgent _captureModeAgent;
		private readonly LogoFX.Core.WeakReference<IXCamera> _camera;

		private void InitializeFocusControl(IAppCore appCore)
		{
		    // Without an enabled encoder target nothing is wired, FocusDistanceUnits stays
		    // unassigned and the focus properties get no change notifications.
		    if (FocusEncoderTarget == null || !FocusEncoderTarget.IsEnabled)
		        return;

		    FocusDistanceUnits = appCore.FocusDistanceUnits;

            // Trigger notifications on property change
		    _camera.Target?.FocusDriveDistanceTarget.WeakPropertyChanged(this, (o, @this, arg3) =>
		    {
		        @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMin");
		    });
            // Each handler gets this view model as @this and refreshes only what its source feeds:
            // the drive target changes Min, the encoder target changes Min, Max and
            // FocusDistanceTarget, and measured distance or encoder position changes all four.
            _camera.Target?.FocusDriveEncoderTarget.WeakPropertyChanged(this, (o, @this, arg3) =>
            {
                @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMin");
                @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMax");
                @this.NotifyOfPropertyChange("FocusDistanceTarget");
            });

            _camera.Target?.FocusDistance.WeakPropertyChanged(this, (o, @this, arg3) =>
            {
                @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMax");
                @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMin");
                @this.NotifyOfPropertyChange("FocusDistance");
                @this.NotifyOfPropertyChange("FocusDistanceTarget");
            });
            _camera.Target?.FocusEncoder.WeakPropertyChanged(this, (o, @this, arg3) =>
            {
                @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMax");
                @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMin");
                @this.NotifyOfPropertyChange("FocusDistance");
                @this.NotifyOfPropertyChange("FocusDistanceTarget");
            });

            // A unit change rescales every displayed number, so all four focus values are
            // refreshed.
            FocusDistanceUnits.WeakCurrentChanged(this, (units, @this, args) =>
		    {
		        @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMax");
		        @this.NotifyOfPropertyChange("FocusDriveDistanceTargetMin");
		        @this.NotifyOfPropertyChange("FocusDistance");
		        @this.NotifyOfPropertyChange("FocusDistanceTarget");
		    });
        }

	    /// <summary>
	    /// A focus value with its allowed range, all in the currently selected unit.
	    /// </summary>
	    private struct FocusDistanceData
	    {
	        public FocusDistanceData(double value, double min, double max)
	        {
	            Value = value;
	            Min = min;
	            Max = max;
	        }
	        
            public double Value { get; }
	        public double Min { get; }
	        public double Max { get; }
	    }

	    /// <summary>
	    /// With FocusDistance 2 m and a drive range of 0.5 to 10 m, feet gives (6.56, 1.64, 32.81)
	    /// and meters gives (2, 0.5, 10); steps returns encoder position and encoder target bounds
	    /// unscaled. A unit matching none of the three yields (-1, -1, -1).
	    /// </summary>
	    private FocusDistanceData FocusDistanceFromCamera()
	    {
	        var nativeValue = ((System.ComponentModel.CollectionViewExtensions.ProxyMenuItem) FocusDistanceUnits.CurrentItem).Native;

	        // Native is compared with Equals against boxed enum values, so it must hold a
	        // FocusDistanceUnits to match any branch.
	        if (nativeValue.Equals(brameRen.Common.Contracts.FocusDistanceUnits.Feet))
	        {
	            return new FocusDistanceData(_camera.Target.FocusDistance.Value * KMetersToFeetRatio,
	                _camera.Target.FocusDriveDistanceTarget.MinValue * KMetersToFeetRatio,
	                _camera.Target.FocusDriveDistanceTarget.MaxValue * KMetersToFeetRatio);
	        }
	        if (nativeValue.Equals(brameRen.Common.Contracts.FocusDistanceUnits.Meters))
	        {
	            return new FocusDistanceData(_camera.Target.FocusDistance.Value, _camera.Target.FocusDriveDistanceTarget.MinValue,
	                _camera.Target.FocusDriveDistanceTarget.MaxValue);
	        }
	        if (nativeValue.Equals(brameRen.Common.Contracts.FocusDistanceUnits.Steps))
	        {
	            return new FocusDistanceData(_camera.Target.FocusEncoder.Value, FocusEncoderTarget.MinValue,
	                FocusEncoderTarget.MaxValue);
	        }

	        return new FocusDistanceData(-1, -1, -1);
	    }

	    /// <summary>
	    /// Inverse of FocusDistanceFromCamera: 6.56168 ft becomes a 2 m drive target, meters pass
	    /// through, and steps are cast to uint so 12.7 becomes 12; an unknown unit is only logged
	    /// and leaves the camera unchanged.
	    /// </summary>
	    private void FocusDistanceToCamera(double uiValue)
	    {
            /*
             * Get use-configured unit type and set backend property accordingly.
             */
	        var nativeValue = ((System.ComponentModel.CollectionViewExtensions.ProxyMenuItem) FocusDistanceUnits.CurrentItem).Native;
            if (nativeValue.Equals(brameRen.Common.Contracts.FocusDistanceUnits.Feet))
	        {
	            _camera.Target.FocusDriveDistanceTarget.Value = uiValue / KMetersToFeetRatio;
	        }
	        else if (nativeValue.Equals(brameRen.Common.Contracts.FocusDistanceUnits.Meters))
	        {
	            _camera.Target.FocusDriveDistanceTarget.Value = uiValue;
	        }
	        else if (nativeValue.Equals(brameRen.Common.Contracts.FocusDistanceUnits.Steps))
	        {
	            FocusEncoderTarget.Value = (uint)uiValue;
	        }
	        else
	        {
	            Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.General, $"ERROR: Unknown focus distance unit {nativeValue}!");
	        }
	    }

		private RequestZoomedImageArgs _currentZoomParams;

	    private double? _zoomRatio;

		private bool _isInZoom;

	    private bool _isZoomInteractive;

	    private ILayoutAgent _layoutAgent;

	    /// <summary>
	    /// The camera subscription is weak, while the capture mode agent and camera collection
	    /// handlers are ordinary events removed in Dispose; focus setup runs last because it reads
	    /// the camera through _camera.
	    /// </summary>
	    public ImageViewModel(IXCamera camera, IProcessingService processingService, ICaptureModeAgent captureModeAgent, IDataService dataService, IAppCore appCore)
			: base(new ActiveImage(camera))
		{
			_captureModeAgent = captureModeAgent;
			_camera = LogoFX.Core.WeakReference<IXCamera>.Create(camera);
			_dataService = dataService;
			LayoutAgent = UIServicesContext.Current.GetService<ILayoutAgent>();
			camera.WeakPropertyChanged(this, (cam, a, args) => CameraOnPropertyChanged(a, cam, args));
			_captureModeAgent.PropertyChanged += ProcessingServiceOnPropertyChanged;
			_dataService.CamerasNotification.CollectionChanged += CamerasOnCollectionChanged;
			UIServicesContext.Current.GetService<IEventAggregator>().SubscribeOnPublishedThread(this);
		    FormattedContext = "Compact";
			InitializeFocusControl(appCore);
		}

		public RequestZoomedImageArgs CurrentZoomParams
		{
			get { return _currentZoomParams; }
			set
			{
				// Compared by reference, so an equal but distinct args object still triggers a new
				// zoomed-image request; setting null only clears the field and does not cancel a
				// pending request.
				if (ReferenceEquals(CurrentZoomParams, value))
				{
					return;
				}

				_currentZoomParams = value;

				if (_currentZoomParams != null)
				{
					MakeZoomedImageRequest(_currentZoomParams.SourceRect, _currentZoomParams.DestinationRect);
				}

				NotifyOfPropertyChange(() => CurrentZoomParams);
			}
		}

		private System.Windows.Point _curentZoomingCenterPoint = new System.Windows.Point(0.5, 0.5);
		public System.Windows.Point CurentZoomingCenterPoint
		{
			get
			{
				return _curentZoomingCenterPoint;
			}
			set
			{
				if (Equals(_curentZoomingCenterPoint, value))
				{
					return;
				}

				_curentZoomingCenterPoint = value;
				NotifyOfPropertyChange(() => CurentZoomingCenterPoint);

			}
		}

		public double? ZoomRatio
		{
			get { return _zoomRatio; }
			set
			{
				if (Equals(_zoomRatio, value))
				{
					return;
				}

				// A non-null ratio sets IsInZoom and null clears it; IsInZoom = false in turn sets
				// ZoomRatio to null, and the equality guards stop that loop after one pass.
				_zoomRatio = value;
				IsInZoom = ZoomRatio != null;
				NotifyOfPropertyChange(() => ZoomRatio);
			}
		}

		public bool IsInZoom
		{
			get { return _isInZoom; }
			set
			{
				if (_isInZoom == value)
				{
					return;
				}

				_isInZoom = value;

				if (!_isInZoom)
				{
					ZoomRatio = null;
				}

                // Every change in either direction switches the capture mode agent's presentation
                // logic.
                _captureModeAgent.SwitchPresentationLogic();

				NotifyOfPropertyChange(() => IsInZoom);
			}
		}

		public bool IsZoomInteractive
		{
			get { return _isZoomInteractive; }
			set
			{
				if (value.Equals(_isZoomInteractive))
				{
					return;
				}

				_isZoomInteractive = value;

                CheckPlayMode();

				NotifyOfPropertyChange(() => IsZoomInteractive);
			}
		}

		/// <summary>
		/// Stored in the capture mode agent; the setter has no change check and raises no
		/// notification itself, which arrives through the agent's PropertyChanged via
		/// ProcessingServiceOnPropertyChanged.
		/// </summary>
		public bool IsMeasuringWhiteBalance
		{
		    get { return _captureModeAgent.IsMeasuringWhiteBalance; }
		    set
		    {
		        _captureModeAgent.IsMeasuringWhiteBalance = value;
		        CheckPlayMode();
		    }
		}

		/// <summary>
		/// Refreshed when the camera collection changes and when a new capture image arrives.
		/// </summary>
		public bool IsIAmSingle => _dataService.CameraCount == 1;

        public ILayoutAgent LayoutAgent
		{
			get { return _layoutAgent; }
			set
			{
				if (ReferenceEquals(LayoutAgent, value))
				{
					return;
				}

				_layoutAgent = value;

				NotifyOfPropertyChange(() => LayoutAgent);
			}
		}

		private LogoFX.Client.Mvvm.ViewModel.Contracts.IObjectViewModel _imageInfoViewModel;
		public LogoFX.Client.Mvvm.ViewModel.Contracts.IObjectViewModel ImageInfo
		{
			get
			{
				return _imageInfoViewModel;
			}
			private set
			{
				if (ReferenceEquals(_imageInfoViewModel, value))
				{
					return;
				}

				// The old info view model is deactivated and closed before it is replaced, and the
				// new one is activated after the change notification; neither async call is
				// awaited.
				if (_imageInfoViewModel != null)
				{
					ScreenExtensions.TryDeactivateAsync(_imageInfoViewModel, true);
				}
				_imageInfoViewModel = value;
				NotifyOfPropertyChange(() => ImageInfo);

				if (_imageInfoViewModel != null)
				{
					ScreenExtensions.TryActivateAsync(_imageInfoViewModel);
				}

				NotifyOfPropertyChange(() => IsZoomerEnabled);
			}
		}

		private LogoFX.Client.Mvvm.ViewModel.Contracts.IObjectViewModel _cameraInfoViewModel;
		public LogoFX.Client.Mvvm.ViewModel.Contracts.IObjectViewModel CameraInfo
		{
			get
			{
				// Built once, from whatever camera the weak reference holds on first read.
				return _cameraInfoViewModel
					?? (_cameraInfoViewModel = new CameraInfoViewModel(_camera.Target));
			}
		}

		private CameraDataViewModel _cameraData;
		public CameraDataViewModel CameraData
		{
			get
			{
				return _cameraData
					?? (_cameraData = new CameraDataViewModel(new CameraData(_camera.Target)));
			}
        }

		private string _formattedContext;
		public string FormattedContext
		{
			get
			{
				return _formattedContext;
			}
			set
			{
				if (string.Equals(_formattedContext, value))
				{
					return;
				}

				_formattedContext = value;
				NotifyOfPropertyChange(() => FormattedContext);
			}
		}


		protected override void OnIsSelectedChangedOverride(bool newValue, bool oldValue)
		{
			base.OnIsSelectedChangedOverride(newValue, oldValue);

			// IsZoomerEnabled also depends on IsSelected, so selection changes must refresh it.
			NotifyOfPropertyChange(() => IsZoomerEnabled);
		}

		public bool IsZoomerEnabled => IsSelected && ImageInfo != null;

        private void CheckPlayMode()
        {
            // Play mode is on only when neither zoom interaction nor white-balance measuring is
            // active.
            _captureModeAgent.IsPlayMode = !_isZoomInteractive && !_captureModeAgent.IsMeasuringWhiteBalance;
        }

		private ICommand _imageTapCommand;
		public ICommand ImageTapCommand
		{
			get
			{
				return _imageTapCommand
				       ?? (_imageTapCommand = ActionCommand.Do(
					       () => _captureModeAgent.TapImage()));
			}
		}

        /// <summary>
        /// Cancels the previous request first; the camera hands back the new request's cancellation
        /// source through the out parameter.
        /// </summary>
        private void MakeZoomedImageRequest(Rectangle sourceRectangle, Rectangle destinationRectangle)
        {
            _lastZoomCancellationTokenSource?.Cancel();
            _camera.Target.ProcessZoomedImageAsync(sourceRectangle, destinationRectangle, out _lastZoomCancellationTokenSource);
        }

        public void OnResetZoomedImage(ResetZoomedImageEventArgs e)
        {
            if (_lastZoomCancellationTokenSource != null)
            {
                _lastZoomCancellationTokenSource.Cancel();
                // Cleared after cancelling so a later request or Dispose does not cancel it again.
                _lastZoomCancellationTokenSource = null;
            }

            _camera.Target.ResetZoomedImage();
        }

        public void MeasureWhiteBalance(RequestWhiteBalanceEventArgs e)
        {
            if (Model.Image.Value == null)
            {
                return;
            }

            // Measurement coordinates are truncated to whole numbers, so (10.7, 3.2) becomes (10,
            // 3).
            var point = new System.Drawing.Point(
                (int)e.MeasurementPoint.X,
                (int)e.MeasurementPoint.Y);

            Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.Processing,
                $"Measuring white balance at: ({point.X:F3}, {point.Y:F3}");

            // The continuation runs on the caller's synchronization context once the pick task
            // finishes in any state, and ends measuring, which also updates play mode.
            _camera.Target.PickWhiteBalance(point).ContinueWith(t => IsMeasuringWhiteBalance = false, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void CameraOnPropertyChanged(ImageViewModel @this, IXCamera camera, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ActiveCaptureImage":
                    Execute.OnUIThread(
                        () =>
                        {
                            // A new capture image ends zoom interaction and measuring, and its
                            // image info replaces the previous one.
                            @this.IsZoomInteractive = false;
                            @this.IsMeasuringWhiteBalance = false;
                            @this.NotifyOfPropertyChange(() => @this.IsIAmSingle);
                            @this.ImageInfo = new ImageDataViewModel(new ImageInfo(@this.Model.CaptureImage.Value));
                        });
                    break;

                case "IsLiveViewEnabled":

                    Execute.OnUIThread(
                         () =>
                         {
                             // Toggling live view leaves zoom and picks the "Video" or "Compact"
                             // display context.
                             @this.IsInZoom = false;
                             @this.ZoomRatio = null;
                             @this.FormattedContext = camera.IsLiveViewEnabled ? "Video" : "Compact";
                         });
                    break;
            }
        }

		private void ProcessingServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyOfPropertyChange(() => IsMeasuringWhiteBalance);
		}

		private void CamerasOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			NotifyOfPropertyChange(() => IsIAmSingle);
		}

		public override void Dispose()
		{
			// Handlers added as ordinary events are removed here; the event aggregator is looked
			// up again and may be absent.
			_lastZoomCancellationTokenSource?.Cancel();
			_captureModeAgent.PropertyChanged -= ProcessingServiceOnPropertyChanged;
			_dataService.CamerasNotification.CollectionChanged -= CamerasOnCollectionChanged;
			UIServicesContext.Current.GetService<IEventAggregator>()?.Unsubscribe(this);
			base.Dispose();
		}

		public Task HandleAsync(DeferredActionExecutionNotification message, CancellationToken cancellationToken)
		{
			// Zoom is left and play mode forced on before the deferred action runs synchronously,
			// so the task is already complete when returned.
			IsInZoom = false;
		    _captureModeAgent.IsPlayMode = true;
            message.Action.Invoke();
			return Task.CompletedTask;
		}
	}
}
