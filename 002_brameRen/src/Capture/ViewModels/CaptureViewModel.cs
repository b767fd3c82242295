using System.Threading;
using System.Threading.Tasks;
using brameRen.Camera.ViewModels;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Common.Model;
using brameRen.Common.Utils;
using brameRen.Shell.ViewModels;
using LogoFX.Client.Mvvm.ViewModel.Services;

namespace brameRen.Capture.ViewModels
{
    /// <summary>
    /// The capture screen of the main window. It is the parent of the camera grid (set before the
    /// grid's first activation) and shows the online capture page.
    /// </summary>
    public class CaptureViewModel : MainScreenContent, ICaptureViewModel, ICameraListParent
    {
        private readonly IViewModelCreatorService _viewModelCreatorService;
        private readonly IDataService _dataService;
        private readonly ILayoutAgent _layoutAgent;

        public CaptureViewModel(CameraListViewModel cameraList, IViewModelCreatorService viewModelCreatorService,
            IDataService dataService, ILayoutAgent layoutAgent)
        {
            DisplayName = "Capture";
            _viewModelCreatorService = viewModelCreatorService;
            _dataService = dataService;
            _layoutAgent = layoutAgent;
            cameraList.Parent = this;
            WeakEventHandler.PropertyChanged(dataService, this, (d, @this, e) => @this.NotifyOfPropertyChange(nameof(IsSingleSmallCamera)));
            WeakEventHandler.PropertyChanged(layoutAgent, this, (a, @this, e) => @this.NotifyOfPropertyChange(nameof(IsSingleSmallCamera)));
        }

        /// <summary>
        /// One camera in a window reduced on some axis: its tile shows the camera info itself.
        /// </summary>
        public bool IsSingleSmallCamera => _dataService.CameraCount == 1 && _layoutAgent.IsInResponsiveMode;

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            await ActivateItemAsync(_viewModelCreatorService.CreateViewModel<OnlineCaptureViewModel>(), cancellationToken);
        }
    }
}
