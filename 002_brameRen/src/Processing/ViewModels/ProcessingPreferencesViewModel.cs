/*
 * Backs the Processing page, which hosts the processing status screen and a summary progress bar.
 * The constructor creates the status screen and a ProgressViewModel over a private ProgressModel.
 * While the page is active, changes to the BatchProcessor counters and to the service's
 * IsCurrentlyProcessing flag call UpdateProgress, which copies the counters into that model.
 * Deactivation removes these subscriptions again, and the page reports that it can never be
 * removed.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.Common.Processing;
using brameRen.Progress.ViewModels;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.Core;
using LogoFX.Client.Mvvm.Model.Contracts;
using LogoFX.Client.Mvvm.ViewModel.Services;
using brameRen.Client.Common.Interfaces;
using GARTARO.C1.Framework;

namespace brameRen.Processing.ViewModels
{
    [StartupScreen]
    [Name(StartupPageTitle.Processing)]
    [MenuItem]
    public sealed class ProcessingPreferencesViewModel :
        Conductor<IScreen>,
        IProcessingPreferencesViewModel
    {
        /// <summary>
        /// Written only by UpdateProgress and read by the Progress view model built over it in the
        /// constructor.
        /// </summary>
        private readonly ProgressModel _progressModel;
        private readonly IProcessingService _processingService;
        private readonly IProcessingStatusViewModel _statusScreen;

        public ProcessingPreferencesViewModel(IProcessingService processingService,
            IViewModelCreatorService viewModelCreatorService)
        {
            _processingService = processingService;
            // Built once through the creator service and activated as this conductor's item on the
            // first activation.
            _statusScreen = viewModelCreatorService.CreateViewModel<IProcessingStatusViewModel>();

            // Resolved once here, so the callbacks below open whatever LogFilePath reports when
            // they run.
            var appCore = UIServicesContext.Current.GetService<IAppCore>();


            _progressModel = new ProgressModel();
            // The first two callbacks both start the log file path with the shell and log any
            // exception instead of throwing it; the third callback does nothing.
            Progress = new ProgressViewModel(_progressModel,
                () =>
                    {
                        try
                        {
                            Process.Start(appCore.LogFilePath);
                        }
                        catch (Exception ex)
                        {
                            Log.LogException(default(Log.TraceLevel), default(Log.TraceTag), ex, "Failed to open error log file. Exception:");
                        }
                    },
                () =>
                    {
                        try
                        {
                            Process.Start(appCore.LogFilePath);
                        }
                        catch (Exception ex)
                        {
                            Log.LogException(default(Log.TraceLevel), default(Log.TraceTag), ex, "Failed to open error log file. Exception:");
                        }
                    },
                () =>
                    {
                    });
        }

        public IScreen Progress { get; private set; }

        public override string DisplayName
        {
            // The setter discards every assignment, so the title is always "Processing".
            get { return "Processing"; }
            set { }
        }

        public ICommand ClearDoneJobs
        {
            // Forwards the status screen's command, so both view models expose the same command
            // instance.
            get { return _statusScreen.ClearDoneJobs; }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            var batchProcessor = BatchProcessor.Instance;
            // The four counters share one handler, so a change to any of them recomputes the whole
            // model.
            BindNotifier.NotifyOn(batchProcessor, "DoneCount", OnProgress);
            BindNotifier.NotifyOn(batchProcessor, "WarningCount", OnProgress);
            BindNotifier.NotifyOn(batchProcessor, "FailedCount", OnProgress);
            BindNotifier.NotifyOn(batchProcessor, "TotalCount", OnProgress);

            BindNotifier.NotifyOn(_processingService, "IsCurrentlyProcessing", OnIsCurrentlyProcessing);

            // The status screen is activated only when nothing is active yet, so a reactivation
            // keeps the current item.
            if (ActiveItem == null)
            {
                await ActivateItemAsync(_statusScreen, cancellationToken);
            }
        }

        private void OnIsCurrentlyProcessing(object n, object o)
        {
            // Skips the update when the old value passed in is null.
            if (o == null) return;
            UpdateProgress();
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            var batchProcessor = BatchProcessor.Instance;
            BindNotifier.UnNotifyOn(batchProcessor, "DoneCount");
            BindNotifier.UnNotifyOn(batchProcessor, "WarningCount");
            BindNotifier.UnNotifyOn(batchProcessor, "FailedCount");
            BindNotifier.UnNotifyOn(batchProcessor, "TotalCount");
            BindNotifier.UnNotifyOn(_processingService, "IsCurrentlyProcessing", OnIsCurrentlyProcessing);
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        private void OnProgress(object n, object o)
        {
            if (o == null) return;
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            var batchProcessor = BatchProcessor.Instance;

            // MaxValue and Total both take TotalCount. Failed, warning and done items are stored
            // in separate fields.
            _progressModel.MaxValue = _progressModel.Total = batchProcessor.TotalCount;
            _progressModel.Failed = batchProcessor.FailedCount;
            _progressModel.Warning = batchProcessor.WarningCount;
            _progressModel.Succeeded = batchProcessor.DoneCount;

            // Finished items include warnings and failures. With Total 10, Done 3, Warning 1 and
            // Failed 1 the count is 5, so IsActive is true while processing runs and ProgressValue
            // is 6, the item now in progress.
            var progressCount = batchProcessor.DoneCount + batchProcessor.WarningCount + batchProcessor.FailedCount;
            _progressModel.IsActive = progressCount < batchProcessor.TotalCount && _processingService.IsCurrentlyProcessing;
            // Once every item has finished, for example 10 of 10, the value stays at 10 rather
            // than 11. With Total 0 the value is 0 and IsActive is false.
            _progressModel.ProgressValue = progressCount < batchProcessor.TotalCount ? progressCount + 1 : progressCount;
        }

        public bool IsRemovable
        {
            get
            {
                // Together with CanBeRemoved and Remove, this keeps the page permanently in the
                // menu.
                return false;
            }
        }

        public bool CanBeRemoved
        {
            get
            {
                return false;
            }
        }

        public bool Remove()
        {
            return false;
        }
    }
}
