/*
 * Abstract McSmartLayerProperty subtype with no members; VignettingCenterMapperBase derives from
 * it.
 */
namespace ModelCoreWrapper
{
    public abstract class VignettingCenterPropertyBase : McSmartLayerProperty
    {
        public VignettingCenterPropertyBase()
        {
        }
    }
}
