/*
 * Two dark calibration kinds, AsMode and Prerecorded, numbered from 1 rather than 0.
 */
namespace brameRen.Common.Capturing
{
    public enum DarkCalibrationKind
    {
        AsMode = 1,
        Prerecorded = 2,
    }
}
