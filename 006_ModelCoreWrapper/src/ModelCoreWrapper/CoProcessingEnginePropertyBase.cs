/*
 * Abstract McSmartLayerProperty subtype with no members; CoProcessingEngineMapperBase derives from
 * it.
 */
namespace ModelCoreWrapper
{
    public abstract class CoProcessingEnginePropertyBase : McSmartLayerProperty
    {
        public CoProcessingEnginePropertyBase()
        {
        }
    }
}
