/*
 * Copies a managed struct into caller-supplied native memory when constructed, and lets the caller
 * read that memory back after native code has changed it. On Dispose or finalization it frees the
 * sub-allocations that marshalling made, such as strings, and leaves the block itself to its
 * owner.
 */
using System;
using System.Runtime.InteropServices;

namespace GARTARO.MC2ICWrapper
{
    internal class ManagedStructMarshaller<ManagedStructTName> : IDisposable
    {
        private IntPtr m_nativeStruct;

        public unsafe ManagedStructMarshaller(ref ManagedStructTName argManagedStruct, void* argNativeStruct)
        {
            m_nativeStruct = new IntPtr(argNativeStruct);
            // false because the target block holds no earlier marshalled data, so nothing old may
            // be freed.
            Marshal.StructureToPtr<ManagedStructTName>(argManagedStruct, m_nativeStruct, false);
        }

        public ManagedStructTName MarshalDataBackToManagedStruct()
        {
            return Marshal.PtrToStructure<ManagedStructTName>(m_nativeStruct);
        }

        private void ReleaseNativeStruct()
        {
            if (m_nativeStruct != IntPtr.Zero)
            {
                Marshal.DestroyStructure<ManagedStructTName>(m_nativeStruct);
            }
            m_nativeStruct = IntPtr.Zero;
        }

        protected virtual void Dispose(bool argDisposing)
        {
            ReleaseNativeStruct();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ManagedStructMarshaller()
        {
            Dispose(false);
        }
    }
}
