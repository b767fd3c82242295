/*
 * Concrete class with no members that completes the PlaceholderPropertyBaseF branch of
 * McSmartLayerProperty.
 */
namespace ModelCoreWrapper
{
    public class PlaceholderPropertyF : ModelCoreWrapper.PlaceholderPropertyBaseF
    {
        public PlaceholderPropertyF()
        {
        }
    }
}
