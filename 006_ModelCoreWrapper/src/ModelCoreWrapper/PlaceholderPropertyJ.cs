/*
 * Concrete class with no members that completes the PlaceholderPropertyBaseJ branch of
 * McSmartLayerProperty.
 */
namespace ModelCoreWrapper
{
    public class PlaceholderPropertyJ : ModelCoreWrapper.PlaceholderPropertyBaseJ
    {
        public PlaceholderPropertyJ()
        {
        }
    }
}
