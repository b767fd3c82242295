using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.MessageBox;

namespace brameRen.Shell.ViewModels
{
    /// <summary>
    /// Root of the main window: hosts the main screens, the popup area, the progress overlay and the
    /// message box; restores the batch queue at start, reports the core's errors and warnings, and
    /// tells the core when the application exits.
    /// </summary>
    public class ShellViewModel : Conductor<IMainViewModel>
    {
        private readonly IAppCore _appCore;
        private readonly IWindowResolutionProvider _resolution;

        public ShellViewModel(IMainViewModel main, IAppCore appCore, IbrameRenMessageBox messageBox,
            IPopupContentSwitchService popup, IProgressService progress, IWindowResolutionProvider resolution)
        {
            Main = main;
            _appCore = appCore;
            MessageBox = messageBox;
            Popup = popup;
            Progress = progress;
            _resolution = resolution;
            DisplayName = "brameRen";
        }

        public IMainViewModel Main { get; }
        public IbrameRenMessageBox MessageBox { get; }
        public IPopupContentSwitchService Popup { get; }
        public IProgressService Progress { get; }

        // Called by the view as the window's content changes size.
        public void SetWindowSize(double width, double height) => _resolution?.SetSize(width, height);

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            await ActivateItemAsync(Main, cancellationToken);
            if (_appCore == null) return;
            _appCore.GenericError += (s, e) => MessageBox.ShowError(e.Title, e.Message);
            _appCore.CaptureTimerError += (s, e) => MessageBox.ShowError("Capture error", CaptureTimerErrorText(e));
            _appCore.LeafShutterMaintenance += (s, e) => MessageBox.Show("Leaf shutter maintenance", LeafShutterText(e),
                e.Type == LeafShutterMaintenanceEventArgs.EventType.Limit ? MessageBoxImage.Error : MessageBoxImage.Warning, MessageBoxButton.OK);
            _appCore.TryToRestoreBatchQueue(async () =>
                await MessageBox.Show("Batch processing", "Images were left in the batch processing queue. Restore the queue?",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            if (close) _appCore?.OnApplicationExit();
        }

        private static string CaptureTimerErrorText(CaptureTimerErrorEventArgs e)
        {
            var camera = string.IsNullOrEmpty(e.CameraName) ? "" : $" Camera {e.CameraName} ({e.CameraSerial}).";
            // Only a timer raises Disconnected; hardware reasons also come from one-off and dark-reference captures.
            return e.ErrorReason == CaptureTimerErrorEventArgs.Reason.Disconnected
                ? $"The capture timer was stopped: {e.ErrorReason}.{camera}"
                : $"The hardware capture failed: {e.ErrorReason}.{camera}";
        }

        private static string LeafShutterText(LeafShutterMaintenanceEventArgs e)
        {
            var text = e.Type == LeafShutterMaintenanceEventArgs.EventType.Limit
                ? "The leaf shutter has reached its exposure limit and must be serviced:"
                : "The leaf shutter will soon need maintenance:";
            foreach (var camera in e.Cameras)
                text += $"\n{camera.Name} ({camera.Serial}): {camera.Counter} of {camera.Limit} exposures";
            return text;
        }
    }
}
