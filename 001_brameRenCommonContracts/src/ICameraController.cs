/*
 * Manages cameras by the Guid that AddCamera returns, which the other members take as their camera
 * id.
 */
using System;

namespace brameRen.Common.Contracts
{
    public interface ICameraController
    {
        Guid AddCamera(string name, string serial);
        bool RemoveCamera(Guid cameraId);
        Guid[] GetConnectedCameras();
        string GetCameraName(Guid cameraId);
        void Capture(Guid cameraId, string fileName);
        void SetFreeSpaceWarning(Guid cameraId);
    }
}
