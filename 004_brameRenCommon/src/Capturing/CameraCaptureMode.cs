/*
 * Lists the two camera capture modes, Auto and Fms, with fixed values.
 */
namespace brameRen.Common.Capturing
{
    public enum CameraCaptureMode
    {
        Auto = 0,
        Fms = 1,
    }
}
