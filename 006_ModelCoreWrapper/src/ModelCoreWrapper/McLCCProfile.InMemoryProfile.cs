using System.Runtime.Serialization;

namespace ModelCoreWrapper
{
	public partial class McLCCProfile
	{
		// The in-memory profile (its name and bytes) is held here; no native block is made for it.
		private readonly string m_name;
		private readonly byte[] m_data;

		public McLCCProfile(string argName, byte[] argData)
		{
			m_name = argName;
			m_data = argData;
		}

		protected McLCCProfile(SerializationInfo info, StreamingContext context)
			: this(info.GetString(S_LCC_NAME), (byte[])info.GetValue(S_LCC_DATA, typeof(byte[])))
		{
		}

		public string displayName => m_name;

		public byte[] rawData => m_data;

		public bool Empty => m_data == null || m_data.Length == 0;

		private void ReleaseNativeResources()
		{
		}
	}
}
