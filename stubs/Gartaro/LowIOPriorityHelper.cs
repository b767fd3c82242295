// Stand-in for the engine framework's Win32 interop helper (GARTARO.C1.Framework.NativeInterop.Win32; not served).
using System;
using System.Threading;

namespace GARTARO.C1.Framework.NativeInterop.Win32
{
    // Lowers the current thread's priority for the lifetime of the object (managed form of background I/O mode).
    public sealed class LowIOPriorityHelper : IDisposable
    {
        private readonly ThreadPriority _previous = Thread.CurrentThread.Priority;

        public LowIOPriorityHelper() { Thread.CurrentThread.Priority = ThreadPriority.BelowNormal; }

        public void Dispose() { Thread.CurrentThread.Priority = _previous; }
    }
}
