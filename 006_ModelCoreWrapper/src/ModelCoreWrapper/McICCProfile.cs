/*
 * Disposable, serialisable wrapper around a native ICC profile pointer. GetObjectData stores the
 * profile bytes, display name and local flag under fixed keys, and deserialising code must read
 * them back by the same names. ProductId is derived from the display name.
 */
using GARTARO.ModelCore;
using std;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;

namespace ModelCoreWrapper
{
	[Serializable]
	public partial class McICCProfile : ISerializable, IDisposable
	{
		unsafe private ICCProfile* m_sidPtr;

		private static string S_ICC_DATA = "ICCInMemoryData";

		private static string S_ICC_NAME = "ICCInMemoryName";

		private static string S_ICC_IS_LOCAL = "ICCIsLocal";

		private void DisposeManagedResources()
		{
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(McICCProfile.S_ICC_DATA, this.rawData);
			info.AddValue(McICCProfile.S_ICC_NAME, this.displayName);
			info.AddValue(McICCProfile.S_ICC_IS_LOCAL, this.isLocal);
		}

		public string ProductId
		{
			get
			{
				string result;
				try
				{
					// Takes the text before the first hyphen, e.g. "AB-12-X" gives "AB"; a name
					// with no hyphen gives an empty string.
					string[] parts = this.displayName.Split("-".ToCharArray());
					if (parts.Length > 1)
					{
						result = parts[0];
					}
					else
					{
						result = string.Empty;
					}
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
			// Native release runs whether or not disposing is true.
			ReleaseNativeResources();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
