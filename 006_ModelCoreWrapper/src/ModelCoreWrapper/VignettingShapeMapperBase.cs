/*
 * Declares the abstract two-way conversion for vignetting shape values, taking native input by
 * pointer; VignettingShapeMapper supplies the implementation.
 */
namespace ModelCoreWrapper
{
    public abstract class VignettingShapeMapperBase : ModelCoreWrapper.VignettingShapePropertyBase
    {
        internal abstract unsafe VignettingShape MapFromNativeToManaged(GARTARO.ModelCore.VignettingShape* mtd);
        internal abstract GARTARO.ModelCore.VignettingShape MapFromManagedToNative(VignettingShape mtd);
        public VignettingShapeMapperBase()
        {
        }
    }
}
