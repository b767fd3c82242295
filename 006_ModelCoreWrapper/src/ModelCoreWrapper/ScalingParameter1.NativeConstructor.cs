namespace ModelCoreWrapper
{
	public partial struct ScalingParameter1
	{
		internal ScalingParameter1(GARTARO.ModelCore.ScalingParameter1 argParam)
			: this(argParam.Amount, Module1.ScalingUnitFromNative(argParam.Unit))
		{
		}
	}
}
