/*
 * Abstract McSmartLayerProperty subtype with no members that serves as the base of
 * PlaceholderPropertyB.
 */
namespace ModelCoreWrapper
{
    public abstract class PlaceholderPropertyBaseB : McSmartLayerProperty
    {
        public PlaceholderPropertyBaseB()
        {
        }
    }
}
