/*
 * Presents one batch job as a row. The row shows the file names of the job's sources, lists its
 * products in Items, and offers commands to start, pause or cancel the job. Each command calls the
 * processing service for this job and is enabled by its matching Can flag. The Can flags and
 * status flags are copied from the service's GetTaskStatusData on activation. They are copied
 * again whenever the job's Status or the service's IsCurrentlyProcessing changes while the row is
 * active.
 */
using brameRen.Client.Common.Models;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Client.Mvvm.ViewModel.Extensions;
using brameRen.Common.Core;
using brameRen.Common.Processing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LogoFX.Client.Mvvm.Core;
using brameRen.Client.Common.UIServices;
using IProcessingTask = brameRen.Common.Processing.IBatchJob;

namespace brameRen.Processing.ViewModels
{
    public sealed class ProcessingTaskViewModel:ScreenObjectViewModel<IProcessingTask>
    {
        private readonly IProcessingService _processingService;
        private ICommand _startCommand;
        private ICommand _pauseCommand;
        private ICommand _cancelCommand;
        private System.Collections.IEnumerable _items;
        private bool _isMultiFilename;
        private string _filename;
        private string _filename2;
        private bool _canStart;
        private bool _canPause;
        private bool _canCancel;
        private bool _inProgress;
        private bool _isFinished;
        private bool _isFailed;
        private bool _isSucceeded;
        private bool _isCancelling;
        private bool _isNotWaiting;

        public ProcessingTaskViewModel(IProcessingTask model, 
            IProcessingService processingService):base(model)
        {
            _processingService = processingService;
            
            // The sources are copied into a list once. An empty source list makes sources[0]
            // throw, so every job needs at least one source.
            var sources = model.Sources.ToList();
            // Only exactly two sources count as multi-file. With three or more, only the first
            // name is shown.
            IsMultiFilename = sources.Count == 2;

            // Only the last path segment is kept, so a source path of C:\in\a.jpg shows as a.jpg.
            Filename = System.IO.Path.GetFileName(sources[0].Path);
            if (IsMultiFilename)
            {
                Filename2 = System.IO.Path.GetFileName(sources[1].Path);
            }
        }

        public ICommand StartCommand
        {
            get
            {
                // Created on first read. RequeryOnPropertyChanged re-evaluates CanExecute whenever
                // CanStart changes, so the button follows the values Update writes.
                return _startCommand ?? (_startCommand =
                    ActionCommand.When(
                        () => CanStart)
                        .Do(
                            () => _processingService.StartProcessing(Model))
                    .RequeryOnPropertyChanged(this, () => CanStart));
            }
        }

        public ICommand PauseCommand
        {
            get
            {
                // Built the same way as StartCommand and gated by CanPause.
                return _pauseCommand ?? (_pauseCommand =
                     ActionCommand.When(
                        () => CanPause)
                        .Do(
                            () => _processingService.PauseProcessing(Model))
                    .RequeryOnPropertyChanged(this, () => CanPause));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                // Gated by CanCancel and sends this job to the service's Cancel method.
                return _cancelCommand ?? (_cancelCommand =
                     ActionCommand.When(
                        () => CanCancel)
                        .Do(
                            () => _processingService.Cancel(Model))
                    .RequeryOnPropertyChanged(this, () => CanCancel));
            }
        }

        public System.Collections.IEnumerable Items
        {
            get
            {
                // Built once. Later changes to the job's products reach the view through the
                // wrapping collection, not by rebuilding it.
                return _items ?? (_items = CreateItems());
            }
        }

        public string OwnerName
        {
            // Read from the model each time, without change notification.
            get { return Model.OwnerInfo.Name; }
        }

        public bool IsMultiFilename
        {
            get
            {
                return _isMultiFilename;
            }
            set
            {
                Set(ref _isMultiFilename, value);
            }
        }

        public string Filename
        {
            get
            {
                return _filename;
            }
            set
            {
                Set(ref _filename, value);
            }
        }

        public string Filename2
        {
            get
            {
                return _filename2;
            }
            set
            {
                Set(ref _filename2, value);
            }
        }

        /// <summary>
        /// All the Can and status properties below are overwritten together by Update.
        /// </summary>
        public bool CanStart
        {
            get
            {
                return _canStart;
            }
            set
            {
                Set(ref _canStart, value);
            }
        }

        public bool CanPause
        {
            get
            {
                return _canPause;
            }
            set
            {
                Set(ref _canPause, value);
            }
        }

        public bool CanCancel
        {
            get
            {
                return _canCancel;
            }
            set
            {
                Set(ref _canCancel, value);
            }
        }

        public bool InProgress
        {
            get
            {
                return _inProgress;
            }
            set
            {
                Set(ref _inProgress, value);
            }
        }

        public bool IsFinished
        {
            get
            {
                return _isFinished;
            }
            set
            {
                Set(ref _isFinished, value);
            }
        }

        public bool IsFailed
        {
            get
            {
                return _isFailed;
            }
            set
            {
                Set(ref _isFailed, value);
            }
        }

        public bool IsSucceeded
        {
            get
            {
                return _isSucceeded;
            }
            set
            {
                Set(ref _isSucceeded, value);
            }
        }

        public bool IsCancelling
        {
            get
            {
                return _isCancelling;
            }
            set
            {
                Set(ref _isCancelling, value);
            }
        }

        public bool IsNotWaiting
        {
            get
            {
                return _isNotWaiting;
            }
            set
            {
                Set(ref _isNotWaiting, value);
            }
        }

        private System.Collections.IEnumerable CreateItems()
        {
	        var outputList = new WrappingCollection
	        {
                FactoryMethod = o => new BatchJobProductViewModel((IBatchJobProduct)o)
            };

	        outputList.AddSource(Model.Products);

	        return outputList;
        }

        private void OnStatusChanged(object newValue, object oldValue)
        {
            // The old and new values are ignored, because Update reads the whole status from the
            // service again.
            Update();
        }

        private void Update()
        {
            // Status rules live in the service. This view model only copies the nine flags of the
            // returned snapshot.
            var status = _processingService.GetTaskStatusData(Model);
            CanStart = status.CanStart;
            CanPause = status.CanPause;
            CanCancel = status.CanCancel;
            InProgress = status.InProgress;
            IsFinished = status.IsFinished;
            IsFailed = status.IsFailed;
            IsSucceeded = status.IsSucceeded;
            IsCancelling = status.IsCancelling;
            IsNotWaiting = status.IsNotWaiting;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Both subscriptions share one handler, so a change to the job or to the global
            // processing flag refreshes every command and flag.
            BindNotifier.NotifyOn(Model, "Status", OnStatusChanged);
            BindNotifier.NotifyOn(_processingService, "IsCurrentlyProcessing", OnStatusChanged);
            // Called once directly, so the flags are correct before any change notification
            // arrives.
            Update();
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Subscriptions are removed before base deactivation, so the row stops updating once
            // it leaves view.
            BindNotifier.UnNotifyOn(_processingService, "IsCurrentlyProcessing", OnStatusChanged);
            BindNotifier.UnNotifyOn(Model, "Status");
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
