// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): the camera contract and its
// observer (property changes, capture steps, live-view frames).
using System;
using System.Drawing;

namespace P1.CaptureCore
{
    public interface ICamera
    {
        /// <summary>The value of the Camera_Name property.</summary>
        string Name { get; }
        string SerialNumber { get; }
        /// <summary>The model id number (the values of brameRen's ModelId).</summary>
        uint ModelId { get; }
        /// <summary>System serial shared by the heads of a multi-head unit; null for a single-head camera.</summary>
        string SystemSerialNumber { get; }
        /// <summary>0 single head, 1 left head, 2 right head.</summary>
        int UnitNumber { get; }
        bool IsConnected { get; }

        /// <summary>A new live handle each call (dispose it); null when the camera has no such property.</summary>
        IProperty GetProperty(uint id);
        IPropertyList GetPropertyList();

        /// <summary>Observers are called on the writer's thread for property changes, on a worker thread otherwise.</summary>
        void RegisterObserver(ICameraObserver observer);
        void UnregisterObserver(ICameraObserver observer);

        /// <summary>Where captures are written; with none set, a capture ends in CaptureFailed.</summary>
        string CaptureDirectory { get; set; }
        /// <summary>File name (or full path) for a capture; null or returning null gives "CF{number:D6}.IIQ".</summary>
        Func<ICaptureImage, string> FileName { get; set; }

        /// <summary>False when disconnected or still busy with the previous shot.</summary>
        bool ShutterRelease();
        bool TakeBlackReference();
        /// <summary>Queued; the next capture takes the oldest entry into its XMP and line-number properties.</summary>
        void AddFlightPlanData(ulong gpsEventId, uint lineNumber, uint numberInLine, long utcMicroseconds);

        bool IsLiveViewActive { get; }
        /// <summary>False when live view can't be entered (disconnected).</summary>
        bool SetLiveView(bool enable);
        /// <summary>Part of the sensor the frames show; empty for the whole sensor.</summary>
        Rectangle LiveViewCrop { get; set; }
    }

    public interface ICameraObserver
    {
        void OnPropertyChanged(ICamera camera, uint propertyId);
        void OnPropertyDescriptorChanged(ICamera camera, uint propertyId);
        void OnCaptureEvent(ICamera camera, CaptureEvent captureEvent);
        void OnLiveViewImage(ICamera camera, ILiveViewImage image);
    }

    public enum CaptureEventKind { ShutterReleased, CaptureReady, ImageReceived, ImageSaved, CaptureFailed, BlackReferenceTaken }

    public sealed class CaptureEvent
    {
        public CaptureEvent(CaptureEventKind kind, uint captureNumber, DateTime cameraTime, ICaptureImage image = null, string path = null, string error = null)
        {
            Kind = kind;
            CaptureNumber = captureNumber;
            CameraTime = cameraTime;
            Image = image;
            Path = path;
            Error = error;
        }

        public CaptureEventKind Kind { get; }
        public uint CaptureNumber { get; }
        public DateTime CameraTime { get; }
        /// <summary>ImageReceived and ImageSaved.</summary>
        public ICaptureImage Image { get; }
        /// <summary>The file path (ImageReceived: where it is going to be saved).</summary>
        public string Path { get; }
        public string Error { get; }
    }
}
