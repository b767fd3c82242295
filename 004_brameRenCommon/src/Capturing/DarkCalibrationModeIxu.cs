/*
 * Dark calibration modes for Ixu, numbered contiguously from 0 to 2.
 */
namespace brameRen.Common.Capturing
{
    public enum DarkCalibrationModeIxu
    {
        Normal = 0,
        Forced = 1,
        Suppress = 2,
    }
}
