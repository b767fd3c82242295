/*
 * Concrete class with no members that completes the PlaceholderPropertyBaseG branch of
 * McSmartLayerProperty.
 */
namespace ModelCoreWrapper
{
    public class PlaceholderPropertyG : ModelCoreWrapper.PlaceholderPropertyBaseG
    {
        public PlaceholderPropertyG()
        {
        }
    }
}
