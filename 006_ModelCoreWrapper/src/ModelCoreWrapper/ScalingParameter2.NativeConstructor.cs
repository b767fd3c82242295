namespace ModelCoreWrapper
{
	public partial struct ScalingParameter2
	{
		internal ScalingParameter2(GARTARO.ModelCore.ScalingParameter2 argParam)
			: this(argParam.Height, argParam.Width, Module1.ScalingUnitFromNative(argParam.Unit))
		{
		}
	}
}
