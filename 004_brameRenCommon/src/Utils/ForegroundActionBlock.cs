using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows.Threading;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Runs actions on the UI (foreground) thread. Invoke runs inline when already on that thread,
    /// and also when no UI dispatcher exists (no application running).
    /// </summary>
    public static class ForegroundActionBlock
    {
        private static Dispatcher _dispatcher;
        private static readonly Lazy<ActionBlock<Action>> LazyBlock = new Lazy<ActionBlock<Action>>(() => new ActionBlock<Action>(a =>
        {
            try { Invoke(a); }
            catch (Exception e) { GARTARO.C1.Framework.Log.LogException(GARTARO.C1.Framework.Log.TraceLevel.Error, GARTARO.C1.Framework.Log.TraceTag.Application, e, "Foreground action failed:"); }
        }));

        /// <summary>
        /// The UI dispatcher; set it at start-up, else the first dispatcher of the application is used.
        /// </summary>
        public static Dispatcher Dispatcher
        {
            get { return _dispatcher ?? (_dispatcher = ApplicationDispatcher()); }
            set { _dispatcher = value; }
        }

        /// <summary>
        /// Serial queue of actions posted to the UI thread, in order.
        /// </summary>
        public static ActionBlock<Action> SharedBlock => LazyBlock.Value;

        public static void Invoke(Action action)
        {
            var d = Dispatcher;
            if (d == null || d.CheckAccess()) action();
            else OnDispatcher(d, action);
        }

        public static T Invoke<T>(Func<T> func)
        {
            var d = Dispatcher;
            return d == null || d.CheckAccess() ? func() : OnDispatcher(d, func);
        }

        // Kept apart so that a WindowsBase without these overloads (Mono) fails only when a
        // dispatcher is really there.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnDispatcher(Dispatcher d, Action action) => d.Invoke(action);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static T OnDispatcher<T>(Dispatcher d, Func<T> func) => d.Invoke(func);

        public static Task InvokeAsync(Action action)
        {
            var d = Dispatcher;
            return d == null ? Task.Run(action) : OnDispatcherAsync(d, action);
        }

        public static Task InvokeAsync(Func<Task> func)
        {
            var d = Dispatcher;
            return d == null ? Task.Run(func) : OnDispatcherAsync(d, func);
        }

        // Kept apart as well: Mono's WindowsBase lacks InvokeAsync.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Task OnDispatcherAsync(Dispatcher d, Action action) => d.InvokeAsync(action).Task;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Task OnDispatcherAsync(Dispatcher d, Func<Task> func) => d.InvokeAsync(func).Task.Unwrap();

        private static Dispatcher ApplicationDispatcher()
        {
            try { return CurrentApplicationDispatcher(); }
            catch (Exception) { return null; }
        }

        // Kept apart so that PresentationFramework is loaded only here.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Dispatcher CurrentApplicationDispatcher() => System.Windows.Application.Current?.Dispatcher;
    }
}
