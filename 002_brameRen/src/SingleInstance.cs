using System.Threading;

namespace brameRen
{
    /// <summary>
    /// Lets only one instance of the application run: the first launch holds a named mutex made from
    /// the application's key; a later launch finds it and is refused.
    /// </summary>
    public static class SingleInstance<TApp> where TApp : ISingleInstanceApp
    {
        private static Mutex _mutex;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            var mutex = new Mutex(true, typeof(TApp).FullName + uniqueName, out var createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return false;
            }
            _mutex = mutex;
            return true;
        }

        public static void Cleanup()
        {
            var mutex = Interlocked.Exchange(ref _mutex, null);
            if (mutex == null) return;
            mutex.ReleaseMutex();
            mutex.Dispose();
        }
    }
}
