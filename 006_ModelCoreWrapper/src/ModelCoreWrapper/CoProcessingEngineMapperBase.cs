/*
 * Declares the native-to-managed and managed-to-native conversion pair for processing engine
 * values, with the native input passed as a GARTARO.ModelCore.ProcessingEngine pointer.
 */
namespace ModelCoreWrapper
{
    public abstract class CoProcessingEngineMapperBase : ModelCoreWrapper.CoProcessingEnginePropertyBase
    {
        internal abstract unsafe CoProcessingEngine MapFromNativeToManaged(GARTARO.ModelCore.ProcessingEngine* mtd);
        internal abstract GARTARO.ModelCore.ProcessingEngine MapFromManagedToNative(CoProcessingEngine mtd);
        public CoProcessingEngineMapperBase()
        {
        }
    }
}
