namespace brameRen.Common.Capturing
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Common.Contracts;
    using Common.Core;
    using Common.Processing;
    using Common.Utils;
    using GARTARO.C1.Framework;
    using global::P1.CaptureCore;
    using static Common.Core.HackedCaptureCoreProperties;
    using ColorRGB = GARTARO.C1.Common.ColorRGB;
    using H = HackedPropertyId;
    using P = global::P1.CaptureCore.EnumCameraPropertyId;
    using X = global::P1.CaptureCore.EnumIxdeVikCameraPropertyId;

    /// <summary>Ids of capture-object properties CameraCommon reads.</summary>
    internal static class CameraManager
    {
        public enum EnumObjectPropertyId : uint
        {
            IMAGE_LINE_NUMBER = CaptureObjectProperty.imgLineNumber,
            IMAGE_NUMBER_IN_LINE = CaptureObjectProperty.imgNumberInLine,
        }
    }

    /// <summary>
    /// One connected camera (or one head of a multi-head unit) over the camera SDK: its properties
    /// (made on first use from the SDK ids), capture, black reference, live view and the capture
    /// counts and logs.
    /// </summary>
    internal partial class Camera : ProcessingRecipeProvider, IXCamera, IXCameraInternal, ICommonCamera
    {
        public enum MultiHeadUnitType { Left, Right }

        /// <summary>Group and name of each HackedPropertyId, in the enum's order.</summary>
        private static readonly string[] HackedNames =
        {
            "Black Calibration|Mode", "Black Calibration|Kind", "Capture|Capture Enabled", "Capture|Can Enter Live View",
            "Shutter|Maintenance Warning", "Shutter|Maintenance Limit", "HDMI|Layout", "HDMI|Live View", "HDMI|Overlay",
            "HDMI|Transparency", "HDMI|Preview Time", "HDMI|Preview Orientation", "HDMI|Preview Size", "Storage|Local Storage",
            "Storage|Host Storage", "System|Anti Flickering", "System|Serial Device Type", "System|Serial Link Mode",
            "System|DJI Positioning Mode", "System|Low Power Mode", "Settings|Restore White Balance",
            "Settings|Restore Network Setup", "Settings|Restore To Defaults", "Info|Profile", "Settings|Save Restore",
            "Storage|Format Card", "Network|Static Setup", "Network|IP Address", "Network|Address Mask", "Network|Gateway",
            "Network|DHCP Enabled", "Network|DHCP Address", "Network|Status", "Network|Bonjour Status", "Network|Enable Bonjour",
            "Network|Enable Bonjour On Restart", "Info|Camera Message", "Info|Camera Message Acknowledge", "Info|System Time",
            "Storage|Storage Capacity", "System|Enable 10G", "Capture|Capture Preview Size", "Focus|Focus Peaking",
            "Focus|Focus Peaking Threshold",
        };

        private readonly ICamera _camera;
        private readonly Observer _observer;
        private readonly IDictionary<int, IHackedCaptureCoreProperty> _hacked;
        private readonly Dictionary<uint, List<IXCameraPropertyObserver>> _observers = new Dictionary<uint, List<IXCameraPropertyObserver>>();
        private readonly ConcurrentDictionary<string, IDisposable> _made = new ConcurrentDictionary<string, IDisposable>();
        private readonly CameraMonitor _monitor;
        private Guid _groupId;
        private CameraType _cameraType;
        private bool _isActive, _shouldSwitchToLastCapture, _isErrorLogEnabled, _useWeekSecGpsTimeFormat;
        private int _preferableIndex = -1;
        private TimeSpan _captureInterval = TimeSpan.FromSeconds(1);
        private string _captureDirectorySlave;

        public Camera(ICamera camera)
        {
            _camera = camera;
            Model = (ModelId)(int)camera.ModelId;
            _hacked = ForCamera(camera, Enumerable.Range(0, HackedNames.Length).ToDictionary(i => i, i =>
            {
                var gn = HackedNames[i].Split('|');
                return new HackedCaptureCorePropertyDescriptor(gn[0], gn[1]);
            }));
            HackedToCorePropertyId = _hacked.ToDictionary(p => (HackedPropertyId)p.Key, p => p.Value.Id);
            _cameraType = SerialNumberAnalyzer.IsMultiHead(SystemSerial) ? CameraType.MultiHead : CameraType.SingleHead;
            _observer = new Observer(this);
            camera.RegisterObserver(_observer);
            camera.FileName = FileNameOf;

            Watch((uint)P.Camera_Name, nameof(CameraName));
            Watch((uint)P.Lens_Name, nameof(LensName));
            Watch((uint)P.Camera_Firmware, nameof(CameraFirmware));
            Watch(_hacked[(int)H.Profile].Id, nameof(Profile));
            Watch((uint)P.Shutter_Exposures_Counter, nameof(ShutterExposuresCounter));
            Watch((uint)P.Min_Capture_Interval, nameof(MinCaptureInterval));
            Watch(_hacked[(int)H.NetStatusAndActions].Id, nameof(NetSettingsStatus));
            Watch(_hacked[(int)H.StorageCapacity].Id, nameof(FreeDiskSpace));
            Watch(CaptureEnabled, nameof(CanTakeBlackReference));
            Watch(CanEnterLiveView, nameof(IsLiveViewAvailable));

            _monitor = new CameraMonitor(this);
            _monitor.ShutterReleaseFailed += OnMonitorFailure;
            _monitor.ImageReceivingFailed += OnMonitorFailure;
            _monitor.ImageSavingFailed += OnMonitorFailure;
        }

        #region Identity

        internal ICamera Native => _camera;
        public string Name => CameraName;
        public string CameraSerial => _camera.SerialNumber;
        public string SystemSerial => _camera.SystemSerialNumber;
        public MultiHeadUnitType UnitType => _camera.UnitNumber == 2 ? MultiHeadUnitType.Right : MultiHeadUnitType.Left;
        public ModelId Model { get; }
        public bool IsIxm => ((int)Model & (int)ModelId.IMX_MASK) == (int)ModelId.IMX_MASK;
        public bool IsOnline => _camera.IsConnected;
        public IDictionary<HackedPropertyId, uint> HackedToCorePropertyId { get; }

        public string CameraName
        {
            get => Text((uint)P.Camera_Name) is string name && name != "" ? name : CameraSerial;
            set { if (!string.IsNullOrEmpty(value)) Write((uint)P.Camera_Name, p => p.SetValue(value)); }
        }

        public string CameraTypeName => CameraType == CameraType.MultiHead ? $"{UnitType} head" : "Single head";
        public string LensName => Text((uint)P.Lens_Name);
        public string Manufacturer => Text((uint)P.Manufacturer);
        public string ModelName => Model.ToString();
        public string Profile => Text(_hacked[(int)H.Profile].Id);
        public string CameraFirmware => Text((uint)P.Camera_Firmware);
        public bool CanBeGrouped => true;
        public Guid GroupId { get => _groupId; set => Set(ref _groupId, value); }
        public CameraType CameraType { get => _cameraType; set => Set(ref _cameraType, value); }
        protected override CameraType GetProcessingCameraType() => CameraType;

        #endregion

        #region Properties

        public IBindingCameraProperty<uint> CaptureCount => B<uint>(P.Capture_Count);
        public IBindingCameraProperty<string> LensSerial => B<string>(P.Lens_Serial);
        public IBindingCameraProperty<string> ShutterSerial => B<string>(P.Shutter_Serial);
        public IBindingCameraProperty<string> LensFirmware => B<string>(P.Lens_Firmware);
        public IBindingCameraProperty<string> LensProductionDate => B<string>(P.Lens_Production_Date);
        public IBindingCameraProperty<uint> ApertureCounter => B<uint>(P.Aperture_Counter);
        public IBindingCameraProperty<double> LensFocalLenght => B<double>(P.Lens_Focal_Length);

        public ICameraValuePropertyEnumerable FmcMode => E(IsIxm ? (uint)X.FMC_Mode : (uint)X.IXB_FMC_MODE, "FMC_Mode");
        public IBindingCameraProperty<double> FmcGroundSpeed => B<double>(X.FMC_Ground_Speed);
        public IBindingCameraProperty<double> FmcGsd => B<double>(X.FMC_GSD);
        public ICameraValuePropertyEnumerable Iso => E((uint)P.ISO);
        public ICameraValuePropertyEnumerable Aperture => E((uint)P.Aperture);
        public ICameraValuePropertyEnumerable ShutterMode => E((uint)P.Shutter_Mode);
        public ICameraValuePropertyEnumerable ShutterSpeed => E((uint)P.Shutter);
        public ICameraValuePropertyEnumerable ExposureBias => E((uint)P.Exposure_Bias);
        public IAutoExposureSettings AutoExposureSettings => Make(() => new AutoExposureSettings(this, this));
        public uint? ShutterExposuresCounter => Read((uint)P.Shutter_Exposures_Counter, p => p.GetValueUInt32());
        public IBindingCameraProperty<uint> LeafShutterMaintenanceWarning => B<uint>(H.LeafShutterMaintenanceWarning);
        public IBindingCameraProperty<uint> LeafShutterMaintenanceLimit => B<uint>(H.LeafShutterMaintenanceLimit);
        public ulong FreeDiskSpace => Read(_hacked[(int)H.StorageCapacity].Id, p => { p.GetValue(out ulong v); return v; }) ?? 0;
        public IBindingCameraProperty<uint> ImageTypicalSize => B<uint>(P.Image_Typical_Size);

        public ICameraEnumPropertyEnumerable<DarkCalibrationKind> BlackReferenceKind => En<DarkCalibrationKind>(H.BlackCalibrationKind);
        public ICameraEnumPropertyEnumerable<DarkCalibrationMode> BlackReferenceMode => En(H.BlackCalibrationMode, IsIxm ? null : IxuDarkCalibrationMode);
        public ICameraValuePropertyEnumerable ImageCompression => E((uint)P.Image_Compression);
        public ICameraValuePropertyEnumerable WhiteBalanceMode => E((uint)P.White_Balance_Mode);
        public ICameraValuePropertyEnumerable GpsReceiver => E((uint)P.Gps_Receiver);
        public ICameraValuePropertyEnumerable GpsBaudRate => E((uint)P.Gps_Baud_Rate);
        public IBindingCameraProperty<bool> GpsEnabled => B<bool>(P.Gps_Enabled);
        public ICameraValuePropertyEnumerable CameraOrientationMode => E((uint)P.Orientation_Mode);
        public ICameraValuePropertyEnumerable HdmiLayout => E(H.HdmiLayout);
        public IBindingCameraProperty<bool> HdmiEnableLiveView => B<bool>(H.HdmiEnableLiveView);
        public IBindingCameraProperty<bool> HdmiEnableOverlay => B<bool>(H.HdmiEnableOverlay);
        public IBindingCameraProperty<uint> HdmiTransparency => B<uint>(H.HdmiTransparancy);
        public ICameraValuePropertyEnumerable HdmiPreviewTime => E(H.HdmiPreviewTime);
        public ICameraValuePropertyEnumerable HdmiPreviewOrientation => E(H.HdmiPreviewOrientation);
        public ICameraValuePropertyEnumerable HdmiPreviewSize => E(H.HdmiPreviewSize);
        public ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupLocalStorage => En<StorageMode>(H.CaptureSetupLocalStorage);
        public ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupHostStorage => En<StorageMode>(H.CaptureSetupHostStorage);
        public ICameraValuePropertyEnumerable AntiFlickering => E(H.AntiflickeringEs);
        public ICameraValuePropertyEnumerable SerialDeviceType => E(H.SerialDeviceType);
        public ICameraValuePropertyEnumerable SerialLinkMode => E(H.SerialLinkMode);
        public ICameraValuePropertyEnumerable DjiPositioningMode => E(H.DjiPositioningMode);
        public ICameraValuePropertyEnumerable LowPowerMode => E(H.LowPowerMode);
        public IBindingCameraProperty<bool> RestoreWhiteBalance => B<bool>(H.RestoreWhiteBalance);
        public IBindingCameraProperty<bool> RestoreNetworkSetup => B<bool>(H.RestoreNetworkSetup);
        public IBindingCameraProperty<bool> NetStaticSetup => B<bool>(H.NetStatticSetup);
        public IBindingCameraProperty<string> NetIpAddress => B<string>(H.NetIpAddress);
        public IBindingCameraProperty<string> NetAddressMask => B<string>(H.NetAddressMask);
        public IBindingCameraProperty<string> NetGateway => B<string>(H.NetGateway);
        public IBindingCameraProperty<bool> NetDhcpEnabled => B<bool>(H.NetDhcpEnebled);
        public IBindingCameraProperty<string> NetDhcpAddress => B<string>(H.NetDhcpAddress);
        public string NetSettingsStatus => Text(_hacked[(int)H.NetStatusAndActions].Id);
        public IBindingCameraProperty<bool> NetBonjourStatus => B<bool>(H.NetBonjourStatus);
        public IBindingCameraProperty<bool> NetEnableBonjour => B<bool>(H.NetEnableBonjour);
        public IBindingCameraProperty<bool> NetEnableBonjourOnRestart => B<bool>(H.NetEnableBonkourOnRestart);
        public IBindingCameraProperty<string> CameraMessage => B<string>(H.CameraMessage);
        public IBindingCameraProperty<bool> CameraMessageAcknowledge => B<bool>(H.CamreaMessageAcknowledge);
        public IBindingCameraProperty<bool> Enable10G => B<bool>(H.Enable10G);
        public ICameraValuePropertyEnumerable CapturePreviewSize => E(H.CapturePreviewSize);
        public IBindingCameraProperty<double> FocusDistance => B<double>(P.Focus_Distance);
        public IBindingCameraProperty<double> FocusDriveDistanceTarget => B<double>(P.Focus_Drive_Distance_Target);
        public IBindingCameraProperty<uint> FocusEncoder => B<uint>(P.Focus_Encoder);
        public IBindingCameraProperty<uint> FocusDriveEncoderTarget => B<uint>(P.Focus_Drive_Encoder_Target);
        public IBindingCameraProperty<bool> FocusPeaking => B<bool>(H.FocusPeaking);
        public IBindingCameraProperty<uint> FocusPeakingThreshold => B<uint>(H.FocusPeakingThreshold);
        public IBindingCameraProperty<bool> CaptureEnabled => B<bool>(H.CaptureEnabled);
        public IBindingCameraProperty<bool> CanEnterLiveView => B<bool>(H.CanEnterLiveView);

        public ICameraAction RestoreSettingsToDefaults => A(H.RestoreToDefaults, true);
        public ICameraAction SaveSettingsToCard => A(H.SettingsSaveRestore, (int)SettingsSaveRestore.Backup);
        public ICameraAction RestoreSettingsFromCard => A(H.SettingsSaveRestore, (int)SettingsSaveRestore.Restore);
        public ICameraAction FormatCard => A(H.FormatXqdCard, true);
        public ICameraAction NetRevertSettings => A(H.NetStatusAndActions, (int)NetSettingsStatusAction.Revert);
        public ICameraAction NetApplySettingsNow => A(H.NetStatusAndActions, (int)NetSettingsStatusAction.ActivateNow);
        public ICameraAction NetApplySettingsOnRestart => A(H.NetStatusAndActions, (int)NetSettingsStatusAction.ForOnRestart);

        /// <summary>DarkCalibrationMode against the other models' values (DarkCalibrationModeIxu).</summary>
        private static readonly P1SdkEnumConverter<DarkCalibrationMode> IxuDarkCalibrationMode = new P1SdkEnumConverter<DarkCalibrationMode>(
            m => (int)(m == DarkCalibrationMode.Always ? DarkCalibrationModeIxu.Forced : m == DarkCalibrationMode.Never ? DarkCalibrationModeIxu.Suppress : DarkCalibrationModeIxu.Normal),
            v => v == (int)DarkCalibrationModeIxu.Forced ? DarkCalibrationMode.Always : v == (int)DarkCalibrationModeIxu.Suppress ? DarkCalibrationMode.Never : DarkCalibrationMode.Normal);

        private IHackedCaptureCoreProperty Hacked(H id) => _hacked[(int)id];
        private IBindingCameraProperty<T> B<T>(P id, [CallerMemberName] string n = null) => Make(() => new BindingCameraProperty<T>(id, this), n);
        private IBindingCameraProperty<T> B<T>(X id, [CallerMemberName] string n = null) => Make(() => new BindingCameraProperty<T>(id, this), n);
        private IBindingCameraProperty<T> B<T>(H id, [CallerMemberName] string n = null) => Make(() => new BindingCameraProperty<T>(Hacked(id), this), n);
        private ICameraValuePropertyEnumerable E(uint id, [CallerMemberName] string n = null) => Make(() => new CameraValuePropertyEnumerable((EnumCameraPropertyId)id, this), n);
        private ICameraValuePropertyEnumerable E(H id, [CallerMemberName] string n = null) => Make(() => new CameraValuePropertyEnumerable(Hacked(id), this), n);
        private ICameraEnumPropertyEnumerable<T> En<T>(H id, P1SdkEnumConverter<T> converter = null, [CallerMemberName] string n = null) => Make(() => new CameraPropertyEnumerable<T>(Hacked(id), this, converter), n);
        private ICameraAction A(H id, object value, [CallerMemberName] string n = null) => Make(() => new CameraAction(this, Hacked(id).Id, value), n);

        /// <summary>The object made for a member on its first use (a second one made in a race is dropped).</summary>
        private T Make<T>(Func<T> make, [CallerMemberName] string name = null) where T : class, IDisposable
        {
            if (_made.TryGetValue(name, out var made))
                return (T)made;
            var item = make();
            if (!_made.TryAdd(name, item))
                item.Dispose();
            return (T)_made[name];
        }

        private string Text(uint id)
        {
            using (var p = _camera.GetProperty(id))
                return p == null || p.IsDisabled() ? null : p.ToString();
        }

        /// <summary>Null when the camera lacks the property or has it disabled.</summary>
        private T? Read<T>(uint id, Func<IProperty, T> read) where T : struct
        {
            using (var p = _camera.GetProperty(id))
                return p == null || p.IsDisabled() ? (T?)null : read(p);
        }

        private bool Write(uint id, Action<IProperty> write)
        {
            try
            {
                using (var p = _camera.GetProperty(id))
                {
                    if (p == null)
                        return false;
                    write(p);
                    return true;
                }
            }
            catch (CaptureCoreException e)
            {
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, e, $"{CameraSerial}: writing property {id} failed: ");
                return false;
            }
        }

        /// <summary>Raises PropertyChanged for the names whenever the SDK property changes.</summary>
        private void Watch(uint id, params string[] names)
        {
            RegisterObserver(id, new Watcher(() => Array.ForEach(names, OnPropertyChanged)));
        }

        private void Watch(ICameraProperty property, params string[] names) =>
            WeakEventHandler.PropertyChanged(property, this, (p, c, a) => Array.ForEach(names, c.OnPropertyChanged));

        private bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        #endregion

        #region IXCameraPropertyProvider

        /// <summary>Calls the observer back at once, as the properties fetch nothing themselves.</summary>
        public void RegisterObserver(uint pId, IXCameraPropertyObserver observer)
        {
            lock (_observers)
            {
                if (!_observers.TryGetValue(pId, out var list))
                    _observers[pId] = list = new List<IXCameraPropertyObserver>();
                list.Add(observer);
            }
            observer.OnPropertyDescriptorChange(_camera, pId);
            observer.OnCameraPropertyChanged(_camera, pId);
        }

        public void UnregisterObserver(uint pId, IXCameraPropertyObserver observer)
        {
            lock (_observers)
                if (_observers.TryGetValue(pId, out var list))
                    list.Remove(observer);
        }

        private IXCameraPropertyObserver[] ObserversOf(uint pId)
        {
            lock (_observers)
                return _observers.TryGetValue(pId, out var list) ? list.ToArray() : new IXCameraPropertyObserver[0];
        }

        /// <summary>The SDK observer: hands property changes to the per-id observers and capture steps to the camera.</summary>
        private sealed class Observer : ICameraObserver
        {
            private readonly LogoFX.Core.WeakReference<Camera> _owner;

            public Observer(Camera owner) => _owner = LogoFX.Core.WeakReference<Camera>.Create(owner);

            public void OnPropertyChanged(ICamera camera, uint propertyId) =>
                Array.ForEach(_owner.Target?.ObserversOf(propertyId) ?? new IXCameraPropertyObserver[0], o => o.OnCameraPropertyChanged(camera, propertyId));

            public void OnPropertyDescriptorChanged(ICamera camera, uint propertyId) =>
                Array.ForEach(_owner.Target?.ObserversOf(propertyId) ?? new IXCameraPropertyObserver[0], o => o.OnPropertyDescriptorChange(camera, propertyId));

            public void OnCaptureEvent(ICamera camera, CaptureEvent captureEvent) => _owner.Target?.OnCaptureEvent(captureEvent);

            public void OnLiveViewImage(ICamera camera, global::P1.CaptureCore.ILiveViewImage image) => _owner.Target?.OnLiveViewImage(image);
        }

        private sealed class Watcher : IXCameraPropertyObserver
        {
            private readonly Action _changed;

            public Watcher(Action changed) => _changed = changed;

            public void OnCameraPropertyChanged(ICamera camObject, uint pId) => _changed();
            public void OnPropertyDescriptorChange(ICamera camObject, uint pId) => _changed();
        }

        /// <summary>Writes one value to a property (e.g. "restore defaults"); enabled while the property is writable.</summary>
        private sealed class CameraAction : ICameraAction, IXCameraPropertyObserver, IDisposable
        {
            private readonly Camera _camera;
            private readonly uint _id;
            private readonly object _value;

            public CameraAction(Camera camera, uint id, object value)
            {
                (_camera, _id, _value) = (camera, id, value);
                camera.RegisterObserver(id, this);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public bool IsEnabled => _camera.Read(_id, p => !p.IsReadOnly()) ?? false;

            public Task<bool> Do() => Task.Run(() => _camera.Write(_id, p =>
            {
                if (_value is bool b) p.SetValue(b);
                else p.SetValue((int)_value);
            }));

            public void OnCameraPropertyChanged(ICamera camObject, uint pId) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            public void OnPropertyDescriptorChange(ICamera camObject, uint pId) => OnCameraPropertyChanged(camObject, pId);
            public void Dispose() => _camera.UnregisterObserver(_id, this);
        }

        #endregion

        #region Settings kept by the application

        public bool IsActive { get => _isActive; set => Set(ref _isActive, value); }
        public bool ShouldSwitchToLastCapture { get => _shouldSwitchToLastCapture; set => Set(ref _shouldSwitchToLastCapture, value); }
        public int PreferableIndex { get => _preferableIndex; set => Set(ref _preferableIndex, value); }
        public bool IsErrorLogEnabled { get => _isErrorLogEnabled; set => Set(ref _isErrorLogEnabled, value); }
        public bool UseWeekSecGpsTimeFormat { get => _useWeekSecGpsTimeFormat; set => Set(ref _useWeekSecGpsTimeFormat, value); }
        public TimeSpan MinCaptureInterval => TimeSpan.FromSeconds(Read((uint)P.Min_Capture_Interval, p => p.GetValueFloat64()) ?? 0);
        public TimeSpan CaptureInterval { get => _captureInterval; set => Set(ref _captureInterval, value); }
        public string CaptureDirectorySlave { get => _captureDirectorySlave; set => Set(ref _captureDirectorySlave, value); }

        public string CaptureDirectory
        {
            get => _camera.CaptureDirectory;
            set
            {
                if (value == _camera.CaptureDirectory)
                    return;
                _camera.CaptureDirectory = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FreeDiskSpace));
            }
        }

        #endregion

        #region Time, counters, resources

        public bool IsCameraTimeAvailable => Read(_hacked[(int)H.SystemTime].Id, p => true) ?? false;

        /// <summary>Local time of the camera clock; the Unix epoch when the camera has no clock.</summary>
        public DateTime GetCameraTime() =>
            Read(_hacked[(int)H.SystemTime].Id, p => { p.GetValue(out ulong us); return DateTimeExtensions.UnixEpoch.AddTicks((long)us * 10).ToLocalTime(); })
            ?? DateTimeExtensions.UnixEpoch;

        public void SetCameraTime(DateTime time) =>
            Write(_hacked[(int)H.SystemTime].Id, p => p.SetValue((ulong)DateTimeExtensions.ToUnixMicroseconds(time)));

        /// <summary>The camera's capture counter; throws when the camera has none.</summary>
        public uint GetNumberOfImagesTaken()
        {
            using (var p = _camera.GetProperty((uint)P.Capture_Count))
                return p?.GetValueUInt32() ?? throw new InvalidOperationException($"{CameraSerial} reports no capture count.");
        }

        public void NotifyOnLowResources(bool isLow) => Write((uint)X.Host_Low_Resources, p => p.SetValue(isLow));

        public void SetCustomWhiteBalance(ColorRGB wb)
        {
            if (!Write((uint)P.Custom_White_Balance, p => p.SetValue(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", wb.R, wb.G, wb.B))))
                Log.LogLine(Log.TraceLevel.Error, LogComponent.Camera, $"{CameraSerial}: custom white balance not set.");
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _camera.UnregisterObserver(_observer);
                _monitor.Dispose();
                foreach (var made in _made.Values)
                    made.Dispose();
                _made.Clear();
                lock (_observers)
                    _observers.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
