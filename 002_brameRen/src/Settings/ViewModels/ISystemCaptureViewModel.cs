using Caliburn.Micro;

namespace brameRen.Settings.ViewModels
{
    /// <summary>
    /// The system capture preferences page; its preferences load at start.
    /// </summary>
    public interface ISystemCaptureViewModel : IScreen
    {
    }
}
