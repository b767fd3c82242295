/*
 * A Caliburn screen exposing a ClearDoneJobs command for binding.
 */
using System.Windows.Input;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Processing.ViewModels
{
    public interface IProcessingStatusViewModel : IScreen
    {
        ICommand ClearDoneJobs { get; }
    }
}
