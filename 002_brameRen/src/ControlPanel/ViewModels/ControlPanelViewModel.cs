using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Common.Notifications;
using brameRen.Common.Core;
using brameRen.Common.Model;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Services;

namespace brameRen.ControlPanel.ViewModels
{
    /// <summary>
    /// Capture controls beside the camera grid: capture on all cameras, live view, and the GPS
    /// data of the selected camera. Compact while the window is in a responsive mode.
    /// </summary>
    public class ControlPanelViewModel : Screen, IControlPanelViewModel
    {
        private readonly IAppCore _appCore;
        private readonly ILayoutAgent _layoutAgent;
        private readonly IEventAggregator _eventAggregator;
        private ICommand _captureImageCommand;
        private ICommand _toggleLiveViewCommand;

        public ControlPanelViewModel(IAppCore appCore, IDataService dataService, ILayoutAgent layoutAgent,
            IViewModelCreatorService viewModelCreatorService, IEventAggregator eventAggregator)
        {
            _appCore = appCore;
            _layoutAgent = layoutAgent;
            _eventAggregator = eventAggregator;
            CamerasCount = PropertyProxy.Create(dataService, d => d.CameraCount);
            IsLiveViewEnabled = PropertyProxy.Create(appCore, c => c.IsLiveViewEnabled);
            GpsData = viewModelCreatorService.CreateViewModel<IGpsDataViewModel>();
            WeakEventHandler.PropertyChanged(layoutAgent, this, (a, @this, e) =>
            {
                if (e.PropertyName == nameof(a.IsInResponsiveMode)) @this.NotifyOfPropertyChange(nameof(PresentationContext));
            });
        }

        public string PresentationContext => _layoutAgent.IsInResponsiveMode ? "Compact" : "Full";

        public IGpsDataViewModel GpsData { get; }

        public PropertyProxy<int> CamerasCount { get; }

        public PropertyProxy<bool> IsLiveViewEnabled { get; }

        // Screens leave zoom and play mode first (as the settings toolbar does), then all cameras capture.
        public ICommand CaptureImageCommand => _captureImageCommand ?? (_captureImageCommand =
            ActionCommand.When(() => CamerasCount.Value > 0)
                .Do(() =>
                {
                    _eventAggregator.PublishOnUIThreadAsync(new DeferredActionExecutionNotification(() => { }));
                    _appCore.CaptureAllCamerasImages();
                })
                .RequeryOnPropertyChanged(CamerasCount, () => CamerasCount.Value));

        public ICommand ToggleLiveViewCommand => _toggleLiveViewCommand ?? (_toggleLiveViewCommand =
            ActionCommand.When(() => CamerasCount.Value > 0 && _appCore.IsLiveViewAvailable && !_appCore.IsTimerRunning)
                .Do(() => _appCore.ToggleLiveView())
                .RequeryOnPropertyChanged(_appCore, () => _appCore.IsLiveViewAvailable)
                .RequeryOnPropertyChanged(_appCore, () => _appCore.IsTimerRunning)
                .RequeryOnPropertyChanged(CamerasCount, () => CamerasCount.Value));

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            await ScreenExtensions.TryActivateAsync(GpsData);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await ScreenExtensions.TryDeactivateAsync(GpsData, close);
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
