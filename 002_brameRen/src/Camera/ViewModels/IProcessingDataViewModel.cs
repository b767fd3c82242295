using Caliburn.Micro;

namespace brameRen.Camera.ViewModels
{
    /// <summary>
    /// The capture/processing status strip of the capture data panel.
    /// </summary>
    public interface IProcessingDataViewModel : IScreen
    {
    }
}
