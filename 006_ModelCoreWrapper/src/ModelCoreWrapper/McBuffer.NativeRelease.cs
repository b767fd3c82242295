using GARTARO.ModelCore;

namespace ModelCoreWrapper
{
	public partial class McBuffer
	{
		private unsafe void ReleaseNativeResources()
		{
			if (m_buffPtr != null)
			{
				NativeMethods.DeleteBuffer(m_buffPtr);
				m_buffPtr = null;
			}
		}
	}
}
