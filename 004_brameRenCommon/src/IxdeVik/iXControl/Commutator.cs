using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using brameRen.Common.Utils;
using Native = IxdeVik.iXControl.Controller;
using Result = IxdeVik.iXControl.Result;

namespace brameRen.Common.iXControl
{
    /// <summary>
    /// Gives the iX hardware controller to the application as an async API. Native calls run one at
    /// a time on a worker; a failing call faults its task.
    /// </summary>
    public sealed class Commutator : INotifyPropertyChanged
    {
        private static readonly Lazy<Commutator> LazyInstance = new Lazy<Commutator>(() => new Commutator());
        private AsyncController _controller = new AsyncController();

        public static Commutator Instance => LazyInstance.Value;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Rechecks the hardware whenever the owner switches hardware control (UseHardwareControl).
        /// </summary>
        public static void Initialize(INotifyPropertyChanged owner)
        {
            WeakEventHandler.PropertyChanged(owner, Instance, (o, commutator, args) =>
            {
                if (args.PropertyName == "UseHardwareControl") commutator.Recheck();
            });
        }

        public AsyncController Controller
        {
            get { return _controller; }
            private set { _controller = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Controller))); }
        }

        /// <summary>
        /// Probes the hardware again and publishes a fresh controller.
        /// </summary>
        private void Recheck()
        {
            Controller.Run(() => { Native.RecheckStatus(); return Result.Success; })
                .ContinueWith(t => Controller = new AsyncController(), TaskScheduler.Default);
        }

        public sealed class AsyncController
        {
            const int PollIntervalMs = 10;
            private readonly ActionBlock<Action> _worker = new ActionBlock<Action>(a => a());

            public TimeSpan MaxCommandExecutionTimeout() => TimeSpan.FromMilliseconds(200);

            public Task<bool> HasHardware() => Query(() => Native.HasHardware);

            public Task<bool> HasPowerControlHardware() => Query(() => Native.HasPowerControlHardware);

            public Task<bool> CheckCameraPower() => Flag(Native.iXControl_CheckCameraPower);

            public Task<bool> CheckAccessoriesPower() => Flag(Native.iXControl_CheckAccessoriesPower);

            public Task EnableCameraPower() => Run(Native.iXControl_EnableCameraPower);

            public Task DisableCameraPower() => Run(Native.iXControl_DisableCameraPower);

            public Task EnableAccessoriesPower() => Run(Native.iXControl_EnableAccessoriesPower);

            public Task DisableAccessoriesPower() => Run(Native.iXControl_DisableAccessoriesPower);

            public Task EnableForcedBlackUpdate() => Run(Native.iXControl_EnableForcedBlackUpdate);

            public Task DisableForcedBlackUpdate() => Run(Native.iXControl_DisableForcedBlackUpdate);

            public Task TriggerCapture() => Run(Native.iXControl_TriggerCapture);

            public Task WakeCamera() => Run(Native.iXControl_WakeCamera);

            /// <summary>
            /// True once the system reports ready within ms milliseconds.
            /// </summary>
            public Task<bool> CheckSystemReady(int ms) => Poll(Native.iXControl_CheckSystemReady, ms);

            /// <summary>
            /// True once the mid-exposure flag was found set (and reset) within ms milliseconds.
            /// </summary>
            public Task<bool> CheckAndResetMepFlag(int ms) => Poll(Native.iXControl_CheckAndResetMepFlag, ms);

            internal delegate Result FlagCall(ref ushort value);

            internal Task Run(Func<Result> call) => Query(() => { Check(call()); return true; });

            private Task<bool> Flag(FlagCall call) => Query(() =>
            {
                ushort value = 0;
                Check(call(ref value));
                return value != 0;
            });

            private Task<bool> Poll(FlagCall call, int ms) => Query(() =>
            {
                var deadline = Environment.TickCount + ms;
                while (true)
                {
                    ushort value = 0;
                    Check(call(ref value));
                    if (value != 0) return true;
                    if (Environment.TickCount - deadline >= 0) return false;
                    Thread.Sleep(PollIntervalMs);
                }
            });

            private Task<T> Query<T>(Func<T> call)
            {
                var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
                _worker.Post(() =>
                {
                    try { tcs.SetResult(call()); }
                    catch (Exception e) { tcs.SetException(e); }
                });
                return tcs.Task;
            }

            private static void Check(Result result)
            {
                if (result != Result.Success) throw new InvalidOperationException($"iX controller call failed: {result}.");
            }
        }
    }
}
