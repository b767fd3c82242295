/*
 * Hands out locked WPF WriteableBitmaps for thumbnail and zoomed frames: BitmapLocker reuses the
 * given bitmap if its size matches, otherwise makes a new Bgr32 one, then locks it and wraps it in
 * a holder whose Dispose marks it dirty and unlocks.
 */
using brameRen.Common.Utils;
using System;
using System.Windows.Media.Imaging;

namespace brameRen.Common.Capturing
{
    class DefaultBitmapEngine : BitmapEngineBase
    {
        class LockedBitmapHolder : ILockedBitmapHolder
        {
            public LockedBitmapHolder(WriteableBitmap bs)
            {
                this.Bitmap = bs;
                this.BackBufferStride = bs.BackBufferStride;
                this.BackBuffer = bs.BackBuffer;
                // Covers the whole bitmap, e.g. 640x480 gives (0,0,640,480), so every pixel gets
                // redrawn.
                this.DirtyRect = new System.Windows.Int32Rect(0, 0, bs.PixelWidth, bs.PixelHeight);
            }

            public WriteableBitmap Bitmap { get; }

            public int BackBufferStride { get; }

            public IntPtr BackBuffer { get; }

            public System.Windows.Int32Rect DirtyRect { get; }

            public void Dispose()
            {
                ForegroundActionBlock.Invoke(() =>
                {
                    // AddDirtyRect requires the bitmap to be locked, so it must run before Unlock.
                    this.Bitmap.AddDirtyRect(this.DirtyRect);
                    this.Bitmap.Unlock();
                });
            }
        }

        static ILockedBitmapHolder BitmapLocker(WriteableBitmap bs, int bsWidth, int bsHeight)
        {
            LockedBitmapHolder result = null;

            ForegroundActionBlock.Invoke(() =>
            {
                // A replacement bitmap goes only to the holder's Bitmap and is not written back to
                // the property that was passed in.
                if (bs == null || bs.PixelWidth != bsWidth || bs.PixelHeight != bsHeight)
                {
                    bs = new WriteableBitmap(bsWidth, bsHeight, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                }

                bs.Lock();
                result = new LockedBitmapHolder(bs);

                return;
            });

            // result is only set inside the delegate, so it is null unless that delegate has run
            // before Invoke returns.
            return result;

        }

        protected override ILockedBitmapHolder LockThumbnailBitmapFor(int dataWidth, int dataHeight)
        {
            return BitmapLocker(WritableBitmap, dataWidth, dataHeight);
        }

        protected override ILockedBitmapHolder LockZoomedBitmapFor(int dataWidth, int dataHeight)
        {
            return BitmapLocker(ZoomedImageSource, dataWidth, dataHeight);
        }
    }
}
