namespace brameRen.Common.Capturing
{
    using System;
    using System.Collections.Concurrent;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.ImageCore;
    using Common.Processing;
    using Common.Utils;
    using GARTARO.C1.Common.ImageCore;
    using GARTARO.C1.Framework;
    using global::P1.COPE.Core;
    using global::P1.CaptureCore;

    /// <summary>The images of a camera: the last capture, its metadata and the live-view frames.</summary>
    internal partial class Camera
    {
        private ICaptureImage _activeCaptureImage;
        private ILiveViewImage _activeLiveViewImage;
        /// <summary>Captures received and not yet saved, by capture number.</summary>
        private readonly ConcurrentDictionary<uint, Received> _received = new ConcurrentDictionary<uint, Received>();
        private IBitmapEngine _liveBitmapEngine;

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

        public void ResetZoomedImage()
        {
            if (IsLiveViewEnabled)
                _camera.LiveViewCrop = Rectangle.Empty;
            ActiveImage?.ResetZoomedImage();
        }

        /// <summary>In live view the camera is asked for frames of the source part of the sensor.</summary>
        public void ProcessZoomedImageAsync(Rectangle source, Rectangle destination, out CancellationTokenSource cancellationToken)
        {
            cancellationToken = null;
            if (IsLiveViewEnabled)
                _camera.LiveViewCrop = source;
            ActiveImage?.ProcessZoomedImageAsync(source, destination, out cancellationToken);
        }

        /// <summary>The capture's metadata from its XMP, as known before the file is saved.</summary>
        private ICaptureImageProperties PropertiesOf(global::P1.CaptureCore.ICaptureImage image) =>
            CaptureImageProperties.CreateFromCaptureImageProperties(null, p =>
            {
                var xmp = new XmpHelper(image.Xmp);
                p.CameraSerial = CameraSerial;
                p.XmpMetadata = image.Xmp;
                p.CaptureNumber = image.Id;
                p.CameraTime = GetCameraTime();
                try { p.GpsId = xmp.GpsEventId(); p.GpsDateTime = xmp.GpsTime(out var timescale); p.GpsTimescale = timescale; }
                catch (FormatException) { }
                using (var line = image.GetProperty((uint)CameraManager.EnumObjectPropertyId.IMAGE_LINE_NUMBER))
                using (var number = image.GetProperty((uint)CameraManager.EnumObjectPropertyId.IMAGE_NUMBER_IN_LINE))
                    (p.LineNumber, p.NumberInLine) = (line?.GetValueUInt32() ?? uint.MaxValue, number?.GetValueUInt32() ?? uint.MaxValue);
            });

        /// <summary>The saved file's metadata as the image engine reads it, with the flight-plan numbers of the capture.</summary>
        private ICaptureImageProperties PropertiesOfFile(string path, ICaptureImageProperties received)
        {
            using (var settings = new SimpleImageSettings(path, ProcessingEngine.ImgCore, false))
            {
                var info = ImageInfo.Create(settings.Handle, path);
                if (info == null)
                    return received;
                return CaptureImageProperties.CreateFromCaptureImageProperties(CaptureImageProperties.CreateFromImageInfo(info), p =>
                {
                    p.CameraSerial = p.CameraSerial ?? CameraSerial;
                    (p.LineNumber, p.NumberInLine) = (received.LineNumber, received.NumberInLine);
                });
            }
        }

        private sealed class Received
        {
            public ICaptureImageProperties Properties;
            public CaptureImage Image;
            public bool IsDarkCalibrated;
        }

        /// <summary>The first capture after a black reference is the dark-calibrated one.</summary>
        private void OnImageReceived(CaptureEvent e)
        {
            var received = _received[e.CaptureNumber] = new Received { Properties = PropertiesOf(e.Image), IsDarkCalibrated = _afterDarkCalibration };
            _afterDarkCalibration = false;
            OnScreen(() => received.Image = CaptureImage.CreateFromImage(e.Image, received.Properties, e.Path, received.IsDarkCalibrated, null, true));
        }

        /// <summary>EXIF/ID logs, the IXFlight event and the last capture.</summary>
        private void OnImageSaved(CaptureEvent e)
        {
            var received = _received.TryRemove(e.CaptureNumber, out var r) ? r : new Received { Properties = PropertiesOf(e.Image) };
            var properties = received.Properties;
            try { properties = PropertiesOfFile(e.Path, properties); }
            catch (Exception ex) { Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, ex, $"{CameraSerial}: metadata of {e.Path} not read: "); }
            AddFileToExifLog(e.Path, properties);
            var image = received.Image;
            LastSavedImageData = new SavedImageData { Path = e.Path, IsDarkCalibrated = received.IsDarkCalibrated, FstopExposureLevel = image?.FstopExposureLevel ?? 0 };
            if (SystemSerial != null && properties.GpsId == 0)
                RaiseCameraEvent(this, new CameraEventArgs(new CameraEventArgs.CameraData(PhysicalUnit)));
            RaiseCameraEvent(this, new CameraEventArgs(new CameraEventArgs.ImageData(properties, Path.GetFileName(e.Path))));
            if (image != null)
                ActiveCaptureImage = image;
            if (BatchProcessor.Instance.IsEnqueueForBatchProcessing)
                BatchProcessor.Instance.EnqueueFromQueue(new[] { ExportRequest(e.Path) });
        }

        /// <summary>With the IsEnqueueForBatchProcessing preference each saved capture is exported beside itself as JPEG.</summary>
        private BatchRequest ExportRequest(string path) => new BatchRequest
        {
            ProcessingType = ProcessingType.ExportFromRaw,
            Owner = new OwnerInfo { Name = CameraName, Id = CameraSerial },
            SourceFiles = { new BatchJobSourceFile { Path = path, Type = BatchJobFileType.Source_Rgb } },
            Products = { new BatchProcessor.BatchJobProduct { File = new BatchJobFile { Path = Path.ChangeExtension(path, ".jpg"), Type = BatchJobFileType.Export } } }
        };

        private void OnLiveViewImage(global::P1.CaptureCore.ILiveViewImage frame) => OnScreen(() =>
        {
            var live = LiveViewImage.CreateFromImage(frame, _liveBitmapEngine ?? (_liveBitmapEngine = new DefaultBitmapEngine()));
            if (live.IsZoomedImage && ActiveLiveViewImage is LiveViewImage shown)
            {
                shown.CreateLiveZoomedImage(frame, live.RequestedCrop);
                return;
            }
            live.CreateLiveThumbnail(frame);
            ActiveLiveViewImage = live;
        });

        /// <summary>
        /// Runs a step that needs the WPF imaging types; where they can't load (no WPF) the step is
        /// logged and skipped and the capture goes on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnScreen(Action step)
        {
            try { step(); }
            catch (Exception ex) { Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, ex, $"{CameraSerial}: image step failed: "); }
        }
    }
}
