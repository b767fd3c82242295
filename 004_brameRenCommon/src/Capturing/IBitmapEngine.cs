/*
 * Turns raw pixel memory into WPF writeable bitmaps: a thumbnail into WritableBitmap and a zoomed
 * image into ZoomedImageSource, each cleared by its own reset method.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace brameRen.Common.Capturing
{
    public interface IBitmapEngine : INotifyPropertyChanged
    {
        WriteableBitmap WritableBitmap { get; }
        WriteableBitmap ZoomedImageSource { get; }
        void CreateThumbnail(IntPtr data, int width, int height, int bytesPerPixel, int dataStride, int dataOrientation, bool swapBlueRed);
        /// <summary>
        /// Also takes a callback, polled as isCancelled, that lets the zoomed render be abandoned.
        /// </summary>
        void CreateZoomedImage(IntPtr data, int width, int height, int bytesPerPixel, int dataStride, int dataOrientation, bool swapBlueRed, Func<bool> isCancelled);
        void ResetWritableBitmap();
        void ResetZoomedImage();
    }
}
