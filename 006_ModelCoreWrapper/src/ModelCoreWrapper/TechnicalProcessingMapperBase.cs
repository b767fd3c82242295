/*
 * Declares the abstract two-way conversion between native and managed technical processing
 * methods, with the native value passed by pointer; TechnicalProcessingMapper implements it.
 */
namespace ModelCoreWrapper
{
    public abstract class TechnicalProcessingMapperBase : ModelCoreWrapper.TechnicalProcessingPropertyBase
    {
        internal abstract unsafe TechnicalProcessingMethod MapFromNativeToManaged(GARTARO.ModelCore.TechnicalProcessingMethod* mtd);
        internal abstract GARTARO.ModelCore.TechnicalProcessingMethod MapFromManagedToNative(TechnicalProcessingMethod mtd);
        public TechnicalProcessingMapperBase()
        {
        }
    }
}
