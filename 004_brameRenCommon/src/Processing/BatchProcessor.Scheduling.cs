using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using GARTARO.C1.Framework;
using ImgCore;
using P1.FourBand;

namespace brameRen.Common.Processing
{
    public partial class BatchProcessor
    {
        // Static state sits in this part only, so it is initialised in this order.
        private static readonly BatchProcessorQueue<BatchRequest> RequestQueueImpl = new BatchProcessorQueue<BatchRequest>();
        private static readonly BatchProcessorQueue<IHavePipelineType> JobQueueImpl = new BatchProcessorQueue<IHavePipelineType>();

        public static BatchProcessor Instance { get; } = new BatchProcessor();

        private const double c_JrTasksRatio = 1.0;
        private const double c_ExportTasksRatio = 0.5;

        private static PO4BT_ResamplingMethod DefaultJrResamplingMethod => PO4BT_ResamplingMethod.PO4BT_ResamplingMethod_Bilinear;
        private static bool DefaultJrIsBackgroundWhite => false;
        private static int DefaultJrNumberOfTiePoints => 64;
        private static int DefaultJrTieSearchWindowSize => 32;
        // The fused frame of two heads in pixels: 53.4 mm high (portrait), twice 40 mm less a 5 % overlap wide.
        private static int DefaultJrFusionImageHeight(double pixelSize_um) => (int)Math.Round(53400 / pixelSize_um);
        private static int DefaultJrFusionImageWidth(double pixelSize_um) => (int)Math.Round(2 * 40000 / pixelSize_um * 0.95);

        private readonly Pauser _pauser = new Pauser();
        private readonly CancellationTokenSource _stopper = new CancellationTokenSource();
        private readonly BufferBlock<Tuple<Func<BatchRequest>, IHavePipelineType>> _requestReceiver = new BufferBlock<Tuple<Func<BatchRequest>, IHavePipelineType>>();
        private readonly ActionBlock<IHavePipelineType> _finalizer;
        private readonly ActionBlock<IHavePipelineType> postponedJobs;
        private LogoFX.Core.WeakReference<IHavePipelineType> _previousJob;
        private TaskCompletionSource<bool> _exportCompletion;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private int _totalCount, _doneCount, _failedCount, _warningCount;
        public int TotalCount { get => _totalCount; set { _totalCount = value; OnPropertyChanged(); } }
        public int DoneCount { get => _doneCount; set { _doneCount = value; OnPropertyChanged(); } }
        public int FailedCount { get => _failedCount; set { _failedCount = value; OnPropertyChanged(); } }
        public int WarningCount { get => _warningCount; set { _warningCount = value; OnPropertyChanged(); } }

        private bool _isEnqueueForBatchProcessing;
        /// <summary>
        /// Preference: captures are queued for processing as they are saved.
        /// </summary>
        public bool IsEnqueueForBatchProcessing
        {
            get => _isEnqueueForBatchProcessing;
            set { _isEnqueueForBatchProcessing = value; OnPropertyChanged(); }
        }

        public double CurrentProgressPercentage => _currentJob?.ProgressInfo.TotalPercentage ?? 0;
        public double CurrentPhasePercentage => _currentJob?.ProgressInfo.PhasePercentage ?? 0;
        public string CurrentPhaseTitle => _currentJob?.ProgressInfo.PhaseTitle;

        private IHavePipelineType _currentJob;
        private IHavePipelineType CurrentJob
        {
            get => _currentJob;
            set
            {
                if (_currentJob == value) return;
                if (_currentJob != null) _currentJob.ProgressInfo.PropertyChanged -= OnCurrentJobProgress;
                _currentJob = value;
                if (value != null) value.ProgressInfo.PropertyChanged += OnCurrentJobProgress;
                OnRunningJobChanged();
            }
        }

        private void OnCurrentJobProgress(object sender, PropertyChangedEventArgs e) => OnRunningJobChanged();

        private void OnRunningJobChanged()
        {
            OnPropertyChanged(nameof(CurrentProgressPercentage));
            OnPropertyChanged(nameof(CurrentPhasePercentage));
            OnPropertyChanged(nameof(CurrentPhaseTitle));
        }

