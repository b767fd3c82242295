using Caliburn.Micro;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;

namespace brameRen.ControlPanel.ViewModels
{
    /// <summary>
    /// GPS data of the selected camera's last capture.
    /// </summary>
    public class GpsDataViewModel : Screen, IGpsDataViewModel
    {
        public GpsDataViewModel(ISelectionSynchService selectionSynchService, IGpsDataModel model)
        {
            Model = model;
            Camera = PropertyProxy.Create(selectionSynchService, s => s.SelectedCamera);
            WeakEventHandler.PropertyChanged(Camera, this, (proxy, @this, e) => @this.Follow(proxy.Value));
            Follow(Camera.Value);
        }

        public PropertyProxy<IXCamera> Camera { get; }

        public IGpsDataModel Model { get; }

        private void Follow(IXCamera camera)
        {
            Model.LastCapture = camera?.ActiveCaptureImage?.CaptureImageProperties;
            if (camera == null) return;
            // Events from a camera no longer selected are ignored.
            WeakEventHandler.PropertyChanged(camera, this, (c, @this, e) =>
            {
                if (e.PropertyName == nameof(c.ActiveCaptureImage) && ReferenceEquals(c, @this.Camera.Value))
                    @this.Model.LastCapture = c.ActiveCaptureImage?.CaptureImageProperties;
            });
        }
    }
}
