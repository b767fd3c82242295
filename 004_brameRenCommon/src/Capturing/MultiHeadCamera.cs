namespace brameRen.Common.Capturing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Common.Contracts;
    using Common.Core;
    using Common.Processing;
    using Common.Utils;
    using global::P1.CaptureCore;
    using ColorRGB = GARTARO.C1.Common.ColorRGB;

    /// <summary>
    /// The two heads of a multi-head unit as one camera, known by the unit's system serial. Settings
    /// are read from the left head and written to both; captures, live view and flight-plan data go
    /// to both; counts are the sums of the heads'. The unit keeps the EXIF/ID logs of both heads in
    /// its capture folder.
    /// </summary>
    internal partial class MultiHeadCamera : ProcessingRecipeProvider, IXCamera, IXCameraInternal, ICameraObserver
    {
        private static readonly string[] CountNames = { nameof(PendingImageCount), nameof(TakenImageCount), nameof(SavedImageCount), nameof(FailedImageCount) };
        private readonly Camera[] _heads;
        private string _captureDirectorySlave;
        private SavedImageData _lastSavedImageData;

        public MultiHeadCamera(List<Camera> heads)
        {
            Left = heads.FirstOrDefault(h => h.UnitType == Camera.MultiHeadUnitType.Left) ?? heads[0];
            Right = heads.First(h => h != Left);
            _heads = new[] { Left, Right };
        }

        public Camera Left { get; }
        public Camera Right { get; }

        /// <summary>True when both heads are online heads of the same unit.</summary>
        public Task<bool> Initialize()
        {
            if (Left.SystemSerial == null || Left.SystemSerial != Right.SystemSerial || !_heads.All(h => h.IsOnline))
                return Task.FromResult(false);
            Left.Native.RegisterObserver(this);
            foreach (var head in _heads)
            {
                head.IsExifLogEnabled = false;
                head.PropertyChanged += OnHeadPropertyChanged;
                head.PropertyDataChanged += OnHeadPropertyDataChanged;
                head.Events += OnHeadEvent;
            }
            return Task.FromResult(true);
        }

        private void OnHeadPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LastSavedImageData))
                LastSavedImageData = ((Camera)sender).LastSavedImageData;
            else if (e.PropertyName == nameof(ActiveCaptureImage))
                JoinCaptures();
            else if (!CountNames.Contains(e.PropertyName))
                OnPropertyChanged(e.PropertyName);
        }

        private void OnHeadPropertyDataChanged(object sender, PropertyDataChangedEventArgs<decimal> e)
        {
            var sum = Sum(e.PropertyName);
            OnPropertyDataChanged(sum - (e.NewValue - e.OldValue), sum, e.PropertyName);
        }

        private void OnHeadEvent(IXCamera head, CameraEventArgs args)
        {
            if (args.ImgData != null)
                lock (_heads)
                    AddFileToExifLog(Path.Combine(CaptureDirectory, args.ImgData.Name), args.ImgData.Properties);
            RaiseCameraEvent(this, args);
        }

        /// <summary>A setting written to the left head is written to the right head too.</summary>
        void ICameraObserver.OnPropertyChanged(ICamera left, uint id)
        {
            using (var from = left.GetProperty(id))
            using (var to = Right.Native.GetProperty(id))
                if (to != null && !to.IsReadOnly() && !to.IsDisabled() && !from.IsDisabled())
                    to.SetValue(from);
        }

        void ICameraObserver.OnPropertyDescriptorChanged(ICamera camera, uint id) { }
        void ICameraObserver.OnCaptureEvent(ICamera camera, CaptureEvent captureEvent) { }
        void ICameraObserver.OnLiveViewImage(ICamera camera, global::P1.CaptureCore.ILiveViewImage image) { }

        private decimal Sum(string count) => _heads.Sum(h =>
            count == nameof(PendingImageCount) ? h.PendingImageCount : count == nameof(TakenImageCount) ? h.TakenImageCount
            : count == nameof(SavedImageCount) ? h.SavedImageCount : h.FailedImageCount);

        private void Both(Action<Camera> action) => Array.ForEach(_heads, action);

        protected override CameraType GetProcessingCameraType() => CameraType.MultiHead;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Left.Native.UnregisterObserver(this);
                foreach (var head in _heads)
                {
                    head.PropertyChanged -= OnHeadPropertyChanged;
                    head.PropertyDataChanged -= OnHeadPropertyDataChanged;
                    head.Events -= OnHeadEvent;
                }
            }
            base.Dispose(disposing);
        }

        #region The unit as a whole

        public string CameraSerial => Left.SystemSerial;
        public string CameraName { get => Left.CameraName; set => Both(h => h.CameraName = value); }
        public string CameraTypeName => "Multi-head";
        public CameraType CameraType { get => CameraType.MultiHead; set { } }
        public bool IsOnline => _heads.All(h => h.IsOnline);
        public decimal PendingImageCount => Sum(nameof(PendingImageCount));
        public decimal TakenImageCount => Sum(nameof(TakenImageCount));
        public decimal SavedImageCount => Sum(nameof(SavedImageCount));
        public decimal FailedImageCount => Sum(nameof(FailedImageCount));
        public bool ImageTransferInProgress => _heads.Any(h => h.ImageTransferInProgress);

        public SavedImageData LastSavedImageData
        {
            get => _lastSavedImageData;
            private set
            {
                _lastSavedImageData = value;
                OnPropertyChanged();
            }
        }

        public string CaptureDirectory
        {
            get => Left.CaptureDirectory;
            set
            {
                Left.CaptureDirectory = value;
                Right.CaptureDirectory = CaptureDirectorySlave ?? value;
            }
        }

        /// <summary>The right head's folder; the common one when not set.</summary>
        public string CaptureDirectorySlave
        {
            get => _captureDirectorySlave;
            set
            {
                _captureDirectorySlave = value;
                Right.CaptureDirectory = value ?? Left.CaptureDirectory;
                OnPropertyChanged();
            }
        }

        public Func<ICaptureImageProperties, string> FilenamePrefix { get => Left.FilenamePrefix; set => Both(h => h.FilenamePrefix = value); }
        public bool ShutterRelease() => _heads.Select(h => h.ShutterRelease()).ToList().All(ok => ok);
        public bool TakeBlackReference() => _heads.Select(h => h.TakeBlackReference()).ToList().All(ok => ok);
        public bool CanTakeBlackReference => _heads.All(h => h.CanTakeBlackReference);
        public bool IsLiveViewEnabled => _heads.Any(h => h.IsLiveViewEnabled);
        public bool IsLiveViewAvailable => _heads.All(h => h.IsLiveViewAvailable);
        public void SetLiveViewEnabled(bool newValue) => Both(h => h.SetLiveViewEnabled(newValue));
        public void AddFlightPlanData(TakenImageData data) => Both(h => h.AddFlightPlanData(data));
        public void NotifyOnLowResources(bool isLow) => Both(h => h.NotifyOnLowResources(isLow));
        public void SetCustomWhiteBalance(ColorRGB wb) => Both(h => h.SetCustomWhiteBalance(wb));
        public void SetCameraTime(DateTime time) => Both(h => h.SetCameraTime(time));
        public Guid GroupId { get => Left.GroupId; set => Both(h => h.GroupId = value); }
        public bool IsActive { get => Left.IsActive; set => Both(h => h.IsActive = value); }
        public bool ShouldSwitchToLastCapture { get => Left.ShouldSwitchToLastCapture; set => Both(h => h.ShouldSwitchToLastCapture = value); }
        public int PreferableIndex { get => Left.PreferableIndex; set => Both(h => h.PreferableIndex = value); }
        public bool IsErrorLogEnabled { get => Left.IsErrorLogEnabled; set => Both(h => h.IsErrorLogEnabled = value); }
        public bool UseWeekSecGpsTimeFormat { get => Left.UseWeekSecGpsTimeFormat; set => Both(h => h.UseWeekSecGpsTimeFormat = value); }
        public TimeSpan CaptureInterval { get => Left.CaptureInterval; set => Both(h => h.CaptureInterval = value); }
        public TimeSpan MinCaptureInterval => new TimeSpan(_heads.Max(h => h.MinCaptureInterval.Ticks));

        #endregion

        #region Read from the left head

        public ModelId Model => Left.Model;
        public bool IsIxm => Left.IsIxm;
        public IDictionary<HackedPropertyId, uint> HackedToCorePropertyId => Left.HackedToCorePropertyId;
        public void RegisterObserver(uint pId, IXCameraPropertyObserver observer) => Left.RegisterObserver(pId, observer);
        public void UnregisterObserver(uint pId, IXCameraPropertyObserver observer) => Left.UnregisterObserver(pId, observer);
        public uint GetNumberOfImagesTaken() => Left.GetNumberOfImagesTaken();
        public DateTime GetCameraTime() => Left.GetCameraTime();
        public bool IsCameraTimeAvailable => Left.IsCameraTimeAvailable;
        public string LensName => Left.LensName;
        public bool CanBeGrouped => Left.CanBeGrouped;
        public string Manufacturer => Left.Manufacturer;
        public string ModelName => Left.ModelName;
        public string Profile => Left.Profile;
        public string CameraFirmware => Left.CameraFirmware;
        public IBindingCameraProperty<uint> CaptureCount => Left.CaptureCount;
        public IBindingCameraProperty<string> LensSerial => Left.LensSerial;
        public IBindingCameraProperty<string> ShutterSerial => Left.ShutterSerial;
        public IBindingCameraProperty<string> LensFirmware => Left.LensFirmware;
        public IBindingCameraProperty<string> LensProductionDate => Left.LensProductionDate;
        public IBindingCameraProperty<uint> ApertureCounter => Left.ApertureCounter;
        public IBindingCameraProperty<double> LensFocalLenght => Left.LensFocalLenght;
        public ICameraValuePropertyEnumerable FmcMode => Left.FmcMode;
        public IBindingCameraProperty<double> FmcGroundSpeed => Left.FmcGroundSpeed;
        public IBindingCameraProperty<double> FmcGsd => Left.FmcGsd;
        public ICameraValuePropertyEnumerable Iso => Left.Iso;
        public ICameraValuePropertyEnumerable Aperture => Left.Aperture;
        public ICameraValuePropertyEnumerable ShutterMode => Left.ShutterMode;
        public ICameraValuePropertyEnumerable ShutterSpeed => Left.ShutterSpeed;
        public ICameraValuePropertyEnumerable ExposureBias => Left.ExposureBias;
        public IAutoExposureSettings AutoExposureSettings => Left.AutoExposureSettings;
        public uint? ShutterExposuresCounter => Left.ShutterExposuresCounter;
        public IBindingCameraProperty<uint> LeafShutterMaintenanceWarning => Left.LeafShutterMaintenanceWarning;
        public IBindingCameraProperty<uint> LeafShutterMaintenanceLimit => Left.LeafShutterMaintenanceLimit;
        public ulong FreeDiskSpace => Math.Min(Left.FreeDiskSpace, Right.FreeDiskSpace);
        public IBindingCameraProperty<uint> ImageTypicalSize => Left.ImageTypicalSize;
        public ICameraEnumPropertyEnumerable<DarkCalibrationKind> BlackReferenceKind => Left.BlackReferenceKind;
        public ICameraEnumPropertyEnumerable<DarkCalibrationMode> BlackReferenceMode => Left.BlackReferenceMode;
        public ICameraValuePropertyEnumerable ImageCompression => Left.ImageCompression;
        public ICameraValuePropertyEnumerable WhiteBalanceMode => Left.WhiteBalanceMode;
        public ICameraValuePropertyEnumerable GpsReceiver => Left.GpsReceiver;
        public ICameraValuePropertyEnumerable GpsBaudRate => Left.GpsBaudRate;
        public IBindingCameraProperty<bool> GpsEnabled => Left.GpsEnabled;
        public ICameraValuePropertyEnumerable CameraOrientationMode => Left.CameraOrientationMode;
        public ICameraValuePropertyEnumerable HdmiLayout => Left.HdmiLayout;
        public IBindingCameraProperty<bool> HdmiEnableLiveView => Left.HdmiEnableLiveView;
        public IBindingCameraProperty<bool> HdmiEnableOverlay => Left.HdmiEnableOverlay;
        public IBindingCameraProperty<uint> HdmiTransparency => Left.HdmiTransparency;
        public ICameraValuePropertyEnumerable HdmiPreviewTime => Left.HdmiPreviewTime;
        public ICameraValuePropertyEnumerable HdmiPreviewOrientation => Left.HdmiPreviewOrientation;
        public ICameraValuePropertyEnumerable HdmiPreviewSize => Left.HdmiPreviewSize;
        public ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupLocalStorage => Left.CaptureSetupLocalStorage;
        public ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupHostStorage => Left.CaptureSetupHostStorage;
        public ICameraValuePropertyEnumerable AntiFlickering => Left.AntiFlickering;
        public ICameraValuePropertyEnumerable SerialDeviceType => Left.SerialDeviceType;
        public ICameraValuePropertyEnumerable SerialLinkMode => Left.SerialLinkMode;
        public ICameraValuePropertyEnumerable DjiPositioningMode => Left.DjiPositioningMode;
        public ICameraValuePropertyEnumerable LowPowerMode => Left.LowPowerMode;
        public IBindingCameraProperty<bool> RestoreWhiteBalance => Left.RestoreWhiteBalance;
        public IBindingCameraProperty<bool> RestoreNetworkSetup => Left.RestoreNetworkSetup;
        public IBindingCameraProperty<bool> NetStaticSetup => Left.NetStaticSetup;
        public IBindingCameraProperty<string> NetIpAddress => Left.NetIpAddress;
        public IBindingCameraProperty<string> NetAddressMask => Left.NetAddressMask;
        public IBindingCameraProperty<string> NetGateway => Left.NetGateway;
        public IBindingCameraProperty<bool> NetDhcpEnabled => Left.NetDhcpEnabled;
        public IBindingCameraProperty<string> NetDhcpAddress => Left.NetDhcpAddress;
        public string NetSettingsStatus => Left.NetSettingsStatus;
        public IBindingCameraProperty<bool> NetBonjourStatus => Left.NetBonjourStatus;
        public IBindingCameraProperty<bool> NetEnableBonjour => Left.NetEnableBonjour;
        public IBindingCameraProperty<bool> NetEnableBonjourOnRestart => Left.NetEnableBonjourOnRestart;
        public IBindingCameraProperty<string> CameraMessage => Left.CameraMessage;
        public IBindingCameraProperty<bool> CameraMessageAcknowledge => Left.CameraMessageAcknowledge;
        public IBindingCameraProperty<bool> Enable10G => Left.Enable10G;
        public ICameraValuePropertyEnumerable CapturePreviewSize => Left.CapturePreviewSize;
        public IBindingCameraProperty<double> FocusDistance => Left.FocusDistance;
        public IBindingCameraProperty<double> FocusDriveDistanceTarget => Left.FocusDriveDistanceTarget;
        public IBindingCameraProperty<uint> FocusEncoder => Left.FocusEncoder;
        public IBindingCameraProperty<uint> FocusDriveEncoderTarget => Left.FocusDriveEncoderTarget;
        public IBindingCameraProperty<bool> FocusPeaking => Left.FocusPeaking;
        public IBindingCameraProperty<uint> FocusPeakingThreshold => Left.FocusPeakingThreshold;
        public IBindingCameraProperty<bool> CaptureEnabled => Left.CaptureEnabled;
        public IBindingCameraProperty<bool> CanEnterLiveView => Left.CanEnterLiveView;
        public ICameraAction RestoreSettingsToDefaults => Left.RestoreSettingsToDefaults;
        public ICameraAction SaveSettingsToCard => Left.SaveSettingsToCard;
        public ICameraAction RestoreSettingsFromCard => Left.RestoreSettingsFromCard;
        public ICameraAction FormatCard => Left.FormatCard;
        public ICameraAction NetRevertSettings => Left.NetRevertSettings;
        public ICameraAction NetApplySettingsNow => Left.NetApplySettingsNow;
        public ICameraAction NetApplySettingsOnRestart => Left.NetApplySettingsOnRestart;

        #endregion
    }
}
