/*
 * Defines the output parameter structs, the per-file export step and the follow-up finalization
 * for batch jobs, plus the internal job interfaces and the TIFF option enums. ProcessAsync returns
 * early if the job is already cancelling, failed or paused, and does so again after waiting on
 * _pauser. Otherwise it prepares the image if needed and, for non-TIFF output, picks a unique
 * destination name. It then runs ProcessToFile with a progress and cancellation callback, deletes
 * the written file on failure and releases the raw master in a finally block.
 * FinalizeProcessingAsync takes the returned job and reports its outcome. Both methods share
 * CurrentJob, _stopper and the job queues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using brameRen.Common.Capturing;
using brameRen.Common.ImageCore;
using brameRen.Common.Utils;
using ImgCore;
using Newtonsoft.Json;
using GARTARO.C1.Common;
using GARTARO.C1.Core;
using GARTARO.C1.Framework;
using P1.FourBand;
using IImage = P1.FourBand.IImage;


namespace brameRen.Common.Processing
{
    public partial class BatchProcessor : INotifyPropertyChanged
    {
        /// <summary>
        /// Settings shared by the JPEG and TIFF parameter structs, which embed it as their Common
        /// field.
        /// </summary>
        public struct ParamsCommon
        {
            public string FileName;

            public string DestinationProfileOverride;

            public string XmpMetadata;

            public bool ShouldCorrectFalloff;

            public bool ShouldCorrectHaze;
        }

        public struct JpegParams
        {
            public ParamsCommon Common;

            public int JpegQuality;

            public ProcessRecipe.BitsEnum Bits;

            public bool Use2KCodec;
        }

        public struct TiffParams
        {
            public ParamsCommon Common;

            public ModelCoreWrapper.TiffCompressionMethod TiffCompression;

            public ProcessRecipe.BitsEnum Bits;

            public TIFF_TileSize TileSize;
        }

        /// <summary>
        /// Groups the main and slave calibrations, the relative multi-head calibration, the TIFF
        /// and JPEG output settings, and the fusion error and temp-directory options into one input
        /// value.
        /// </summary>
        public struct JrInputParams
        {
            public CirCalibrationParams MainCalibration;

            public TiffParams Tiff;

            public JpegParams Jpeg;

            public CirCalibrationParams SlaveCalibration;

            public MultiHeadCalibration RelativeCalibration;

            public bool IgnoreFusionErrors;

            public string FusionTempDirectory;
        }

        /// <summary>
        /// Holds the distortion-free parameters for the NIR and RGB inputs, one output file name
        /// per derived product, and a working directory.
        /// </summary>
        public struct CirParams
        {
            public DistortionFreeParams Nir;

            public DistortionFreeParams Rgb;

            // NDVI
            public string NdviFilename;

            // RGBI
            public string RgbiTiffFilename;

            // IRG
            public string IrgFilename;

            public string TempDirectory;
        }

        #region Process
        private enum CorrectionOnOff
        {
            On,
            Off
        }

        /// <summary>
        /// Returns the same job on every path that completes. Failures inside the try block are
        /// recorded on the job through ProcessingFailed rather than rethrown.
        /// </summary>
        private async Task<IHavePipelineType> ProcessAsync(BatchJob<FileToProcess> job)
        {
            Debug.Assert(job != null);

            var fileToProcess = job.Params;
            // A job without parameters fails immediately, before any progress is reported or the
            // pauser is consulted.
            if (fileToProcess == null)
            {
                job.ProcessingFailed("Missing source file.");
                return job;
            }

            // The export completion source is completed with true so an awaiting caller resumes.
            // It is then cleared, because a TaskCompletionSource that is already completed throws
            // if SetResult is called on it again.
            if (job.Status == BatchJobStatus.Cancelling ||
                job.Status == BatchJobStatus.Failed ||
                job.Status == BatchJobStatus.Paused)
            {
                fileToProcess.ExportTaskCompletion?.SetResult(true);
                fileToProcess.ExportTaskCompletion = null;
                return job;
            }

            // Repeats the queued call for as long as it returns true, with WaitingCount != 0 as
            // the condition passed in, so execution continues only once the pauser answers
            // otherwise.
            while (await _pauser.Queue(() => _pauser.WaitingCount != 0) == true) { }

            // The status is checked again because it can change to cancelling, failed or paused
            // while the pauser wait is in progress.
            if (job.Status == BatchJobStatus.Cancelling ||
                job.Status == BatchJobStatus.Failed ||
                job.Status == BatchJobStatus.Paused)
            {
                fileToProcess.ExportTaskCompletion?.SetResult(true);
                fileToProcess.ExportTaskCompletion = null;
                return job;
            }
            job.StartProcessing();

            // A caller-supplied progress action is kept. Otherwise progress is written to the
            // job's TotalPercentage. Either way it starts at 0.
            if (fileToProcess.ProgressAction == null) fileToProcess.ProgressAction = d => job.ProgressInfo.TotalPercentage = d;
            fileToProcess.ProgressAction(0);

            using (var ob = new StopwatchTimerWithLog($"==> Export of {Path.GetFileName(fileToProcess.SourcePath)}"))
            {
                // Only the file this export writes is removed on failure; an older export of the
                // same name stays.
                string writtenFile = null;
                try
                {
                    // The image is prepared only when the caller has not already supplied one. A
                    // source that can't be prepared fails the job here like any other failure.
                    if (fileToProcess.Image == null)
                    {
                        await fileToProcess.PrepareImageForFileProcessing();
                    }

                    // A cancellation here throws into the catch below. The job is marked failed
                    // unless its status is already Cancelling.
                    _stopper.Token.ThrowIfCancellationRequested();

                    // Only non-TIFF exports get a rebuilt, unique destination name and a
                    // registered Export product path. TIFF output keeps the destination as given,
                    // and CurrentJob is not set here for it.
                    if (fileToProcess.ProcessingParameters.DestinationFileType != IC_FileType.IC_kTIFF)
                    {
                        CurrentJob = job;

                        var file = fileToProcess.ProcessingParameters.DestinationFileName;

                        var fileNaemNoExt = Path.GetFileNameWithoutExtension(file);
                        var fileExt = Path.GetExtension(file);
                        string destFileName = Path.Combine(Path.GetDirectoryName(file), fileNaemNoExt) + fileExt;
                            
                        var destination = fileToProcess.FileDestination;
                        // MakeUniqPath is applied before the name is stored, so an existing file
                        // of the same name is not overwritten. The updated destination is then
                        // assigned back to FileDestination.
                        destFileName = destFileName.MakeUniqPath();
                        destination.fileName = Utf8Marshaled_IC_MAX_PATH.Create(destFileName);
                        fileToProcess.FileDestination = destination;

                        job.UpdateProductPath(BatchJobFileType.Export, destFileName);
                    }

                    // Draft completion is started before processing and awaited only after it, so
                    // both run at the same time. Its result supplies the rotation below.
                    var taskCompleteDraft = fileToProcess.Image.CompleteDraftImageAsync();
                    // The name is captured before processing begins, so a failure during writing
                    // still deletes a partly written file.
                    writtenFile = fileToProcess.FileDestination.fileName.ToString();
                    var result = await fileToProcess.Image.ProcessToFile(fileToProcess.ProcessSettings,
                                                                         fileToProcess.FileDestination,
                                                                         (messageType, value, ref callbackReturnValue, context) =>
                                                                         {
                                                                             // Checked on every callback, whatever its type, so
                                                                             // any message can stop processing once cancellation
                                                                             // is requested.
                                                                             if (_stopper.IsCancellationRequested ||
                                                                                 job.Status == BatchJobStatus.Cancelling)
                                                                             {
                                                                                 callbackReturnValue = IC_CallbackReturnValue.IC_kStop;
                                                                             }

                                                                             switch (messageType)
                                                                             {
                                                                                 case IC_CallbackType.IC_PRGCALLBACKTYPE_TOTALPERCENTDONE:
                                                                                     // Progress above 65 is capped, and 0–65 is stretched
                                                                                     // to 0–100. For example, 13 becomes 20, and 65 or
                                                                                     // more becomes 100. PHASE1COMPLETE then reports 100
                                                                                     // outright.
                                                                                     if (value > 65) value = 65;
                                                                                     value = value * 100 / 65;
                                                                                     fileToProcess.ProgressAction(value);
                                                                                     callbackReturnValue =  _stopper.IsCancellationRequested || job.Status == BatchJobStatus.Cancelling ? IC_CallbackReturnValue.IC_kStop : IC_CallbackReturnValue.IC_kContinue;
                                                                                     break;
                                                                                 case IC_CallbackType.IC_PRGCALLBACKTYPE_PHASE1COMPLETE:
                                                                                     fileToProcess.ProgressAction(100);
                                                                                     break;
                                                                                 case IC_CallbackType.IC_PRGCALLBACKTYPE_PHASE2COMPLETE:
                                                                                 case IC_CallbackType.IC_PRGCALLBACKTYPE_PHASE3COMPLETE:
                                                                                 case IC_CallbackType.IC_PRGCALLBACKTYPE_PHASE4COMPLETE:
                                                                                 case IC_CallbackType.IC_PRGCALLBACKTYPE_PHASE5COMPLETE:
                                                                                 case IC_CallbackType.IC_PRGCALLBACKTYPE_COMPLETE:
                                                                                     break;
                                                                             }
                                                                         });

                    // Everything after this line, including the rotation copy and the Export
                    // status update, runs only if Check returns.
                    IC_Exception.Check(result);

                    // The rotation found by the draft is copied onto the job's first source. An
                    // empty Sources makes First throw, which fails the job through the catch.
                    var first = job.Sources.First();
                    var photo = await taskCompleteDraft;
                    first.Rotation = photo.CaptureImageProperties.Rotation;

                    // Export is marked done only for non-TIFF output, the same case in which its
                    // product path was registered above.
                    if (fileToProcess.ProcessingParameters.DestinationFileType != IC_FileType.IC_kTIFF)
                    {
                        job.SetProductStatus(BatchJobFileType.Export, BatchJobResult.Done, null);
                    }
                    taskCompleteDraft = null;
                }
                catch (Exception ex)
                {
                    // For a job that is cancelling, nothing is recorded or logged as a failure,
                    // but the written file is still deleted below.
                    if (job.Status != BatchJobStatus.Cancelling)
                    {
                        job.ProcessingFailed(ex.Message);
                        Log.LogLine(Log.TraceLevel.Error, c1TraceTags.Run, $"Processing of file {fileToProcess.SourcePath} failed.");
                        Log.LogException(Log.TraceLevel.Verbose, c1TraceTags.Run, ex, "Exception: ");
                    }
                    // A failure to delete is logged and swallowed, so cleanup never replaces the
                    // original processing error.
                    try
                    {
                        if (writtenFile != null) File.Delete(writtenFile);
                    }
                    catch (Exception e)
                    {
                        Log.LogException(Log.TraceLevel.Error, c1TraceTags.Run, e, "Failed to cleanup after processing failure: ");
                    }

                }
                finally
                {
                    // Runs on both success and failure once the try block has been entered. The
                    // early returns above never reach it.
                    ReleaseRawMaster(fileToProcess);
                }
            }

            return job;
        }

        /// <summary>
        /// Jobs owned internally are skipped entirely. Any exception is logged at verbose level and
        /// swallowed, so finalization never faults the caller.
        /// </summary>
        private async Task FinalizeProcessingAsync(IHavePipelineType job)
        {
            try
            {
                if (job.OwnerInfo != OwnerInfo.Internal)
                {
                    // CurrentJob is cleared only if it still refers to this job, so a newer job
                    // set by another export is left alone.
                    if (CurrentJob == job) CurrentJob = null;
                    // A paused job is reposted to postponedJobs without being completed, and its
                    // request stays in the request queue.
                    if (job.Status == BatchJobStatus.Paused)
                    {
                        postponedJobs.Post(job);
                        return;
                    }
                    job.Completed();

                    await job.WaitForAsyncTasks(); // this is needed to ensure that all pending product tasks are completed and new products are not added to collection after processing failing or cancelation is reported

                    Action deferredAction;
                    // A failed job only gets the foreground notification and a log of its failed
                    // products. It is neither dequeued from the job queue nor removed from the
                    // request queue.
                    if (job.Status == BatchJobStatus.Failed)
                    {
                        ForegroundActionBlock.SharedBlock.Post(
                            deferredAction = () => OnRunningJobChanged());

                        // Each failed product with a path adds a line of the form "name ->
                        // reason". Failed products without a path add nothing.
                        Log.LogLine(Log.TraceLevel.Error, c1TraceTags.Run,
                            $"Processing task failed to produce following products:{job.Products.Where(p => p.Status == BatchJobResult.Falied).Aggregate("", (s, p) => s + (p.File.Path != null ? $"\n{Path.GetFileName(p.File.Path)} -> {p.Reason}" : ""))}");
                        return;
                    }

                    // A cancelled job is removed from the job queue and marked canceled. Its
                    // deferred action also clears CurrentJob on the foreground block.
                    if (job.Status == BatchJobStatus.Cancelling)
                    {
                        deferredAction = () =>
                        {
                            OnRunningJobChanged();
                            CurrentJob = null;
                        };
                        
                        JobQueueImpl.Dequeue(job);
                        job.Canceled();
                    }
                    else
                    {
                        deferredAction = () =>
                        {
                            OnRunningJobChanged();
                        };

                        job.ProcessingSucceeded();
                    }

                    // Posted for both the cancelled and the succeeded case, so job-changed
                    // notifications run through the shared foreground block.
                    ForegroundActionBlock.SharedBlock.Post(deferredAction);

                    var sources = job.Sources;

                    // Runs only for cancelled or succeeded jobs. A request is matched when its
                    // source paths equal the job's source paths in the same order.
                    RequestQueueImpl.PerformAsync(
                        requests =>
                        {
                            // Matches the source paths in order and removes only the first
                            // matching request.
                            var request = requests.FirstOrDefault(item => item.SourceFiles.Select(f => f.Path).SequenceEqual(sources.Select(f => f.Path)));
                            if (request != null)
                            {
                                RequestQueueImpl.Dequeue(request);
                            }
                        });
                }

            }
            catch (Exception ex)
            {
                Log.LogException(Log.TraceLevel.Verbose, c1TraceTags.Run, ex, "Exception in BP finilize:");
            }

        }
        #endregion


        #region HoldBatchProducts

        interface IHoldBatchProducts : IBatchJob
        {
            Progressor  Progressor { get; }
            SubProgerssor SubProgressor { get; }
            void SetupProducts();
            bool IsProductValid(BatchJobFileType type);
            void ProductStarted(BatchJobFileType type);
            Task SaveProductAsync(IImage productImage, BatchJobFileType type);
            Task SaveProductAsync(ImageCoreBitmapHandle bitmap, BatchJobFileType type);
            void SetProductFailed(BatchJobFileType type, string reason);
        }
        #endregion


        interface IBatchJobProductInternal : IBatchJobProduct
        {
            Func<IC_FileDestination> FileDestinationCreator { get; set; }
            PO4BT_ImageType? ForcedJrImageType { get; set; }
            PO4BT_ImageType JrImageTypeForImage(IImage productImage);
        }

        interface IBatchMutableJob : IBatchJob, INotifyPropertyChanged
        {
            BatchJobProgressInfo ProgressInfo { get; }
            void ProcessingSucceeded(); 
            void ProcessingFailed(String reason);
            void Canceled();
            Task WaitForAsyncTasks();
            void Completed();
            Task WaitForCompletion();
        }

        interface IHavePipelineType : IBatchMutableJob
        {
            PipelineTypes PipelineType { get; }
        }

        private enum PipelineTypes
        {
            ImageCore,
            Jr4Band,
            BadRequest
        }


        #region Misc

        /// <summary>
        /// Each value equals the numeric tile size it names, and ttsNone is -1.
        /// </summary>
        public enum TIFF_TileSize
        {
            ttsNone = -1,
            tts256 = 256,
            tts512 = 512,
            tts1024 = 1024,
        }


        /// <summary>
        /// Each value equals the bit depth number in its name.
        /// </summary>
        public enum TIFF_Bits
        {
            tb8Bit = 8,
            tb16Bit = 16
        }
        #endregion
    }
}