        /// <summary>
        /// The requests not yet done; it changes as requests are queued and finished.
        /// </summary>
        public IBatchProcessorQueue<BatchRequest> RequestQueue => RequestQueueImpl;

        /// <summary>
        /// Holds every job that has not yet passed the pauser until the returned source is set.
        /// </summary>
        public TaskCompletionSource<object> Pause(string reason)
        {
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Log.LogLine(Log.TraceLevel.Debug, Log.TraceTag.AsyncExport, $"Batch processing paused by {reason}");
            _pauser.Hold(tcs.Task);
            return tcs;
        }

        /// <summary>
        /// Queues requests, e.g. those restored from RequestQueue.txt, each as one job.
        /// </summary>
        public void EnqueueFromQueue(IEnumerable<BatchRequest> requests)
        {
            foreach (var request in requests.ToList())
            {
                var job = CreateJob(request);
                JobQueueImpl.Enqueue(job);
                _requestReceiver.Post(Tuple.Create<Func<BatchRequest>, IHavePipelineType>(() => request, job));
            }
        }

        /// <summary>
        /// The job hands over the request's own source and product lists, so the request shows
        /// the job's results.
        /// </summary>
        private static IHavePipelineType CreateJob(BatchRequest request)
        {
            switch (request.ProcessingType)
            {
                case ProcessingType.Cir:
                    return BatchJob.Create(() => new JrJobParamsAdapter<CirParams>(request.Cir, request.JrInput), PipelineTypes.Jr4Band, request.SourceFiles, request.Owner, request.Products);
                case ProcessingType.CorrectDistortion:
                    return BatchJob.Create(() => new JrJobParamsAdapter<DistortionFreeParams>(request.DistortionFree, request.JrInput), PipelineTypes.Jr4Band, request.SourceFiles, request.Owner, request.Products);
                default:
                    return BatchJob.Create(() =>
                    {
                        var destination = request.Products.First(p => p.File.Type == BatchJobFileType.Export).File.Path;
                        var extension = Path.GetExtension(destination).ToLowerInvariant();
                        return new FileToProcess
                        {
                            SourcePath = request.SourceFiles.First().Path,
                            ShouldCorrectFalloff = request.ShouldCorrectFalloff,
                            ProcessingParameters = new FileToProcess.Parameters
                            {
                                DestinationFileName = destination,
                                DestinationFileType = extension == ".tif" || extension == ".tiff" ? IC_FileType.IC_kTIFF : IC_FileType.IC_kJPEG
                            }
                        };
                    }, PipelineTypes.ImageCore, request.SourceFiles, request.Owner, request.Products);
            }
        }

        /// <summary>
        /// Gives a 4-band job its input images: TIFF/JPEG sources are read as they are, raw captures
        /// are first exported to TIFF by internal ImageCore jobs handed to post.
        /// </summary>
        private void ScheduleExportTasks(IHavePipelineType job, Action<BatchJob<FileToProcess>> post)
        {
            if (job is BatchJob<JrJobParamsAdapter<CirParams>> cirJob)
                ScheduleJrInputs(cirJob, cirJob.Params.Params.TempDirectory, post);
            else if (job is BatchJob<JrJobParamsAdapter<DistortionFreeParams>> distortionFreeJob)
                ScheduleJrInputs(distortionFreeJob, distortionFreeJob.Params.Input.FusionTempDirectory, post);
        }

        private static void ScheduleJrInputs<T>(BatchJob<JrJobParamsAdapter<T>> job, string tempDirectory, Action<BatchJob<FileToProcess>> post)
        {
            var input = job.Params.Input;
            var tasks = job.Params.Tasks;
            var hasNir = job.Sources.Any(s => s.Type == BatchJobFileType.Source_Nir);
            foreach (var source in job.Sources)
            {
                var orientation = RotationToOrientation(source.Rotation);
                if (source.Type == BatchJobFileType.Source_MultiHead)
                {
                    tasks["left"] = CameraImageTask(source.LeftPath, PO4BT_ImageType.PO4BT_ImageType_RGB, orientation, input.MainCalibration, tempDirectory, post);
                    tasks["right"] = CameraImageTask(source.RightPath, PO4BT_ImageType.PO4BT_ImageType_RGB, orientation, hasNir ? input.MainCalibration : input.SlaveCalibration, tempDirectory, post);
                }
                else if (source.Type == BatchJobFileType.Source_Nir)
                    tasks["nir"] = CameraImageTask(source.Path, PO4BT_ImageType.PO4BT_ImageType_NIR, orientation, input.SlaveCalibration, tempDirectory, post);
                else
                    tasks["rgb"] = CameraImageTask(source.Path, PO4BT_ImageType.PO4BT_ImageType_RGB, orientation, input.MainCalibration, tempDirectory, post);
            }
        }

