using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.Interfaces;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Preferences;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using brameRen.Settings.ViewModels;
using LogoFX.Client.Mvvm.ViewModel;

namespace brameRen.Processing.ViewModels
{
    /// <summary>
    /// The queue page of the processing screen.
    /// </summary>
    public interface IProcessingPreferencesViewModel : IScreen, IRemovable
    {
        ICommand ClearDoneJobs { get; }
    }

    /// <summary>
    /// One product of a task: its file, kind and result.
    /// </summary>
    public class BatchJobProductViewModel : ObjectViewModel<IBatchJobProduct>
    {
        public BatchJobProductViewModel(IBatchJobProduct model) : base(model)
        {
        }

        public string FileName => Path.GetFileName(Model.File?.Path);

        public string Kind => (Model.File?.Type ?? BatchJobFileType.Export).GetDescription();
    }

    /// <summary>
    /// One recipe tab of the processing screen: the recipe's name and watch folders, kept in the
    /// preferences under the recipe's Id.
    /// </summary>
    [RecipeContainer(typeof(Properties.Settings), "Default.Recipes")]
    public class OfflineProcessingViewModel : CameraPreferencesVmBase<OfflineProcessingViewModel, IProcessingRecipe>, IRemovable
    {
        public OfflineProcessingViewModel(IOfflineProcessingModel model)
        {
            Model = model;
            DisplayName = model.Recipe?.Name;
            PropertyProvider = model.Recipe;
            WeakEventHandler.PropertyChanged(model.Recipe, this, (r, vm, e) => { if (e.PropertyName == nameof(IProcessingRecipe.Name)) vm.DisplayName = r.Name; });
        }

        public IOfflineProcessingModel Model { get; }

        [PrefsProperty("brameRen.Processing.ViewModels.OfflineProcessingViewModel.Name", typeof(IProcessingRecipe), nameof(IProcessingRecipe.Name))]
        public PropertyProxy<string> Name { get; set; }

        [PrefsProperty("brameRen.Processing.ViewModels.OfflineProcessingViewModel.RgbWatchFolder", typeof(IProcessingRecipe), nameof(IProcessingRecipe.RgbWatchFolder))]
        public PropertyProxy<string> RgbWatchFolder { get; set; }

        [PrefsProperty("brameRen.Processing.ViewModels.OfflineProcessingViewModel.NirWatchFolder", typeof(IProcessingRecipe), nameof(IProcessingRecipe.NirWatchFolder))]
        public PropertyProxy<string> NirWatchFolder { get; set; }

        public bool IsRemovable => true;
        public bool CanBeRemoved => Model.Recipe != null;
        public bool Remove() => CanBeRemoved;
    }

    /// <summary>
    /// The header of one owner's task group.
    /// </summary>
    public class OwnerInfoViewModel : Screen
    {
        public OwnerInfoViewModel(IOwnerInfo model)
        {
            Model = model;
            DisplayName = model.Name;
        }

        public IOwnerInfo Model { get; }
    }

    /// <summary>
    /// A task row of a group; the task's own view model is its SubViewModel.
    /// </summary>
    public class ProcessingTaskWrapperViewModel : PropertyChangedBase
    {
        public ProcessingTaskWrapperViewModel(Screen subViewModel)
        {
            SubViewModel = subViewModel;
        }

        public Screen SubViewModel { get; }
    }

    /// <summary>
    /// One owner with its tasks; can be expanded, and its header can scroll out of sight (the
    /// status page then shows it on top).
    /// </summary>
    public class OwnerInfoWithJobsViewModel : Conductor<OwnerInfoViewModel>
    {
        private readonly IProcessingService _processingService;
        private WrappingCollection _items;
        private ProcessingTaskWrapperViewModel _selectedItem;
        private bool _isExpanded, _isHeaderVisible = true;

        public OwnerInfoWithJobsViewModel(IOwnerInfo model, IProcessingService processingService)
        {
            Model = model;
            _processingService = processingService;
            ActiveItem = new OwnerInfoViewModel(model);
        }

        public event EventHandler Expanded, Collapsed, ScrolledUpEvent, ScrolledDownEvent;

        public IOwnerInfo Model { get; }

        public WrappingCollection Items => _items ?? (_items = CreateItems());

        public ProcessingTaskWrapperViewModel SelectedItem { get => _selectedItem; set => Set(ref _selectedItem, value); }

        public bool IsHeaderVisible { get => _isHeaderVisible; set => Set(ref _isHeaderVisible, value); }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (!Set(ref _isExpanded, value)) return;
                (value ? Expanded : Collapsed)?.Invoke(this, EventArgs.Empty);
            }
        }

        // Called by the view when the group's header leaves or re-enters the top of the list.
        public void ScrolledUp() => ScrolledUpEvent?.Invoke(this, EventArgs.Empty);
        public void ScrolledDown() => ScrolledDownEvent?.Invoke(this, EventArgs.Empty);

        // Each task row is active while it is in the list.
        private WrappingCollection CreateItems()
        {
            var items = new WrappingCollection
            {
                FactoryMethod = t => new ProcessingTaskWrapperViewModel(new ProcessingTaskViewModel((IBatchJob)t, _processingService))
            };
            items.CollectionChanged += OnItemsChanged;
            items.AddSource(_processingService.GetTasks(Model));
            return items;
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.NewItems?.OfType<ProcessingTaskWrapperViewModel>() ?? Enumerable.Empty<ProcessingTaskWrapperViewModel>())
                ScreenExtensions.TryActivateAsync(item.SubViewModel);
            foreach (var item in e.OldItems?.OfType<ProcessingTaskWrapperViewModel>() ?? Enumerable.Empty<ProcessingTaskWrapperViewModel>())
            {
                if (item == SelectedItem) SelectedItem = null;
                ScreenExtensions.TryDeactivateAsync(item.SubViewModel, true);
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (close && _items != null)
            {
                foreach (var item in _items.OfType<ProcessingTaskWrapperViewModel>())
                    await ScreenExtensions.TryDeactivateAsync(item.SubViewModel, true);
                _items.CollectionChanged -= OnItemsChanged;
                _items.Dispose();
                _items = null;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
