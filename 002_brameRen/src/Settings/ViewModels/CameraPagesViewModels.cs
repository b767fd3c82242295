using brameRen.Common.Capturing;
using brameRen.Common.Preferences;

namespace brameRen.Settings.ViewModels
{
    /// <summary>
    /// IMAGE page: the camera's image properties (compression, white balance, orientation,
    /// anti-flickering, preview size, black reference), shown through PropertyProvider.
    /// </summary>
    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class ImageViewModel : CameraPreferencesVmBase<ImageViewModel, ICameraPropertyProvider>
    {
        public ImageViewModel(ICameraPropertyProvider model)
        {
            PropertyProvider = model;
        }

        public override string DisplayName => "IMAGE";
    }

    /// <summary>
    /// HDMI page: the camera's HDMI output properties, shown through PropertyProvider.
    /// </summary>
    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class HdmiViewModel : CameraPreferencesVmBase<HdmiViewModel, ICameraPropertyProvider>
    {
        public HdmiViewModel(ICameraPropertyProvider model)
        {
            PropertyProvider = model;
        }

        public override string DisplayName => "HDMI";
    }

    /// <summary>
    /// Camera ABOUT page: type, serial, firmware, lens and counters, shown through PropertyProvider.
    /// </summary>
    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class AboutViewModel : CameraPreferencesVmBase<AboutViewModel, ICameraPropertyProvider>
    {
        public AboutViewModel(ICameraPropertyProvider model)
        {
            PropertyProvider = model;
        }

        public override string DisplayName => "ABOUT";
    }
}
