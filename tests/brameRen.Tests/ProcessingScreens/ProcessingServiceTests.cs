using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Processing;
using Xunit;

namespace brameRen.Tests.ProcessingScreens
{
    // Runs alone: its jobs would move the counters other batch tests wait on.
    [CollectionDefinition(nameof(ProcessingServiceTests), DisableParallelization = true)]
    [Collection(nameof(ProcessingServiceTests))]
    public class ProcessingServiceTests
    {
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brameRen.Tests.ProcessingService")).FullName;

        internal static BatchRequest Export(OwnerInfo owner, string name) => new BatchRequest
        {
            Owner = owner,
            SourceFiles = { new BatchJobSourceFile { Path = Path.Combine(Folder, name + ".IIQ"), Type = BatchJobFileType.Source_Rgb } },
            Products = { new BatchProcessor.BatchJobProduct { File = new BatchJobFile { Path = Path.Combine(Folder, name + ".jpg"), Type = BatchJobFileType.Export } } }
        };

        [Fact]
        public async Task TheServiceStartsPausesAndCancelsQueuedTasksAndReportsTheirStatus()
        {
            var service = new ProcessingService();
            var owner = new OwnerInfo { Name = "Recipe", Id = Guid.NewGuid().ToString() };
            service.PauseProcessing();
            BatchProcessor.Instance.EnqueueFromQueue(new[] { Export(owner, "first"), Export(owner, "second") });
            var group = (await service.GetTaskGroupsAsync()).Cast<IOwnerInfo>().Single(o => o.Id == owner.Id);
            var tasks = service.GetTasks(group).Cast<IBatchJob>().ToList();
            Assert.Equal(2, tasks.Count);
            Assert.True(service.HasPendingImages);
            Assert.False(service.IsCurrentlyProcessing);
            Assert.True(service.GetTaskStatusData(tasks[0]).CanPause);

            service.PauseProcessing(tasks[0]);
            service.Cancel(tasks[1]);
            var paused = service.GetTaskStatusData(tasks[0]);
            Assert.True(paused.CanStart && !paused.CanPause && paused.CanCancel);
            Assert.True(service.GetTaskStatusData(tasks[1]).IsCancelling);

            service.StartProcessing(tasks[0]);
            Assert.False(service.IsCurrentlyPaused);
            Assert.True(SpinWait.SpinUntil(() => tasks[0].Status == BatchJobStatus.Failed && tasks[1].Status == BatchJobStatus.Cancelled, 10000));
            await service.GetTaskGroupsAsync();
            Assert.Equal(new[] { tasks[0] }, service.GetTasks(group).Cast<IBatchJob>());
            var failed = service.GetTaskStatusData(tasks[0]);
            Assert.True(failed.IsFailed && failed.IsFinished && !failed.CanCancel);

            service.ClearDoneJobs();
            Assert.DoesNotContain(group, (await service.GetTaskGroupsAsync()).Cast<IOwnerInfo>());
        }
    }
}
