using System;
using System.Runtime.InteropServices;

namespace SelvaTo
{
    public partial class CaptureImage : IDisposable
    {
        private unsafe cCaptureFile* m_file = null; 
        private unsafe UInt32* m_lineIndexArray = null;

        private void ReleaseResources()
        {
            Cleanup();
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
			bool  disposing)
        {
            // Resources are released whether disposing is true or false, so the native
            // pointers are freed on the finalizer path as well.
            ReleaseResources();
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
    }
}
