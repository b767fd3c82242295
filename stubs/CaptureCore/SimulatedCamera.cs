// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): one simulated camera. It keeps
// its settings, tells observers of changes, captures into stand-in raw files (StandIn.RawFormat) and
// streams live-view frames rendered from a synthetic scene whose brightness follows ISO, shutter,
// aperture and exposure bias.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StandIn.RawFormat;

namespace P1.CaptureCore
{
    using P = EnumCameraPropertyId;
    using X = EnumIxdeVikCameraPropertyId;
    using T = EnumValueType;

    internal sealed class SimulatedCamera : ICamera
    {
        const int SensorW = 640, SensorH = 480, ThumbW = 160, ThumbH = 120, LiveW = 320, LiveH = 240;
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        readonly object _lock = new object();
        readonly Dictionary<uint, PropertyState> _props = new Dictionary<uint, PropertyState>();
        readonly ConcurrentQueue<(ulong id, uint line, uint number, long utc)> _flight = new ConcurrentQueue<(ulong, uint, uint, long)>();
        readonly CameraDefinition _def;
        List<ICameraObserver> _observers = new List<ICameraObserver>();
        Dictionary<uint, object> _backup;
        TimeSpan _clockOffset;
        volatile bool _busy, _darkCalibrated;
        Timer _liveTimer;
        int _liveFrame, _inFrame;
        string _captureDirectory;

        public SimulatedCamera(CameraDefinition def)
        {
            _def = def;
            BuildProperties();
            IsConnected = true;
        }

        public string Name => (string)S(P.Camera_Name).Value;
        public string SerialNumber => _def.Serial;
        public uint ModelId => _def.Model;
        public string SystemSerialNumber => _def.SystemSerial;
        public int UnitNumber => _def.Unit;
        public bool IsConnected { get; private set; }
        public string CaptureDirectory { get => _captureDirectory; set { _captureDirectory = value; Changed((uint)X.Storage_Capacity); } }
        public Func<ICaptureImage, string> FileName { get; set; }
        public Rectangle LiveViewCrop { get; set; }
        public bool IsLiveViewActive => _liveTimer != null;

        bool Ixm => (ModelId & 0xFF0) == 0x110;
        int Channels => new uint[] { 0x88, 0x113, 0x116, 0x117 }.Contains(ModelId) ? 1 : 3;
        bool AutoExposure => (int)S(P.Exposure_Program).Value == (Ixm ? 4 : 6);
        PropertyState Fmc => S(Ixm ? X.FMC_Mode : X.IXB_FMC_MODE);
        DateTime CameraTime => DateTime.Now + _clockOffset;
        int ExposureMs => (int)((double)S(P.Shutter).Value * 1000) + 150;

        PropertyState S(P id) => _props[(uint)id];
        PropertyState S(X id) => _props[(uint)id];

        public IProperty GetProperty(uint id) => _props.TryGetValue(id, out var s) ? new Property(s) : null;
        public IPropertyList GetPropertyList() => new PropertyList(_props.Values);

        #region Properties

        PropertyState Add(object id, string group, string name, T type, object value, bool readOnly = false) =>
            _props[Convert.ToUInt32(id)] = new PropertyState
            {
                Id = Convert.ToUInt32(id), Group = group, Name = name, Type = type, Value = value, Default = value,
                ReadOnly = readOnly, Owner = this
            };

        /// <summary>An Enum setting; labels as "value=label|value=label".</summary>
        PropertyState AddEnum(object id, string group, string name, int value, string labels)
        {
            var s = Add(id, group, name, T.Enum, value);
            s.Labels = labels.Split('|').Select(p => p.Split('=')).ToDictionary(p => int.Parse(p[0], CultureInfo.InvariantCulture), p => p[1]);
            return s.Values(s.Labels.Keys.Cast<object>().ToArray());
        }

