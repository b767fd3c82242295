using brameRen.Shell.ViewModels;

namespace brameRen.Capture.ViewModels
{
    /// <summary>
    /// The capture screen of the main window.
    /// </summary>
    public interface ICaptureViewModel : IMainScreenContent
    {
    }
}
