using System;
using brameRen.Common.Capturing;

namespace brameRen.Client.Common.Notifications
{
    /// <summary>
    /// Asks the screens to leave modes that block the action (zoom, play mode) and then run it.
    /// </summary>
    public class DeferredActionExecutionNotification
    {
        public DeferredActionExecutionNotification(Action action)
        {
            Action = action;
        }

        public Action Action { get; }
    }

    /// <summary>
    /// Asks the shell to open the settings of this camera.
    /// </summary>
    public class NavigateToCameraSettingsNotification
    {
        public NavigateToCameraSettingsNotification(ICameraPropertyProvider camera)
        {
            Camera = camera;
        }

        public ICameraPropertyProvider Camera { get; }
    }
}
