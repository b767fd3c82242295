/*
 * Disposable wrapper around a native side-car id pointer whose equality, undo id and file name all
 * come from native calls. Property getters wrap their call in try/finally with GC.KeepAlive, so
 * the wrapper stays reachable while the raw pointer is in use.
 */
using GARTARO.ModelCore;
using System;
using System.Runtime.ExceptionServices;
using std;

namespace ModelCoreWrapper
{
	public partial class McSideCarID : IDisposable
	{
		unsafe private SideCarID* m_idPtr;

		private void DisposeManagedResources()
		{
		}

		unsafe public override bool Equals(object otherObj)
		{
			// Returns false for null, for objects that are not McSideCarID, and when the other
			// wrapper's pointer is null; otherwise the native comparison decides.
			var mcObj = otherObj as McSideCarID;
			if (mcObj != null)
			{
				var otherIdPtr = mcObj.m_idPtr;
				if (otherIdPtr != null)
				{
					return NativeMethods.SideCarIdEquals(this.m_idPtr, otherIdPtr);
				}
			}
			return false;
		}

		unsafe public ulong UndoID
		{
			get
			{
				ulong result;
				try
				{
					result = NativeMethods.GetSideCarUndoId(this.m_idPtr);
				}
				finally
				{
					GC.KeepAlive(this);
				}
				return result;
			}
		}

		unsafe public string FileName
		{
			get
			{
				string result;
				try
				{
					var fileNamePtr = NativeMethods.GetSideCarFileName(this.m_idPtr);
					// The native string is converted into a new managed string before the
					// protected region ends.
					result = MarshallingHelper.NativeStringToManagedString(fileNamePtr);
				}
				finally
				{
					GC.KeepAlive(this);
				}
				return result;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeManagedResources();
			}
			ReleaseNativeResources();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
