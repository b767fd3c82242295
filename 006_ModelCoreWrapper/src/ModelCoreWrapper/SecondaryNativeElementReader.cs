/*
 * Reads native blue and red element channels from a native element set through the secondary read
 * helpers in Module1, and returns success as a one-byte bool for native callers.
 */
namespace ModelCoreWrapper
{
    public class SecondaryNativeElementReader : McSmartLayerProperty
    {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool TryGetNativeElements(GARTARO.ModelCore.NativeElementSet* v, GARTARO.ModelCore.NativeElementChannel* nativeBlue, GARTARO.ModelCore.NativeElementChannel* nativeRed, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool argIncludeDefaults)
        {
            // The red read runs only if the blue read succeeds; a failed blue read returns false
            // straight away and the red channel is not requested.
            if (!Module1.TryReadSecondaryBlue(v, nativeBlue, argIncludeDefaults))
            {
                return false;
            }
            return Module1.TryReadSecondaryRed(v, nativeRed, argIncludeDefaults);
        }
        public SecondaryNativeElementReader()
        {
        }
    }
}
