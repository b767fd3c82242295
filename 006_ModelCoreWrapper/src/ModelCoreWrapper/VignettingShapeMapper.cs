/*
 * Converts vignetting shape between the native and managed enums: code 0 is Circular and code 1 is
 * Elliptic in both directions.
 */
namespace ModelCoreWrapper
{
    public class VignettingShapeMapper : ModelCoreWrapper.VignettingShapeMapperBase
    {
        /// <summary>
        /// The pointer must reference readable storage, because the value is read through it as an
        /// int.
        /// </summary>
        internal override unsafe VignettingShape MapFromNativeToManaged(GARTARO.ModelCore.VignettingShape* mtd)
        {
            int num = *(int*)mtd;
            switch (num)
            {
                case 0:
                    return VignettingShape.Circular;
                case 1:
                    return VignettingShape.Elliptic;
            }
            // Any other code, such as 2, is reported and then treated as Circular.
            DebugEx.Fail("VignettingShape conversion, native key incompatible with manged key");
            return VignettingShape.Circular;
        }
        internal override GARTARO.ModelCore.VignettingShape MapFromManagedToNative(VignettingShape mtd)
        {
            switch (mtd)
            {
                case VignettingShape.Circular:
                    return GARTARO.ModelCore.VignettingShape.Circular;
                case VignettingShape.Elliptic:
                    return GARTARO.ModelCore.VignettingShape.Elliptic;
            }
            // Managed values outside the listed cases are reported and also become Circular.
            DebugEx.Fail("VignettingShape conversion, managed key incompatible with native key");
            return GARTARO.ModelCore.VignettingShape.Circular;
        }
        public VignettingShapeMapper()
        {
        }
    }
}
