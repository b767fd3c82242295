/*
 * Serializes all work on one wrapped object through an ActionBlock with parallelism 1, so posted
 * actions run one at a time in posting order. PerformAsync queues an action without waiting.
 * Invoke blocks until its function has run, then returns the result or, through Task.Result, an
 * AggregateException wrapping the exception. Dispose completes the queue and waits for queued
 * actions to finish.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace brameRen.Common.Utils
{
    public class SyncAccess<TObject> : ISyncAccess<TObject>, IDisposable
    {
        private ActionBlock<Action<TObject>> _actionQueue;

        public SyncAccess(TObject o)
        {
            _actionQueue = new ActionBlock<Action<TObject>>(action => action(o), new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = 1, MaxMessagesPerTask = 1});
        }

        public void PerformAsync(Action<TObject> action)
        {
            _actionQueue.Post(action);
        }

        public TResult Invoke<TResult>(Func<TObject, TResult> function)
        {
            TaskCompletionSource<TResult> result = new TaskCompletionSource<TResult>();
            _actionQueue.Post(o =>
            {
                try
                {
                    result.SetResult(function(o));
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task.Result;
        }


        public void Dispose()
        {
            _actionQueue.Complete();
            _actionQueue.Completion.Wait();
            _actionQueue = null;
        }
    }
}
