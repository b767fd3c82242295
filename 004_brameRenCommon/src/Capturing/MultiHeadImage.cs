/*
 * Joins two head captures into one wide image, or wraps a single TIFF that already holds the
 * joined result. When a TIFF is present, nearly every operation delegates to it. Otherwise work
 * goes to both heads and the results are combined, with points or crops on the right half mapped
 * into the right head's coordinates. The joined thumbnail is rebuilt on the UI thread from both
 * head thumbnails whenever both are marked dirty: the overlap columns are blended, and the
 * histogram and exposure level are derived from the result. Capture properties are rebuilt from
 * the left head or the TIFF, with the system serial and a filtered copy of its XMP.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using GARTARO.C1.Common;
using GARTARO.C1.Core;
using GARTARO.C1.Utils;
using ImgCore;

namespace brameRen.Common.Capturing
{
    public class MultiHeadImage : Image, ICaptureImage
    {
        /// <summary>
        /// Overlap between the heads in full-resolution pixels. Half of it, 450, is the offset for
        /// mapping a joined x into the right head: two 10000-wide heads give a joined width of
        /// 19100 and a midpoint of 9550, and the right head starts at 10000 - 900 = 9100, so joined
        /// x 12000 maps to 12000 - 9550 + 450 = 2900.
        /// </summary>
        private const int ImageOverlap = 900;

        /// <summary>
        /// A thumbnail rebuild runs only when both flags are set; each head's thumbnail change sets
        /// its own flag.
        /// </summary>
        private bool _isLeftPreviewDirty = false;
        private bool _isRightPreviewDirty = false;

        public BatchJobFileType BatchFileType => BatchJobFileType.Source_MultiHead;

        public CaptureImage LeftImage { get; private set; }
        
        public CaptureImage RightImage { get; private set; }

        public ICaptureImage TiffImage { get; private set; }

        /// <summary>
        /// Creates a MultiHeadImage instance from a pre-existing (TIFF) file
        /// </summary>
        public static MultiHeadImage CreateMultiHeadImage(string tiffPath)
        {
            return string.IsNullOrEmpty(tiffPath)
                       ? null
                       : new MultiHeadImage((ICaptureImage)CaptureImage.CreateDraftFromFile(tiffPath, null));
        }

        /// <summary>
        /// Builds a pair from two file paths, each head a draft with its own style; the joined path
        /// and size come from the constructor.
        /// </summary>
        public static MultiHeadImage CreateMultiHeadImage(string leftImagePath, IStyle leftStyle, string rightImagePath, IStyle rightStyle)
        {
            return new MultiHeadImage(CaptureImage.CreateDraftFromFile(leftImagePath, leftStyle), CaptureImage.CreateDraftFromFile(rightImagePath, rightStyle));
        }

        /// <summary>
        /// Builds a pair from freshly captured heads, sets capture properties from the camera
        /// serial and starts a thumbnail combine without awaiting it.
        /// </summary>
        internal static MultiHeadImage CreateMultiHeadImage(CaptureImage leftImage, CaptureImage rightImage, IXCamera camera)
        {
            var mhi = new MultiHeadImage(leftImage, rightImage);

            mhi.UpdateCaptureImageProperties(camera.CameraSerial);
            var _ = mhi.CaptureImageProperties;

            mhi.UpdateThumbnailAsync();

            return mhi;
        }

        /// <summary>
        /// Initializes an empty MultiHeadImage, exists only to maintain the zoom service responsibility
        /// </summary>
        private MultiHeadImage()
            : base(new DefaultBitmapEngine(), true)
        {
        }

        private MultiHeadImage(CaptureImage leftImage, CaptureImage rightImage)
            : this()
        {
            LeftImage = leftImage;
            RightImage = rightImage;

            // If either head is missing, the instance is left without a path, a size or thumbnail
            // subscriptions.
            if (LeftImage == null || RightImage == null)
                return;

            {
                // The joined path is the lower-cased left path with the head letter removed, e.g.
                // "shot01l.iiq" becomes "shot01.iiq"; a TIFF left head maps "l.tif" the same way.
                var leftImagePath = leftImage.Path.ToLower();

                Path = leftImagePath.EndsWith(@"l.iiq")
                           ? leftImagePath.Replace(@"l.iiq", @".iiq")
                           : leftImagePath.Replace(@"l.tif", @".tif");
            }

            // Joined width is the two widths minus the overlap, and height is the smaller of the two; a
            // 10000 plus 10000 pair gives 19100.
            Dimensions = new Size(leftImage.Dimensions.Width + rightImage.Dimensions.Width - ImageOverlap, Math.Min(leftImage.Dimensions.Height, rightImage.Dimensions.Height));

            // Both flags start set, so the first thumbnail change reported by either head, or an
            // explicit histogram update, can combine at once.
            _isLeftPreviewDirty = true;
            // The callback receives this instance as its second argument and reacts only to
            // WriteableThumbnail changes; the right head is wired the same way below.
            WeakEventHandler.PropertyChanged(
                LeftImage,
                this,
                (_, d, args) =>
                {
                    switch (args.PropertyName)
                    {
                        case "WriteableThumbnail":
                            d._isLeftPreviewDirty = true;
                            d.UpdateThumbnailAsync();
                            break;
                    }
                });

            _isRightPreviewDirty = true;
            WeakEventHandler.PropertyChanged(
                RightImage,
                this,
                (_, f, args) =>
                {
                    switch (args.PropertyName)
                    {
                        case "WriteableThumbnail":
                            f._isRightPreviewDirty = true;
                            f.UpdateThumbnailAsync();
                            break;
                    }
                });
        }

        /// <summary>
        /// A TIFF-backed instance takes its path and size from the file and leaves both heads null.
        /// </summary>
        private MultiHeadImage(ICaptureImage tiffImage)
            : this()
        {
            Path = tiffImage.Path;

            Dimensions = tiffImage.Dimensions;

            TiffImage = tiffImage;
        }

        /// <summary>
        /// Only drops the head references; SuppressFinalize stops the finalizer, which calls this
        /// method, from running it again.
        /// </summary>
        public override void Dispose()
        {
            LeftImage = null;
            RightImage = null;
            GC.SuppressFinalize(this);
        }

        [ExcludeFromCodeCoverage]
        ~MultiHeadImage()
        {
            Dispose();
        }

        private ICaptureImageProperties _captureImageProperties;

        public ICaptureImageProperties CaptureImageProperties
        {
            get => _captureImageProperties;
            // Each new value gets a forwarder that re-raises its inner changes as
            // "CaptureImageProperties.Name", so listeners on this image see edits made inside the
            // properties object; an equal value is ignored and gets no second subscription.
            private set
            {
                if (Equals(value, _captureImageProperties))
                    return;

                _captureImageProperties = value;
                WeakEventHandler.PropertyChanged(
                    _captureImageProperties,
                    this,
                    (settings, a, args) => a.OnPropertyChanged(string.Concat(nameof(CaptureImageProperties), @".", args.PropertyName)));
                OnPropertyChanged(nameof(CaptureImageProperties));
            }
        }

        private string _filename;

        public string Filename
        {
            get => _filename;
            private set
            {
                if (value == _filename)
                    return;

                _filename = value;
                OnPropertyChanged(nameof(Filename));
            }
        }

        private string _path;

        public string Path
        {
            get => _path;
            // Setting Path raises its change and then derives Filename, which raises its own
            // change only when the name part differs.
            private set
            {
                if (value == _path)
                    return;

                _path = value;
                OnPropertyChanged(nameof(Path));
                Filename = System.IO.Path.GetFileName(Path);
            }
        }

        /// <summary>
        /// Reads the left head only, so a TIFF-backed instance reports false.
        /// </summary>
        public bool IsDarkCalibrated => LeftImage?.IsDarkCalibrated ?? false;

        public Task<ICaptureImage> CompleteDraftImageAsync()
        {
            // For a TIFF, the completed draft's XMP supplies the system serial used to rebuild the
            // properties; a fault yields null instead of this image.
            if (TiffImage != null)
                return TiffImage.CompleteDraftImageAsync().
                                 ContinueWith(task =>
                                              {
                                                  if (task.IsFaulted)
                                                      return null;

                                                  var xmpHelper = new XmpHelper(task.Result.CaptureImageProperties.XmpMetadata);

                                                  UpdateCaptureImageProperties(xmpHelper.SystemSerialNumber());

                                                  return (ICaptureImage)this;
                                              });

            if (LeftImage == null || RightImage == null)
                return Task.FromResult<ICaptureImage>(null);

            // Both heads complete concurrently; WhenAll returns results in argument order, so
            // First below is the left head, whose XMP supplies the serial. A fault, or either head
            // completing to null, yields null.
            var left = LeftImage.CompleteDraftImageAsync();
            var right = RightImage.CompleteDraftImageAsync();
            return Task.WhenAll(left, right)
                       .ContinueWith(task =>
                                     {
                                         if (task.IsFaulted || task.Result.Any(i => i == null))
                                         {
                                             return null;
                                         }

                                         var xmpHelper = new XmpHelper(task.Result.First().CaptureImageProperties.XmpMetadata);

                                         UpdateCaptureImageProperties(xmpHelper.SystemSerialNumber());

                                         return (ICaptureImage)this;
                                     });
        }

        public Task ProcessToBitmapAsync()
        {
            if (TiffImage != null)
                return TiffImage.ProcessToBitmapAsync();

            // Both heads render at once, and the returned task ends when both have finished.
            var leftTask = LeftImage.ProcessToBitmapAsync();
            var rightTask = RightImage.ProcessToBitmapAsync();

            return Task.WhenAll(leftTask, rightTask);
        }

        public Task<ColorRGB> PickWhiteBalance(Point wbPoint)
        {
            if (TiffImage != null)
                return TiffImage.PickWhiteBalance(wbPoint);

            // The joined image is split at its width midpoint, and a point to the right is mapped
            // into the right head as shown for ImageOverlap. The balance picked from one head is
            // applied to the other so both match; a faulted or cancelled pick leaves the other
            // head unchanged.
            if (wbPoint.X > Dimensions.Width / 2)
                return RightImage.PickWhiteBalance(new Point(wbPoint.X - Dimensions.Width / 2 + 450, wbPoint.Y)).
                                  ContinueWith(task =>
                                               {
                                                   if (!task.IsFaulted && !task.IsCanceled)
                                                       LeftImage.SetWhiteBalance(task.Result);

                                                   return task.Result;
                                               });

            return LeftImage.PickWhiteBalance(wbPoint).
                             ContinueWith(task =>
                                          {
                                              if (!task.IsFaulted && !task.IsCanceled)
                                                  RightImage.SetWhiteBalance(task.Result);

                                              return task.Result;
                                          });
        }

        public Task<bool> CheckForProxyAsync(CancellationTokenSource cancellation, int proxyWidth)
        {
            if (TiffImage != null)
                return TiffImage.CheckForProxyAsync(cancellation, proxyWidth);

            // The proxy counts as ready only when neither check faulted and both heads report
            // true.
            return Task.WhenAll(LeftImage.CheckForProxyAsync(cancellation, proxyWidth), RightImage.CheckForProxyAsync(cancellation, proxyWidth))
                       .ContinueWith(task => !task.IsFaulted && task.Result.All(ready => ready));
        }

        /// <summary>
        /// A joined image's histogram and exposure come from its combined thumbnail, so both are
        /// rebuilt from the heads' thumbnails; a TIFF computes its own.
        /// </summary>
        public Task UpdateHistogramAsync()
        {
            if (TiffImage != null)
                return TiffImage.UpdateHistogramAsync();

            // Setting both flags gets UpdateThumbnailAsync past its dirty check, so the combine
            // runs even when neither head has changed.
            _isLeftPreviewDirty = _isRightPreviewDirty = true;
            return UpdateThumbnailAsync();
        }

        /// <summary>
        /// Without a TIFF, exposure is recomputed by the same thumbnail rebuild that produces the
        /// histogram.
        /// </summary>
        public Task UpdateExposureLevelAsync() => TiffImage?.UpdateExposureLevelAsync() ?? UpdateHistogramAsync();

        /// <summary>
        /// Only a TIFF is one file to process; the heads are joined by the batch processor.
        /// </summary>
        public Task<IC_Result> PreloadImage(IC_ProcessSettings settings, IC_FileDestination destination) =>
            TiffImage?.PreloadImage(settings, destination) ?? Task.FromResult(IC_Result.IC_ERROR_IMAGE);

        /// <summary>
        /// As with PreloadImage, a pair returns IC_ERROR_IMAGE without processing anything.
        /// </summary>
        public Task<IC_Result> ProcessToFile(IC_ProcessSettings settings, IC_FileDestination destination, ICPStatusCallback callback = null) =>
            TiffImage?.ProcessToFile(settings, destination, callback) ?? Task.FromResult(IC_Result.IC_ERROR_IMAGE);

        /// <summary>
        /// Zooms into the TIFF, or into the head under the centre of the crop; right-half crops
        /// are mapped into the right head as PickWhiteBalance maps points.
        /// </summary>
        protected override Task<Bitmap> GetZoomedImageAsync(Rectangle sourceRect, Rectangle destRect, out CancellationTokenSource cancelaSource)
        {
            if (TiffImage is CaptureImage tiff)
                return tiff.GetZoomedBitmapAsync(sourceRect, destRect, out cancelaSource);

            // The head is chosen by the crop's centre, not its left edge: a crop from x 9000 to
            // 11000 in a 19100-wide image has centre 10000, which is past 9550, so it is shifted
            // by 450 - 9550 = -9100 into the right head.
            if (sourceRect.X + sourceRect.Width / 2 > Dimensions.Width / 2)
            {
                sourceRect.Offset(450 - Dimensions.Width / 2, 0);
                return RightImage.GetZoomedBitmapAsync(sourceRect, destRect, out cancelaSource);
            }

            return LeftImage.GetZoomedBitmapAsync(sourceRect, destRect, out cancelaSource);
        }

        /// <summary>
        /// Runs on the UI thread: the head thumbnails are WriteableBitmaps, which only their own
        /// thread may lock and read.
        /// </summary>
        private unsafe Task UpdateThumbnailAsync()
        {
            return ForegroundActionBlock.InvokeAsync(() =>
            {
                // Returns unless both heads are dirty; after a combine, a change to one head alone
                // waits until the other head also changes.
                if (!_isLeftPreviewDirty || !_isRightPreviewDirty)
                    return;

                // The flags are cleared before the work so that a thumbnail change arriving later
                // schedules a fresh combine.
                _isLeftPreviewDirty = false;
                _isRightPreviewDirty = false;

                var leftPreview = LeftImage?.WriteableThumbnail;
                var rightPreview = RightImage?.WriteableThumbnail;
                // Without both head thumbnails, CreateThumbnail is given null and nothing is
                // combined.
                if (leftPreview == null || rightPreview == null)
                {
                    CreateThumbnail(null);
                    return;
                }

                var format = leftPreview.Format;
                if (!format.Equals(rightPreview.Format))
                    throw new BadImageFormatException("Multi-head image: head thumbnails format mismatch.");

                // Later code treats 3 bytes per pixel as RGB order and any other size as BGRA.
                var bytesPerPixel = leftPreview.Format.BitsPerPixel / 8;

                // Both back buffers stay locked until the combined thumbnail has been built at the
                // end.
                leftPreview.Lock();
                var leftBuffer = leftPreview.BackBuffer;
                var leftRowBytes = leftPreview.PixelWidth * bytesPerPixel;

                rightPreview.Lock();
                var rightBuffer = rightPreview.BackBuffer;
                var rightRowBytes = rightPreview.PixelWidth * bytesPerPixel;

                // The full-resolution overlap is scaled to thumbnail pixels and made even: a
                // 1000-pixel preview of a 10000-pixel head gives 900 * 1000 / 10000 = 90 overlap
                // pixels, and the combined width is 1000 + 1000 - 90 = 1910.
                var overlapPixels = (leftPreview.PixelWidth * ImageOverlap) / LeftImage.Dimensions.Width;
                overlapPixels -= overlapPixels % 2;
                var overlappingRowBytes = overlapPixels * bytesPerPixel;
                var combinedPixelWidth = leftPreview.PixelWidth + rightPreview.PixelWidth - overlapPixels;
                var combinedPixelHeight = Math.Min(leftPreview.PixelHeight, rightPreview.PixelHeight);
                // Row byte counts leave out stride padding, so the combined buffer is packed at
                // exactly combinedRowBytes per row.
                var combinedRowBytes = leftRowBytes + rightRowBytes - overlappingRowBytes;
                var combinedBufferSize = combinedRowBytes * combinedPixelHeight;
                var combinedBuffer = Marshal.AllocHGlobal(combinedBufferSize);

                {
                    var combinedPixels = (byte*)combinedBuffer.ToPointer();
                    var combinedEndPixels = combinedPixels + combinedRowBytes * combinedPixelHeight;
                    var leftPixels = (byte*)leftBuffer.ToPointer();
                    var rightPixels = (byte*)rightBuffer.ToPointer();
                    // Each row copies the left head up to the overlap, blends the overlap, then
                    // copies the rest of the right head; blending already moved the right pointer
                    // past the overlap, so its copy starts after it. The loop stops once the
                    // combined buffer is full, which is after the shorter head's height.
                    do
                    {
                        var endCopyPixel = leftPixels + leftRowBytes - overlappingRowBytes;
                        while (leftPixels < endCopyPixel)
                            *combinedPixels++ = *leftPixels++;

                        var invOverlapPercentage = 1.0 / overlapPixels;
                        // The left weight starts at 1 and drops by 1/overlapPixels after each
                        // whole pixel, the right taking the rest; with 90 overlap pixels the first
                        // blended pixel is all left and the last is about 1/90 left.
                        var leftOverlapPercentage = 1.0;
                        endCopyPixel = leftPixels + overlappingRowBytes;
                        var colorIndex = 0;
                        while (leftPixels < endCopyPixel)
                        {
                            *combinedPixels++ = (byte)(leftOverlapPercentage * *leftPixels++ +
                                (1.0 - leftOverlapPercentage) * *rightPixels++);

                            if (++colorIndex == bytesPerPixel)
                            {
                                leftOverlapPercentage -= invOverlapPercentage;
                                colorIndex = 0;
                            }
                        }

                        endCopyPixel = rightPixels + rightRowBytes - overlappingRowBytes;
                        while (rightPixels < endCopyPixel)
                            *combinedPixels++ = *rightPixels++;

                        // Skips each source's stride padding to reach the start of its next row.
                        leftPixels += leftPreview.BackBufferStride - leftRowBytes;
                        rightPixels += rightPreview.BackBufferStride - rightRowBytes;

                    } while (combinedPixels < combinedEndPixels);

                    // The histogram reads the packed buffer as Rgb24 for 3-byte pixels and Bgra32
                    // otherwise; if no counts come back, rendering is skipped.
                    var counts = Histogram.BuildFromPixels((byte*)combinedBuffer.ToPointer(), combinedBufferSize,
                             bytesPerPixel == 3 ? System.Windows.Media.PixelFormats.Rgb24 : System.Windows.Media.PixelFormats.Bgra32);

                    if (counts != null)
                        RenderHistogramValues(counts);

                    var fstopExposureLevel = 0f;

                    // Channel pointers start at byte offsets that match the layout, blue, green
                    // and red at 0, 1 and 2 for BGRA, with red first for RGB; the meter steps
                    // through them by bytesPerPixel.
                    byte* blueChannelPixels = (byte*)combinedBuffer.ToPointer();
                    byte* greenChannelPixels = blueChannelPixels + 1;
                    byte* redChannelPixels = greenChannelPixels + 1;

                    if (bytesPerPixel == 3)
                    {
                        redChannelPixels = (byte*)combinedBuffer.ToPointer();
                        greenChannelPixels = redChannelPixels + 1;
                        blueChannelPixels = greenChannelPixels + 1;
                    }

                    ExposureEvaluation.ExposureMeter.CalculateExposureLevel(new IntPtr(redChannelPixels), new IntPtr(greenChannelPixels), new IntPtr(blueChannelPixels),
                                                                            (uint)bytesPerPixel, (uint)combinedPixelWidth, (uint)combinedPixelHeight,
                                                                            new IntPtr(&fstopExposureLevel));

                    // A lambda cannot capture a local whose address was taken, so the value is
                    // copied first.
                    float uiExposure = fstopExposureLevel;
                    ForegroundActionBlock.Invoke(() => FstopExposureLevel = uiExposure);
                }

                // The combined buffer is freed right after CreateThumbnail returns, and only then
                // are the head buffers unlocked.
                CreateThumbnail(combinedBuffer, combinedPixelWidth, combinedPixelHeight, bytesPerPixel, combinedRowBytes, 0, false);

                Marshal.FreeHGlobal(combinedBuffer);

                leftPreview.Unlock();
                rightPreview.Unlock();
            });
        }

        /// <summary>
        /// Builds a new properties object from the left head's, or the TIFF's, with the given
        /// serial as the camera serial.
        /// </summary>
        private void UpdateCaptureImageProperties(string systemSerial)
        {
            var sourceProperties = TiffImage == null ? LeftImage?.CaptureImageProperties : TiffImage?.CaptureImageProperties;
            var xmpMetaData = string.Empty;
            // For a pair, the left XMP is filtered line by line: a line containing
            // aux:SerialNumber is replaced by one holding the system serial, metriccalibration
            // lines are kept only if they contain "metriccalibration:C" and no multiheadcamera
            // tag, and other multiheadcamera lines are dropped.
            if (TiffImage == null && LeftImage != null)
            {
                var xmp = LeftImage.CaptureImageProperties.XmpMetadata;
                if (!string.IsNullOrEmpty(xmp))
                {
                    // 1032: [MHC] remove irrelevant XMP properties for left image 
                    using (var sr = new StringReader(xmp))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.Contains(@"aux:SerialNumber"))
                            {
                                // The replacement line has three leading spaces and only the
                                // serial attribute, whatever else the original line held.
                                xmpMetaData += $@"   {@"aux:SerialNumber"}=""{systemSerial}""" + Environment.NewLine;
                            }
                            else if (line.Contains(@"metriccalibration:"))
                            {
                                if (!line.Contains(@"metriccalibration:C") || line.Contains(@"multiheadcamera:"))          // keep C1 tags
                                    continue;
                                xmpMetaData += line + Environment.NewLine;
                            }
                            else if (!line.Contains(@"multiheadcamera:"))
                            {
                                xmpMetaData += line + Environment.NewLine;
                            }
                        }
                    }
                }
            }
            else
            {
                // A TIFF's XMP is used unchanged; with neither a TIFF nor a left head, both the
                // XMP and the source properties are null.
                xmpMetaData = TiffImage?.CaptureImageProperties.XmpMetadata;
            }

            CaptureImageProperties = brameRen.Common.Capturing.CaptureImageProperties.CreateFromCaptureImageProperties(sourceProperties, properties =>
                                                                {
                                                                    properties.CameraSerial = systemSerial;
                                                                    properties.XmpMetadata = xmpMetaData;
                                                                });
        }
    }
}
