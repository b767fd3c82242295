/*
 * Drives a camera's service page: a live camera clock that can be edited or synced to the PC, card
 * formatting, saving and restoring settings on the card, restoring defaults, and a log dump
 * dialog. OnProviderChanged unsubscribes from the previous provider, resets the clock, re-raises
 * every enabled flag, and for a new provider reads its time, subscribes to its IsEnabled changes
 * and starts a one-second timer. Activation re-reads the time and restarts the timer, and
 * deactivation stops it. The private CameraDateTime fans out into the bound CameraDate and
 * CameraTime, and edits to those that move the clock by more than two seconds are written back to
 * the camera. The card and defaults operations all report through the one RestoreToDefaultsMessage
 * string.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Capturing;
using brameRen.Common.Preferences;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.Core;
using LogoFX.Core;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace brameRen.Settings.ViewModels
{
    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class ServiceViewModel : CameraPreferencesVmBase<ServiceViewModel, ICameraPropertyProvider>
    {
        public ServiceViewModel(ICameraPropertyProvider model)
        {
            PropertyProvider = model;
        }



        private ICommand _syncToPcCommand;
        private bool SyncToPcCommandEnabled => PropertyProvider != null && PropertyProvider.IsCameraTimeAvailable;
        /// <summary>
        /// Requery only happens when this view model raises SyncToPcCommandEnabled, which
        /// OnProviderChanged does.
        /// </summary>
        public ICommand SyncToPcCommand
        {
            get
            {
                // Created once, and its CanExecute is requeried on provider changes.
                return _syncToPcCommand ??
                  (_syncToPcCommand =
                    ActionCommand.When(() => SyncToPcCommandEnabled).Do(
                      () =>
                      {
                          // Assigning CameraDateTime fans out without pushing anything, because
                          // the date and time setters see a zero-second difference, so
                          // SetDateTimeToCamera is called explicitly.
                          CameraDateTime = DateTime.Now;
                          SetDateTimeToCamera();
                      }
                    ).RequeryOnPropertyChanged(this, () => SyncToPcCommandEnabled)
                  );
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            // The timer was stopped on deactivation, so the shown clock is refreshed from the
            // camera before ticking resumes.
            if (PropertyProvider != null)
            {
                CameraDateTime = PropertyProvider.GetCameraTime();
                StartSecondsTimer();
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Stops the ticking while the screen is inactive; OnActivateAsync reads the time
            // again.
            StopSecondsTimer();

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        private ICommand _formatCardCommand;

        public ICommand FormatCardCommand
        {
            get
            {
                return _formatCardCommand ??
                       (_formatCardCommand =
                           ActionCommand.When(() => FormatCardCommandEnabled)
                                        .Do(FormatCard).RequeryOnPropertyChanged(this, () => FormatCardCommandEnabled));
            }
        }

        /// <summary>
        /// The command re-evaluates this flag when SubscribePropertyProvider raises it in response
        /// to the provider's FormatCard.IsEnabled changing.
        /// </summary>
        private bool FormatCardCommandEnabled => PropertyProvider != null && PropertyProvider.FormatCard.IsEnabled;

        /// <summary>
        /// Formatting is two steps: this opens a confirmation popup and waits for it to close, and
        /// StartFormatCard does the actual work.
        /// </summary>
        private void FormatCard()
        {
            var popupContentSwitchService = UIServicesContext.Current.GetService<IPopupContentSwitchService>();
            var dialogViewModel = new FormatCardPromptViewModel();
            popupContentSwitchService.ShowContent(dialogViewModel);
            // The handler is attached after ShowContent and detaches itself on the first close, so
            // repeated format requests do not pile up handlers.
            popupContentSwitchService.ContentClosing += OnContentClosed;

            void OnContentClosed(object sender, EventArgs args)
            {
                // ReSharper disable once AccessToModifiedClosure
                popupContentSwitchService.ContentClosing -= OnContentClosed;

                // Only a prompt closed with Cancel set to false starts formatting; any other close
                // does nothing.
                if(dialogViewModel.Cancel == false)
                {
                    StartFormatCard();
                }
            }
        }

        /// <summary>
        /// Static because it only opens the warning popup and uses no instance state.
        /// </summary>
        private static void UnableFormatCard()
        {
            var popupContentSwitchService = UIServicesContext.Current.GetService<IPopupContentSwitchService>();
            var unableFormatCardWarningMessage = new UnableFormatCardMessageViewModel();
            popupContentSwitchService.ShowContent(unableFormatCardWarningMessage);
        }

        private async void StartFormatCard()
        {
            RestoreToDefaultsMessage = "FORMATTING CARD...";
            // The && short-circuits, so a null provider gives false without awaiting and ends as
            // "UNABLE TO FORMAT CARD", followed by the warning popup.
            var succeed = PropertyProvider != null && await PropertyProvider.FormatCard.Do();
            RestoreToDefaultsMessage = succeed ? "FORMATTING SUCCEEDED" : "UNABLE TO FORMAT CARD";

            if (succeed == false)
            {
                UnableFormatCard();
            }
        }

        private ICommand _restoreToDefaultsCommand;

        public ICommand RestoreToDefaultsCommand
        {
            get
            {
                return _restoreToDefaultsCommand ??
                       (_restoreToDefaultsCommand =
                           ActionCommand.When(() => RestoreToDefaultsCommandEnabled)
                                        .Do(RestoreToDefaults)
                                        .RequeryOnPropertyChanged(this, () => RestoreToDefaultsCommandEnabled));
            }
        }

        private bool RestoreToDefaultsCommandEnabled => PropertyProvider != null && PropertyProvider.RestoreSettingsToDefaults.IsEnabled;


        private async void RestoreToDefaults()
        {
            RestoreToDefaultsMessage = "RESTORING DEFAULTS...";
            // Same pattern as formatting: a progress text, then the awaited result, with a null
            // provider counted as failure, but no popup on failure.
            var succeed = PropertyProvider != null && await PropertyProvider.RestoreSettingsToDefaults.Do();
            RestoreToDefaultsMessage = succeed ? "DEFAULTS RESTORED" : "UNABLE TO RESTORE DEFAULTS";
        }

        private ICommand _saveToCardCommand;

        public ICommand SaveToCardCommand
        {
            get
            {
                return _saveToCardCommand ??
                       (_saveToCardCommand =
                           ActionCommand.When(() => SaveToCardCommandEnabled).Do(SaveToCard)
                                        .RequeryOnPropertyChanged(this, () => SaveToCardCommandEnabled));
            }
        }

        private bool SaveToCardCommandEnabled => PropertyProvider != null && PropertyProvider.SaveSettingsToCard.IsEnabled;

        private async void SaveToCard()
        {
            RestoreToDefaultsMessage = "SAVING SETTINGS...";
            // Uses the same shared message property as restoring defaults, so the last operation
            // to finish decides the text shown.
            var succeed = PropertyProvider != null && await PropertyProvider.SaveSettingsToCard.Do();
            RestoreToDefaultsMessage = succeed ? "SETTINGS SAVED" : "UNABLE TO SAVE SETTINGS";
        }

        private ICommand _restoreFromCardCommand;

        public ICommand RestoreFromCardCommand
        {
            get
            {
                return _restoreFromCardCommand ??
                       (_restoreFromCardCommand =
                           ActionCommand.When(() => RestoreFromCardCommandEnabled)
                                        .Do(RestoreFromCard)
                                        .RequeryOnPropertyChanged(this, () => RestoreFromCardCommandEnabled));
            }
        }

        private bool RestoreFromCardCommandEnabled => PropertyProvider != null && PropertyProvider.RestoreSettingsFromCard.IsEnabled;

        private async void RestoreFromCard()
        {
            RestoreToDefaultsMessage = "RESTORING SETTINGS...";
            // Reports through the same RestoreToDefaultsMessage as the other card operations.
            var succeed = PropertyProvider != null && await PropertyProvider.RestoreSettingsFromCard.Do();
            RestoreToDefaultsMessage = succeed ? "SETTINGS RESTORED" : "UNABLE TO RESTORE SETTINGS";
        }

        /// <summary>
        /// Turns each action's IsEnabled change into a change notification for the matching private
        /// enabled property, which is what the commands requery on; SyncToPcCommandEnabled is not
        /// among them.
        /// </summary>
        private void SubscribePropertyProvider(ICameraPropertyProvider provider)
        {
            BindNotifier.NotifyOn(provider.FormatCard, "IsEnabled", (newValue, oldValue) => NotifyOfPropertyChange(() => FormatCardCommandEnabled));
            BindNotifier.NotifyOn(provider.RestoreSettingsFromCard, "IsEnabled", (newValue, oldValue) => NotifyOfPropertyChange(() => RestoreFromCardCommandEnabled));
            BindNotifier.NotifyOn(provider.SaveSettingsToCard, "IsEnabled", (newValue, oldValue) => NotifyOfPropertyChange(() => SaveToCardCommandEnabled));
            BindNotifier.NotifyOn(provider.RestoreSettingsToDefaults, "IsEnabled", (newValue, oldValue) => NotifyOfPropertyChange(() => RestoreToDefaultsCommandEnabled));
        }

        /// <summary>
        /// Must receive the same provider instance that was subscribed, which is why
        /// OnProviderChanged keeps it in _oldPropertyProvider.
        /// </summary>
        private void UnsubscribePropertyProvider(ICameraPropertyProvider provider)
        {
            BindNotifier.UnNotifyOn(provider.FormatCard, "IsEnabled");
            BindNotifier.UnNotifyOn(provider.RestoreSettingsFromCard, "IsEnabled");
            BindNotifier.UnNotifyOn(provider.SaveSettingsToCard, "IsEnabled");
            BindNotifier.UnNotifyOn(provider.RestoreSettingsToDefaults, "IsEnabled");
        }


        /// <summary>
        /// By the time OnProviderChanged runs PropertyProvider already holds the new value, so the
        /// previous one is kept here for unsubscribing.
        /// </summary>
        private ICameraPropertyProvider _oldPropertyProvider;
        protected override void OnProviderChanged()
        {
            base.OnProviderChanged();

            if (_oldPropertyProvider != null)
            {
                UnsubscribePropertyProvider(_oldPropertyProvider);
                StopSecondsTimer();
            }

            // Resets to the Unix epoch so a previous camera's time is not left on screen when the
            // new provider is null or has no clock.
            CameraDateTime = DateTimeExtensions.UnixEpoch;

            _oldPropertyProvider = PropertyProvider;

            // Raising every flag makes each command re-run CanExecute against the new provider,
            // including a null one.
            NotifyOfPropertyChange(() => SyncToPcCommandEnabled);
            NotifyOfPropertyChange(() => FormatCardCommandEnabled);
            NotifyOfPropertyChange(() => RestoreFromCardCommandEnabled);
            NotifyOfPropertyChange(() => SaveToCardCommandEnabled);
            NotifyOfPropertyChange(() => RestoreToDefaultsCommandEnabled);

            if (PropertyProvider != null)
            {
                CameraDateTime = PropertyProvider.GetCameraTime();

                SubscribePropertyProvider(PropertyProvider);

                // StartSecondsTimer stops any running timer first and returns early when the
                // camera time is not available.
                StartSecondsTimer();
            }
        }

        private ICommand _dumpLogCommand;
        public ICommand DumpLogCommand
        {
            get { return _dumpLogCommand ?? (_dumpLogCommand = ActionCommand.When(() => false).Do(() => {
                var dialog = new CommonSaveFileDialog();
                // The dialog asks before replacing an existing file, requires the chosen folder to
                // exist, and offers only *.log files.
                dialog.OverwritePrompt = true;
                dialog.EnsurePathExists = true;
                dialog.Filters.Add(new CommonFileDialogFilter("LOG Files (*.log)", "*.log"));
                dialog.Title = "Dump LOG";

                dialog.ShowDialog(System.Windows.Application.Current.MainWindow);
            })); }
        }

        private bool _isCardFormatting;
        public bool IsCardFormatting
        {
            get { return _isCardFormatting; }
            private set { Set(ref _isCardFormatting, value); }
        }

        private double _cardFormatProgress;
        public double CardFormatProgress
        {
            get { return _cardFormatProgress; }
            private set { Set(ref _cardFormatProgress, value); }
        }

        private string _cardFormatMessage;
        public string CardFormatMessage
        {
            get { return _cardFormatMessage; }
            private set { Set(ref _cardFormatMessage, value); }
        }

        /// <summary>
        /// Shared status text for formatting, restoring defaults, saving and restoring from card;
        /// each sets an "-ING" text before awaiting and a result text afterwards.
        /// </summary>
        private string _restoreToDefaultsMessage;
        public string RestoreToDefaultsMessage
        {
            get { return _restoreToDefaultsMessage; }
            private set { Set(ref _restoreToDefaultsMessage, value); }
        }


        /// <summary>
        /// Master clock value; when Set reports no change the setter returns early, which ends the
        /// round trip through the date and time setters.
        /// </summary>
        private DateTime _cameraDateTime = DateTimeExtensions.UnixEpoch;
        private DateTime CameraDateTime
        {
            get { return _cameraDateTime; }
            set
            {
                if (Set(ref _cameraDateTime, value) == false) return;

                // Both bound properties receive the full value. On a timer tick CameraTime gets
                // the new time, its drift check compares it with the already updated clock (0 s,
                // so nothing is written), and rebuilding CameraDateTime yields the same value, so
                // Set stops the loop.
                CameraDate = CameraTime = _cameraDateTime;
            }
        }

        private DateTime _cameraDate;
        public DateTime CameraDate
        {
            get { return _cameraDate; }
            set
            {
                // The previous full clock is captured before Set so the drift check compares
                // against the clock as it was before this edit.
                var oldCameraDateTime = _cameraDateTime;
                if (Set(ref _cameraDate, value) == false) return;

                // Keeps the current time of day down to whole seconds and takes only year, month
                // and day from the new value; any sub-second part is dropped.
                CameraDateTime = new DateTime(_cameraDate.Year, _cameraDate.Month, _cameraDate.Day, CameraDateTime.Hour, CameraDateTime.Minute, CameraDateTime.Second);
                // Echoes from the clock's own fan-out differ by 0 s and are not written back.
                // Picking a date four days later moves the clock by about 345,600 s, which is over
                // 2, so the camera is updated.
                if (Math.Abs((oldCameraDateTime - value).TotalSeconds) > 2)
                    SetDateTimeToCamera();
            }
        }

        private DateTime _cameraTime;
        public DateTime CameraTime
        {
            get { return _cameraTime; }
            set
            {
                var oldCameraDateTime = _cameraDateTime;
                if (Set(ref _cameraTime, value) == false) return;

                // Mirror of CameraDate: keeps the current year, month and day and takes the hour,
                // minute and second from the new value.
                CameraDateTime = new DateTime(CameraDateTime.Year, CameraDateTime.Month, CameraDateTime.Day, _cameraTime.Hour, _cameraTime.Minute, _cameraTime.Second);
                // The full previous clock is compared with the incoming value as given, including
                // its date part, and the camera is written only when they are more than two
                // seconds apart.
                if (Math.Abs((oldCameraDateTime - value).TotalSeconds) > 2)
                    SetDateTimeToCamera();
            }
        }

        private Timer _cameraSecondsTimer;

        void StartSecondsTimer()
        {
            // Stopping first guarantees at most one timer runs, however often this is called.
            StopSecondsTimer();

            if (PropertyProvider == null || !PropertyProvider.IsCameraTimeAvailable) return;

            // The timer holds only a weak reference, so a running timer does not keep this view
            // model alive.
            var weakRef = LogoFX.Core.WeakReference<ServiceViewModel>.Create(this);
            // A due time of 0 fires the first tick immediately, then one every 1000 ms on a
            // thread-pool thread.
            _cameraSecondsTimer = new Timer(OnCameraSecondsTimerTicks, weakRef, 0, 1000);
        }

        private void StopSecondsTimer()
        {
            _cameraSecondsTimer?.Dispose();
            _cameraSecondsTimer = null;
        }

        /// <summary>
        /// Does nothing without a provider or when the camera reports no available time.
        /// </summary>
        void SetDateTimeToCamera()
        {
            if (PropertyProvider != null && PropertyProvider.IsCameraTimeAvailable)
            {
                PropertyProvider.SetCameraTime(CameraDateTime);
            }
        }

        /// <summary>
        /// Static so the timer delegate captures no reference to the instance; it reaches the view
        /// model only through the weak reference.
        /// </summary>
        private static void OnCameraSecondsTimerTicks(object stateObject)
        {
            var weakRef = (LogoFX.Core.WeakReference<ServiceViewModel>)stateObject;
            if (weakRef.IsAlive == false) return;

            var @this = weakRef.Target;
            // Each tick adds one second through CameraDateTime, so both bound properties update
            // without writing back to the camera.
            ForegroundActionBlock.Invoke(() => @this.CameraDateTime += TimeSpan.FromSeconds(1));
        }

        public override string DisplayName
        {
            get
            {
                return "SERVICE";
            }
        }
    }
}
