/*
 * Declares the abstract two-way conversion between native and managed CanvasFlip values, taking
 * the native value by pointer; CanvasFlipMapper implements it.
 */
namespace ModelCoreWrapper
{
    public abstract class CanvasFlipMapperBase : ModelCoreWrapper.CanvasFlipPropertyBase
    {
        internal abstract unsafe CanvasFlip MapFromNativeToManaged(GARTARO.ModelCore.CanvasFlip* mtd);
        internal abstract GARTARO.ModelCore.CanvasFlip MapFromManagedToNative(CanvasFlip mtd);
        public CanvasFlipMapperBase()
        {
        }
    }
}
