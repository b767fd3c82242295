/*
 * Wraps a live view frame from the capture core as an Image. The factory reads the frame's crop,
 * orientation and source area properties, and falls back to empty or zero values with an error log
 * when a property is missing. It then compares the crop size with the source area to set
 * IsZoomedImage, which decides where Dimensions comes from. The Create methods copy the frame's
 * pixels into a pinned managed buffer and hand the pointer to the base class thumbnail or
 * zoomed-image builders. Asynchronous zoom requests get a null bitmap.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using brameRen.Common.Capturing;
using GARTARO.C1.Framework;
using P1.CaptureCore;

namespace brameRen.Common.Capturing
{
    public class LiveViewImage : Image, ILiveViewImage
    {
        public static LiveViewImage CreateFromImage(global::P1.CaptureCore.ILiveViewImage liveViewImage, IBitmapEngine bitmapEngine)
        {
            var result = new LiveViewImage(bitmapEngine);
            // Each property object is disposed as soon as its value is read, whether or not it was
            // found.
            using (var requestedCropProperty = liveViewImage.GetProperty(CaptureObjectProperty.imgRequestedCrop))
            {
                if (requestedCropProperty != null)
                {
                    result.RequestedCrop = requestedCropProperty.GetValueRect();
                }
                else
                {
                    Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.PC_Live, "Failed to get Image Requested Crop from live view image!");
                    result.RequestedCrop = Rectangle.Empty;
                }
            }

            using (var orientationProperty = liveViewImage.GetProperty(CaptureObjectProperty.imgOrientation))
            {
                if (orientationProperty != null)
                {
                    result.OrientationAngle = orientationProperty.GetValueEnum();
                }
                else
                {
                    Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.PC_Live, "Failed to get Image Orientation from live view image!");
                    result.OrientationAngle = 0;
                }
            }

            using (var sourceAreaProperty = liveViewImage.GetProperty(CaptureObjectProperty.imgSourceArea))
            {
                if (sourceAreaProperty != null)
                {
                    result.SourceArea = sourceAreaProperty.GetValueArea();
                }
                else
                {
                    Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.PC_Live, "Failed to get Source Area from live view image!");
                    result.SourceArea = Size.Empty;
                }
            }

            // For example, a 400x300 crop against a 1600x1200 source area gives a zoomed image
            // whose Dimensions become 1600x1200. If both properties are missing, Empty equals
            // Empty and the image counts as not zoomed. A missing crop with a present source area
            // counts as zoomed.
            result.IsZoomedImage = result.RequestedCrop.Size != result.SourceArea;

            if(result.IsZoomedImage)
            {
                result.Dimensions = result.SourceArea;
            }
            else
            {
                // Only non-zoomed frames read the dimension property, and only its width and
                // height are kept, not its offset.
                using (var dimensionProperty = liveViewImage.GetProperty(CaptureObjectProperty.imgDimensions))
                {
                    if (dimensionProperty != null)
                    {
                        var valueRect = dimensionProperty.GetValueRect();
                        result.Dimensions = new Size(valueRect.Width, valueRect.Height);
                    }
                    else
                    {
                        Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.PC_Live, "Failed to get Image Dimensions from live view image!");
                        result.Dimensions = Size.Empty;
                    }
                }
            }


            return result;
        }

        public int OrientationAngle { get; private set; }

        public Size SourceArea { get; private set; }

        public Rectangle RequestedCrop { get; private set; }

        public bool IsZoomedImage { get; private set; }


        public void CreateLiveThumbnail(global::P1.CaptureCore.ILiveViewImage image)
        {
            // The thumbnail is rotated by the OrientationAngle captured when this instance was
            // created, not by the angle of the frame passed in.
            LiveImageToBitmap(image, (ptr, w, h, s, stride) => CreateThumbnail(ptr, w, h, s, stride, OrientationAngle, true));
        }

        public void CreateLiveZoomedImage(global::P1.CaptureCore.ILiveViewImage image, Rectangle requestedCrop)
        {
            // A frame whose crop differs from the crop currently held in ZoomedImageCrop is
            // ignored without any pixel copy.
            if (requestedCrop != ZoomedImageCrop)
                return;

            LiveImageToBitmap(image,
                (ptr, w, h, s, stride) => CreateZoomedImage(ptr, w, h, s, stride, OrientationAngle, true, requestedCrop));
        }

        /// <summary>
        /// Method that converts ICaptureImage to bitmap.
        /// </summary>
        /// <param name="image">capture image</param>
        /// <param name="action">callback method for storing live image</param>
        unsafe private static void LiveImageToBitmap(global::P1.CaptureCore.ICaptureImage image, Action<IntPtr, int, int, int, int> action)
        {
            try
            {
                using (IImageData data = image.GetImageData())
                {
                    // A frame without image data returns without calling the callback or logging.
                    if (data == null)
                        return;


                    // The buffer length comes from ImageSize and the row stride from LineSize,
                    // both read with the same flag as PixelSize.
                    var bitCount = (int)data.PixelSize(true);
                    var size = (int) data.ImageSize(true);

                    var bitmap = new byte[size];

                    // Pinning keeps the array from moving while CopyPixels writes into it and the
                    // callback reads it. The pointer is only valid until the callback returns.
                    fixed (byte* scan0 = bitmap)
                    {
                        data.CopyPixels((IntPtr) scan0, (uint) size);
                        action((IntPtr) scan0, (int) data.Width, (int) data.Height,
                            bitCount, (int) data.LineSize(true));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the copy or the callback is logged with the frame id and
                // swallowed, so callers get no failure signal.
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.PC_Live, ex,
                    $"Error: process live preview: img.id: {image.Id}");
            }
        }



        /// <summary>
        /// Resets the zoomed image, then returns an already completed task with a null bitmap and a
        /// null cancellation source.
        /// </summary>
        protected override Task<Bitmap> GetZoomedImageAsync(Rectangle sourceRect, Rectangle destRect, out System.Threading.CancellationTokenSource cancelaSource)
        {
            ResetZoomedImage();
            cancelaSource = null;
            return Task.FromResult((Bitmap)null);
        }

        /// <summary>
        /// Empty override that does not call the base Dispose.
        /// </summary>
        public override void Dispose()
        {
            
        }

        /// <summary>
        /// Private, so instances come only from CreateFromImage.
        /// </summary>
        private LiveViewImage(IBitmapEngine bitmapEngine) : base(bitmapEngine, false)
        {
        }

    }
}
