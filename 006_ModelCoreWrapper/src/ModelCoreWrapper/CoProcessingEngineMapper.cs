/*
 * Maps processing engine values between native and managed form by passing each direction to
 * EngineMapper, so the conversion rules and any fallbacks are defined there.
 */
namespace ModelCoreWrapper
{
    public class CoProcessingEngineMapper : ModelCoreWrapper.CoProcessingEngineMapperBase
    {
        internal override unsafe CoProcessingEngine MapFromNativeToManaged(GARTARO.ModelCore.ProcessingEngine* mtd)
        {
            return EngineMapper.ProcessingEngineNativeToManaged(mtd);
        }
        internal override GARTARO.ModelCore.ProcessingEngine MapFromManagedToNative(CoProcessingEngine mtd)
        {
            return EngineMapper.ProcessingEngineManagedToNative(mtd);
        }
        public CoProcessingEngineMapper()
        {
        }
    }
}
