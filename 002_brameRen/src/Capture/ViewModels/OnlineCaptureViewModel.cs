using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using brameRen.Camera.ViewModels;
using brameRen.ControlPanel.ViewModels;

namespace brameRen.Capture.ViewModels
{
    /// <summary>
    /// The page of the capture screen while capturing: the camera grid and the control panel,
    /// activated and deactivated with it.
    /// </summary>
    public class OnlineCaptureViewModel : Screen
    {
        public OnlineCaptureViewModel(CameraListViewModel cameraList, IControlPanelViewModel controlPanel)
        {
            CameraList = cameraList;
            ControlPanel = controlPanel;
        }

        public CameraListViewModel CameraList { get; }

        public IControlPanelViewModel ControlPanel { get; }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            await ScreenExtensions.TryActivateAsync(CameraList);
            await ScreenExtensions.TryActivateAsync(ControlPanel);
        }

        // The grid and panel are singletons: leaving the page only deactivates them.
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await ScreenExtensions.TryDeactivateAsync(CameraList, false);
            await ScreenExtensions.TryDeactivateAsync(ControlPanel, false);
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
