// Stand-in for LogoFX.Core's typed weak reference (the LogoFX library is not served).
namespace LogoFX.Core
{
    public class WeakReference<T> where T : class
    {
        private readonly System.WeakReference _inner;

        private WeakReference(T target) { _inner = new System.WeakReference(target); }

        public static WeakReference<T> Create(T target) => new WeakReference<T>(target);

        public T Target => _inner.Target as T;

        public bool IsAlive => _inner.IsAlive;
    }
}
