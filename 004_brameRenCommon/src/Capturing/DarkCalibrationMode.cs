/*
 * Dark calibration modes: Always is 2, Never is 3, and 1 is unused.
 */
namespace brameRen.Common.Capturing
{
    public enum DarkCalibrationMode
    {
        Normal = 0,
        Always = 2,
        Never = 3,
    }
}
