/*
 * Converts canvas flip values in both directions between the native GARTARO.ModelCore.CanvasFlip
 * enum and the managed CanvasFlip enum, implementing the abstract pair declared in
 * CanvasFlipMapperBase.
 */
namespace ModelCoreWrapper
{
    public class CanvasFlipMapper : ModelCoreWrapper.CanvasFlipMapperBase
    {
        /// <summary>
        /// The value is read as an int through the pointer, so mtd must point to valid native
        /// storage; for example, 1 yields Horizontal.
        /// </summary>
        internal override unsafe CanvasFlip MapFromNativeToManaged(GARTARO.ModelCore.CanvasFlip* mtd)
        {
            int num = *(int*)mtd;
            switch (num)
            {
                case 0:
                    return CanvasFlip.None;
                case 1:
                    return CanvasFlip.Horizontal;
                case 2:
                    return CanvasFlip.Vertical;
            }
            // Any other code, such as 5, is reported here and then mapped to None.
            DebugEx.Fail("CropType conversion, native key incompatible with manged key");
            return CanvasFlip.None;
        }
        internal override GARTARO.ModelCore.CanvasFlip MapFromManagedToNative(CanvasFlip mtd)
        {
            switch (mtd)
            {
                case CanvasFlip.None:
                    return GARTARO.ModelCore.CanvasFlip.None;
                case CanvasFlip.Horizontal:
                    return GARTARO.ModelCore.CanvasFlip.Horizontal;
                case CanvasFlip.Vertical:
                    return GARTARO.ModelCore.CanvasFlip.Vertical;
            }
            DebugEx.Fail("CropType conversion, managed key incompatible with native key");
            return GARTARO.ModelCore.CanvasFlip.None;
        }
        public CanvasFlipMapper()
        {
        }
    }
}
