using System.Collections.Generic;
using System.Threading.Tasks;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// An auto-reset event that can be awaited. A standard AutoResetEvent cannot
    /// be awaited by an asynchronous function, which requires a different solution.
    /// </summary>
    public class AsyncAutoResetEvent
    {
        #region Fields

        private static readonly Task Completed =
            Task.FromResult(true);

        private readonly Queue<TaskCompletionSource<bool>> _waits =
            new Queue<TaskCompletionSource<bool>>();

        private bool _signaled;

        #endregion Fields

        #region Methods

        public Task WaitAsync()
        {
            lock (_waits) {
                // A stored signal is used up by exactly one waiter. The shared completed task is
                // returned instead of allocating a new one.
                if (_signaled) {
                    _signaled = false;
                    return Completed;
                }
                else {
                    var tcs =
                        new TaskCompletionSource<bool>();
                    _waits.Enqueue(tcs);
                    return tcs.Task;
                }
            }
        }

        public void Set()
        {
            TaskCompletionSource<bool> toRelease = null;

            lock (_waits) {
                // Releases exactly one waiter, oldest first. With no waiters the event stays
                // signaled, and repeated Sets collapse into one.
                if (_waits.Count > 0)
                    toRelease = _waits.Dequeue();
                else if (!_signaled)
                    _signaled = true;
            }
            // Completed outside the lock, so continuations that run synchronously do not run while
            // the lock is held.
            toRelease?.SetResult(true);
        }

        #endregion Methods
    }
}
