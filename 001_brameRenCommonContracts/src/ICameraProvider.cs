/*
 * Camera source contract: Initialize reports success as a bool, and events announce cameras being
 * added or removed.
 */
using P1.CaptureCore;
using System;

namespace brameRen.Common.Contracts
{
    public interface ICameraProvider
    {
        event CamerEventHandler CameraAddedEventHandler;
        event CamerEventHandler CameraRemovedEventHandler;

        bool Initialize();
        event Func<ICamera, ICommonCamera> CameraAdded;
    }

}
