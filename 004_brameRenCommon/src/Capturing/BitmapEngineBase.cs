/*
 * Copies raw 3- or 4-byte pixel rows into WriteableBitmaps for a thumbnail and a zoomed image,
 * rotating by 90, 180 or 270 degrees during the copy. Subclasses supply a locked bitmap sized for
 * the rotated dimensions. UpdateBitmapSource fills its back buffer with 32-bit pixels and unlocks
 * it by disposing the holder. The result is assigned through ForegroundActionBlock, so the setters
 * and their change notifications run there. When the same bitmap instance comes back, only a
 * notification is posted, so bindings redraw the new pixels.
 */
namespace brameRen.Common.Capturing
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Media.Imaging;
    using Utils;

    internal abstract class BitmapEngineBase : IBitmapEngine
    {
        #region Implementation of IBitmapEngine

        private WriteableBitmap _writableBitmap;
        public WriteableBitmap WritableBitmap
        {
            get { return _writableBitmap; }
            private set
            {
                if (Equals(value, _writableBitmap))
                    return;
                _writableBitmap = value;
                OnPropertyChanged();
            }
        }

        private WriteableBitmap _zoomedImageSource;
        public WriteableBitmap ZoomedImageSource
        {
            get { return _zoomedImageSource; }
            private set
            {
                if (Equals(value, _zoomedImageSource))
                    return;
                _zoomedImageSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The pixel copy runs on the calling thread and only the assignment is posted. If locking
        /// fails, bs is null, so a non-null WritableBitmap is replaced by null.
        /// </summary>
        public void CreateThumbnail(IntPtr data, int width, int height, int bytesPerPixel, int dataStride, int dataOrientation, bool swapBlueRed)
        {
            var bs = UpdateBitmapSource(LockThumbnailBitmapFor, data, width, height, bytesPerPixel, dataStride, dataOrientation, swapBlueRed);
            if (!ReferenceEquals(bs, WritableBitmap))
                ForegroundActionBlock.SharedBlock.Post(() => { WritableBitmap = bs; });
            else
                ForegroundActionBlock.SharedBlock.Post(() => { OnPropertyChanged(nameof(WritableBitmap)); });
        }

        /// <summary>
        /// Returning null skips the copy. The bitmap must hold at least width by height 4-byte
        /// pixels, because each pixel is written as an int.
        /// </summary>
        protected abstract ILockedBitmapHolder LockThumbnailBitmapFor(int dataWidth, int dataHeight);

        /// <summary>
        /// isCancelled is checked only when the posted assignment runs. A cancelled request still
        /// fills the bitmap but leaves ZoomedImageSource unchanged, while the same-instance branch
        /// posts its notification without checking.
        /// </summary>
        public void CreateZoomedImage(IntPtr data, int width, int height, int bytesPerPixel, int dataStride, int dataOrientation, bool swapBlueRed, Func<bool> isCancelled)
        {
            var bs = UpdateBitmapSource(LockZoomedBitmapFor, data, width, height, bytesPerPixel, dataStride, dataOrientation, swapBlueRed);
            if (!ReferenceEquals(bs, ZoomedImageSource))
                ForegroundActionBlock.SharedBlock.Post(() => { if (!isCancelled()) ZoomedImageSource = bs; });
            else
                ForegroundActionBlock.SharedBlock.Post(() => { OnPropertyChanged(nameof(ZoomedImageSource)); });
        }

        public void ResetWritableBitmap()
        {
            ForegroundActionBlock.Invoke(() =>
            {
                WriteableBitmap result = null;
                // Setting null raises a change notification only if a bitmap was set before.
                WritableBitmap = null;
                return result;
            });
        }

        public void ResetZoomedImage()
        {
            ForegroundActionBlock.Invoke(() =>
            {
                WriteableBitmap result = null;
                ZoomedImageSource = null;
                return result;
            });
        }

        private static unsafe WriteableBitmap UpdateBitmapSource(Func<int, int, ILockedBitmapHolder> bitmapLocker, IntPtr data, int dataWidth, int dataHeight, int dataBpp, int dataStride, int dataOrientation, bool swapBlueRed)
        {
            if (bitmapLocker == null)
                return null;

            // For 90 and 270 the bitmap is locked with width and height swapped; 4000x3000 data at
            // 90 asks for a 3000x4000 bitmap.
            var isRotated90 = dataOrientation == 90 || dataOrientation == 270;
            var width = isRotated90 ? dataHeight : dataWidth;
            var height = isRotated90 ? dataWidth : dataHeight;
            using (var lockedBitmap = bitmapLocker(width, height))
            {
                if (lockedBitmap == null)
                    return null;

                var bs = lockedBitmap.Bitmap;
                var backBuffer = lockedBitmap.BackBuffer;
                var backBufferStride = lockedBitmap.BackBufferStride;
                var dirtyRect = lockedBitmap.DirtyRect;

                // The first source byte goes to bits 0-7, or to bits 16-23 when swapping. The
                // middle byte goes to bits 8-15, the third byte to the other end, and the top byte
                // stays zero.
                var bitsL = swapBlueRed ? 16 : 0;
                var bitsR = swapBlueRed ? 0 : 16;
                byte* backBufferStart;
                int backBufferStep, backBufferXStep;
                // Start points the destination at the spot for source pixel (0,0). backBufferStep
                // moves it per source row and backBufferXStep per source pixel. At 90, row 0 fills
                // the rightmost column top to bottom; at 180, rows run upward from the
                // bottom-right; at 270, row 0 fills the leftmost column bottom to top. Any other
                // value copies unrotated.
                switch (dataOrientation)
                {
                    case 90:
                        backBufferStart = (byte*)backBuffer + ((dirtyRect.Width - 1) * 4);
                        backBufferStep = -4;
                        backBufferXStep = backBufferStride;
                        break;
                    case 180:
                        backBufferStart = (byte*)backBuffer + ((dirtyRect.Height - 1) * backBufferStride) + ((dirtyRect.Width - 1) * 4);
                        backBufferStep = -backBufferStride;
                        backBufferXStep = -4;
                        break;
                    case 270:
                        backBufferStart = (byte*)backBuffer + ((dirtyRect.Height - 1) * backBufferStride);
                        backBufferStep = 4;
                        backBufferXStep = -backBufferStride;
                        break;
                    default:
                        backBufferStart = (byte*)backBuffer;
                        backBufferStep = backBufferStride;
                        backBufferXStep = 4;
                        break;
                }

                var rawStride = dataStride;
                var currentDataPtr = (byte*)data;
                var pEndOfImgData = currentDataPtr + rawStride * dataHeight;
                // One pass per source row: dataHeight rows of dataStride bytes each.
                while (currentDataPtr < pEndOfImgData)
                {
                    var pDst = backBufferStart;
                    backBufferStart += backBufferStep;
                    var p = currentDataPtr;
                    currentDataPtr = p + rawStride;
                    while (p < currentDataPtr)
                    {
                        var color = (*p++) << bitsL;
                        color |= (*p++) << 8;
                        color |= (*p++) << bitsR;
                        // With more than 3 bytes per pixel, the fourth byte is skipped.
                        if (dataBpp > 3)
                            p++;

                        *((int*)pDst) = color;
                        pDst += backBufferXStep;
                    }
                }

                return bs;
            }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Disposed by UpdateBitmapSource's using block as soon as the copy ends.
        /// </summary>
        protected interface ILockedBitmapHolder : IDisposable
        {
            WriteableBitmap Bitmap { get; }
            int BackBufferStride { get; }
            IntPtr BackBuffer { get; }
            System.Windows.Int32Rect DirtyRect { get; }
        }

        protected abstract ILockedBitmapHolder LockZoomedBitmapFor(int dataWidth, int dataHeight);
    }
}
