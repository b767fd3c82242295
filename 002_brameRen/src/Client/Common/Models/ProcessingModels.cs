using System.ComponentModel;
using System.Windows.Input;
using brameRen.Common.Processing;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// One processing recipe with the files of its watch folders still to be queued.
    /// </summary>
    public interface IOfflineProcessingModel : INotifyPropertyChanged
    {
        IProcessingRecipe Recipe { get; }
        decimal FilesToAddCounter { get; }
    }

    /// <summary>
    /// The model of the processing preferences tab.
    /// </summary>
    public class ProcessingPreferencesModel
    {
    }

    /// <summary>
    /// The processing queue as the status page acts on it.
    /// </summary>
    public class ProcessingStatusModel
    {
        public ProcessingStatusModel(ICommand clearDoneCommand)
        {
            ClearDoneCommand = clearDoneCommand;
        }

        /// <summary>
        /// Removes the finished jobs from the queue.
        /// </summary>
        public ICommand ClearDoneCommand { get; }
    }
}
