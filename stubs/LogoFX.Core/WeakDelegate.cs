// Stand-in for LogoFX.Core's weak event delegates (the LogoFX library is not served).
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace LogoFX.Core
{
    public static class WeakDelegate
    {
        // The returned handler holds the handler's target weakly; once the target is collected it does nothing.
        public static PropertyChangedEventHandler From(PropertyChangedEventHandler handler)
        {
            var call = Weak(handler);
            return (sender, e) => call(sender, e);
        }

        public static NotifyCollectionChangedEventHandler From(NotifyCollectionChangedEventHandler handler)
        {
            var call = Weak(handler);
            return (sender, e) => call(sender, e);
        }

        private static Action<object, EventArgs> Weak(Delegate handler)
        {
            if (handler.Target == null) return (s, e) => handler.DynamicInvoke(s, e);
            var target = new WeakReference(handler.Target);
            MethodInfo method = handler.Method;
            return (s, e) =>
            {
                var t = target.Target;
                if (t == null) return;
                try { method.Invoke(t, new[] { s, e }); }
                catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            };
        }
    }
}
