/*
 * Displays an image as a thumbnail, an optional histogram and a zoomed crop, handing all pixel
 * work to the IBitmapEngine passed in. Subclasses supply pixels either as a Bitmap, which is
 * locked and passed to the engine as a pointer, or as a raw buffer, and fetch zoomed pixels
 * through GetZoomedImageAsync. ProcessZoomedImageAsync records the requested crop before fetching,
 * so the engine can test whether a later request has replaced it. Histogram curves are built and
 * frozen on the calling thread, then assigned through the shared UiUpdater block, and engine
 * property changes are re-raised as this object's PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using brameRen.Common.Utils;
using LogoFX.Core;
using Size = System.Drawing.Size;
using Point = System.Windows.Point;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace brameRen.Common.Capturing
{
    public abstract class Image : IImage
    {
        private readonly IBitmapEngine _bitmapEngine;

        private HistogramRepresentation _histogram;

        private double _fstopExposureLevel;
        private Size _dimensions;
        private Rectangle _zoomedImageCrop;

        protected Image(IBitmapEngine bitmapEngine, bool hasHistogram)
        {
            // Hist stays null when no histogram is wanted, which turns RenderHistogramValues into
            // a no-op.
            if(hasHistogram)
            {
                Hist = new HistogramRepresentation();
            }
            _bitmapEngine = bitmapEngine;
            // The handler receives the image as its second argument instead of capturing this. A
            // new WritableBitmap is reported under both WriteableThumbnail and Thumbnail, because
            // Thumbnail is that same bitmap typed as BitmapSource.
            WeakEventHandler.PropertyChanged
                (_bitmapEngine, this, (engine, a, args) =>
                                        {
                                            switch (args.PropertyName)
                                            {
                                                case nameof(IBitmapEngine.WritableBitmap):
                                                    a.OnPropertyChanged(nameof(WriteableThumbnail));
                                                    a.OnPropertyChanged(nameof(Thumbnail));
                                                    break;
                                                case nameof(IBitmapEngine.ZoomedImageSource):
                                                    a.OnPropertyChanged(nameof(ZoomedImageSource));
                                                    break;
                                            }
                                        });
        }

        public HistogramRepresentation Hist
        {
            get { return _histogram; }
            private set
            {
                _histogram = value;
                OnPropertyChanged();
            }
        }

        public double FstopExposureLevel
        {
            get { return _fstopExposureLevel; }
            protected set
            {
                _fstopExposureLevel = value;
                OnPropertyChanged();
            }
        }

        public BitmapSource Thumbnail => WriteableThumbnail;
        public WriteableBitmap WriteableThumbnail => _bitmapEngine?.WritableBitmap;
        
        public BitmapSource ZoomedImageSource => _bitmapEngine?.ZoomedImageSource;

        public Size Dimensions
        {
            get { return _dimensions; }
            protected set
            {
                _dimensions = value;
                OnPropertyChanged();
            }
        }

        protected Rectangle ZoomedImageCrop
        {
            get { return _zoomedImageCrop; }
            private set
            {
                // An equal crop raises no notification. The stored value is the latest requested
                // crop, which the staleness predicate in CreateZoomedImage compares against.
                if (value == _zoomedImageCrop)
                {
                    return;
                }
                _zoomedImageCrop = value;
                OnPropertyChanged();
            }
        }

        protected static ActionBlock<Action> UiUpdater => ForegroundActionBlock.SharedBlock;
        protected abstract Task<Bitmap> GetZoomedImageAsync(Rectangle sourceRect, Rectangle destRect, out CancellationTokenSource cancelaSource);
        
        /// <summary>
        /// Expects at least four arrays, indexed red, green, blue and luminance, matching the
        /// assignments below.
        /// </summary>
        protected void RenderHistogramValues(IReadOnlyList<Int32[]> values)
        {
            if(values == null || Hist == null)
            {
                return;
            }
            var histRepresentation = CreateHistogramRepresentation(values);
            // A frozen PointCollection can be read from a thread other than the one that built it,
            // which lets the posted UI update use curves created here.
            histRepresentation.ForEach(c => { c.Freeze(); });
            UiUpdater.Post(() =>
            {
                Hist.Luminance = histRepresentation[3];
                Hist.Red = histRepresentation[0];
                Hist.Green = histRepresentation[1];
                Hist.Blue = histRepresentation[2];
            });
        }

        /// <summary>
        /// Each channel becomes a closed polygon, flipped so that high counts point up. It starts
        /// at (0, max), plots (j, max - count) for each bin and ends at (last, max). For counts [2,
        /// 5, 1], max is 5 and the points are (0,5), (0,3), (1,0), (2,4), (2,5). Every array must
        /// be non-empty for Max to return a value.
        /// </summary>
        private static PointCollection[] CreateHistogramRepresentation(IReadOnlyList<int[]> values)
        {
            var points = new PointCollection[4];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new PointCollection(values[i].Length);
            }

            for (int i = 0; i < 4; i++)
            {
                var val = values[i];
                var maxval = val.Max();
                points[i].Add(new Point(0, maxval));
                for (int j = 0; j < val.Length; j++)
                {
                    points[i].Add(new Point(j, maxval - val[j]));
                }
                points[i].Add(new Point(val.Length - 1, maxval));
            }
            return points;
        }

        protected void CreateThumbnail(Bitmap bitmap)
        {
            // A null bitmap clears the engine's thumbnail on the UI side instead of drawing one.
            if (bitmap == null)
            {
                UiUpdater.Post(() => _bitmapEngine?.ResetWritableBitmap());
                return;
            }

            // The locked pointer is valid only until UnlockBits, so the engine must finish reading
            // it inside the call between the two. 24bpp data is passed as 3 bytes per pixel and
            // every other format as 4, with orientation 0 and no blue/red swap.
            BitmapData bitmapData = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly,
                bitmap.PixelFormat);

            CreateThumbnail(bitmapData.Scan0, bitmapData.Width, bitmapData.Height,
                            bitmap.PixelFormat == PixelFormat.Format24bppRgb ? 3 : 4,
                            bitmapData.Stride, 0, false);

            bitmap.UnlockBits(bitmapData);
        }

        protected void CreateThumbnail(IntPtr data, Int32 width, Int32 height, Int32 bytesPerPixel, Int32 dataStride, Int32 dataOrientation, Boolean swapBlueRed)
        {
            _bitmapEngine?.CreateThumbnail(data, width, height, bytesPerPixel, dataStride, dataOrientation, swapBlueRed);
        }

        protected BitmapSource CreateZoomedImage(Bitmap bitmap, Rectangle requestedCrop)
        {
            if (bitmap == null)
            {
                // A null bitmap clears the zoomed view on the UI side and returns null instead of
                // an outdated image.
                UiUpdater.Post(ResetZoomedImage);
                return null;
            }

            BitmapData bitmapData = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly,
                bitmap.PixelFormat);

            CreateZoomedImage(bitmapData.Scan0,
                bitmapData.Width, bitmapData.Height,
                bitmap.PixelFormat == PixelFormat.Format24bppRgb ? 3 : 4,
                bitmapData.Stride, 0, false, requestedCrop);

            bitmap.UnlockBits(bitmapData);

            // Returns whatever source the engine holds after the pixels were handed over.
            return ZoomedImageSource;
        }

        protected void CreateZoomedImage(IntPtr data, Int32 width, Int32 height, Int32 bytesPerPixel, Int32 dataStride,
            Int32 dataOrientation, Boolean swapBlueRed, Rectangle requestedCrop)
        {
            // The predicate becomes true once ZoomedImageCrop differs from the crop this call was
            // made for, which means a newer request has replaced it.
            _bitmapEngine.CreateZoomedImage(data, width, height, bytesPerPixel, dataStride,
                dataOrientation, swapBlueRed, () => requestedCrop != ZoomedImageCrop);
        }

        public Task<BitmapSource> ProcessZoomedImageAsync(Rectangle sourceRect, Rectangle destinationRect, out CancellationTokenSource cancelaSource)
        {
            // The crop is set before the fetch starts, so any earlier request still in progress
            // sees itself as outdated.
            ZoomedImageCrop = sourceRect;
            // The continuation runs only when the fetch completes. If the fetch faults or is
            // cancelled through the returned source, the returned task ends cancelled and
            // CreateZoomedImage does not run.
            return GetZoomedImageAsync(sourceRect, destinationRect, out cancelaSource).
                ContinueWith(t => CreateZoomedImage(t.Result, sourceRect),
                    TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void ResetZoomedImage()
        {
            _bitmapEngine?.ResetZoomedImage();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IDisposable

        public abstract void Dispose();

        #endregion

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this without an
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
