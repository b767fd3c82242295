/*
 * Concrete class with no members that completes the PlaceholderPropertyBaseN branch of
 * McSmartLayerProperty.
 */
namespace ModelCoreWrapper
{
    public class PlaceholderPropertyN : ModelCoreWrapper.PlaceholderPropertyBaseN
    {
        public PlaceholderPropertyN()
        {
        }
    }
}