        private static Task<ICameraImage> CameraImageTask(string path, PO4BT_ImageType type, PO4BT_ImageOrientation orientation, CirCalibrationParams calibration, string tempDirectory, Action<BatchJob<FileToProcess>> post)
        {
            var australis = (calibration ?? new CirCalibrationParams()).ForJr();
            Func<string, ICameraImage> read = file =>
            {
                using (var manager = PO4BandEnrty.GetLibraryManager())
                    return manager.ReadCameraImage(file, type, orientation, australis);
            };
            if (ImgCoreDll.ICIF_CanHandle(path, out uint supports) != IC_Result.IC_OK || (supports & 0x8) != 0x8)
                return Task.Run(() => read(path));

            var tiff = Path.Combine(tempDirectory ?? Path.GetTempPath(), $"{Path.GetFileNameWithoutExtension(path)}_{Guid.NewGuid():N}.tif");
            var file = new FileToProcess
            {
                SourcePath = path,
                ExportTaskCompletion = new TaskCompletionSource<bool>(),
                ProcessingParameters = new FileToProcess.Parameters { DestinationFileName = tiff, DestinationFileType = IC_FileType.IC_kTIFF }
            };
            var exportJob = BatchJob.Create(() => file, PipelineTypes.ImageCore, new[] { new BatchJobSourceFile { Path = path, Type = BatchJobFileType.Source_Rgb } }, OwnerInfo.Internal);
            var exported = file.ExportTaskCompletion.Task;
            post(exportJob);
            return exported.ContinueWith(_ =>
            {
                if (exportJob.Status == BatchJobStatus.Failed || exportJob.Status == BatchJobStatus.Cancelling)
                    throw new IOException($"Export of {path} to TIFF failed.");
                try { return read(tiff); }
                finally { File.Delete(tiff); }
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// Ends a file's export: frees its engine image and lets the next file's export go on.
        /// </summary>
        private static void ReleaseRawMaster(FileToProcess fileToProcess)
        {
            fileToProcess.Image?.Dispose();
            fileToProcess.ExportTaskCompletion?.TrySetResult(true);
            fileToProcess.ExportTaskCompletion = null;
        }

        private static string NirToRgbCalibrationFilePath(CirParams cirParams) =>
            Path.Combine(cirParams.TempDirectory ?? Path.GetTempPath(), "NirToRgbCalibration.dat");

        private static string FineRegistrationDataPath<T>(JrJobParamsAdapter<T> parameters) =>
            Path.Combine(parameters.Input.FusionTempDirectory ?? Path.GetTempPath(), "FineRegistration.dat");

        /// <summary>
        /// A serial queue of pauses and checks: a queued check runs once every pause queued before
        /// it has been released; WaitingCount is the number of pauses not yet released.
        /// </summary>
        private sealed class Pauser
        {
            private readonly object _lock = new object();
            private Task _tail = Task.CompletedTask;
            private int _waitingCount;

            public int WaitingCount => Volatile.Read(ref _waitingCount);

            public void Hold(Task until)
            {
                Interlocked.Increment(ref _waitingCount);
                var released = until.ContinueWith(_ => Interlocked.Decrement(ref _waitingCount), TaskContinuationOptions.ExecuteSynchronously);
                lock (_lock)
                    _tail = Task.WhenAll(_tail, released);
            }

            public Task<T> Queue<T>(Func<T> check)
            {
                lock (_lock)
                {
                    var run = _tail.ContinueWith(_ => check(), TaskScheduler.Default);
                    _tail = run;
                    return run;
                }
            }
        }
    }
}
