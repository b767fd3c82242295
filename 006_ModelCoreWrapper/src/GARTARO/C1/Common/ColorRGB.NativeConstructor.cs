namespace GARTARO.C1.Common
{
	public partial struct ColorRGB
	{
		internal unsafe ColorRGB(GARTARO.ModelCore.RGB* argRgb)
			: this(argRgb->R, argRgb->G, argRgb->B)
		{
		}
	}
}
