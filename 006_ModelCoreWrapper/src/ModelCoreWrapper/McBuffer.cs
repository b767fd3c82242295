using GARTARO.ModelCore;
using System;
using System.Runtime.ExceptionServices;
using std;

namespace ModelCoreWrapper
{
	public partial class McBuffer : IDisposable
	{
		unsafe private GARTARO.ModelCore.Buffer* m_buffPtr;

		/// <summary>
		/// Returns a new managed copy of the native buffer data on each call.
		/// </summary>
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
					// Keeps this object reachable until the native call ends, so the finalizer
					// cannot free the buffer mid-read.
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
			// Native memory is released only on the finalizer path; with disposing true only
			// managed cleanup runs.
			if (disposing)
			{
				DisposeManagedResources();
			}
			else
			{
				ReleaseNativeResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Suppresses finalization, which is the only path that calls ReleaseNativeResources.
			GC.SuppressFinalize(this);
		}
	}
}
