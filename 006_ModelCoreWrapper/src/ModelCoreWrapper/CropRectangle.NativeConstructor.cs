namespace ModelCoreWrapper
{
	public partial struct CropRectangle
	{
		internal CropRectangle(GARTARO.ModelCore.Crop argCrop)
			: this(argCrop.CenterX, argCrop.CenterY, argCrop.Width, argCrop.Height)
		{
		}
	}
}
