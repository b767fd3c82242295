/*
 * Popup content opened after a card format fails; its title is fixed, and its close command asks
 * Caliburn to deactivate and close this screen, ignoring the returned task.
 */
using System.Windows.Input;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Settings.ViewModels
{
    public class UnableFormatCardMessageViewModel : Screen
    {
        public override string DisplayName
        {
            get
            {
                return "UNABLE TO FORMAT CARD";
            }
        }

        private ICommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = ActionCommand.Do(() => { ScreenExtensions.TryDeactivateAsync(this, true); }));
            }
        }
    }
}
