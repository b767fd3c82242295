/*
 * Disposable wrapper around a native buffer pointer that copies the buffer's bytes into a new
 * managed array on each rawData read.
 */
using GARTARO.ModelCore;
using System;
using System.Runtime.ExceptionServices;
using std;

namespace ModelCoreWrapper
{
	public partial class McBuffer : IDisposable
	{
		unsafe private GARTARO.ModelCore.Buffer* m_buffPtr;

		unsafe public byte[] rawData
		{
			get
			{
				byte[] result;
				try
				{
					var nativePtr = NativeMethods.GetBufferData(this.m_buffPtr);
					result = MarshallingHelper.NativeByteArrayToManagedByteArray(nativePtr);

				}
				finally
				{
					// KeepAlive holds this instance reachable until the copy finishes, so it
					// cannot be collected while m_buffPtr is still being read.
					GC.KeepAlive(this);
				}
				return result;
			}
		}

		private void DisposeManagedResources()
		{
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeManagedResources();
			}
			// Native release runs on both paths, while managed cleanup only runs on an explicit
			// Dispose.
			ReleaseNativeResources();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
