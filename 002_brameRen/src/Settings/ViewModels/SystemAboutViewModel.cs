using brameRen.Client.Common.Models;
using LogoFX.Client.Mvvm.ViewModel.Extensions;

namespace brameRen.Settings.ViewModels
{
    /// <summary>
    /// Shows the application's name, version, build, commit and copyright.
    /// </summary>
    public class SystemAboutViewModel : ScreenObjectViewModel<VersionInfo>, ISystemAboutViewModel
    {
        public SystemAboutViewModel(VersionInfo model) : base(model)
        {
        }
    }
}
