using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace brameRen.Common.Processing
{
    // The job list the processing screens (002's ProcessingService) show and clear.
    public partial class BatchProcessor
    {
        /// <summary>
        /// The queued jobs, finished ones included until cleared; JobsChanged follows it.
        /// </summary>
        public IEnumerable<IBatchJob> Jobs => JobQueueImpl;

        public event NotifyCollectionChangedEventHandler JobsChanged
        {
            add => JobQueueImpl.CollectionChanged += value;
            remove => JobQueueImpl.CollectionChanged -= value;
        }

        /// <summary>
        /// Removes the succeeded, failed and cancelled jobs from the job list.
        /// </summary>
        public void ClearFinishedJobs()
        {
            foreach (var job in JobQueueImpl.Where(j => j.Status == BatchJobStatus.Succeeded || j.Status == BatchJobStatus.Failed || j.Status == BatchJobStatus.Cancelled).ToList())
                JobQueueImpl.Dequeue(job);
        }
    }
}
