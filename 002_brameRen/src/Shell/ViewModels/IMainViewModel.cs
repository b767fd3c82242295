using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Shell.ViewModels
{
    /// <summary>
    /// Top level shell view model interface
    /// </summary>
    public interface IMainViewModel : IScreen, IConductor, IHaveActiveItem
    {
        /// <summary>
        /// Gets the activate screen command.
        /// </summary>
        /// <value>
        /// The activate screen command.
        /// </value>
        ActionCommand<string> ActivateScreenCommand { get; }
    }
}
