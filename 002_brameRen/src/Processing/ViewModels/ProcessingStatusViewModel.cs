/*
 * Shows the state of batch processing: owner groups with their jobs, and the batch counters. Items
 * is created lazily as a WrappingCollection that turns each IOwnerInfo into an
 * OwnerInfoWithJobsViewModel, and the task groups are loaded asynchronously from the processing
 * service. Each wrapper's expand, collapse and scroll events feed a small state machine that
 * tracks one expanded owner. That owner drives CurrentOwner, CurrentOwnerIsExpanded and
 * SelectedItem. The PropertyProxy properties mirror BatchProcessor counters once initialization
 * has run. While the screen is active, TotalPreQueuedCount holds the sum of FilesToAddCounter over
 * all offline processing models.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Client.Common.ViewModels;
using brameRen.Common.Core;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using brameRen.Progress.ViewModels;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.Core;
using LogoFX.Client.Mvvm.Model.Contracts;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Core;
using brameRen.Client.Common.Interfaces;

namespace brameRen.Processing.ViewModels
{
    public class ProcessingStatusViewModel : Screen, IProcessingStatusViewModel
    {
        readonly IDataModelsFactory _dataModelsFactory;
        private readonly IProcessingService _processingService;
        /// <summary>
        /// The owner whose jobs are currently expanded. It is set by OnOwnerExpanded and cleared by
        /// OnOwnerCollapsed.
        /// </summary>
        private OwnerInfoWithJobsViewModel _expandedOwner;
        /// <summary>
        /// Set only for the duration of OnOwnerScrolledDown. It keeps CurrentOwnerIsExpandedChanged
        /// from collapsing the owner itself.
        /// </summary>
        private bool _supressOwnerCollapse;
        private ICommand _openLogCommand;
        private decimal _totalPreQueuedCount;
        private ProcessingTaskViewModel _selectedItem;
        private OwnerInfoViewModel _currentOwner;
        private bool _currentOwnerIsExpanded;
        private IEnumerable _items;

        public ProcessingStatusViewModel(IDataModelsFactory dataModelsFactory,
            IProcessingService processingService)
        {
            _dataModelsFactory = dataModelsFactory;
            _processingService = processingService;
            // Wrapped with WeakDelegate.From, so the service's event refers to this view model
            // only weakly.
            _processingService.PropertyChanged += WeakDelegate.From((OnProcessingServicePropertyChanged));
            var progressModel = dataModelsFactory.ProcessingStatusModel;
            ClearDoneJobs = progressModel.ClearDoneCommand;
        }

        private void OnProcessingServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsMultiFilename is re-raised, because that property reads straight through to
            // the service and has no field of its own.
            if (e.PropertyName == "IsMultiFilename")
            {
                NotifyOfPropertyChange(() => IsMultiFilename);
            }

        }

        public ICommand ClearDoneJobs { get; private set; }

        public ICommand OpenLogCommand
        {
            get
            {
                // Built on first read. The app core is resolved at that moment, and the same
                // command is returned afterwards.
                if (_openLogCommand == null)
                {
                    var appCore = UIServicesContext.Current.GetService<IAppCore>();
                    _openLogCommand = new ActionCommand(() => Process.Start(appCore.LogFilePath));
                }
                return _openLogCommand;
            }
        }

        #region Batch Progress Properties

        /// <summary>
        /// All proxies in this region are null until OnInitializeAsync assigns them.
        /// </summary>
        public PropertyProxy<double> CurrentProgressPercentage { get; private set; }

        public PropertyProxy<double> CurrentPhasePercentage { get; private set; }

        public PropertyProxy<string> CurrentPhaseTitle { get; private set; }

        public PropertyProxy<int> DoneCount { get; private set; }

        public PropertyProxy<int> TotalQueuedCount { get; private set; }

        public PropertyProxy<int> TotalFailedCount { get; private set; }

        public PropertyProxy<int> TotalWarningCount { get; private set; }

        public PropertyProxy<bool> IsCurrentlyProcessing { get; private set; }
        #endregion

        #region Overrides
        public override string DisplayName
        {
            get { return "STATUS"; }
            set { }
        }
        #endregion

        /// <summary>
        /// Assigned only by OnOfflineProcessingModelOnPropertyChanged.
        /// </summary>
        public decimal TotalPreQueuedCount
        {
	        get
	        {
		        return _totalPreQueuedCount;
	        }
	        private set
	        {
		        Set(ref _totalPreQueuedCount, value);
	        }
        }

        /// <summary>
        /// Follows the selection inside the expanded owner and is reset to null when that owner
        /// collapses.
        /// </summary>
        public ProcessingTaskViewModel SelectedItem
        {
	        get
	        {
		        return _selectedItem;
	        }
	        private set
	        {
		        Set(ref _selectedItem, value);
	        }
        }

        public OwnerInfoViewModel CurrentOwner
        {
	        get
	        {
		        return _currentOwner;
	        }
	        // Goes through SetCurrentOwner, which deactivates the previous owner and activates the
	        // new one.
	        private set
	        {
		        SetCurrentOwner(value);
	        }
        }

        public bool CurrentOwnerIsExpanded
        {
	        get
	        {
		        return _currentOwnerIsExpanded;
	        }

	        set
	        {
		        // A change runs CurrentOwnerIsExpandedChanged. Setting false therefore clears the
		        // selection and the current owner.
		        SetCurrentOwnerIsExpanded(value);
	    }
        }

        public IEnumerable Items
        {
	        // The collection is built on the first read, which also starts loading the task
	        // groups.
	        get { return _items ?? (_items = CreateItems()); }
        }

        public bool IsMultiFilename
        {
            get
            {
                return _processingService.IsMultiFilename;
            }
        }

        #region Item Factory

        private IEnumerable CreateItems()
        {
	        var outputList = new WrappingCollection
	        {
		        FactoryMethod = o =>
		        {
			        var source = o as IOwnerInfo;
			        // Any source item that is not an IOwnerInfo raises InvalidCastException
			        // instead of producing a wrapper.
			        if (!(o is IOwnerInfo))
			        {
				        throw new InvalidCastException();
			        }
			        return new OwnerInfoWithJobsViewModel(source, _processingService);
		        }
	        };


	        // The handler is attached before the source is added, so the wrappers for the loaded
	        // groups are activated and hooked when they arrive.
	        outputList.CollectionChanged += WeakDelegate.From(OnItemsCollectionChanged);
	        // Not awaited. Items returns an empty collection, and the groups appear later through
	        // AddSource, which raises CollectionChanged.
	        AddOwnerInfoSourceAsync(outputList);

	        return outputList;
        }

		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				if (e.NewItems.Cast<object>().Any())
				{
					// Every added wrapper is activated and hooked to the four events that drive
					// the expanded-owner tracking.
					foreach (OwnerInfoWithJobsViewModel vm in e.NewItems)
					{
						ScreenExtensions.TryActivateAsync(vm);

						vm.Expanded += OnOwnerExpanded;
						vm.Collapsed += OnOwnerCollapsed;

						vm.ScrolledUpEvent += OnOwnerScrolledUp;
						vm.ScrolledDownEvent += OnOwnerScrolledDown;
					}
				}
			}
	
			if (e.OldItems != null)
			{
				if (e.OldItems.Cast<object>().Any())
				{
					// Handlers are removed in the reverse order of the added branch, and the
					// wrapper is then deactivated with close set to true.
					foreach (OwnerInfoWithJobsViewModel vm in e.OldItems)
					{
						vm.ScrolledDownEvent -= OnOwnerScrolledDown;
						vm.ScrolledUpEvent -= OnOwnerScrolledUp;

						vm.Collapsed -= OnOwnerCollapsed;
						vm.Expanded -= OnOwnerExpanded;

						ScreenExtensions.TryDeactivateAsync(vm, true);

						// If the removed owner's model is the one shown as current owner, the
						// expanded view is closed.
						if (CurrentOwner != null && Equals(CurrentOwner.Model, vm.Model))
						{
							CurrentOwnerIsExpanded = false;
						}
					}
				}
			}
		}
        #endregion

        void OnOwnerScrolledDown(object sender, EventArgs e)
        {
            // Ignored unless it comes from the expanded owner.
            if (_expandedOwner != sender) return;

            // With the flag set, the false assignment clears CurrentOwner and SelectedItem but
            // leaves the owner's own IsExpanded untouched. The flag is reset right afterwards.
            _supressOwnerCollapse = true;

            CurrentOwnerIsExpanded = false;

            _supressOwnerCollapse = false;
        }

        void OnOwnerScrolledUp(object sender, EventArgs eventArgs)
        {
            // Scrolling up promotes the owner into the current-owner view: its header is hidden
            // and its ActiveItem becomes CurrentOwner.
            var newOwner = (OwnerInfoWithJobsViewModel) sender;
            newOwner.IsHeaderVisible = false;

            CurrentOwnerIsExpanded = true;
            CurrentOwner = newOwner.ActiveItem;
            // Unsubscribing first keeps at most one SelectedItem handler on this owner when it
            // scrolls up again.
            BindNotifier.UnNotifyOn(newOwner, "SelectedItem");
            BindNotifier.NotifyOn(newOwner, "SelectedItem", OnExpandedOwnerSelectedItemChanged);
        }

        private void CurrentOwnerIsExpandedChanged(bool value)
        {
            // Acts only on a change to false while an owner is expanded. Setting true needs no
            // cleanup.
            if (value || _expandedOwner == null) return;

            _expandedOwner.IsHeaderVisible = true;
            BindNotifier.UnNotifyOn(_expandedOwner, "SelectedItem");

            SelectedItem = null;
            CurrentOwner = null;
            if (!_supressOwnerCollapse)
            {
                // Skipped during OnOwnerScrolledDown, so scrolling down hides the current-owner
                // view without folding the owner's list.
                _expandedOwner.IsExpanded = false;
            }
        }

        void OnOwnerExpanded(object sender, EventArgs e)
        {
            // Only one owner stays expanded: the previous one is folded before the sender takes
            // its place.
            if (_expandedOwner != null)
            {
                _expandedOwner.IsExpanded = false;
            }

            _expandedOwner = (OwnerInfoWithJobsViewModel)sender;
            BindNotifier.NotifyOn(_expandedOwner, "SelectedItem", OnExpandedOwnerSelectedItemChanged);
        }

        void OnOwnerCollapsed(object sender, EventArgs e)
        {
            CurrentOwnerIsExpanded = false;
            if (_expandedOwner != null)
            {
                BindNotifier.UnNotifyOn(_expandedOwner, "SelectedItem");
            }
            // Cleared after unsubscribing, so a later CurrentOwnerIsExpanded change finds no owner
            // to restore.
            _expandedOwner = null;
        }

        private async void AddOwnerInfoSourceAsync(WrappingCollection collection)
        {
            var taskGroups = await _processingService.GetTaskGroupsAsync();
            collection.AddSource(taskGroups);
        }

        private void SetCurrentOwnerIsExpanded(bool value)
        {
            // The equality guard stops repeated assignments from raising the notification or
            // rerunning the collapse cleanup.
            if (_currentOwnerIsExpanded == value) return;
            _currentOwnerIsExpanded = value;

            // The notification is raised before CurrentOwnerIsExpandedChanged, which can change
            // CurrentOwner and SelectedItem in turn.
            NotifyOfPropertyChange(() => CurrentOwnerIsExpanded);
            CurrentOwnerIsExpandedChanged(value);
        }

        private void SetCurrentOwner(OwnerInfoViewModel value)
        {
            // Reassigning the same instance does nothing, so it is not deactivated and activated
            // again.
            if (ReferenceEquals(_currentOwner, value)) return;
            if (_currentOwner != null)
            {
                ScreenExtensions.TryDeactivateAsync(_currentOwner, false);
            }
            _currentOwner = value;
            if (_currentOwner != null)
            {
                ScreenExtensions.TryActivateAsync(_currentOwner);

            }
            NotifyOfPropertyChange(() => CurrentOwner);
        }

        private void OnOfflineProcessingModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("FilesToAddCounter"))
            {
                // The total is recomputed across every model, not just the sender. Counters of 3
                // and 5 give 8.
                TotalPreQueuedCount = _dataModelsFactory.OfflineProcessingModels.Aggregate(
                    decimal.Zero,
                    (i, m) => i + m.FilesToAddCounter);
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            // Subscribed only while the screen is active, so TotalPreQueuedCount stops following
            // the counters after deactivation.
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

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Created once per initialization over the BatchProcessor singleton.
            // IsCurrentlyProcessing is the only proxy that reads from the service.
            CurrentProgressPercentage = PropertyProxy.Create(BatchProcessor.Instance, inst => inst.CurrentProgressPercentage);
            CurrentPhasePercentage = PropertyProxy.Create(BatchProcessor.Instance, inst => inst.CurrentPhasePercentage);
            CurrentPhaseTitle = PropertyProxy.Create(BatchProcessor.Instance, inst => inst.CurrentPhaseTitle);
            DoneCount = PropertyProxy.Create(BatchProcessor.Instance, inst => inst.DoneCount);
            TotalQueuedCount = PropertyProxy.Create(BatchProcessor.Instance, inst => inst.TotalCount);
            TotalFailedCount = PropertyProxy.Create(BatchProcessor.Instance, inst => inst.FailedCount);
            TotalWarningCount = PropertyProxy.Create(BatchProcessor.Instance, inst => inst.WarningCount);
            IsCurrentlyProcessing = PropertyProxy.Create(_processingService, s => s.IsCurrentlyProcessing);
        }

        void OnExpandedOwnerSelectedItemChanged(object newValue, object oldValue)
        {
            // A null new value clears SelectedItem. A non-null value must be a
            // ProcessingTaskWrapperViewModel whose SubViewModel is a ProcessingTaskViewModel, or
            // the casts throw.
            SelectedItem = (ProcessingTaskViewModel)((ProcessingTaskWrapperViewModel)newValue)?.SubViewModel;
        }
    }
}
