/*
 * Exposes a camera's three network actions (revert, apply now, apply on restart) as bindable
 * commands, along with an editable IP address string. OnProviderChanged rebuilds every command
 * from the current provider's action objects. Each command's CanExecute mirrors that action's
 * IsEnabled and is re-evaluated whenever the action raises a change of it. Running a command
 * awaits the action's Do. When there is no provider, all three commands are set to null.
 */
using System.ComponentModel;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Preferences;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.Core;

namespace brameRen.Settings.ViewModels
{
    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class NetworkViewModel : CameraPreferencesVmBase<NetworkViewModel, ICameraPropertyProvider>
    {
        public NetworkViewModel(ICameraPropertyProvider model)
        {
            // The commands are not built here but in OnProviderChanged, so their fields stay null
            // until that runs for this provider.
            PropertyProvider = model;
        }


        /// <summary>
        /// Starts empty rather than null so a bound text box shows no placeholder value; Set raises
        /// PropertyChanged only when the new string differs from the stored one.
        /// </summary>
        private string _netIpAddress = "";
        public string NetIpAddress
        {
            get { return _netIpAddress; }
            set
            {
                Set(ref _netIpAddress, value);
            }
        }

        public override string DisplayName
        {
            get
            {
                return "NETWORK";
            }
        }



        private ICommand _revertSettingsCommand;
        public ICommand RevertSettingsCommand
        {
            get { return _revertSettingsCommand; }
            private set
            {
                // The equality guard skips a redundant notification when the same command
                // instance, or null twice, is assigned.
                if (Equals(value, _revertSettingsCommand)) return;
                _revertSettingsCommand = value;
                // With no argument the caller's member name is used, so the view rebinds the
                // command property this setter belongs to.
                NotifyOfPropertyChange();
            }
        }
        /// <summary>
        /// The null check covers a provider that was cleared after the command was built but before
        /// it ran.
        /// </summary>
        private async void RevertSettings()
        {
            if (PropertyProvider != null)
                await PropertyProvider.NetRevertSettings.Do();
        }

        private ICommand _applySettingsNowCommand;
        public ICommand ApplySettingsNowCommand
        {
            get { return _applySettingsNowCommand; }
            private set
            {
                if (Equals(value, _applySettingsNowCommand)) return;
                _applySettingsNowCommand = value;
                NotifyOfPropertyChange();
            }
        }
        private async void ApplySettingsNow()
        {
            if (PropertyProvider != null)
                await PropertyProvider.NetApplySettingsNow.Do();
        }

        private ICommand _applySettingsOnRestartCommand;
        public ICommand ApplySettingsOnRestartCommand
        {
            get { return _applySettingsOnRestartCommand; }
            private set
            {
                if (Equals(value, _applySettingsOnRestartCommand)) return;
                _applySettingsOnRestartCommand = value;
                NotifyOfPropertyChange();
            }
        }
        private async void ApplySettingsOnRestart()
        {
            if (PropertyProvider != null)
                await PropertyProvider.NetApplySettingsOnRestart.Do();
        }

        protected override void OnProviderChanged()
        {
            base.OnProviderChanged();

            if (PropertyProvider == null)
            {
                // Bound buttons are left with no command at all rather than a disabled one.
                RevertSettingsCommand = null;
                ApplySettingsNowCommand = null;
                ApplySettingsOnRestartCommand = null;
            }
            else
            {
                {
                    // Each block copies the action into its own local so the lambdas keep pointing
                    // at the action object that existed when the command was built; the inner
                    // braces only scope the reused name.
                    var propertyProvider = PropertyProvider.NetRevertSettings;
                    // When supplies CanExecute, Do the handler, and RequeryOnPropertyChanged
                    // re-runs CanExecute each time this action reports an IsEnabled change.
                    RevertSettingsCommand =
                        ActionCommand.When(() => propertyProvider.IsEnabled).Do(RevertSettings).RequeryOnPropertyChanged(propertyProvider, () => propertyProvider.IsEnabled);
                }
                {
                    var propertyProvider = PropertyProvider.NetApplySettingsNow;
                    ApplySettingsNowCommand =
                        ActionCommand.When(() => propertyProvider.IsEnabled).Do(ApplySettingsNow).RequeryOnPropertyChanged(propertyProvider, () => propertyProvider.IsEnabled);
                }
                {
                    var propertyProvider = PropertyProvider.NetApplySettingsOnRestart;
                    ApplySettingsOnRestartCommand =
                        ActionCommand.When(() => propertyProvider.IsEnabled).Do(ApplySettingsOnRestart).RequeryOnPropertyChanged(propertyProvider, () => propertyProvider.IsEnabled);
                }
            }
        }
    }
}
