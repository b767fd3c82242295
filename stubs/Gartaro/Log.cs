// Stand-in for the engine framework's logging (GARTARO.C1.Framework.Log; the engine framework is not served).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GARTARO.C1.Framework
{
    public static class Log
    {
        public enum TraceLevel { ERROR, Error, Exception, Warning, Notice, EMPH, INFO, Info, Default, Debug, DebugMoreInfo, Verbose }

        public enum TraceTag
        {
            None, Undefined, Default, General, GENERAL, Debug, Application, APPLICATION_CORE, BG, Capture, ImageCore,
            XMLReading, ICCCoupler, Loading, ECI, LensDB, PC_Live, Performance, ProcessPipeline, Processing, System,
            Viewer, View, WARRIOR, AsyncExport, Run
        }

        // The second naming the code uses: Log.Levels.Error, Log.Tags.View.
        public static class Levels { public const TraceLevel Error = TraceLevel.Error; }
        public static class Tags { public const TraceTag View = TraceTag.View; }
        public const TraceTag defaultTag = TraceTag.Default;

        private static readonly object FileLock = new object();
        private static string _logFile;
        private static TraceLevel _maxLevel = TraceLevel.Default;

        // Lines more verbose than the level are dropped.
        public static void SetTraceLevel(TraceLevel level) => _maxLevel = level;

        // From now on lines also go to logFilePath, after a header naming the application.
        public static void InitializeLogging(string logFilePath, string appName, string versionText, string appDirectory,
            TraceLevel level, bool appendLog = true, bool isDebug = false)
        {
            lock (FileLock)
            {
                if (!appendLog && File.Exists(logFilePath)) File.Delete(logFilePath);
                _logFile = logFilePath;
            }
            SetTraceLevel(level);
            LogLineApplication($"{appName} {versionText} started from {appDirectory}{(isDebug ? " (debug)" : "")}");
        }

        // Keeps the newest half of a log file grown past 10 MB.
        public static void TrimLog(string logFilePath)
        {
            const long limit = 10L * 1024 * 1024;
            lock (FileLock)
            {
                var info = new FileInfo(logFilePath);
                if (!info.Exists || info.Length <= limit) return;
                var bytes = File.ReadAllBytes(logFilePath);
                var keepFrom = Array.IndexOf(bytes, (byte)'\n', bytes.Length / 2) + 1;
                File.WriteAllBytes(logFilePath, bytes.Skip(keepFrom).ToArray());
            }
        }

        public static void LogLine(TraceLevel level, TraceTag tag, string message)
        {
            if (level > _maxLevel) return;
            Write($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] [{tag}] {message}");
        }

        public static void LogException(TraceLevel level, TraceTag tag, Exception exception, string message)
        {
            LogLine(level, tag, message + " " + exception);
        }

        public static void LogLineApplication(string message)
        {
            Write($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [Application] {message}");
        }

        private static void Write(string line)
        {
            Trace.WriteLine(line);
            lock (FileLock)
            {
                if (_logFile == null) return;
                try { File.AppendAllText(_logFile, line + Environment.NewLine); }
                catch (IOException) { }
            }
        }
    }

    // The component tags the camera code logs under.
    public static class LogComponent
    {
        public const Log.TraceTag Camera = Log.TraceTag.Capture;
    }

    // Tags of the engine's processing run.
    public static class c1TraceTags
    {
        public const Log.TraceTag Run = Log.TraceTag.Run;
    }

    // Logs the elapsed time of a block on Dispose.
    public class StopwatchTimer : IDisposable
    {
        private readonly string _name;
        private readonly Log.TraceTag _tag;
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        public StopwatchTimer(string name) : this(name, Log.TraceTag.Performance) { }

        protected StopwatchTimer(string name, Log.TraceTag tag) { _name = name; _tag = tag; }

        public void Dispose()
        {
            _watch.Stop();
            Log.LogLine(Log.TraceLevel.Info, _tag, $"{_name} {_watch.ElapsedMilliseconds} ms");
        }
    }

    public class StopwatchTimerWithLog : StopwatchTimer
    {
        public StopwatchTimerWithLog(string name, Log.TraceTag tag = Log.TraceTag.Performance) : base(name, tag) { }
    }
}
