// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): camera discovery. Which
// simulated cameras are connected comes from a setting only (never from the program): the
// environment variable P1_CAPTURECORE_CAMERAS holds either the path of a settings file or the
// settings text itself. One camera a line (in the variable, lines may be separated by '|'), fields
// "key=value" separated by ';', '#' starts a comment:
//   name=Left;serial=SN100L;model=0x110;system=SYS100;unit=L;count=120;gps=47.5,8.25,450;imu=0.5,-1.2,90
// serial is required; model is the model id number (decimal or 0x hex); system and unit (L or R)
// make the camera one head of a multi-head unit; count is the number of captures already taken;
// gps (latitude, longitude in degrees, altitude in metres) and imu (pitch, roll, yaw in degrees) go
// into the XMP of each capture.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace P1.CaptureCore
{
    internal sealed class CameraDefinition
    {
        public string Name, Serial, SystemSerial;
        public uint Model, Count;
        public int Unit;
        public double[] Gps, Imu;

        /// <summary>Null for a line without a serial or with a malformed field.</summary>
        public static CameraDefinition Parse(string line)
        {
            var d = new CameraDefinition();
            try
            {
                foreach (var kv in line.Split(';').Select(f => f.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2))
                {
                    var v = kv[1].Trim();
                    switch (kv[0].Trim().ToLowerInvariant())
                    {
                        case "name": d.Name = v; break;
                        case "serial": d.Serial = v; break;
                        case "model":
                            d.Model = v.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt32(v.Substring(2), 16) : uint.Parse(v, CultureInfo.InvariantCulture);
                            break;
                        case "system": d.SystemSerial = v; break;
                        case "unit": d.Unit = v.StartsWith("R", StringComparison.OrdinalIgnoreCase) || v == "2" ? 2 : 1; break;
                        case "count": d.Count = uint.Parse(v, CultureInfo.InvariantCulture); break;
                        case "gps": d.Gps = Numbers(v); break;
                        case "imu": d.Imu = Numbers(v); break;
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                Trace.TraceWarning($"Camera setting '{line}' skipped: {e.Message}");
                return null;
            }
            (d.Gps, d.Imu) = (d.Gps?.Length == 3 ? d.Gps : null, d.Imu?.Length == 3 ? d.Imu : null);
            if (d.SystemSerial != null && d.Unit == 0)
                d.Unit = 1;
            d.Name = d.Name ?? d.Serial;
            return string.IsNullOrEmpty(d.Serial) ? null : d;
        }

        static double[] Numbers(string v) => v.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>
    /// Connects the cameras of the setting: Start raises CameraConnected for each and, when the setting is
    /// a file, watches the file; Rescan (also run on each change of the file) connects new serials and
    /// disconnects the ones gone. Events come on the thread that starts or rescans.
    /// </summary>
    public sealed class DeviceManager : IDisposable
    {
        public const string SettingVariable = "P1_CAPTURECORE_CAMERAS";

        readonly string _setting;
        readonly object _lock = new object();
        readonly Dictionary<string, SimulatedCamera> _cameras = new Dictionary<string, SimulatedCamera>();
        FileSystemWatcher _watcher;

        public DeviceManager() : this(Environment.GetEnvironmentVariable(SettingVariable)) { }

        /// <summary>The setting: a file path, or the settings text (recognised by its '=').</summary>
        public DeviceManager(string setting) => _setting = setting;

        public event Action<ICamera> CameraConnected;
        public event Action<ICamera> CameraDisconnected;

        public IReadOnlyList<ICamera> Cameras
        {
            get { lock (_lock) return _cameras.Values.ToList<ICamera>(); }
        }

        bool IsFile => !string.IsNullOrWhiteSpace(_setting) && !_setting.Contains("=");

        public void Start()
        {
            var dir = IsFile ? Path.GetDirectoryName(Path.GetFullPath(_setting)) : null;
            if (dir != null && _watcher == null && Directory.Exists(dir))
            {
                _watcher = new FileSystemWatcher(dir, Path.GetFileName(_setting));
                FileSystemEventHandler changed = (s, e) =>
                {
                    try { Rescan(); }
                    catch (Exception ex) { Trace.TraceError($"Camera rescan failed: {ex}"); }
                };
                _watcher.Changed += changed;
                _watcher.Created += changed;
                _watcher.Deleted += changed;
                _watcher.Renamed += (s, e) => changed(s, e);
                _watcher.EnableRaisingEvents = true;
            }
            Rescan();
        }

        public void Rescan()
        {
            var wanted = ReadDefinitions();
            if (wanted == null)
                return;
            var added = new List<SimulatedCamera>();
            var removed = new List<SimulatedCamera>();
            lock (_lock)
            {
                foreach (var serial in _cameras.Keys.Where(s => !wanted.ContainsKey(s)).ToList())
                {
                    removed.Add(_cameras[serial]);
                    _cameras.Remove(serial);
                }
                foreach (var d in wanted.Values.Where(d => !_cameras.ContainsKey(d.Serial)))
                    added.Add(_cameras[d.Serial] = new SimulatedCamera(d));
            }
            foreach (var c in removed)
            {
                c.Disconnect();
                CameraDisconnected?.Invoke(c);
            }
            foreach (var c in added)
                CameraConnected?.Invoke(c);
        }

        /// <summary>By serial (the first line wins); null when the settings file can't be read just now.</summary>
        Dictionary<string, CameraDefinition> ReadDefinitions()
        {
            string text = "";
            if (IsFile)
            {
                try { text = File.Exists(_setting) ? File.ReadAllText(_setting) : ""; }
                catch (IOException) { return null; }
            }
            else if (!string.IsNullOrWhiteSpace(_setting))
                text = _setting.Replace('|', '\n');
            return text.Split('\n').Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0)
                .Select(CameraDefinition.Parse).Where(d => d != null)
                .GroupBy(d => d.Serial).ToDictionary(g => g.Key, g => g.First());
        }

        /// <summary>Stops watching and disconnects every camera (without events).</summary>
        public void Dispose()
        {
            _watcher?.Dispose();
            _watcher = null;
            lock (_lock)
            {
                foreach (var c in _cameras.Values)
                    c.Disconnect();
                _cameras.Clear();
            }
        }
    }
}
