/*
 * Presents capture, saving and batch processing figures for binding and reacts to the app core's
 * saving status with a warning flag, a warning dialog and, when critical, a progress display.
 * Initialization builds property proxies over the app core, BatchProcessor.Instance and the
 * processing service, subscribes to app core and camera collection changes, and applies the
 * current saving status and camera count once so state is right before any event. While active,
 * offline processing models feed a sum of files still to add. The critical state claims the shared
 * progress service under a static id and releases it only if that id is still set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Client.Shared.Controls;
using brameRen.Common;
using brameRen.Common.Core;
using brameRen.Common.Model;
using brameRen.Common.Processing;
using LogoFX.Client.Mvvm.Commanding;
using GARTARO.C1.Framework;

namespace brameRen.Camera.ViewModels
{
    public class ProcessingDataViewModel : Screen, IProcessingDataViewModel
    {
        private readonly IProcessingService _processingService;
        private readonly IDataService _dataService;
        private readonly IDataModelsFactory _dataModelsFactory;
        private readonly IAppCore _appCore;
        private readonly MessageBox.IbrameRenMessageBox _messageBox;
        private readonly IProgressService _progressService;
        /// <summary>
        /// Sum of FilesToAddCounter across the offline processing models, recomputed when one of
        /// them reports a change to it while this screen is active.
        /// </summary>
        private decimal _totalPreQueuedCount;
        /// <summary>
        /// True while the data service reports zero cameras; StopBlinking clears it until the next
        /// camera collection change recomputes it.
        /// </summary>
        private bool _isBlinking;
        private bool _isSavingWarning;
        private MouseButtonEventHandler _stopBlinking;
        /// <summary>
        /// Static, so one id is created per process and shared by every instance; it marks the
        /// progress service as held by the critical saving display.
        /// </summary>
        private static readonly Guid CrticalSavingProgressId = Guid.NewGuid();

        public ProcessingDataViewModel(IAppCore appCore, IProcessingService processingService,
            IDataService dataService)
        {
            _appCore = appCore;
            _processingService = processingService;
            _dataService = dataService;
            _dataModelsFactory = UIServicesContext.Current.GetService<IDataModelsFactory>();
            _messageBox = UIServicesContext.Current.GetService<MessageBox.IbrameRenMessageBox>();
            _progressService = UIServicesContext.Current.GetService<IProgressService>();
        }

        public decimal TotalPreQueuedCount
        {
            get
            {
                return _totalPreQueuedCount;
            }

            private set
            {
                if (value == _totalPreQueuedCount)
                {
                    return;
                }
                _totalPreQueuedCount = value;
                NotifyOfPropertyChange(() => TotalPreQueuedCount);
            }
        }

        public bool IsBlinking
        {
            get
            {
                return _isBlinking;
            }

            private set
            {
                if (value == _isBlinking)
                {
                    return;
                }
                _isBlinking = value;
                NotifyOfPropertyChange(() => IsBlinking);
            }
        }

        public bool IsSavingWarning
        {
            get
            {
                return _isSavingWarning;
            }

            private set
            {
                if (value == _isSavingWarning)
                {
                    return;
                }
                _isSavingWarning = value;
                NotifyOfPropertyChange(() => IsSavingWarning);
            }
        }

        /// <summary>
        /// Created once and cached, so the same delegate instance is returned for attaching and
        /// detaching; it only clears IsBlinking.
        /// </summary>
        public MouseButtonEventHandler StopBlinking => _stopBlinking ?? (_stopBlinking =
                (sender, args) => { IsBlinking = false; });

        /// <summary>
        /// These proxies are assigned in OnInitializeAsync and are null before the screen
        /// initializes.
        /// </summary>
        public brameRen.Common.Utils.PropertyProxy<decimal> TotalCapturesTakenCount { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<decimal> TotalCapturesSavedCount { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<decimal> TotalCapturesFailedCount { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<double> CurrentProgressPercentage { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<double> CurrentPhasePercentage { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<string> CurrentPhaseTitle { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<int> DoneCount { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<int> TotalQueuedCount { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<int> TotalFailedCount { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<int> TotalWarningCount { get; private set; }

        public brameRen.Common.Utils.PropertyProxy<bool> IsCurrentlyProcessing { get; private set; }


        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            TotalCapturesSavedCount = brameRen.Common.Utils.PropertyProxy.Create(_appCore, inst => inst.TotalCapturesSavedCount);
            TotalCapturesFailedCount = brameRen.Common.Utils.PropertyProxy.Create(_appCore, inst => inst.TotalCapturesFailedCount);
            TotalCapturesTakenCount = brameRen.Common.Utils.PropertyProxy.Create(_appCore, inst => inst.TotalCapturesTakenCount);

            // The static handler receives this view model as its argument instead of capturing it
            // in a closure.
            brameRen.Common.Utils.WeakEventHandler.PropertyChanged(_appCore, this, SubscriberHandler);
            // Applies the current saving status at once, since the subscription reports only later
            // changes.
            SubscriberHandler(_appCore, this, new PropertyChangedEventArgs(nameof(_appCore.SavingStatus)));

            CurrentProgressPercentage = brameRen.Common.Utils.PropertyProxy.Create(BatchProcessor.Instance, inst => inst.CurrentProgressPercentage);
            CurrentPhasePercentage = brameRen.Common.Utils.PropertyProxy.Create(BatchProcessor.Instance, inst => inst.CurrentPhasePercentage);
            CurrentPhaseTitle = brameRen.Common.Utils.PropertyProxy.Create(BatchProcessor.Instance, inst => inst.CurrentPhaseTitle);
            DoneCount = brameRen.Common.Utils.PropertyProxy.Create(BatchProcessor.Instance, inst => inst.DoneCount);
            TotalQueuedCount = brameRen.Common.Utils.PropertyProxy.Create(BatchProcessor.Instance, inst => inst.TotalCount);
            TotalFailedCount = brameRen.Common.Utils.PropertyProxy.Create(BatchProcessor.Instance, inst => inst.FailedCount);
            TotalWarningCount = brameRen.Common.Utils.PropertyProxy.Create(BatchProcessor.Instance, inst => inst.WarningCount);

            IsCurrentlyProcessing = brameRen.Common.Utils.PropertyProxy.Create(_processingService, s => s.IsCurrentlyProcessing);

            // Any change to the camera collection recomputes IsBlinking from the camera count,
            // overriding an earlier StopBlinking; the lambda uses its subscriber argument rather
            // than this.
            brameRen.Common.Utils.WeakEventHandler.CollectionChanged(_dataService.CamerasNotification, this, (cams, a, arg3) => a.IsBlinking = a._dataService.CameraCount == 0);
            // Sets the starting value, since the handler above runs only on later changes.
            IsBlinking = _dataService.CameraCount == 0;

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Added on each activation and removed in OnDeactivateAsync, keeping subscriptions
            // paired; TotalPreQueuedCount is not recomputed until a model reports a
            // FilesToAddCounter change.
            foreach (var offlineProcessingModel in _dataModelsFactory.OfflineProcessingModels)
            {
                offlineProcessingModel.PropertyChanged += OnOfflineProcessingModelOnPropertyChanged;
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            foreach (var offlineProcessingModel in _dataModelsFactory.OfflineProcessingModels)
            {
                offlineProcessingModel.PropertyChanged -= OnOfflineProcessingModelOnPropertyChanged;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Runs for every app core property change but acts only on SavingStatus, deriving the
        /// warning flag, the dialog decision and the claim or release of the progress service.
        /// </summary>
        private static void SubscriberHandler(IAppCore appCore, ProcessingDataViewModel @this, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != nameof(appCore.SavingStatus))
            {
                return;
            }

            var savingStatus = appCore.SavingStatus;
            // Any rate other than Normal, including Delayed, raises the warning flag.
            @this.IsSavingWarning = savingStatus.Rate != SavingToCaptureRate.Normal;
            // The dialog is shown only on a change into Slow straight from Normal or Delayed
            // and only while no earlier dialog is open, so staying in Slow or passing through
            // Critical does not show it again.
            var notNormalStatusShowing = !@this._savingStatusDialogShowing && savingStatus.Rate == SavingToCaptureRate.Slow && @this._savingStatusWasNormal;
            // Updated only after the dialog test above, because that test needs the previous
            // status; since the field starts false, a first status of Slow at initialization shows
            // no dialog.
            @this._savingStatusWasNormal = savingStatus.Rate == SavingToCaptureRate.Normal || savingStatus.Rate == SavingToCaptureRate.Delayed;
            if (notNormalStatusShowing)
            {
                const string message = "Disk writing speed is slower than capture rate. " +
                                       "Check the disk or change saving location. Otherwise wait for image writing before capturing more exposures.";
                // Set before showing and cleared in the continuation, which runs however the
                // dialog task completes, so another Slow transition while the dialog is open shows
                // nothing.
                @this._savingStatusDialogShowing = true;
                @this._messageBox.ShowError("I/O performance warning", message)
                    .ContinueWith(_ => @this._savingStatusDialogShowing = false);
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.Performance, $"WARNING dialog about low capturing/saving rate was shown. Number of delayed images {savingStatus.Delta}.");
            }

            // show status for critical only, the rest are handled by dialog above.
            var appService = @this._progressService;
            // Example: with 120 captures taken, 90 saved and 5 failed, the range is 0 to 120, the
            // current value 95 and the label reads Saved 95 of 120 images; the decimal counts are
            // truncated to int.
            if (savingStatus.Rate == SavingToCaptureRate.Critical)
            {
                // Claiming the service with the static id lets the else branch below and the
                // update handler tell this display apart from other users of the service.
                appService.ActivatorId = CrticalSavingProgressId;
                // The chained assignment turns dimming on and sets IsProgressing to the same true
                // value.
                appService.IsProgressing = Dimmer.Instance.IsDimming = true;
                appService.MinValue = 0;
                appService.MaxValue = (int)appCore.TotalCapturesTakenCount;
                appService.CurrentValue = (int)(appCore.TotalCapturesSavedCount + appCore.TotalCapturesFailedCount);
                appService.ProgressLabel = "The memory is low. All cameras paused.";
                appService.CurrentOperationLabel = $"Saved {appService.CurrentValue} of {appService.MaxValue} images.";
                // Later saved or failed counts update the value and label only while the service
                // still carries the static id, so updates stop once it is reset or taken over; the
                // maximum stays at the count taken on entry.
                brameRen.Common.Utils.WeakEventHandler.PropertyChanged(appCore, appService, (core, progressService, eventArgs) =>
                    {
                        if (progressService.ActivatorId == CrticalSavingProgressId && (eventArgs.PropertyName == nameof(core.TotalCapturesSavedCount) || eventArgs.PropertyName == nameof(core.TotalCapturesFailedCount)))
                        {
                            // The update is queued through ForegroundActionBlock.InvokeAsync
                            // instead of being applied inside the event handler.
                            brameRen.Common.Utils.ForegroundActionBlock.InvokeAsync(() =>
                                {
                                    progressService.CurrentValue = (double)(core.TotalCapturesSavedCount + core.TotalCapturesFailedCount);
                                    progressService.CurrentOperationLabel =
                                        $"Saved {progressService.CurrentValue} of {progressService.MaxValue} images.";
                                });
                        }
                    });
            }
            else if(appService.ActivatorId == CrticalSavingProgressId)
            {
                appService.Reset();
                Dimmer.Instance.IsDimming = false;
            }
        }

        private void OnOfflineProcessingModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals(nameof(IOfflineProcessingModel.FilesToAddCounter)))
            {
                // The whole sum is recomputed rather than adjusted by a delta; for models with
                // counters 3 and 4 the result is 7.
                TotalPreQueuedCount = _dataModelsFactory.OfflineProcessingModels.Aggregate(0m, (i, m) => i + m.FilesToAddCounter);
            }
        }

        /// <summary>
        /// True from the moment the warning dialog is shown until its task completes.
        /// </summary>
        private bool _savingStatusDialogShowing;
        /// <summary>
        /// Whether the previous status was Normal or Delayed; starts false.
        /// </summary>
        private bool _savingStatusWasNormal;
        private ICommand _openLogCommand;

        /// <summary>
        /// Created on first read and cached; each run passes the app core's LogFilePath to
        /// Process.Start.
        /// </summary>
        public ICommand OpenLogCommand => _openLogCommand ?? (_openLogCommand = new ActionCommand(() => { System.Diagnostics.Process.Start(_appCore.LogFilePath); }) );
    }
}
