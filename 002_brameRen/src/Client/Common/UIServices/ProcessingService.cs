using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using brameRen.Common.Processing;
using brameRen.Common.Utils;

namespace brameRen.Client.Common.UIServices
{
    /// <summary>
    /// The processing queue as the screens see it: the whole queue and each task.
    /// </summary>
    public interface IProcessingService : INotifyPropertyChanged
    {
        bool IsCurrentlyProcessing { get; }
        bool IsCurrentlyPaused { get; }
        bool IsMultiFilename { get; }
        bool HasPendingImages { get; }
        int TotalProgress { get; }
        void StartProcessing();
        void PauseProcessing();
        void StartProcessing(IBatchJob task);
        void PauseProcessing(IBatchJob task);
        void Cancel(IBatchJob task);
        ProcessingTaskStatusData GetTaskStatusData(IBatchJob task);
        /// <summary>
        /// The owners (IOwnerInfo) that have tasks; follows the queue.
        /// </summary>
        Task<IEnumerable> GetTaskGroupsAsync();
        /// <summary>
        /// The tasks (IBatchJob) of one owner; follows the queue.
        /// </summary>
        IEnumerable GetTasks(IOwnerInfo owner);
        void ClearDoneJobs();
    }

    public struct ProcessingTaskStatusData
    {
        public bool CanStart, CanPause, CanCancel, InProgress, IsFinished, IsFailed, IsSucceeded, IsCancelling, IsNotWaiting;
    }

    /// <summary>
    /// Façade over BatchProcessor. The task lists are updated on the foreground block, in order with
    /// the processor's counters.
    /// </summary>
    public class ProcessingService : PropertyChangedBase, IProcessingService
    {
        private readonly BatchProcessor _processor = BatchProcessor.Instance;
        private readonly ObservableCollection<IOwnerInfo> _groups = new ObservableCollection<IOwnerInfo>();
        private readonly Dictionary<string, ObservableCollection<IBatchJob>> _tasks = new Dictionary<string, ObservableCollection<IBatchJob>>();
        private readonly HashSet<IBatchJob> _watched = new HashSet<IBatchJob>();
        private TaskCompletionSource<object> _pause;
        private bool _isCurrentlyProcessing, _isMultiFilename, _hasPendingImages;
        private int _totalProgress;

        public ProcessingService()
        {
            _processor.JobsChanged += (s, e) => Post();
            _processor.PropertyChanged += (s, e) => { if (e.PropertyName?.EndsWith("Count") == true) Post(); };
            Post();
        }

        public bool IsCurrentlyProcessing { get => _isCurrentlyProcessing; private set => Set(ref _isCurrentlyProcessing, value); }
        public bool IsCurrentlyPaused => _pause != null;
        public bool IsMultiFilename { get => _isMultiFilename; private set => Set(ref _isMultiFilename, value); }
        public bool HasPendingImages { get => _hasPendingImages; private set => Set(ref _hasPendingImages, value); }
        public int TotalProgress { get => _totalProgress; private set => Set(ref _totalProgress, value); }

        public void StartProcessing()
        {
            var pause = _pause;
            _pause = null;
            pause?.TrySetResult(null);
            NotifyOfPropertyChange(nameof(IsCurrentlyPaused));
            Post();
        }

        public void PauseProcessing()
        {
            if (_pause != null) return;
            _pause = _processor.Pause("the processing screen");
            NotifyOfPropertyChange(nameof(IsCurrentlyPaused));
            Post();
        }

        /// <summary>
        /// Resumes a paused task; while the whole queue is paused, also resumes the queue.
        /// </summary>
        public void StartProcessing(IBatchJob task)
        {
            task.Pause(false);
            if (IsCurrentlyPaused) StartProcessing();
        }

        public void PauseProcessing(IBatchJob task) => task.Pause(true);

        public void Cancel(IBatchJob task) => task.Cancel();

        public ProcessingTaskStatusData GetTaskStatusData(IBatchJob task)
        {
            var s = task.Status;
            return new ProcessingTaskStatusData
            {
                CanStart = s == BatchJobStatus.Paused || s == BatchJobStatus.Waiting && IsCurrentlyPaused,
                CanPause = s == BatchJobStatus.Waiting,
                CanCancel = s == BatchJobStatus.Waiting || s == BatchJobStatus.Paused || s == BatchJobStatus.InProgress,
                InProgress = s == BatchJobStatus.InProgress,
                IsFinished = IsFinished(s),
                IsFailed = s == BatchJobStatus.Failed,
                IsSucceeded = s == BatchJobStatus.Succeeded,
                IsCancelling = s == BatchJobStatus.Cancelling,
                IsNotWaiting = s != BatchJobStatus.Waiting
            };
        }

        public Task<IEnumerable> GetTaskGroupsAsync()
        {
            var result = new TaskCompletionSource<IEnumerable>();
            ForegroundActionBlock.SharedBlock.Post(() => result.SetResult(_groups));
            return result.Task;
        }

        public IEnumerable GetTasks(IOwnerInfo owner) =>
            _tasks.TryGetValue(owner.Id ?? "", out var tasks) ? tasks : Enumerable.Empty<IBatchJob>();

        public void ClearDoneJobs() => _processor.ClearFinishedJobs();

        private static bool IsFinished(BatchJobStatus s) =>
            s == BatchJobStatus.Succeeded || s == BatchJobStatus.Failed || s == BatchJobStatus.Cancelled;

        private void Post() => ForegroundActionBlock.SharedBlock.Post(Refresh);

        private void OnTaskChanged(object sender, PropertyChangedEventArgs e) => Post();

        // Brings the owner groups and their task lists in line with the queue, then the flags.
        private void Refresh()
        {
            var jobs = _processor.Jobs.Where(j => j.OwnerInfo != null && j.OwnerInfo != OwnerInfo.Internal).ToList();
            foreach (var job in jobs.Where(_watched.Add)) job.PropertyChanged += OnTaskChanged;
            foreach (var job in _watched.Except(jobs).ToList())
            {
                job.PropertyChanged -= OnTaskChanged;
                _watched.Remove(job);
            }
            foreach (var group in jobs.GroupBy(j => j.OwnerInfo.Id ?? ""))
            {
                if (!_tasks.TryGetValue(group.Key, out var tasks))
                {
                    _tasks[group.Key] = tasks = new ObservableCollection<IBatchJob>();
                    _groups.Add(group.First().OwnerInfo);
                }
                foreach (var job in group.Where(j => !tasks.Contains(j))) tasks.Add(job);
            }
            foreach (var tasks in _tasks.Values)
                foreach (var job in tasks.Except(jobs).ToList()) tasks.Remove(job);
            foreach (var owner in _groups.Where(o => _tasks[o.Id ?? ""].Count == 0).ToList())
            {
                _groups.Remove(owner);
                _tasks.Remove(owner.Id ?? "");
            }

            var total = _processor.TotalCount;
            var finished = _processor.DoneCount + _processor.FailedCount + _processor.WarningCount;
            TotalProgress = total > 0 ? finished * 100 / total : 0;
            HasPendingImages = jobs.Any(j => !IsFinished(j.Status));
            IsMultiFilename = jobs.Any(j => j.Sources.Count() == 2);
            IsCurrentlyProcessing = !IsCurrentlyPaused && jobs.Any(j => j.Status == BatchJobStatus.Waiting || j.Status == BatchJobStatus.InProgress || j.Status == BatchJobStatus.Cancelling);
        }
    }
}
