/*
 * Presents one camera's data: it lazily builds an auto-exposure view model from the camera's
 * settings, mirrors the model's low-disk-space flag, and switches to simple controls when the
 * layout agent reports a small vertical size. The event aggregator and layout agent come from the
 * current UI services context at construction. The warning flag is copied from the model without
 * side effects. Clearing it through its setter opens a message box that either publishes a
 * navigation request to camera settings or turns the warning back on. The layout subscription
 * begins at initialization and ends only when the screen is closed.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.ViewModel.Extensions;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.Notifications;
using brameRen.Client.Common.UIServices;
using brameRen.Common;
using brameRen.MessageBox;
using brameRen.Settings.AutoExposure.ViewModels;
using brameRen.Common.Capturing;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Core;
using ICameraData = brameRen.Client.Common.Models.ICameraData;

namespace brameRen.Client.Common.ViewModels
{
    public class CameraDataViewModel : ScreenObjectViewModel<ICameraData>
    {
        #region Fields

        private readonly ILayoutAgent _layoutAgent;
        private readonly IEventAggregator _eventAggregator;

        private AutoExposureViewModel _autoExposureViewModel;
        
        private bool _isControlsInSimpleView;
        private bool _isFreeDiskSpaceLowWarning;

        #endregion

        #region Ctor

        public CameraDataViewModel(ICameraData model)
            : base(model)
        {
            _eventAggregator = UIServicesContext.Current.GetService<IEventAggregator>();
            _layoutAgent = UIServicesContext.Current.GetService<ILayoutAgent>();

            // WeakDelegate.From wraps the handler for the model subscription. The field is then
            // seeded directly, so construction never opens the popup.
            model.PropertyChanged += WeakDelegate.From(ModelPropertyChanged);
            _isFreeDiskSpaceLowWarning = base.Model.IsFreeDiskSpaceLow;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Auto-exposure ViewModel
        /// </summary>
        public AutoExposureViewModel AutoExposure
        {
            // Created on first read from Model.Target.AutoExposureSettings and reused afterwards.
            get { return _autoExposureViewModel ?? (_autoExposureViewModel = CreateAutoExposureViewModel()); }
        }

        /// <summary>
        /// Whether simplified controls like Zoom and Pan are applicable
        /// </summary>
        public bool IsControlsInSimpleView
        {
            get { return _isControlsInSimpleView; }
            set { Set(ref _isControlsInSimpleView, value); }
        }

        private string _messages = "";

        /// <summary>
        /// Frame-specific messages.
        /// </summary>
        public string Messages
        {
            get { return _messages; }
            private set { Set(ref _messages, value); }
        }

        /// <summary>
        /// Presents the visibility of the warning notification, when 
        /// free disk space for this camera's capture directory is low.
        /// </summary>
        public bool IsFreeDiskSpaceLowWarning
        {
            get { return _isFreeDiskSpaceLowWarning; }
            set
            {
                // Only a real change continues, and only a change to false opens the popup.
                // Setting true, as the popup's Cancel path does, just updates the value.
                if (!Set(ref _isFreeDiskSpaceLowWarning, value)) return;
                if (IsFreeDiskSpaceLowWarning) return;
                ShowFreeDiskSpaceLowWarningPopup();
            }
        }

        #endregion

        #region Methods

        private async void ShowFreeDiskSpaceLowWarningPopup()
        {
            // Without a property-provider target there is no capture directory to name, so no
            // popup appears and the flag stays false.
            if (!(Model.Target is ICameraPropertyProvider camPropertyProvider)) return;

            var iXMsgBox = UIServicesContext.Current.GetService<IbrameRenMessageBox>();
            // GetPathRoot reduces the capture directory to its root, so a directory such as
            // C:\Captures\Cam1 is reported as C:\.
            var result = await iXMsgBox.Show("Low Disk Space Warning.",
                 $"You are running out of free space on disk {System.IO.Path.GetPathRoot(camPropertyProvider.CaptureDirectory)} " +
                 $"for camera {Model.Target?.CameraName}. " +
                 $"Press \"Settings\" to change Capture Directory for the camera.",
                MessageBoxButton.OKCancel,
                "Settings",
                "Cancel");

            // OK is the button labelled Settings; any other result, including Cancel, restores the
            // warning.
            if (System.Windows.MessageBoxResult.OK == result)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new NavigateToCameraSettingsNotification(camPropertyProvider));
            }
            else
            {
                IsFreeDiskSpaceLowWarning = true;
            }
        }

        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ICameraData.IsFreeDiskSpaceLow))
            {
                // The field is written directly and the change is announced by hand, so model
                // updates never go through the setter and never open the popup.
                _isFreeDiskSpaceLowWarning = base.Model.IsFreeDiskSpaceLow;
                NotifyOfPropertyChange(() => IsFreeDiskSpaceLowWarning);
            }
            
        }

        private AutoExposureViewModel CreateAutoExposureViewModel()
        {
            var autoExposureModel = new AutoExposureModel(Model.Target.AutoExposureSettings);
            return new AutoExposureViewModel(autoExposureModel);
        }

        private void LayoutAgentOnLayoutChanged(object sender, LayoutManagerEventArgs e)
        {

            // Relies on the order of ResponsiveModeEnum: Minimal1 and every value below it select
            // simple controls. Until the first LayoutChanged event, the flag keeps its false
            // default.
            IsControlsInSimpleView = _layoutAgent.VerticalResponsiveStatus <= ResponsiveModeEnum.Minimal1;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Subscribed once at initialization. A deactivation that is not a close keeps this
            // subscription, so layout changes are still tracked while the screen is inactive.
            _layoutAgent.LayoutChanged += LayoutAgentOnLayoutChanged;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (close)
            {
                // Only a close detaches the handler, which removes the layout agent's event
                // reference to this view model.
                _layoutAgent.LayoutChanged -= LayoutAgentOnLayoutChanged;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        #endregion
    }
}
