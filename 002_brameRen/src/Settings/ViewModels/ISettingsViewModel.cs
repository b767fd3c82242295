using brameRen.Common.Capturing;
using brameRen.Shell.ViewModels;

namespace brameRen.Settings.ViewModels
{
    /// <summary>
    /// The settings screen of the main window.
    /// </summary>
    public interface ISettingsViewModel : IMainScreenContent
    {
        /// <summary>
        /// Opens the settings tab of this camera.
        /// </summary>
        void ActivateCamera(ICameraPropertyProvider cameraPropertyProvider);
    }
}
