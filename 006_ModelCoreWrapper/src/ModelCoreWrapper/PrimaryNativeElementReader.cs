/*
 * Reads native blue and red element channels from a native element set through the primary read
 * helpers in Module1, and returns success as a one-byte bool for native callers.
 */
namespace ModelCoreWrapper
{
    public class PrimaryNativeElementReader : McSmartLayerProperty
    {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool TryGetNativeElements(GARTARO.ModelCore.NativeElementSet* v, GARTARO.ModelCore.NativeElementChannel* nativeBlue, GARTARO.ModelCore.NativeElementChannel* nativeRed, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool argIncludeDefaults)
        {
            // This check short-circuits: if the blue read fails, the method returns false at once
            // and never attempts the red read.
            if (!Module1.TryReadPrimaryBlue(v, nativeBlue, argIncludeDefaults))
            {
                return false;
            }
            return Module1.TryReadPrimaryRed(v, nativeRed, argIncludeDefaults);
        }
        public PrimaryNativeElementReader()
        {
        }
    }
}