        void BuildProperties()
        {
            object[] isos = { 50u, 100u, 200u, 400u, 800u, 1600u, 3200u, 6400u };
            object[] apertures = { 2.8, 3.5, 4.0, 4.5, 5.6, 6.3, 8.0, 11.0, 16.0, 22.0 };
            object[] shutters = { 1 / 4000.0, 1 / 2000.0, 1 / 1000.0, 1 / 500.0, 1 / 250.0, 1 / 125.0, 1 / 60.0, 1 / 30.0 };
            var bias = Enumerable.Range(-9, 19).Select(i => (object)Math.Round(i / 3.0, 2)).ToArray();
            const string exp = "Exposure", cap = "Capture", net = "Network", onOff = "0=Disable|1=Enable";

            Add(P.ISO, exp, "ISO", T.UInt, 100u).Values(isos).ReadOnlyIf(() => AutoExposure);
            Add(P.Aperture, exp, "Aperture", T.Double, 5.6).Values(apertures).ReadOnlyIf(() => AutoExposure);
            Add(P.Shutter, exp, "Shutter Speed", T.Double, 1 / 1000.0).Values(shutters).ReadOnlyIf(() => AutoExposure);
            Add(P.Exposure_Shutter_Speed, exp, "Exposure Shutter Speed", T.Double, 1 / 1000.0).Values(shutters);
            Add(P.Exposure_Bias, exp, "Exposure Bias", T.Double, 0.0).Values(bias);
            var aeRange = new object[] { X.IXB_HW_APERTURE_OPENING_MIN, X.IXB_HW_APERTURE_OPENING_MAX, X.Exposure_ISO_Min, X.Exposure_ISO_Max, X.Exposure_Shutter_Speed_Min, X.Exposure_Shutter_Speed_Max };
            AddEnum(P.Exposure_Program, exp, "Exposure Program", Ixm ? 0 : 2, Ixm ? "0=Manual|4=Auto" : "2=Manual|6=Auto")
                .Affects(aeRange.Concat(new object[] { P.ISO, P.Aperture, P.Shutter }).ToArray());
            AddEnum(P.AE_Order, exp, "AE Order", 0, "0=ISO, Aperture, Shutter|1=ISO, Shutter, Aperture|2=Aperture, ISO, Shutter|3=Aperture, Shutter, ISO|4=Shutter, Aperture, ISO|5=Shutter, ISO, Aperture");
            Add(X.IXB_HW_APERTURE_OPENING_MIN, exp, "Aperture Min", T.Double, 2.8).Values(apertures);
            Add(X.IXB_HW_APERTURE_OPENING_MAX, exp, "Aperture Max", T.Double, 22.0).Values(apertures);
            Add(X.Exposure_ISO_Min, exp, "ISO Min", T.UInt, 50u).Values(isos);
            Add(X.Exposure_ISO_Max, exp, "ISO Max", T.UInt, 6400u).Values(isos);
            Add(X.Exposure_Shutter_Speed_Min, exp, "Shutter Speed Min", T.Double, 1 / 4000.0).Values(shutters);
            Add(X.Exposure_Shutter_Speed_Max, exp, "Shutter Speed Max", T.Double, 1 / 30.0).Values(shutters);
            foreach (var id in aeRange)
                _props[Convert.ToUInt32(id)].ReadOnlyIf(() => !AutoExposure);
            AddEnum(P.Shutter_Mode, exp, "Shutter Mode", 0, "0=Leaf Shutter|1=Electronic Shutter");
            AddEnum(P.White_Balance_Mode, "Image", "White Balance", 0, "0=Auto|1=Daylight|2=Cloudy|3=Custom");
            Add(P.Custom_White_Balance, "Image", "Custom White Balance", T.String, "1,1,1");
            AddEnum(P.Image_Compression, "Image", "Image Compression", 0, "0=Raw Large|1=Raw Small");
            AddEnum(P.Orientation_Mode, "Image", "Orientation", 0, "0=Landscape|90=Portrait 90|180=Landscape 180|270=Portrait 270");

            Add(X.Capture_Enabled, cap, "Capture Enabled", T.Bool, true, true);
            Add(X.Can_Enter_Live_View, cap, "Can Enter Live View", T.Bool, true, true);
            Add(P.Capture_Count, cap, "Capture Count", T.UInt, _def.Count, true);
            Add(P.Image_Typical_Size, cap, "Image Typical Size", T.UInt, (uint)(SensorW * SensorH * Channels * 2 + 2048), true);
            Add(P.Min_Capture_Interval, cap, "Min Capture Interval", T.Double, 0.7, true);
            AddEnum(X.Capture_Preview_Size, cap, "Capture Preview Size", 0, "0=Small|1=Medium|2=Large");
            AddEnum(X.Capture_Setup_Local_Storage, "Storage", "Local Storage", 1, "0=Disable|1=Enable|2=If Present");
            AddEnum(X.Capture_Setup_Host_Storage, "Storage", "Host Storage", 1, "0=Disable|1=Enable|2=If Present");
            Add(X.Storage_Capacity, "Storage", "Storage Capacity", T.ULong, 0ul, true).Live = FreeSpace;
            Add(X.Format_Xqd_Card, "Storage", "Format Card", T.Bool, false);
            Add(X.Host_Low_Resources, "Storage", "Host Low Resources", T.Bool, false);

            AddEnum(Ixm ? X.FMC_Mode : X.IXB_FMC_MODE, "FMC", "FMC Mode", 0, "0=Off|1=Manual|2=GPS").Affects(X.FMC_GSD, X.FMC_Ground_Speed);
            Add(X.FMC_GSD, "FMC", "GSD", T.Double, 5.0).Range(0.5, 50.0).ReadOnlyIf(() => (int)Fmc.Value != 1);
            Add(X.FMC_Ground_Speed, "FMC", "Ground Speed", T.Double, 60.0).Range(0.0, 150.0).ReadOnlyIf(() => (int)Fmc.Value != 1);
            AddEnum(X.Black_Calibration_Mode, "Black Calibration", "Mode", 0, Ixm ? "0=Normal|2=Always|3=Never" : "0=Normal|1=Forced|2=Suppress");
            AddEnum(X.Black_Calibration_Kind, "Black Calibration", "Kind", 1, "1=As Mode|2=Prerecorded");

            Add(P.Camera_Name, "Info", "Camera Name", T.String, _def.Name);
            Add(P.Camera_Firmware, "Info", "Firmware", T.String, "1.0.0 simulated", true);
            Add(P.Manufacturer, "Info", "Manufacturer", T.String, "IxdeVik", true);
            Add(X.Profile, "Info", "Profile", T.String, "Default");
            Add(X.System_Time, "Info", "System Time", T.ULong, 0ul).Live = () => (ulong)((DateTime.UtcNow + _clockOffset - Epoch).Ticks / 10);
            Add(X.Camera_Message, "Info", "Camera Message", T.String, "", true);
            Add(X.Camera_Message_Acknowledge, "Info", "Camera Message Acknowledge", T.Bool, false);
            Add(P.Lens_Name, "Lens", "Lens Name", T.String, "Simulated 50 mm", true);
            Add(P.Lens_Serial, "Lens", "Lens Serial", T.String, "L" + _def.Serial, true);
            Add(P.Lens_Firmware, "Lens", "Lens Firmware", T.String, "1.0", true);
            Add(P.Lens_Production_Date, "Lens", "Lens Production Date", T.String, "2024-01-01", true);
            Add(P.Lens_Focal_Length, "Lens", "Focal Length", T.Double, 50.0, true);
            Add(P.Aperture_Counter, "Lens", "Aperture Counter", T.UInt, _def.Count, true);
            Add(P.Shutter_Serial, "Shutter", "Shutter Serial", T.String, "S" + _def.Serial, true);
            Add(P.Shutter_Exposures_Counter, "Shutter", "Shutter Exposures Counter", T.UInt, _def.Count, true);
            Add(X.Leaf_Shutter_Maintenance_Warning, "Shutter", "Maintenance Warning", T.UInt, 400000u, true);
            Add(X.Leaf_Shutter_Maintenance_Limit, "Shutter", "Maintenance Limit", T.UInt, 500000u, true);

            Add(P.Focus_Distance, "Focus", "Focus Distance", T.Double, 100.0, true).Range(0.5, 1000.0);
            Add(P.Focus_Drive_Distance_Target, "Focus", "Focus Distance Target", T.Double, 100.0).Range(0.5, 1000.0);
            Add(P.Focus_Encoder, "Focus", "Focus Encoder", T.UInt, 1000u, true).Range(5u, 10000u);
            Add(P.Focus_Drive_Encoder_Target, "Focus", "Focus Encoder Target", T.UInt, 1000u).Range(5u, 10000u);
            Add(X.Focus_Peaking, "Focus", "Focus Peaking", T.Bool, false);
            Add(X.Focus_Peaking_Threshold, "Focus", "Focus Peaking Threshold", T.UInt, 50u).Range(0u, 100u);

            AddEnum(X.Hdmi_Layout, "HDMI", "Layout", 0, "0=Full Screen|1=Side Bar");
            Add(X.Hdmi_Enable_Live_View, "HDMI", "Live View", T.Bool, true);
            Add(X.Hdmi_Enable_Overlay, "HDMI", "Overlay", T.Bool, true);
            Add(X.Hdmi_Transparency, "HDMI", "Transparency", T.UInt, 50u).Range(0u, 100u);
            AddEnum(X.Hdmi_Preview_Time, "HDMI", "Preview Time", 2, "0=Off|1=1 s|2=2 s|5=5 s");
            AddEnum(X.Hdmi_Preview_Orientation, "HDMI", "Preview Orientation", 0, "0=Auto|1=Landscape|2=Portrait");
            AddEnum(X.Hdmi_Preview_Size, "HDMI", "Preview Size", 0, "0=Fit|1=Fill");

            AddEnum(X.Anti_Flickering, "System", "Anti Flickering", 0, "0=Off|50=50 Hz|60=60 Hz");
            AddEnum(X.Serial_Device_Type, "System", "Serial Device Type", 0, "0=None|1=GPS|2=IMU|3=Flight Management");
            AddEnum(X.Serial_Link_Mode, "System", "Serial Link Mode", 0, "0=RS-232|1=RS-422");
            AddEnum(X.Dji_Positioning_Mode, "System", "DJI Positioning Mode", 0, "0=Off|1=GPS|2=RTK");
            AddEnum(X.Low_Power_Mode, "System", "Low Power Mode", 0, onOff);
            Add(X.Enable_10G, "System", "Enable 10G", T.Bool, false);
            Add(X.Restore_White_Balance, "Settings", "Restore White Balance", T.Bool, false);
            Add(X.Restore_Network_Setup, "Settings", "Restore Network Setup", T.Bool, false);
            Add(X.Restore_To_Defaults, "Settings", "Restore To Defaults", T.Bool, false);
            AddEnum(X.Settings_Save_Restore, "Settings", "Save Restore", 0, "0=None|1=Backup|2=Restore");
            AddEnum(P.Gps_Receiver, "GPS", "GPS Receiver", 0, "0=Internal|1=External");
            AddEnum(P.Gps_Baud_Rate, "GPS", "GPS Baud Rate", 1, "0=4800|1=9600|2=19200|3=38400|4=57600|5=115200");
            Add(P.Gps_Enabled, "GPS", "GPS Enabled", T.Bool, _def.Gps != null);

            var addresses = new object[] { X.Net_Ip_Address, X.Net_Address_Mask, X.Net_Gateway };
            Add(X.Net_Static_Setup, net, "Static Setup", T.Bool, false).Affects(addresses);
            foreach (var (id, name) in addresses.Zip(new[] { "IP Address", "Address Mask", "Gateway" }, (i, n) => (i, n)))
                Add(id, net, name, T.String, "").ReadOnlyIf(() => !(bool)S(X.Net_Static_Setup).Value);
            Add(X.Net_Dhcp_Enabled, net, "DHCP Enabled", T.Bool, true);
            Add(X.Net_Dhcp_Address, net, "DHCP Address", T.String, "", true);
            AddEnum(X.Net_Status_And_Actions, net, "Status", 3, "0=Disabled|1=Unknown|2=Processing|3=Applied|4=Applied On Restart|5=Changed|6=Configuration Error|7=Revert|8=Apply Now|9=Apply On Restart");
            Add(X.Net_Bonjour_Status, net, "Bonjour Status", T.Bool, false, true);
            Add(X.Net_Enable_Bonjour, net, "Enable Bonjour", T.Bool, false);
            Add(X.Net_Enable_Bonjour_On_Restart, net, "Enable Bonjour On Restart", T.Bool, false);
        }

