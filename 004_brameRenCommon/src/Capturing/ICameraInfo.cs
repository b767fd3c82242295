/*
 * Identity and descriptive data of a camera and its lens, with change notification: names,
 * serials, firmware, manufacturer, model, profile and group membership, plus counters and lens
 * details as binding properties. CameraName and GroupId are the only settable members, so renaming
 * and regrouping go through this interface.
 */
using brameRen.Common.Core;
using System;
using System.ComponentModel;

namespace brameRen.Common.Capturing
{
    public interface ICameraInfo : INotifyPropertyChanged
    {
        String CameraTypeName { get; }
        String CameraName { get; set; }
        String CameraSerial { get; }
        String LensName { get; }
        Guid GroupId { get; set; }
        Boolean CanBeGrouped { get; }
        String Manufacturer { get; }
        String ModelName { get; }
        String Profile { get; }
        String CameraFirmware { get; }
        IBindingCameraProperty<UInt32> CaptureCount { get; }
        IBindingCameraProperty<String> LensSerial { get; }
        IBindingCameraProperty<String> ShutterSerial { get; }
        IBindingCameraProperty<String> LensFirmware { get; }
        IBindingCameraProperty<String> LensProductionDate { get; }
        IBindingCameraProperty<UInt32> ApertureCounter { get; }
        IBindingCameraProperty<Double> LensFocalLenght { get; }
    }
}
