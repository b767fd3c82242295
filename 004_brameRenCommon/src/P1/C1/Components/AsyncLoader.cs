/*
 * Runs a loader function on a long-running background task as soon as an AsyncLoader is built, and
 * makes the Data property block until that task has finished. The first access logs how long the
 * caller waited, next to the load time the task logs itself.
 */
using System;
using System.Threading.Tasks;
using GARTARO.C1.Framework;
using GARTARO.C1.Framework.Extensions;
using GARTARO.C1.Framework.NativeInterop.Win32;

namespace brameRen.Common.P1.C1.Components
{
	internal class AsyncLoader<T>
	{
        public event EventHandler LoadingDone;

        public string DebugTextName { get; set; }

        /// <summary>
        /// Started in the constructor; waiting on it rethrows any exception from the loader,
        /// wrapped in an AggregateException.
        /// </summary>
        readonly Task mLoadTask;

        /// <summary>
        /// Environment.TickCount values in milliseconds: start 1000, access 1300 and retrieval 1500
        /// log 300 ms before blocking and 200 ms block time.
        /// </summary>
        long mLoaderStarted;
        long mLoaderDataAccessed;
        long mLoaderDataRetrieved;

        T mData;
        private bool firstAccess = true;

        public AsyncLoader( Func<T> loadData, string debugTextName, bool lowPriority )
        {
            this.DebugTextName = debugTextName;

            Action loadAction = delegate()
            {
                this.mLoaderStarted = Environment.TickCount;

                if ( lowPriority )
                {
                    using ( new LowIOPriorityHelper() )
                        this.mData = loadData();
                }
                else
                {
                    this.mData = loadData();
                }

                // Raised on the worker thread once mData is assigned, before the load time is
                // logged.
                this.LoadingDone.RaiseEvent( this, new EventArgs() );

                Log.LogLine( Log.TraceLevel.DebugMoreInfo, Log.TraceTag.Loading, this.DebugTextName + " timing:" );
                Log.LogLine( Log.TraceLevel.DebugMoreInfo, Log.TraceTag.Loading, "\t ms for loading: " + ( ( Environment.TickCount - mLoaderStarted ) ).ToString() );
            };

            mLoadTask = Task.Factory.StartNew( loadAction, TaskCreationOptions.LongRunning );
        }

        private void WaitForLoadComplete()
        {
            if ( firstAccess )
            {
                mLoaderDataAccessed = Environment.TickCount;

                mLoadTask.Wait();             // This is where the context switch in can happen

                // Checked again after Wait so that a caller who waited while another caller
                // already took the first access does not log the timings again; after this,
                // accesses skip Wait entirely.
                if ( firstAccess )
                {
                    firstAccess = false;
                    mLoaderDataRetrieved = Environment.TickCount;

                    Log.LogLine( Log.TraceLevel.DebugMoreInfo, Log.TraceTag.Loading, this.DebugTextName + " timing:" );
                    Log.LogLine( Log.TraceLevel.DebugMoreInfo, Log.TraceTag.Loading, ("\t ms before blocking: " + (mLoaderDataAccessed-mLoaderStarted).ToString()) );
                    Log.LogLine( Log.TraceLevel.DebugMoreInfo, Log.TraceTag.Loading, "\t ms block time : " + ( (mLoaderDataRetrieved-mLoaderDataAccessed).ToString() ) );
                }
            }
        }

        public T Data
        {
            get
            {
                WaitForLoadComplete();
                return mData;
            }
            set
            {
                // The setter also waits, so the finished load cannot later overwrite the assigned
                // value.
                WaitForLoadComplete();
                mData = value;
            }
        }
	}
}
