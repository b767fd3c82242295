namespace brameRen.Common.Capturing
{
    using System;
    using System.Collections.Concurrent;
    using Common.Contracts;
    using GARTARO.C1.Framework;
    using global::P1.CaptureCore;

    /// <summary>
    /// Camera discovery over the camera SDK: raises CameraAddedEventHandler with a Camera for each
    /// camera that connects (made by a CameraAdded handler when there is one) and
    /// CameraRemovedEventHandler with the same object when it goes, then disposes it (its logs are
    /// released, so the camera logs again when it comes back).
    /// </summary>
    internal sealed class CaptureCore : ICameraProvider, IDisposable
    {
        private readonly DeviceManager _devices;
        private readonly ConcurrentDictionary<ICamera, ICommonCamera> _cameras = new ConcurrentDictionary<ICamera, ICommonCamera>();

        public CaptureCore() : this(new DeviceManager())
        {
        }

        internal CaptureCore(DeviceManager devices) => _devices = devices;

        public event CamerEventHandler CameraAddedEventHandler;
        public event CamerEventHandler CameraRemovedEventHandler;
        public event Func<ICamera, ICommonCamera> CameraAdded;

        public bool Initialize()
        {
            try
            {
                _devices.CameraConnected += OnCameraConnected;
                _devices.CameraDisconnected += OnCameraDisconnected;
                _devices.Start();
                return true;
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, e, "Camera SDK failed to start: ");
                return false;
            }
        }

        private void OnCameraConnected(ICamera native)
        {
            try
            {
                var camera = CameraAdded?.Invoke(native) ?? new Camera(native);
                _cameras[native] = camera;
                CameraAddedEventHandler?.Invoke(camera);
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, e, $"Camera {native.SerialNumber} could not be added: ");
            }
        }

        private void OnCameraDisconnected(ICamera native)
        {
            if (!_cameras.TryRemove(native, out var camera))
                return;
            CameraRemovedEventHandler?.Invoke(camera);
            (camera as IDisposable)?.Dispose();
        }

        public void Dispose() => _devices.Dispose();
    }
}
