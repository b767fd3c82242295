/*
 * Extends camera info with capture-time data: FMC mode, ground speed and GSD, exposure controls
 * with auto-exposure settings, shutter counters and maintenance thresholds, free disk space and
 * typical image size. Enumerable properties offer a set of choices, while binding properties carry
 * one typed value.
 */
using brameRen.Common.Core;

namespace brameRen.Common.Capturing
{
    public interface ICameraData : ICameraInfo
    {
        ICameraValuePropertyEnumerable FmcMode { get; }
        IBindingCameraProperty<double> FmcGroundSpeed { get; }
        IBindingCameraProperty<double> FmcGsd { get; }

        ICameraValuePropertyEnumerable Iso { get; }
        ICameraValuePropertyEnumerable Aperture { get; }
        ICameraValuePropertyEnumerable ShutterMode { get; }
        ICameraValuePropertyEnumerable ShutterSpeed { get; }
        ICameraValuePropertyEnumerable ExposureBias { get; }
        IAutoExposureSettings AutoExposureSettings { get; }

        /// <summary>
        /// Nullable, unlike the other counts here, so callers must handle a missing value.
        /// </summary>
        uint? ShutterExposuresCounter { get; }

        IBindingCameraProperty<uint> LeafShutterMaintenanceWarning { get; }
        IBindingCameraProperty<uint> LeafShutterMaintenanceLimit { get; }

        ulong FreeDiskSpace { get; }
        IBindingCameraProperty<uint> ImageTypicalSize { get; }
    }
}
