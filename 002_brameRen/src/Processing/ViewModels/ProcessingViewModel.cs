/*
 * Drives the processing screen. It wraps the processing-preferences model and the offline recipe
 * models in child screens, offers commands to start, pause, add and delete recipes, and passes the
 * processing service's state on to the view. A lazily built wrapping collection turns each source
 * model into a child view model. It starts with the preferences model and gets the offline models
 * during initialization. From then on, its change events activate added screens and deactivate
 * removed ones. Closing the screen tears the collection down, so the next access builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.Interfaces;
using brameRen.Client.Common.Models;
using brameRen.Common.Core;
using brameRen.Common.Processing;
using brameRen.MessageBox;
using brameRen.Shell.ViewModels;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Services;
using static LogoFX.Client.Mvvm.ViewModel.WrappingCollection;
using LogoFX.Core;
using UIServices = brameRen.Client.Common.UIServices;

namespace brameRen.Processing.ViewModels
{
    public interface IProcessingViewModel : IMainScreenContent
    {
    }

    public class ProcessingViewModel : MainScreenContent, IProcessingViewModel
    {
        private readonly IDataModelsFactory _dataModelsFactory;
        private readonly IAppCore _appCore;
        private readonly UIServices.IProcessingService _processingService;
        private readonly IViewModelCreatorService _viewModelCreatorService;

        #region Commands

        private ICommand _closeItemCommand;
        public ICommand CloseItemCommand
        {
            get
            {
                return _closeItemCommand ??
                       (_closeItemCommand =
                           ActionCommand<IRemovable>.Do(async (i) =>
                           {
                               // Deletion needs the item to be both removable and currently
                               // removable. It also needs the item to be an offline processing
                               // screen with a recipe, and the user must confirm.
                               if (!i.IsRemovable || !i.CanBeRemoved)
                               {
                                   return;
                               }

                               // The preferences screen and any other item cast to null here, so
                               // the command quietly does nothing for them.
                               var offlineProcessingViewModel = i as OfflineProcessingViewModel;
                               var recipe = offlineProcessingViewModel?.Model.Recipe;
                               if (recipe == null)
                               {
                                   return;
                               }

                               var messageBoxService =
                                   UIServices.UIServicesContext.Current.GetService<IbrameRenMessageBox>();
                               var strMessage = $"Process recipe \"{recipe.Name}\" will be deleted permanently.";
                               var result =
                               await messageBoxService.Show("Delete Data", strMessage, MessageBoxButton.OKCancel, true,
                                   false);
                               // Cancel or any other non-OK answer leaves the recipe untouched.
                               // Only OK passes it to the app core for removal.
                               if (MessageBoxResult.OK == result)
                               {
                                   await _appCore.RemoveRecipe(recipe);
                               }
                           }));
            }
        }

        private ICommand _startProcessingCommand;
        public ICommand StartProcessingCommand
        {
            get
            {
                return _startProcessingCommand ??
                       (_startProcessingCommand =
                           ActionCommand.Do(() =>
                           {
                               _processingService.StartProcessing();
                               // After processing starts, the first child in Items is activated.
                               ActivateItemAsync(Items[0]);
                           }));
            }
        }

        private ICommand _stopProcessingCommand;
        public ICommand StopProcessingCommand
        {
            get
            {
                return _stopProcessingCommand ??
                       (_stopProcessingCommand =
                           ActionCommand.Do(() =>
                           {
                               // This command pauses through the service rather than ending
                               // processing. IsPaused changes once the service raises its property
                               // change.
                               _processingService.PauseProcessing();
                           }));
            }
        }

        private ICommand _addNewItemCommand;
        public ICommand AddNewItemCommand
        {
            get
            {
                return _addNewItemCommand ??
                       (_addNewItemCommand = ActionCommand.Do(() => _appCore.AddNewRecipe()));
            }
        }

        #endregion
        private WithSelection _recipes;
        /// <summary>
        /// Built on first access and set back to null on close, so a reopened screen gets a fresh
        /// collection.
        /// </summary>
        private WithSelection Recipes => _recipes ?? (_recipes = CreateRecipes());

        /// <summary>
        /// These three read the service live on every get. OnProcessingServicePropertyChanged
        /// raises their change notifications.
        /// </summary>
        public bool InProgress => _processingService.IsCurrentlyProcessing;
        public bool IsPaused => _processingService.IsCurrentlyPaused;
        public int Progress => _processingService.TotalProgress;

        public ProcessingViewModel(IAppCore appCore, 
            UIServices.IProcessingService processingService, 
            IViewModelCreatorService viewModelCreatorService)
        {
            _appCore = appCore;
            _processingService = processingService;
            _viewModelCreatorService = viewModelCreatorService;

            _viewModelCreatorService = viewModelCreatorService;
            _dataModelsFactory = UIServices.UIServicesContext.Current.GetService<IDataModelsFactory>();

            // The subscription goes through a weak delegate, so the service's event does not by
            // itself keep this view model reachable.
            _processingService.PropertyChanged += WeakDelegate.From(OnProcessingServicePropertyChanged);
        }

        private WithSelection CreateRecipes()
        {
            // FactoryMethod maps an IOfflineProcessingModel to a new OfflineProcessingViewModel
            // and a ProcessingPreferencesModel to a view model from the creator service. Any other
            // model yields null.
            var result = new WithSelection()
            {
                FactoryMethod = i =>
                {
                    IScreen viewModel = null;
                    switch (i)
                    {
                        case IOfflineProcessingModel model:
                            viewModel = new OfflineProcessingViewModel(model);
                            break;
                        case ProcessingPreferencesModel _:
                            viewModel = _viewModelCreatorService.CreateViewModel<IProcessingPreferencesViewModel>();
                            break;
                    }

                    return viewModel;
                }
            };

            // The preferences model is the first source, so its screen already exists before
            // OnInitializeAsync adds the offline models.
            result.AddSource(new[]{_dataModelsFactory.ProcessingPreferencesModel});

            return result;
        }

        /// <summary>
        /// Removed screens are deactivated with close set to true. Of several added screens only
        /// the last is activated. For example, adding three recipes at once activates the third. If
        /// no added item is a Screen, LastOrDefault passes null.
        /// </summary>
        private void CamerasOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var cameraViewModelBase in e.OldItems.OfType<Screen>())
                {
                    DeactivateItemAsync(cameraViewModelBase, true);
                }
            if (e.NewItems != null)
                ActivateItemAsync(e.NewItems.OfType<Screen>().LastOrDefault());
        }

        private void OnProcessingServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each service property name is re-raised as the matching property of this view model.
            // Other names are ignored.
            switch (e.PropertyName)
            {
                case nameof(_processingService.IsCurrentlyPaused):
                    NotifyOfPropertyChange(() => IsPaused);
                    break;
                case nameof(_processingService.IsCurrentlyProcessing):
                    NotifyOfPropertyChange(() => InProgress);
                    break;
                case nameof(_processingService.TotalProgress):
                    NotifyOfPropertyChange(() => Progress);
                    break;
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // The screens already in the collection, at this point the preferences screen, are
            // replayed as an Add event so they get activated like later additions. The handler is
            // attached before the offline models are added, so those additions raise it too.
            CamerasOnCollectionChanged(Recipes,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                    new List<Screen>(Recipes.OfType<Screen>())));
            Recipes.CollectionChanged += CamerasOnCollectionChanged;
            Recipes.AddSource(_dataModelsFactory.OfflineProcessingModels);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Only a real close tears down the collection. Sources are cleared and the handler
            // detached before disposal, so the removals are not handled as deactivations here. A
            // deactivation without close keeps the collection and its screens.
            if (close)
            {
                var recipes = Recipes;
                recipes.ClearSources();
                recipes.CollectionChanged -= CamerasOnCollectionChanged;
                recipes.Dispose();
                _recipes = null;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
