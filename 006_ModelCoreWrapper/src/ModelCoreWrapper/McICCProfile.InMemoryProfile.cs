using System.Runtime.Serialization;

namespace ModelCoreWrapper
{
	public partial class McICCProfile
	{
		// The in-memory profile (its name, bytes and whether it is local) is held here; no native block is made for it.
		private readonly string m_name;
		private readonly byte[] m_data;
		private readonly bool m_isLocal;

		public McICCProfile(string argName, byte[] argData, bool argIsLocal)
		{
			m_name = argName;
			m_data = argData;
			m_isLocal = argIsLocal;
		}

		protected McICCProfile(SerializationInfo info, StreamingContext context)
			: this(info.GetString(S_ICC_NAME), (byte[])info.GetValue(S_ICC_DATA, typeof(byte[])), info.GetBoolean(S_ICC_IS_LOCAL))
		{
		}

		public string displayName => m_name;

		public byte[] rawData => m_data;

		public bool isLocal => m_isLocal;

		public bool Empty => m_data == null || m_data.Length == 0;

		private void ReleaseNativeResources()
		{
		}
	}
}
