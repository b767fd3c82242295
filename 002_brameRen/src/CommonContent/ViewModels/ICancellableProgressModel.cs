/*
 * Describes observable progress with a label and value, plus a CancellationTokenSource through
 * which callers can request cancellation.
 */
using System.ComponentModel;
using System.Threading;

namespace brameRen.CommonContent.ViewModels
{
    public interface ICancellableProgressModel : INotifyPropertyChanged
    {
        bool IsProgressing { get; }

        string ProgressLabel { get; }

        double ProgressValue { get; }
             
        CancellationTokenSource TokenSource { get; }
    }
}
