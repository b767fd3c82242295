using System;
using System.ComponentModel;
using brameRen.Utils;

namespace brameRen.Common.Multimedia
{
    /// <summary>
    /// A Windows multimedia timer raising Tick every Period ms (or once, in OneShot mode) on a
    /// timer thread. Stop and Dispose raise Stopped when the timer was running or on Dispose.
    /// </summary>
    public class Timer<T> : IComponent where T : class
    {
        private readonly object _sync = new object();
        private readonly TimerpPInvokes.TimeProc _timeProc;
        private int _timerId;
        private bool _disposed;

        public Timer(T context)
        {
            Context = context;
            // The delegate is kept in a field so the garbage collector does not take it while the native timer runs.
            _timeProc = OnTimerCallback;
        }

        public event GenericEvent<Timer<T>, EventArgs>.Handler Tick;
        public event GenericEvent<Timer<T>, EventArgs>.Handler Stopped;
        public event EventHandler Disposed;

        public T Context { get; }

        public TimerMode Mode { get; set; } = TimerMode.Periodic;

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public int Period { get; set; } = 1000;

        public bool IsRunning { get; private set; }

        public ISite Site { get; set; }

        public void Start()
        {
            lock (_sync)
            {
                if (_disposed) throw new ObjectDisposedException(nameof(Timer<T>));
                if (IsRunning) return;
                var caps = TimerpPInvokes.Capabilities;
                var period = caps.periodMax > 0 ? Math.Max(caps.periodMin, Math.Min(caps.periodMax, Period)) : Period;
                _timerId = TimerpPInvokes.timeSetEvent(period, Math.Max(1, caps.periodMin), _timeProc, 0, (int)Mode);
                if (_timerId == 0) throw new TimerStartException("Unable to start multimedia Timer.");
                IsRunning = true;
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                if (!IsRunning) return;
                TimerpPInvokes.timeKillEvent(_timerId);
                _timerId = 0;
                IsRunning = false;
            }
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            if (_disposed) return;
            var wasRunning = IsRunning;
            Stop();
            _disposed = true;
            if (!wasRunning) Stopped?.Invoke(this, EventArgs.Empty);
            Disposed?.Invoke(this, EventArgs.Empty);
            GC.SuppressFinalize(this);
        }

        ~Timer()
        {
            if (IsRunning) TimerpPInvokes.timeKillEvent(_timerId);
        }

        private void OnTimerCallback(int id, int msg, int user, int param1, int param2)
        {
            if (Mode == TimerMode.OneShot)
                lock (_sync) { IsRunning = false; _timerId = 0; }
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
