/*
 * A camera command that reports whether it is enabled and runs asynchronously to a boolean result.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace brameRen.Common.Capturing
{
    public interface ICameraAction : INotifyPropertyChanged
    {
        bool IsEnabled { get; }
        Task<bool> Do();
    }
}
