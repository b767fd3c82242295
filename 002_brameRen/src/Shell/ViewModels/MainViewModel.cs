using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using brameRen.Capture.ViewModels;
using brameRen.Client.Common.Notifications;
using brameRen.Processing.ViewModels;
using brameRen.Settings.ViewModels;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Services;

namespace brameRen.Shell.ViewModels
{
    /// <summary>
    /// Switches the main window between the capture, settings and processing screens. A screen left
    /// is only deactivated, never closed, so its cached pages stay bound (settings reopen).
    /// </summary>
    public class MainViewModel : Conductor<IMainScreenContent>.Collection.OneActive, IMainViewModel,
        IHandle<NavigateToCameraSettingsNotification>
    {
        public const string CaptureScreen = "Capture";
        public const string SettingsScreen = "Settings";
        public const string ProcessingScreen = "Processing";

        private readonly IViewModelCreatorService _creator;
        private readonly Dictionary<string, Func<IMainScreenContent>> _screens;

        public MainViewModel(IViewModelCreatorService creator, IEventAggregator eventAggregator)
        {
            _creator = creator;
            _screens = new Dictionary<string, Func<IMainScreenContent>>(StringComparer.OrdinalIgnoreCase)
            {
                [CaptureScreen] = () => _creator.CreateViewModel<ICaptureViewModel>(),
                [SettingsScreen] = () => _creator.CreateViewModel<ISettingsViewModel>(),
                [ProcessingScreen] = () => _creator.CreateViewModel<IProcessingViewModel>()
            };
            ActivateScreenCommand = ActionCommand<string>.Do(name => ActivateScreen(name));
            eventAggregator?.SubscribeOnPublishedThread(this);
        }

        public ActionCommand<string> ActivateScreenCommand { get; }

        public IEnumerable<string> ScreenNames => _screens.Keys;

        public Task ActivateScreen(string name) =>
            _screens.TryGetValue(name ?? CaptureScreen, out var create) ? ActivateItemAsync(create()) : Task.CompletedTask;

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            await ActivateScreen(CaptureScreen);
        }

        // The low-disk warning's "Settings" opens that camera's settings page.
        public async Task HandleAsync(NavigateToCameraSettingsNotification message, CancellationToken cancellationToken)
        {
            var settings = _creator.CreateViewModel<ISettingsViewModel>();
            await ActivateItemAsync(settings, cancellationToken);
            if (message.Camera != null) settings.ActivateCamera(message.Camera);
        }
    }
}
