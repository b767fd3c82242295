/*
 * Immutable, serialisable scaling size holding a height, a width and one ScalingUnit shared by
 * both.
 */
using GARTARO.ModelCore;
using System;

namespace ModelCoreWrapper
{
	[Serializable]
	public partial struct ScalingParameter2
	{
		private readonly float m_height;

		private readonly float m_width;

		private readonly ScalingUnit m_unit;

		public float Height
		{
			get
			{
				return this.m_height;
			}
		}

		public float Width
		{
			get
			{
				return this.m_width;
			}
		}

		public ScalingUnit Unit
		{
			get
			{
				return this.m_unit;
			}
		}

		/// <summary>
		/// Height comes before width here, the reverse of the common width-height order, so swapped
		/// arguments still compile.
		/// </summary>
		public ScalingParameter2(float argHeight, float argWidth, ScalingUnit argUnit)
		{
			this.m_height = argHeight;
			this.m_width = argWidth;
			this.m_unit = argUnit;
		}
	}
}
