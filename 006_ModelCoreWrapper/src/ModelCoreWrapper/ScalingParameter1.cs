/*
 * Immutable, serialisable scaling value made of one float amount and its ScalingUnit, exposed
 * through read-only accessors with no validation of either value.
 */
using GARTARO.ModelCore;
using System;

namespace ModelCoreWrapper
{
	[Serializable]
	public partial struct ScalingParameter1
	{
		private readonly float m_amount; 

		private readonly ScalingUnit m_unit; 

		public float Amount {
			get
			{
				return this.m_amount;
			} 
		}

		public ScalingUnit Unit 
		{
			get
			{
				return this.m_unit;
			}
		}

		public ScalingParameter1(float argAmount, ScalingUnit argUnit)
		{
			this.m_amount = argAmount;
			this.m_unit = argUnit;
		}
	}
}
