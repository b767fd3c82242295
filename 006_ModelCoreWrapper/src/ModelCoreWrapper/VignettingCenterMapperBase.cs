/*
 * Declares the abstract two-way conversion for vignetting center values, taking native input by
 * pointer; VignettingCenterMapper supplies the implementation.
 */
namespace ModelCoreWrapper
{
    public abstract class VignettingCenterMapperBase : ModelCoreWrapper.VignettingCenterPropertyBase
    {
        internal abstract unsafe VignettingCenter MapFromNativeToManaged(GARTARO.ModelCore.VignettingCenter* mtd);
        internal abstract GARTARO.ModelCore.VignettingCenter MapFromManagedToNative(VignettingCenter mtd);
        public VignettingCenterMapperBase()
        {
        }
    }
}
