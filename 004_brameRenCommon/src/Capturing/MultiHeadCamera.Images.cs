namespace brameRen.Common.Capturing
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Threading.Tasks;
    using GARTARO.C1.Framework;

    /// <summary>The images of a multi-head unit: both heads' captures joined; live view of the left head.</summary>
    internal partial class MultiHeadCamera
    {
        private ICaptureImage _joined;

        public ICaptureImage ActiveCaptureImage => _joined ?? Left.ActiveCaptureImage;
        public ILiveViewImage ActiveLiveViewImage => Left.ActiveLiveViewImage;
        public IImage ActiveImage => (IImage)ActiveLiveViewImage ?? ActiveCaptureImage;

        public async Task PickWhiteBalance(Point point)
        {
            var image = ActiveCaptureImage;
            if (image != null)
                SetCustomWhiteBalance(await image.PickWhiteBalance(point));
        }

        public void ResetZoomedImage()
        {
            if (IsLiveViewEnabled)
                Left.ResetZoomedImage();
            else
                ActiveImage?.ResetZoomedImage();
        }

        public void ProcessZoomedImageAsync(Rectangle source, Rectangle destination, out CancellationTokenSource cancellationToken)
        {
            cancellationToken = null;
            if (IsLiveViewEnabled)
                Left.ProcessZoomedImageAsync(source, destination, out cancellationToken);
            else
                ActiveImage?.ProcessZoomedImageAsync(source, destination, out cancellationToken);
        }

        /// <summary>Once both heads hold their image of the same shot, the two are joined into one.</summary>
        private void JoinCaptures()
        {
            if (!(Left.ActiveCaptureImage is CaptureImage left) || !(Right.ActiveCaptureImage is CaptureImage right) || Left.SavedImageCount != Right.SavedImageCount)
                return;
            try
            {
                _joined = MultiHeadImage.CreateMultiHeadImage(left, right, this);
                OnPropertyChanged(nameof(ActiveCaptureImage));
                OnPropertyChanged(nameof(ActiveImage));
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, e, $"{CameraSerial}: head images not joined: ");
            }
        }
    }
}
