namespace brameRen.Common.Capturing
{
    using System.Drawing;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>The images of a multi-head unit.</summary>
    internal partial class MultiHeadCamera
    {
        public IImage ActiveImage => Left.ActiveImage;
        public ICaptureImage ActiveCaptureImage => Left.ActiveCaptureImage;
        public ILiveViewImage ActiveLiveViewImage => Left.ActiveLiveViewImage;
        public Task PickWhiteBalance(Point point) => Left.PickWhiteBalance(point);
        public void ResetZoomedImage() => Left.ResetZoomedImage();

        public void ProcessZoomedImageAsync(Rectangle source, Rectangle destination, out CancellationTokenSource cancellationToken) =>
            Left.ProcessZoomedImageAsync(source, destination, out cancellationToken);
    }
}
