/*
 * Abstract McSmartLayerProperty subtype with no members; VignettingShapeMapperBase derives from
 * it.
 */
namespace ModelCoreWrapper
{
    public abstract class VignettingShapePropertyBase : McSmartLayerProperty
    {
        public VignettingShapePropertyBase()
        {
        }
    }
}
