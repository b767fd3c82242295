/*
 * Abstract McSmartLayerProperty subtype with no members; TechnicalProcessingMapperBase builds on
 * it.
 */
namespace ModelCoreWrapper
{
    public abstract class TechnicalProcessingPropertyBase : McSmartLayerProperty
    {
        public TechnicalProcessingPropertyBase()
        {
        }
    }
}
