using GARTARO.ModelCore;

namespace ModelCoreWrapper
{
	public partial class McSideCarID
	{
		public unsafe McSideCarID(string argFileName, ulong argUndoId)
		{
			m_idPtr = NativeMethods.NewSideCarId(argFileName, argUndoId);
		}

		~McSideCarID()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNativeResources()
		{
			if (m_idPtr != null)
			{
				NativeMethods.DeleteSideCarId(m_idPtr);
				m_idPtr = null;
			}
		}
	}
}
