/*
 * Keeps a filtered, bindable view of processing recipes for the camera type a derived class
 * reports, built from a settable recipe list. Assigning the list hooks each recipe's system-type
 * and camera-type current-item changes through weak handlers, and hooks the list's own changes.
 * Any of these events rebuilds the filtered collection and keeps the previously selected recipe
 * current if it still passes, otherwise selecting the first item.
 */
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using LogoFX.Core;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace brameRen.Common.Capturing
{
    internal abstract class ProcessingRecipeProvider : CameraCommon, IProcessingRecipeProvider, INotifyPropertyChanged
    {
        private BindingList<IProcessingRecipe> _recipes;

        private ObservableCollection<IProcessingRecipe> _validProcessingRecipes;

        protected abstract CameraType GetProcessingCameraType();

        internal BindingList<IProcessingRecipe> Recipes
        {
            get => _recipes;
            set
            {
                // Reassigning the same list returns here, so no handler is attached a second time.
                if (value == _recipes)
                {
                    return;
                }
                if (_recipes != null)
                {
                    // Detach from the old list so its later changes no longer rebuild this view.
                    _recipes.ListChanged -= OnRecipesListChanged;
                }

                _recipes = value;
                if (_recipes != null)
                {
                    // The handler receives this provider as its second argument, so the recipe's
                    // view refers to the provider only through the weak handler.
                    _recipes.ForEach(r =>
                        WeakEventHandler.CurrentChanged(
                            r?.SystemTypes?.PresentationView,
                            this,
                            (_, b, __) => b.FilterSourceCollection()));
                    _recipes.ForEach(r =>
                        WeakEventHandler.CurrentChanged(
                            r?.CameraTypes?.PresentationView,
                            this,
                            (_, c, __) => c.FilterSourceCollection()));
                    InitRecipesView();
                    _recipes.ListChanged += OnRecipesListChanged;
                }
                else
                {
                    // Only the view is cleared; the filtered collection keeps its last contents.
                    ProcessingRecipes = null;
                }
            }
        }

        private void InitRecipesView()
        {
            // NoRecipe always passes. Any other recipe passes only if its current system type is
            // not Cir and its current camera type equals ProcessingCameraType, so a Cir recipe
            // with a matching camera type is still left out.
            _validProcessingRecipes =
                new ObservableCollection<IProcessingRecipe>(
                    _recipes.Where(r => r == ProcessingRecipe.NoRecipe ||
                                        (r.SystemTypes.CurrentItem() != SystemType.Cir &&
                                         r.CameraTypes.CurrentItem() == ProcessingCameraType)));

            // A new collection is built on each call, so this yields a different view object and
            // the setter raises PropertyChanged.
            ProcessingRecipes = CollectionViewSource.GetDefaultView(_validProcessingRecipes);
            ProcessingRecipes?.MoveCurrentToFirst();
        }

        private void FilterSourceCollection()
        {
            var prevItem = ProcessingRecipes?.CurrentItem;

            InitRecipesView();

            // prevItem is null when no view existed before the rebuild.
            if (_validProcessingRecipes.Contains<object>(prevItem))
            {
                ProcessingRecipes?.MoveCurrentTo(prevItem);
            }
            else
            {
                ProcessingRecipes?.MoveCurrentToFirst();
            }
        }

        private void OnRecipesListChanged(object sender, ListChangedEventArgs args)
        {
            // A deletion only triggers a rebuild. ItemChanged and other change types leave the
            // view untouched.
            if (args.ListChangedType == ListChangedType.ItemDeleted)
            {
                FilterSourceCollection();
            }

            if (args.ListChangedType == ListChangedType.ItemAdded)
            {
                // A newly added recipe is hooked the same way as in the Recipes setter, then the
                // view is rebuilt so it can appear.
                WeakEventHandler.CurrentChanged(
                    _recipes[args.NewIndex]?.SystemTypes?.PresentationView,
                    this,
                    (_, b, __) => b.FilterSourceCollection());

                WeakEventHandler.CurrentChanged(
                    _recipes[args.NewIndex]?.CameraTypes?.PresentationView,
                    this,
                    (_, c, __) => c.FilterSourceCollection());

                FilterSourceCollection();
            }
        }

        private ICollectionView _processingRecipes;

        public ICollectionView ProcessingRecipes
        {
            get => _processingRecipes;
            private set
            {
                if (Equals(value, _processingRecipes))
                {
                    return;
                }

                _processingRecipes = value;
                OnPropertyChanged(nameof(ProcessingRecipes));
            }
        }

        /// <summary>
        /// Read on every access, so filtering calls the derived method once per recipe that is not
        /// NoRecipe.
        /// </summary>
        public CameraType ProcessingCameraType => GetProcessingCameraType();
    }
}
