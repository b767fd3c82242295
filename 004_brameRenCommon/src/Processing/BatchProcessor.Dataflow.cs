/*
 * Wires the batch processor's TPL Dataflow graph and feeds it from the request receiver. Each
 * incoming tuple runs a request factory, enqueues the request and passes its job to the queue
 * manipulator, which sends the job on by PipelineType. Every working stage first waits on _pauser
 * and checks the _stopper token. Jobs that are already cancelling, failed or paused pass through
 * unchanged. Postponed jobs are watched through PropertyChanged and are either re-posted to the
 * queue manipulator or sent to the finalizer. _finalizer must exist before SetupDataflow runs,
 * because the graph links and posts into it.
 */
using GARTARO.C1.Framework;
using P1.FourBand;
using brameRen.Common.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace brameRen.Common.Processing
{
    public partial class BatchProcessor : INotifyPropertyChanged
    {
        #region Dataflow

        /// <summary>
        /// Returns the three blocks that callers need outside the graph; the constructor links the
        /// receiver to the queue manipulator and stores the postponed-jobs block in a field.
        /// </summary>
        private (TransformBlock<IHavePipelineType, IHavePipelineType> jobQueueManipulator,
            TransformBlock<IHavePipelineType, BatchJob<FileToProcess>> ftpCreator,
            ActionBlock<IHavePipelineType> postponedJobs) SetupDataflow()
        {
            // The as cast yields null for any job that is not a BatchJob<FileToProcess>.
            var ftpCreator = new TransformBlock<IHavePipelineType, BatchJob<FileToProcess>>(
                job => job as BatchJob<FileToProcess>);

            var jobQueueManipulator = new TransformBlock<IHavePipelineType, IHavePipelineType>(
                async job =>
                {
                    try
                    {
                        // The empty loop keeps awaiting _pauser.Queue until it resolves false; the
                        // delegate passed to it reports whether _pauser still has waiting entries.
                        while (await _pauser.Queue(() => _pauser.WaitingCount > 0))
                        {
                        }

                        // Checked after the pause wait, so a stop requested during a pause is seen
                        // before any work; the catch below only logs it and the job is returned
                        // unchanged.
                        _stopper.Token.ThrowIfCancellationRequested();

                        if (job.Status == BatchJobStatus.Cancelling || job.Status == BatchJobStatus.Failed|| job.Status == BatchJobStatus.Paused)
                            return job;

                        // Sets CurrentJob only when none is set, whereas jrProcessor always
                        // overwrites it.
                        if (CurrentJob == null) CurrentJob = job;
                        (job as IHoldBatchProducts)?.SetupProducts();

                        (job as IHoldBatchProducts)?.SubProgressor.SetupPhase(c_ExportTasksRatio);
                        // Each export job that ScheduleExportTasks produces is posted straight
                        // into ftpCreator instead of travelling through the queue manipulator's
                        // links.
                        ScheduleExportTasks(job, exportJob => ftpCreator.Post(exportJob));

                        // The previous job is held weakly, so if it has already been collected
                        // Target is null and no wait happens; otherwise this job is not passed on
                        // until the previous one completes.
                        var waitForPossibleAbortedJobToFinish = _previousJob?.Target;
                        if (waitForPossibleAbortedJobToFinish != null)
                        {
                            await waitForPossibleAbortedJobToFinish.WaitForCompletion();
                        }

                        // Recorded only on the success path, so a job that fails or is cancelled
                        // here is never waited on by the next job.
                        _previousJob = LogoFX.Core.WeakReference<IHavePipelineType>.Create(job);
                        return job;
                    }
                    catch (OperationCanceledException ex)
                    {
                        Log.LogLine(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE, "JR processing job is canceled.");
                        Log.LogException(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE, ex, "Exception: ");
                    }
                    catch (Exception ex)
                    {
                        job.StartProcessing();
                        job.ProcessingFailed(ex.Message);
                        Log.LogLine(Log.TraceLevel.Default, Log.TraceTag.APPLICATION_CORE, "JR export is failed.");
                        // The library manager is disposed right after its last call status is
                        // logged; the null-conditional covers a null manager.
                        using (var libraryManager = PO4BandEnrty.GetLibraryManager())
                        {
                            Log.LogLine(Log.TraceLevel.Default, Log.TraceTag.APPLICATION_CORE, $"JR lib last call status: {libraryManager?.GetLastCallStatus()}");
                        }
                        Log.LogException(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE, ex, "Exception: ");
                    }
                    return job;
                });

            // Attaches a one-shot Status listener to each postponed job; statuses other than
            // Waiting and Cancelling are ignored and leave the listener attached.
            var postponedJobs = new ActionBlock<IHavePipelineType>(job =>
            {
                // Declared before assignment so the lambda can unsubscribe itself once it has
                // routed the job.
                PropertyChangedEventHandler handler = null;
                handler = (sender, args) =>
                {
                    if (!(sender is IHavePipelineType postponedJob) || args.PropertyName != nameof(IHavePipelineType.Status)) return;

                    switch (postponedJob.Status)
                    {
                        case BatchJobStatus.Waiting:
                            jobQueueManipulator.Post(postponedJob);
                            postponedJob.PropertyChanged -= handler;
                            break;
                        case BatchJobStatus.Cancelling:
                            _finalizer.Post(postponedJob);
                            postponedJob.PropertyChanged -= handler;
                            break;
                    }
                };
                job.PropertyChanged += handler;
            });

            var jrProcessor = new TransformBlock<IHavePipelineType, IHavePipelineType>(
                async job =>
                {
                    try
                    {
                        while (await _pauser.Queue(() => _pauser.WaitingCount > 0))
                        {
                        }

                        _stopper.Token.ThrowIfCancellationRequested();

                        if (job.Status == BatchJobStatus.Cancelling || job.Status == BatchJobStatus.Failed || job.Status == BatchJobStatus.Paused)
                            return job;

                        CurrentJob = job;

                        // CIR jobs are processed by PerformJob with the shared stopper, and its
                        // result is what moves on to the finalizer.
                        if (job is BatchJob<JrJobParamsAdapter<CirParams>> cirJob)
                            return await PerformJob(cirJob, _stopper);

                        if (job is BatchJob<JrJobParamsAdapter<DistortionFreeParams>> distortionFreeJob)
                        {
                            var images = await CreateDistortionFreeImages<DistortionFreeParams>(distortionFreeJob, c_JrTasksRatio);
                            // Only the image under the key "rgb" is saved; a missing key fails the
                            // job through the general catch.
                            if (!images.TryGetValue("rgb", out var image))
                                throw new Exception("Distortion Remove at task: no distortion free image to save!");

                            // SaveProductAsync is not awaited, so the job is returned while the
                            // save may still be running.
                            distortionFreeJob.SaveProductAsync((IImage)image, BatchJobFileType.Distortion_Free);
                            return distortionFreeJob;
                        }

                        // Any other job type in the 4-band pipeline ends up failed with this
                        // message through the general catch.
                        throw new NullReferenceException("Unknown job type for JR engine.");
                    }
                    catch (AggregateException ex)
                    {
                        Log.LogLine(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE, $"JR processing job: derived task failed. Error: {ex.InnerException?.Message}");
                        // The inner exception's message is logged, while the job records the
                        // aggregate's own message.
                        job.ProcessingFailed(ex.Message);
                    }
                    catch (OperationCanceledException ex)
                    {
                        Log.LogLine(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE, "JR processing job is canceled.");
                        Log.LogException(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE, ex, "Exception: ");
                    }
                    catch (Exception ex)
                    {
                        job.ProcessingFailed(ex.Message);
                        Log.LogLine(Log.TraceLevel.Default, Log.TraceTag.APPLICATION_CORE, "JR export is failed.");
                        using (var libraryManager = PO4BandEnrty.GetLibraryManager())
                        {
                            Log.LogLine(Log.TraceLevel.Default, Log.TraceTag.APPLICATION_CORE, $"JR lib last call status: {libraryManager?.GetLastCallStatus()}");
                        }
                        Log.LogException(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE, ex, "Exception: ");
                    }
                    finally
                    {
                        // Runs on every exit, including early returns and cancellation, so the
                        // job's progress display is always cleared.
                        job.ProgressInfo.TotalPercentage = 0;
                        job.ProgressInfo.PhaseTitle = null;
                    }
                    return job;
                });

            // Prepares each file job and orders exports so that a new file waits for the previous
            // file's export completion source before moving to the exporter. For example, if file
            // A is still exporting when file B arrives, B is prepared and preloaded, then waits on
            // A's task.
            var filePreparer = new TransformBlock<BatchJob<FileToProcess>, BatchJob<FileToProcess>>(
                async job =>
                        {
                            // Checked before Params is read, so a cancelling job skips even the
                            // null-source check.
                            if (job.Status == BatchJobStatus.Cancelling)
                                return job;

                            var fileJob = job.Params;

                            try
                            {
                                // A null Params fails the job through the catch; this is why the
                                // log line there uses fileJob?.
                                if (fileJob == null)
                                    throw new Exception("Missing source file.");

                                while (await _pauser.Queue(() => _pauser.WaitingCount > 0).ConfigureAwait(false))
                                {
                                }

                                _stopper.Token.ThrowIfCancellationRequested();

                                if (job.Status == BatchJobStatus.Cancelling || job.Status == BatchJobStatus.Failed || job.Status == BatchJobStatus.Paused)
                                    return job;

                                if (!File.Exists(fileJob.SourcePath))
                                    throw new IOException("Input file does not exist.");

                                // An existing completion source is kept; one is created only when
                                // none is set.
                                if (fileJob.ExportTaskCompletion == null)
                                    fileJob.ExportTaskCompletion = new TaskCompletionSource<bool>();

                                await fileJob.PrepareImageForFileProcessing();
                                
                                // The swap makes this file's completion the one the next file will
                                // wait on, before this file's own wait.
                                var previous = _exportCompletion;
                                _exportCompletion = fileJob.ExportTaskCompletion;

                                // Waiting is skipped when there is no previous file, when its
                                // export has already finished, or when this job is cancelling.
                                if (previous != null && !previous.Task.IsCompleted && job.Status != BatchJobStatus.Cancelling)
                                {
                                    Log.LogLine(Log.TraceLevel.EMPH, Log.TraceTag.APPLICATION_CORE,
                                        "==> Preloading of " + Path.GetFileName(fileJob.SourcePath));
                                    var img = fileJob.Image;
                                    await fileJob.Image.PreloadImage(fileJob.ProcessSettings, fileJob.FileDestination)
                                        .ConfigureAwait(false);

                                    await previous.Task.ConfigureAwait(false);
                                }

                                previous = null;
                            }
                            catch (Exception ex)
                            {
                                job.ProcessingFailed(ex.Message);
                                Log.LogLine(Log.TraceLevel.Default, Log.TraceTag.APPLICATION_CORE, "Pre-processing of file " + fileJob?.SourcePath + " failed.");
                                Log.LogException(Log.TraceLevel.Default, Log.TraceTag.APPLICATION_CORE, ex, "Exception: ");
                            }
                            return job;
                        });

            // The graph: request -> queue manipulator -> (4-band | export preparation -> export)
            // -> finalizer; any other job goes from the queue manipulator to the finalizer.
            var exporter = new TransformBlock<BatchJob<FileToProcess>, IHavePipelineType>(ProcessAsync);
            // Dataflow offers each output to links in the order they were made, and the first
            // predicate that accepts wins. The unfiltered _finalizer link must therefore stay
            // last, or it would take every job.
            jobQueueManipulator.LinkTo(jrProcessor, job => job.PipelineType == PipelineTypes.Jr4Band);
            jobQueueManipulator.LinkTo(ftpCreator, job => job.PipelineType == PipelineTypes.ImageCore);
            jobQueueManipulator.LinkTo(_finalizer);
            jrProcessor.LinkTo(_finalizer);
            ftpCreator.LinkTo(filePreparer);
            filePreparer.LinkTo(exporter);
            exporter.LinkTo(_finalizer);

            // The continuation runs however postponedJobs ends, including faulted or cancelled
            // completion, and then completes the finalizer.
            postponedJobs.Completion.ContinueWith(a =>
            {
                _finalizer.Complete();

            });
            return (jobQueueManipulator, ftpCreator, postponedJobs);
        }

        public BatchProcessor()
        {
            // Created first because SetupDataflow links several blocks to _finalizer and the
            // postponed-job handler posts into it.
            _finalizer = new ActionBlock<IHavePipelineType>(FinalizeProcessingAsync);
            (TransformBlock<IHavePipelineType, IHavePipelineType> jobQueueManipulator,
            TransformBlock<IHavePipelineType, BatchJob<FileToProcess>> ftpCreator,
            ActionBlock<IHavePipelineType> postponedJobs) = SetupDataflow();
            this.postponedJobs = postponedJobs;

            var receiver = new TransformBlock<Tuple<Func<BatchRequest>, IHavePipelineType>, IHavePipelineType>
                (tuple =>
                {
                    try
                    {
                        // The request factory is invoked here on the dataflow thread, so its
                        // exceptions land in the catch below.
                        var request = tuple.Item1();
                        RequestQueueImpl.Enqueue(request);
                        // The counter increment is posted to the shared foreground block instead
                        // of running on the dataflow thread.
                        ForegroundActionBlock.SharedBlock.Post(() => TotalCount++);
                        return tuple.Item2;
                    }
                    catch (Exception ex)
                    {
                        Log.LogException(Log.TraceLevel.Default, Log.TraceTag.APPLICATION_CORE, ex, $"Failed to enqueue file {tuple.Item2.Sources.Aggregate("", (s, file) => s + " " + file.Path)} for processing");
                    }

                    // A failed enqueue yields a BadRequest job with the same sources and owner.
                    // BadRequest matches neither routing predicate, so the job goes straight to
                    // the finalizer.
                    return BatchJob.Create(() => new object(), BatchProcessor.PipelineTypes.BadRequest, tuple.Item2.Sources, tuple.Item2.OwnerInfo);
                });
            _requestReceiver.LinkTo(receiver);
            receiver.LinkTo(jobQueueManipulator);
        }
        #endregion Dataflow

        /// <summary>
        /// Builds one line per failed product across all queued requests, each starting with a
        /// newline. For example, failed products a.tif (reason x) and b.tif (reason y) give
        /// "\na.tif -&gt; x\nb.tif -&gt; y". A product with a null path adds nothing, and no
        /// failures give an empty string.
        /// </summary>
        public static string GetFailedJobsContents()
        {
            return RequestQueueImpl
                .SelectMany(r => r.Products.Where(p => p.Status == BatchJobResult.Falied))
                .Aggregate("", (s, p) => s + (p.File.Path != null
                    ? $"\n{Path.GetFileName(p.File.Path)} -> {p.Reason}"
                    : ""));
        }


    }


}
