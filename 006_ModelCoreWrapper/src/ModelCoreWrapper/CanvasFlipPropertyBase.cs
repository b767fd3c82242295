/*
 * Abstract McSmartLayerProperty subtype with no members; the canvas flip mappers derive from it.
 */
namespace ModelCoreWrapper
{
    public abstract class CanvasFlipPropertyBase : McSmartLayerProperty
    {
        public CanvasFlipPropertyBase()
        {
        }
    }
}
