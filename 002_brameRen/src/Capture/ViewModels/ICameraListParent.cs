/*
 * Exposes an observable IsSingleSmallCamera flag for a camera list's parent.
 */
using System.ComponentModel;

namespace brameRen.Capture.ViewModels
{
    public interface ICameraListParent : INotifyPropertyChanged
    {
        bool IsSingleSmallCamera { get; }
    }
}
