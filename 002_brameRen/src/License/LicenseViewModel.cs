using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Helpers;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.License
{
    /// <summary>
    /// Popup with the licence details of the application: its name, version and copyright notice.
    /// </summary>
    public class LicenseViewModel : Screen
    {
        public LicenseViewModel(IPopupContentSwitchService popupContentSwitchService)
        {
            Details = new VersionInfo(AppVersionInfo.Instance);
            CloseCommand = ActionCommand.Do(() => popupContentSwitchService.Close());
        }

        public override string DisplayName => "LICENSE";

        public VersionInfo Details { get; }

        public ICommand CloseCommand { get; }
    }
}