        object FreeSpace()
        {
            try { return string.IsNullOrEmpty(CaptureDirectory) ? 0ul : (ulong)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(CaptureDirectory))).AvailableFreeSpace; }
            catch (Exception) { return 0ul; }
        }

        static Type ClrType(T type)
        {
            switch (type)
            {
                case T.Bool: return typeof(bool);
                case T.Double: return typeof(double);
                case T.Int: case T.Enum: case T.MilliDegreesCelsius: return typeof(int);
                case T.Long: return typeof(long);
                case T.String: return typeof(string);
                case T.UInt: return typeof(uint);
                case T.ULong: return typeof(ulong);
                default: throw new CaptureCoreException($"{type} settings can't be written.");
            }
        }

        /// <summary>Checks, converts and stores a write, clamping to a range; then tells the observers.</summary>
        internal void Write(PropertyState s, object value)
        {
            if (!IsConnected || s.Disabled || s.IsReadOnly)
                throw new CaptureCoreException($"{s.Name} can't be written now.");
            object v;
            try { v = Convert.ChangeType(value, ClrType(s.Type), CultureInfo.InvariantCulture); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                throw new CaptureCoreException($"'{value}' is not a {s.Type} value.");
            }
            if (s.List != null && !s.List.Contains(v))
                throw new CaptureCoreException($"'{value}' is not in the value list of {s.Name}.");
            if (s.Min != null)
                v = Comparer.Default.Compare(v, s.Min) < 0 ? s.Min : Comparer.Default.Compare(v, s.Max) > 0 ? s.Max : v;
            s.Value = v;
            Apply(s, v);
            Changed(s.Id);
            foreach (var d in s.Dependents)
            {
                DescriptorChanged(d);
                Changed(d);
            }
        }

        void Set(PropertyState s, object v)
        {
            s.Value = v;
            Changed(s.Id);
        }

        /// <summary>What a write does on the device besides storing the value.</summary>
        void Apply(PropertyState s, object v)
        {
            var writable = _props.Values.Where(p => !p.ReadOnly && p.Live == null && p != s).ToList();
            switch ((X)s.Id)
            {
                case X.System_Time:
                    _clockOffset = Epoch.AddTicks((long)(ulong)v * 10) - DateTime.UtcNow;
                    break;
                case X.Restore_To_Defaults when (bool)v:
                    writable.ForEach(p => Set(p, p.Default));
                    s.Value = false;
                    break;
                case X.Settings_Save_Restore:
                    if ((int)v == 1)
                        _backup = writable.ToDictionary(p => p.Id, p => p.Value);
                    else if ((int)v == 2 && _backup != null)
                        writable.Where(p => _backup.ContainsKey(p.Id)).ToList().ForEach(p => Set(p, _backup[p.Id]));
                    s.Value = 0;
                    break;
                case X.Format_Xqd_Card:
                    s.Value = false;
                    break;
                case X.Camera_Message_Acknowledge when (bool)v:
                    Set(S(X.Camera_Message), "");
                    s.Value = false;
                    break;
                case X.Net_Status_And_Actions:
                    s.Value = (int)v == 9 ? 4 : (int)v >= 7 ? 3 : v;
                    break;
                case X.Net_Static_Setup: case X.Net_Ip_Address: case X.Net_Address_Mask: case X.Net_Gateway:
                case X.Net_Dhcp_Enabled: case X.Net_Enable_Bonjour_On_Restart:
                    Set(S(X.Net_Status_And_Actions), 5);
                    break;
                case X.Net_Enable_Bonjour:
                    Set(S(X.Net_Bonjour_Status), v);
                    break;
            }
            switch ((P)s.Id)
            {
                case P.Focus_Drive_Distance_Target:
                    Set(S(P.Focus_Distance), v);
                    Set(S(P.Focus_Encoder), (uint)Math.Round((double)v * 10));
                    break;
                case P.Focus_Drive_Encoder_Target:
                    Set(S(P.Focus_Encoder), v);
                    Set(S(P.Focus_Distance), (uint)v / 10.0);
                    break;
            }
        }

        #endregion

        #region Observers

        public void RegisterObserver(ICameraObserver observer)
        {
            lock (_lock)
                _observers = new List<ICameraObserver>(_observers) { observer };
        }

        public void UnregisterObserver(ICameraObserver observer)
        {
            lock (_lock)
                _observers = _observers.Where(o => o != observer).ToList();
        }

        void Notify(Action<ICameraObserver> call)
        {
            foreach (var o in _observers)
            {
                try { call(o); }
                catch (Exception e) { Trace.TraceError($"Camera observer failed: {e}"); }
            }
        }

        void Changed(uint id) => Notify(o => o.OnPropertyChanged(this, id));
        void DescriptorChanged(uint id) => Notify(o => o.OnPropertyDescriptorChanged(this, id));

        void Raise(CaptureEventKind kind, uint n, ICaptureImage image = null, string path = null, string error = null)
        {
            var e = new CaptureEvent(kind, n, CameraTime, image, path, error);
            Notify(o => o.OnCaptureEvent(this, e));
        }

        #endregion

        #region Capture

        public void AddFlightPlanData(ulong gpsEventId, uint lineNumber, uint numberInLine, long utcMicroseconds) =>
            _flight.Enqueue((gpsEventId, lineNumber, numberInLine, utcMicroseconds));

        public bool ShutterRelease() => Start(Capture);

        public bool TakeBlackReference() => Start(() =>
        {
            Thread.Sleep(ExposureMs);
            _darkCalibrated = true;
            _busy = false;
            Raise(CaptureEventKind.BlackReferenceTaken, (uint)S(P.Capture_Count).Value);
        });

        bool Start(Action work)
        {
            lock (_lock)
            {
                if (!IsConnected || _busy)
                    return false;
                _busy = true;
            }
            Task.Run(work);
            return true;
        }

        /// <summary>Release (capture disabled, count up), exposure, ready (capture enabled), received, saved.</summary>
        void Capture()
        {
            uint n = 0;
            string path = null;
            try
            {
                Set(S(X.Capture_Enabled), false);
                n = (uint)S(P.Capture_Count).Value + 1;
                Set(S(P.Capture_Count), n);
                Set(S(P.Shutter_Exposures_Counter), (uint)S(P.Shutter_Exposures_Counter).Value + 1);
                Set(S(P.Aperture_Counter), (uint)S(P.Aperture_Counter).Value + 1);
                Raise(CaptureEventKind.ShutterReleased, n);
                Thread.Sleep(ExposureMs);
                var image = TakeImage(n, out var raw);
                _busy = false;
                Set(S(X.Capture_Enabled), true);
                Raise(CaptureEventKind.CaptureReady, n);
                path = Path.Combine(CaptureDirectory ?? "", FileName?.Invoke(image) ?? $"CF{n:D6}{RawFile.Extension}");
                Raise(CaptureEventKind.ImageReceived, n, image, path);
                if (string.IsNullOrEmpty(CaptureDirectory))
                    throw new IOException("No capture directory is set.");
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                raw.Write(path);
                Changed((uint)X.Storage_Capacity);
                Raise(CaptureEventKind.ImageSaved, n, image, path);
            }
            catch (Exception e)
            {
                _busy = false;
                if (!(bool)S(X.Capture_Enabled).Value)
                    Set(S(X.Capture_Enabled), true);
                Raise(CaptureEventKind.CaptureFailed, n, null, path, e.Message);
            }
        }

        ImageObject TakeImage(uint n, out RawFile raw)
        {
            var flight = _flight.TryDequeue(out var f) ? f : ((ulong, uint, uint, long)?)null;
            int ch = Channels, orientation = (int)S(P.Orientation_Mode).Value;
            var px = Render(new Rectangle(0, 0, SensorW, SensorH), SensorW, SensorH, ch, (int)(n % 64) * 16, Gain());
            var xmp = Xmp(n, flight, orientation, ch);
            raw = new RawFile { Width = SensorW, Height = SensorH, Channels = ch, CaptureNumber = n, Xmp = xmp, Pixels = px };
            var image = new ImageObject(n, xmp, To8Bit(px, SensorW, SensorH, ch, SensorW, SensorH), SensorW, SensorH,
                To8Bit(px, SensorW, SensorH, ch, ThumbW, ThumbH), ThumbW, ThumbH);
            image.Set(CaptureObjectProperty.imgSourceArea, T.Size, new Size(SensorW, SensorH));
            image.Set(CaptureObjectProperty.imgOrientation, T.Enum, orientation);
            image.Set(CaptureObjectProperty.imgDimensions, T.Rectangle, new Rectangle(0, 0, SensorW, SensorH));
            if (flight != null)
            {
                image.Set(CaptureObjectProperty.imgLineNumber, T.UInt, f.line);
                image.Set(CaptureObjectProperty.imgNumberInLine, T.UInt, f.number);
            }
            return image;
        }

        double Gain()
        {
            double iso = (uint)S(P.ISO).Value, t = (double)S(P.Shutter).Value, f = 5.6 / (double)S(P.Aperture).Value;
            return Math.Max(0.02, Math.Min(1.5, iso / 100 * t * 250 * f * f * 0.6 * Math.Pow(2, (double)S(P.Exposure_Bias).Value)));
        }

        /// <summary>16-bit pixels of the part src of the scene, scaled to w x h.</summary>
        static ushort[] Render(Rectangle src, int w, int h, int ch, int phase, double gain)
        {
            var px = new ushort[w * h * ch];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sx = src.X + x * src.Width / w, sy = src.Y + y * src.Height / h;
                    double r = 0.2 + 0.6 * sx / SensorW, g = 0.2 + 0.6 * sy / SensorH;
                    double b = ((sx + phase) / 80 + sy / 80) % 2 == 0 ? 0.7 : 0.3;
                    for (int c = 0; c < ch; c++)
                        px[(y * w + x) * ch + c] = (ushort)Math.Min(65535.0, 65535 * gain * (ch == 1 ? (r + g + b) / 3 : c == 0 ? r : c == 1 ? g : b));
                }
            return px;
        }

        /// <summary>8-bit RGB, scaled to ow x oh (a single band is repeated in R, G and B).</summary>
        static byte[] To8Bit(ushort[] px, int w, int h, int ch, int ow, int oh)
        {
            var rgb = new byte[ow * oh * 3];
            for (int y = 0; y < oh; y++)
                for (int x = 0; x < ow; x++)
                    for (int c = 0; c < 3; c++)
                        rgb[(y * ow + x) * 3 + c] = (byte)(px[((y * h / oh) * w + x * w / ow) * ch + (ch == 1 ? 0 : c)] >> 8);
            return rgb;
        }

        /// <summary>The XMP packet of a capture: tiff/exif/aux tags plus the stand-in's own "cam:" tags.</summary>
        string Xmp(uint n, (ulong id, uint line, uint number, long utc)? flight, int orientation, int ch)
        {
            var sb = new StringBuilder();
            void A(string key, object v) => sb.Append(' ').Append(key).Append("=\"")
                .Append(SecurityElement.Escape(Convert.ToString(v, CultureInfo.InvariantCulture))).Append('"');
            double t = (double)S(P.Shutter).Value;
            A("tiff:Make", "IxdeVik");
            A("tiff:Model", $"0x{ModelId:X4}");
            A("tiff:ImageWidth", SensorW);
            A("tiff:ImageLength", SensorH);
            A("exif:ISOSpeedRatings", S(P.ISO).Value);
            A("exif:ExposureTime", t >= 1 ? t.ToString(CultureInfo.InvariantCulture) : "1/" + Math.Round(1 / t));
            A("exif:FNumber", S(P.Aperture).Value);
            A("exif:FocalLength", S(P.Lens_Focal_Length).Value);
            A("exif:DateTimeOriginal", CameraTime.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture));
            A("aux:SerialNumber", SerialNumber);
            A("aux:Lens", S(P.Lens_Name).Value);
            var gps = (bool)S(P.Gps_Enabled).Value ? _def.Gps : null;
            if (gps != null)
            {
                A("exif:GPSLatitude", DegMin(gps[0], 'N', 'S'));
                A("exif:GPSLongitude", DegMin(gps[1], 'E', 'W'));
                A("exif:GPSAltitude", gps[2]);
            }
            if (flight != null || gps != null)
            {
                var utc = flight != null ? Epoch.AddTicks(flight.Value.utc * 10) : DateTime.UtcNow;
                A("exif:GPSTimeStamp", utc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
                A("cam:GpsTimescale", "UTC");
            }
            if (_def.Imu != null)
            {
                A("cam:ImuPitch", _def.Imu[0]);
                A("cam:ImuRoll", _def.Imu[1]);
                A("cam:ImuYaw", _def.Imu[2]);
                A("cam:ImuYawRef", "True");
            }
            if (flight != null)
            {
                A("cam:GpsEventId", flight.Value.id);
                A("cam:LineNumber", flight.Value.line);
                A("cam:NumberInLine", flight.Value.number);
            }
            A("cam:CaptureNumber", n);
            A("cam:Orientation", orientation);
            A("cam:Channels", ch);
            A("cam:DarkCalibrated", _darkCalibrated);
            A("cam:FmcMode", Fmc.LabelOf(Fmc.Value));
            A("cam:FmcGsd", S(X.FMC_GSD).Value);
            A("cam:FmcGroundSpeed", S(X.FMC_Ground_Speed).Value);
            if (SystemSerialNumber != null)
            {
                A("cam:SystemSerialNumber", SystemSerialNumber);
                A("cam:UnitNumber", UnitNumber);
                A("cam:HasMetricCalibrations", true);
            }
            return "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
                "<rdf:Description rdf:about=\"\" xmlns:tiff=\"http://ns.adobe.com/tiff/1.0/\" xmlns:exif=\"http://ns.adobe.com/exif/1.0/\"" +
                " xmlns:aux=\"http://ns.adobe.com/exif/1.0/aux/\" xmlns:cam=\"urn:standin:capturecore:1.0\"" + sb + "/></rdf:RDF></x:xmpmeta>";
        }

        /// <summary>XMP GPS coordinate form "DDD,MM.mmmmmmK".</summary>
        static string DegMin(double deg, char pos, char neg)
        {
            var a = Math.Abs(deg);
            return FormattableString.Invariant($"{Math.Floor(a)},{(a - Math.Floor(a)) * 60:0.000000}{(deg < 0 ? neg : pos)}");
        }

        #endregion

        #region Live view

        public bool SetLiveView(bool enable)
        {
            lock (_lock)
            {
                if (enable && (!IsConnected || !(bool)S(X.Can_Enter_Live_View).Value))
                    return false;
                if (enable && _liveTimer == null)
                    _liveTimer = new Timer(_ => LiveFrame(), null, 0, 200);
                else if (!enable && _liveTimer != null)
                {
                    _liveTimer.Dispose();
                    _liveTimer = null;
                }
            }
            return true;
        }

        void LiveFrame()
        {
            if (Interlocked.Exchange(ref _inFrame, 1) == 1)
                return;
            try
            {
                var sensor = new Rectangle(0, 0, SensorW, SensorH);
                var crop = LiveViewCrop.IsEmpty ? sensor : Rectangle.Intersect(LiveViewCrop, sensor);
                var n = (uint)Interlocked.Increment(ref _liveFrame);
                var rgb = To8Bit(Render(crop, LiveW, LiveH, Channels, (int)(n % 160) * 4, Gain()), LiveW, LiveH, Channels, LiveW, LiveH);
                var frame = new ImageObject(n, "", rgb, LiveW, LiveH, rgb, LiveW, LiveH);
                frame.Set(CaptureObjectProperty.imgRequestedCrop, T.Rectangle, crop);
                frame.Set(CaptureObjectProperty.imgSourceArea, T.Size, sensor.Size);
                frame.Set(CaptureObjectProperty.imgOrientation, T.Enum, (int)S(P.Orientation_Mode).Value);
                frame.Set(CaptureObjectProperty.imgDimensions, T.Rectangle, sensor);
                Notify(o => o.OnLiveViewImage(this, frame));
            }
            finally
            {
                _inFrame = 0;
            }
        }

        #endregion

        internal void Disconnect()
        {
            SetLiveView(false);
            IsConnected = false;
            foreach (var s in _props.Values)
                s.Disabled = true;
        }
    }
}
