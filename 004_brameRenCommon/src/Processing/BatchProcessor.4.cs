using System;
using System.Threading;
using System.Threading.Tasks;
using GARTARO.C1.Framework;

namespace brameRen.Common.Processing
{
    public partial class BatchProcessor
    {
        public static BatchProcessor Instance { get; } = new BatchProcessor();

        private readonly Pauser _pauser = new Pauser();

        /// <summary>
        /// Holds every job that has not yet passed the pauser until the returned source is set.
        /// </summary>
        public TaskCompletionSource<object> Pause(string reason)
        {
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Log.LogLine(Log.TraceLevel.Debug, Log.TraceTag.AsyncExport, $"Batch processing paused by {reason}");
            _pauser.Hold(tcs.Task);
            return tcs;
        }

        /// <summary>
        /// A serial queue of pauses and checks: a queued check runs once every pause queued before
        /// it has been released; WaitingCount is the number of pauses not yet released.
        /// </summary>
        private sealed class Pauser
        {
            private readonly object _lock = new object();
            private Task _tail = Task.CompletedTask;
            private int _waitingCount;

            public int WaitingCount => Volatile.Read(ref _waitingCount);

            public void Hold(Task until)
            {
                Interlocked.Increment(ref _waitingCount);
                var released = until.ContinueWith(_ => Interlocked.Decrement(ref _waitingCount), TaskContinuationOptions.ExecuteSynchronously);
                lock (_lock)
                    _tail = Task.WhenAll(_tail, released);
            }

            public Task<T> Queue<T>(Func<T> check)
            {
                lock (_lock)
                {
                    var run = _tail.ContinueWith(_ => check(), TaskScheduler.Default);
                    _tail = run;
                    return run;
                }
            }
        }
    }
}
