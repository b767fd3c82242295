/*
 * Converts vignetting center modes between the native and managed enums, mapping codes 0 to 3 to
 * Crop, Camera, Lens and Custom, and mapping them back the same way.
 */
namespace ModelCoreWrapper
{
    public class VignettingCenterMapper : ModelCoreWrapper.VignettingCenterMapperBase
    {
        /// <summary>
        /// The pointed-to native value is read as an int, so mtd must reference valid storage.
        /// </summary>
        internal override unsafe VignettingCenter MapFromNativeToManaged(GARTARO.ModelCore.VignettingCenter* mtd)
        {
            int num = *(int*)mtd;
            switch (num)
            {
                case 0:
                    return VignettingCenter.Crop;
                case 1:
                    return VignettingCenter.Camera;
                case 2:
                    return VignettingCenter.Lens;
                case 3:
                    return VignettingCenter.Custom;
            }
            // Unknown codes, such as 4, fall back to Camera rather than to Crop (code 0), so a bad
            // value cannot be told apart from a real Camera setting.
            DebugEx.Fail("VignettingCenter conversion, native key incompatible with manged key");
            return VignettingCenter.Camera;
        }
        internal override GARTARO.ModelCore.VignettingCenter MapFromManagedToNative(VignettingCenter mtd)
        {
            switch (mtd)
            {
                case VignettingCenter.Crop:
                    return GARTARO.ModelCore.VignettingCenter.Crop;
                case VignettingCenter.Camera:
                    return GARTARO.ModelCore.VignettingCenter.Camera;
                case VignettingCenter.Lens:
                    return GARTARO.ModelCore.VignettingCenter.Lens;
                case VignettingCenter.Custom:
                    return GARTARO.ModelCore.VignettingCenter.Custom;
            }
            // Managed values outside the listed cases likewise fall back to native Camera.
            DebugEx.Fail("VignettingCenter conversion, managed key incompatible with native key");
            return GARTARO.ModelCore.VignettingCenter.Camera;
        }
        public VignettingCenterMapper()
        {
        }
    }
}
