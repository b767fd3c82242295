namespace brameRen.Common.Capturing
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using GARTARO.C1.Framework;
    using global::P1.CaptureCore;

    /// <summary>Capture, black reference, live view and the capture counts of a camera.</summary>
    internal partial class Camera
    {
        private readonly object _countLock = new object();
        private decimal _pending, _taken, _saved, _failed;
        private bool _imageTransferInProgress, _afterDarkCalibration;
        private SavedImageData _lastSavedImageData;
        private Func<ICaptureImageProperties, string> _filenamePrefix;
        private volatile string _oneShotName;
        private TaskCompletionSource<object> _oneShot;

        public decimal PendingImageCount => _pending;
        public decimal TakenImageCount => _taken;
        public decimal SavedImageCount => _saved;
        public decimal FailedImageCount => _failed;
        public bool ImageTransferInProgress { get => _imageTransferInProgress; private set => Set(ref _imageTransferInProgress, value); }
        public SavedImageData LastSavedImageData { get => _lastSavedImageData; private set => Set(ref _lastSavedImageData, value); }
        public Func<ICaptureImageProperties, string> FilenamePrefix { get => _filenamePrefix; set => Set(ref _filenamePrefix, value); }

        public bool CanTakeBlackReference => IsOnline && CaptureEnabled.IsAvailable && CaptureEnabled.Value;
        public bool IsLiveViewEnabled => _camera.IsLiveViewActive;
        public bool IsLiveViewAvailable => CanEnterLiveView.IsAvailable && CanEnterLiveView.Value;

        /// <summary>The monitor hears of the release first, so it can match the steps that follow.</summary>
        public bool ShutterRelease()
        {
            _monitor.ShutterReleased();
            return _camera.ShutterRelease();
        }

        public bool TakeBlackReference() => _camera.TakeBlackReference();

        public void SetLiveViewEnabled(bool newValue)
        {
            if (!_camera.SetLiveView(newValue))
                return;
            if (!newValue)
                ActiveLiveViewImage = null;
            OnPropertyChanged(nameof(IsLiveViewEnabled));
        }

        public void AddFlightPlanData(TakenImageData data) =>
            _camera.AddFlightPlanData(data.GpsEventId, data.LineNumber, data.NumberInLine, data.UtcMicroSeconds);

        /// <summary>Captures one image under the given file name; ends when it is saved or has failed.</summary>
        public Task Capture(string fileName)
        {
            var done = new TaskCompletionSource<object>();
            if (Interlocked.CompareExchange(ref _oneShot, done, null) != null)
                return Task.FromException(new InvalidOperationException($"{CameraName} is already capturing."));
            _oneShotName = fileName;
            if (!ShutterRelease())
                EndOneShot($"{CameraName} can't capture now.");
            return done.Task;
        }

        private void EndOneShot(string error)
        {
            _oneShotName = null;
            var done = Interlocked.Exchange(ref _oneShot, null);
            if (error == null)
                done?.TrySetResult(null);
            else
                done?.TrySetException(new IOException(error));
        }

        /// <summary>
        /// The SDK's file name for a capture: the one-shot name, else the template's (empty: the default name);
        /// a head of a multi-head unit adds its unit letter, so both heads can share a folder.
        /// </summary>
        private string FileNameOf(global::P1.CaptureCore.ICaptureImage image)
        {
            var name = _oneShotName;
            if (name != null || (FilenamePrefix == null && SystemSerial == null))
                return name;
            var unit = SystemSerial == null ? "" : UnitType == MultiHeadUnitType.Left ? "_L" : "_R";
            var prefix = FilenamePrefix?.Invoke(PropertiesOf(image));
            return (string.IsNullOrEmpty(prefix) ? $"CF{image.Id:D6}" : prefix) + $"{unit}.IIQ";
        }

        private void Count(ref decimal field, decimal delta, string name)
        {
            decimal old;
            lock (_countLock)
            {
                old = field;
                field = old + delta;
            }
            OnPropertyDataChanged(old, old + delta, name);
        }

        private void OnCaptureEvent(CaptureEvent e)
        {
            var n = e.CaptureNumber;
            switch (e.Kind)
            {
                case CaptureEventKind.ShutterReleased:
                    Count(ref _taken, 1, nameof(TakenImageCount));
                    Count(ref _pending, 1, nameof(PendingImageCount));
                    break;
                case CaptureEventKind.ImageReceived:
                    ImageTransferInProgress = true;
                    _monitor.ImageReceived(n);
                    _monitor.PipelineStarted(n, e.Path);
                    OnImageReceived(e);
                    break;
                case CaptureEventKind.ImageSaved:
                    _monitor.ImageSaved(n);
                    OnImageSaved(e);
                    Count(ref _saved, 1, nameof(SavedImageCount));
                    Count(ref _pending, -1, nameof(PendingImageCount));
                    ImageTransferInProgress = false;
                    EndOneShot(null);
                    break;
                case CaptureEventKind.CaptureFailed:
                    Log.LogLine(Log.TraceLevel.Error, LogComponent.Camera, $"{CameraSerial}: capture {n} failed: {e.Error}");
                    if (n != 0)
                    {
                        Count(ref _failed, 1, nameof(FailedImageCount));
                        Count(ref _pending, -1, nameof(PendingImageCount));
                    }
                    _received.TryRemove(n, out _);
                    ImageTransferInProgress = false;
                    EndOneShot(e.Error ?? "Capture failed.");
                    break;
                case CaptureEventKind.BlackReferenceTaken:
                    _afterDarkCalibration = true;
                    break;
            }
        }

        private void OnMonitorFailure(object sender, CameraMonitor.CameraFailureEventArgs e)
        {
            if (IsErrorLogEnabled)
                Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, $"{CameraSerial}: capture step missing. {e.FailedImageInfo}");
        }

        private CameraEventArgs.UnitType PhysicalUnit =>
            SystemSerial == null ? CameraEventArgs.UnitType.SingleHead
            : UnitType == MultiHeadUnitType.Right ? CameraEventArgs.UnitType.PhysicalRight : CameraEventArgs.UnitType.PhysicalLeft;
    }
}
