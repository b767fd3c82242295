namespace brameRen.Common.Capturing
{
    using System.Drawing;
    using System.Threading;
    using System.Threading.Tasks;
    using global::P1.CaptureCore;

    /// <summary>The images of a camera: the last capture and the live-view frames.</summary>
    internal partial class Camera
    {
        private ICaptureImage _activeCaptureImage;
        private ILiveViewImage _activeLiveViewImage;

        public IImage ActiveImage => (IImage)ActiveLiveViewImage ?? ActiveCaptureImage;

        public ICaptureImage ActiveCaptureImage
        {
            get => _activeCaptureImage;
            private set
            {
                if (Set(ref _activeCaptureImage, value))
                    OnPropertyChanged(nameof(ActiveImage));
            }
        }

        public ILiveViewImage ActiveLiveViewImage
        {
            get => _activeLiveViewImage;
            private set
            {
                if (Set(ref _activeLiveViewImage, value))
                    OnPropertyChanged(nameof(ActiveImage));
            }
        }

        public async Task PickWhiteBalance(Point point)
        {
            var image = ActiveCaptureImage;
            if (image != null)
                SetCustomWhiteBalance(await image.PickWhiteBalance(point));
        }

        public void ResetZoomedImage() => ActiveImage?.ResetZoomedImage();

        public void ProcessZoomedImageAsync(Rectangle source, Rectangle destination, out CancellationTokenSource cancellationToken)
        {
            cancellationToken = null;
            ActiveImage?.ProcessZoomedImageAsync(source, destination, out cancellationToken);
        }

        private void OnImageReceived(CaptureEvent e)
        {
        }

        private void OnImageSaved(CaptureEvent e)
        {
        }

        private void OnLiveViewImage(global::P1.CaptureCore.ILiveViewImage image)
        {
        }

        private ICaptureImageProperties PropertiesOf(global::P1.CaptureCore.ICaptureImage image) => null;
    }
}
