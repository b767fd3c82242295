/*
 * Disposable, serialisable wrapper around a native LCC profile pointer; serialisation stores only
 * the raw bytes and display name under two fixed keys. Dispose releases native resources on both
 * paths and runs managed cleanup only on the explicit one.
 */
using GARTARO.ModelCore;
using std;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;

namespace ModelCoreWrapper
{
	[Serializable]
	public partial class McLCCProfile : ISerializable, IDisposable
	{
		unsafe private LCCProfile* m_sidPtr;

		private static string S_LCC_DATA = "LCCInMemoryData";

		private static string S_LCC_NAME = "LCCInMemoryName";

		private void DisposeManagedResources()
		{
		}

		/// <summary>
		/// The key strings are the contract with deserialisation; renaming them stops earlier
		/// serialised data from being read back.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(McLCCProfile.S_LCC_DATA, this.rawData);
			info.AddValue(McLCCProfile.S_LCC_NAME, this.displayName);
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
