using System.Windows.Input;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Settings.ViewModels
{
    /// <summary>
    /// Asks before the camera's card is formatted; Cancel stays true unless the user confirms.
    /// </summary>
    public class FormatCardPromptViewModel : Screen
    {
        public FormatCardPromptViewModel()
        {
            FormatCommand = ActionCommand.Do(() => Close(false));
            CancelCommand = ActionCommand.Do(() => Close(true));
        }

        public override string DisplayName => "FORMAT CARD";

        public bool Cancel { get; private set; } = true;

        public ICommand FormatCommand { get; }

        public ICommand CancelCommand { get; }

        // Closing the screen dismisses the popup that hosts it.
        private void Close(bool cancel)
        {
            Cancel = cancel;
            ScreenExtensions.TryDeactivateAsync(this, true);
        }
    }
}
