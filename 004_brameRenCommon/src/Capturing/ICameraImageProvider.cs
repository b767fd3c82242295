/*
 * Supplies a camera's active image, whether generic, capture or live view, and drives white
 * balance picking and zoomed image processing.
 */
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;

namespace brameRen.Common.Capturing
{
    public interface ICameraImageProvider : INotifyPropertyChanged
    {
        Task PickWhiteBalance(Point point);

        IImage ActiveImage { get; }
        ICaptureImage ActiveCaptureImage { get; }
        ILiveViewImage ActiveLiveViewImage { get; }

        void ResetZoomedImage();
        /// <summary>
        /// Returns a cancellation source through the out parameter so the caller can cancel the
        /// zoom work it started.
        /// </summary>
        void ProcessZoomedImageAsync(Rectangle source, Rectangle destination, out System.Threading.CancellationTokenSource cancellationToken);
    }
}
