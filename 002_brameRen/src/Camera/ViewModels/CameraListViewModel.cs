/*
 * Shows the application's cameras as a sorted grid of camera tile view models, keeps one selected
 * tile in step with a shared selection service, and works out how many rows and columns the grid
 * uses. Tiles are built lazily by a wrapping collection over the core's camera list and shown
 * through a collection view sorted by preferable index. Collection changes hook or unhook each
 * tile, activate or deactivate it, repair the selection and rerun the layout. Layout-agent events
 * and tile flags update one shared layout-state struct that feeds the same layout routine.
 * Subscriptions are added during initialization and removed when the screen closes, and the
 * wrapping collection is disposed at that point.
 */
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using brameRen.Capture.ViewModels;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Common.UIServices;
using brameRen.Common;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Model;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Client.Mvvm.ViewModel.Services;
using LogoFX.Core;
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

namespace brameRen.Camera.ViewModels
{
    /// <summary>
    /// Cameras capturing control.
    /// </summary>
    public class CameraListViewModel : Screen
    {
        private readonly ISelectionSynchService _selectionSynchService;
        private readonly IProcessingService _processingService;
        private readonly IDataService _dataService;
        private readonly ILayoutAgent _layoutAgent;
        private readonly IViewModelCreatorService _viewModelCreatorService;
        private readonly IAppCore _appCore;
        /// <summary>
        /// Inputs for LayoutLogic: whether any tile reports too small an image, the tile count, and
        /// the responsive status in each direction. Event handlers update the single field
        /// piecemeal and then pass a copy to LayoutLogic.
        /// </summary>
        private struct LayoutLogicData
        {
            public bool IsAnyImageTooSmall;
            public int CamerasCount;
            public ResponsiveModeEnum Vertical;
            public ResponsiveModeEnum Horizontal;

            /// <summary>
            /// True only when both directions report the Full responsive mode.
            /// </summary>
            public bool IsInFullScreen()
            {
                return Vertical == ResponsiveModeEnum.Full && Horizontal == ResponsiveModeEnum.Full;
            }
        }

        /// <summary>
        /// Mutable struct state; handlers write its fields directly because the struct is held in
        /// this field rather than through a property copy.
        /// </summary>
        private LayoutLogicData _layoutLogicData;
        /// <summary>
        /// Sorted view over _cameraCollection; both are created together on the first read of
        /// Cameras and stay null until then.
        /// </summary>
        private CollectionViewSource _sortedCameras;
        private WrappingCollection _cameraCollection;
        private bool _allowCameraMove;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="appCore">Application core</param>
        /// <param name="processingService">Processing service</param>
        /// <param name="dataService">Data service</param>
        /// <param name="layoutAgent">Layout Agent</param>
        /// <param name="viewModelCreatorService">ViewModel creator service</param>
        public CameraListViewModel(
            IAppCore appCore, 
            IProcessingService processingService,
            IDataService dataService,
            ILayoutAgent layoutAgent,
            IViewModelCreatorService viewModelCreatorService)
        {
            _layoutAgent = UIServicesContext.Current.GetService<ILayoutAgent>();
            _processingService = processingService;
            _dataService = dataService;
            _layoutAgent = layoutAgent;
            _viewModelCreatorService = viewModelCreatorService;
            _appCore = appCore;
            // Expand-mode changes on the agent are routed to LayoutAgentPropertyChanged, which
            // re-raises the grid dimension properties.
            _layoutAgent.PropertyChanged += WeakDelegate.From(LayoutAgentPropertyChanged);
            _selectionSynchService = UIServicesContext.Current.GetService<ISelectionSynchService>();

            // Mirrors the core's line deviation flag as a bindable proxy.
            IsLineDeviationVisible = PropertyProxy
                .Create<IAppCore, bool>(appCore, c => c.IsLineDeviationVisible);

            // When the shared service's selection changes, the matching tile is found by comparing
            // the wrapped camera reference. If no tile matches, the selection is cleared, and the
            // setter then writes null back to the service.
            WeakEventHandler.PropertyChanged(_selectionSynchService, this,
                (service, a, args) =>
                {
                    if (args.PropertyName != nameof(_selectionSynchService.SelectedCamera))
                    {
                        return;
                    }

                    // Reading Cameras here builds the tile collection if it does not exist yet.
                    // The setter's reference check ends the round trip when the same tile comes
                    // back through the service.
                    a.SelectedCamera = a.Cameras.OfType<CameraViewModel>()
                        .FirstOrDefault(cameraViewModel => cameraViewModel.Camera == service.SelectedCamera);
                });
        }

        /// <summary>
        /// Indicates whether it is possible or not to grad camera and move it with mouse click.
        /// </summary>
        public bool AllowCameraMove
        {
            get { return _allowCameraMove; }
            // Written only by LayoutLogic: true when more than one tile exists.
            private set { this.Set(ref _allowCameraMove, value); }
        }

        /// <summary>
        /// Is line deviation visible.
        /// </summary>
        public PropertyProxy<bool> IsLineDeviationVisible { get; private set; }

        private LineDeviationViewModel _lineDeviation;

        /// <summary>
        /// Instance of the line deviation sub-viewmodel.
        /// </summary>
        public LineDeviationViewModel LineDeviation => _lineDeviation ??
                                                       (_lineDeviation =
                                                           _viewModelCreatorService
                                                               .CreateViewModel<LineDeviationViewModel>());

        /// <summary>
        /// Cameras collection.
        /// </summary>
        public ICollectionView Cameras
        {
            get
            {
                // Lazy build: the wrapping collection, its source and the sorted view are set up
                // once and reused.
                if (_cameraCollection == null)
                {
                    _cameraCollection = new WrappingCollection() 
                {
                    FactoryMethod = (i) =>
                    {
                        // Each source item is cast with as, so a non-camera item yields a null
                        // camera. Parent is cast to ICameraListParent when each tile is built.
                        var cam = i as IXCamera;
                        var cameraViewModel = new CameraViewModel(_appCore, _processingService, cam, _dataService, _viewModelCreatorService, (ICameraListParent)Parent);

                        // Preferable indexes of every other camera; the camera being wrapped maps
                        // to -1, so it never collides with itself.
                        var prefList = _appCore.Cameras
                            .Select(c => c != cam ? c.PreferableIndex : -1)
                            .ToList();

                        // On a clash, the tile moves past the highest index. Example: others hold
                        // 0, 1 and 2, and the new tile holds 1; the list is [0,1,2,-1], so the
                        // tile gets max(0, 2+1) = 3. Math.Max keeps the result at 0 or above.
                        if (cameraViewModel.PreferableIndex != null && prefList.Contains(cameraViewModel.PreferableIndex.Value))
                        {
                            cameraViewModel.PreferableIndex.Value = Math.Max(0, prefList.Max() + 1);
                        }
                        return cameraViewModel;
                    }
                };

                    _cameraCollection.AddSource(_appCore.Cameras);
                    
                    _sortedCameras = new CollectionViewSource
                    {
                        Source = _cameraCollection
                    };
                    // Sorts by the property path PreferableIndex.Value in ascending order, so the
                    // view order and the LayoutLogic grid order follow preferable index.
                    _sortedCameras.SortDescriptions.Add(
                        new SortDescription($"{nameof(CameraViewModel.PreferableIndex)}.{nameof(CameraViewModel.PreferableIndex.Value)}", ListSortDirection.Ascending));
                }
                return _sortedCameras.View;
            }
        }

        /// <summary>
        /// Reacts to a tile's own property changes: too-small image state, selection and custom
        /// placement.
        /// </summary>
        private void CameraOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var camera = (CameraViewModel)sender;
            if (camera == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(CameraViewModel.IsImageTooSmall):
                    if (camera.IsImageTooSmall)
                    {
                        // Only the first tile to turn too small triggers a relayout; later ones
                        // find the flag already set.
                        if (!_layoutLogicData.IsAnyImageTooSmall)
                        {
                            _layoutLogicData.IsAnyImageTooSmall = true;
                            LayoutLogic(_layoutLogicData);
                        }
                    }
                    else
                    {
                        if (_layoutLogicData.IsAnyImageTooSmall)
                        {
                            // When a tile stops being too small, all tiles are rescanned, and the
                            // layout reruns only once none remain too small.
                            if (!Cameras.OfType<CameraViewModel>().Any(cam => cam.IsImageTooSmall))
                            {
                                _layoutLogicData.IsAnyImageTooSmall = false;
                                LayoutLogic(_layoutLogicData);
                            }
                        }
                    }

                    break;
                case nameof(CameraViewModel.IsSelected):
                    // Only selection is pushed up; a tile turning unselected leaves SelectedCamera
                    // unchanged.
                    if (camera.IsSelected)
                    {
                        SelectedCamera = camera;
                    }

                    break;
                case nameof(CameraViewModel.IsCustomPlace):
                    // When a tile leaves custom placement, every tile is renumbered from its
                    // current grid cell: by row, then column, with a higher previous index first
                    // on ties. Example: cells (0,0) with index 2 and (0,1) with index 0 become 0
                    // and 1.
                    if (!camera.IsCustomPlace)
                    {
                        var orderedCams = _cameraCollection.OfType<CameraViewModel>()
                            .OrderBy((x) => x.Row)
                            .ThenBy((x) => x.Column)
                            .ThenBy((x) => -x.PreferableIndex.Value).ToList();
                        var prefOrder = 0;
                        
                        foreach (var cam in orderedCams)
                        {
                            cam.PreferableIndex.Value = prefOrder++;
                        }

                        // Re-sorts the view so the new indexes take effect.
                        Cameras.Refresh();
                    }

                    break;
            }
        }

        private CameraViewModel _selectedCamera;

        /// <summary>
        /// Selected camera.
        /// </summary>
        public CameraViewModel SelectedCamera
        {
            get { return _selectedCamera; }
            set
            {
                // The reference check stops re-entry. Setting IsSelected below raises the tile's
                // IsSelected change, which sets this property again with the same tile.
                if (ReferenceEquals(_selectedCamera, value))
                {
                    return;
                }

                if (_selectedCamera != null)
                {
                    // The old tile is cleared before the new one is stored; its unselected change
                    // does not touch this property.
                    _selectedCamera.IsSelected = false;
                }

                _selectedCamera = value;

                if (_selectedCamera != null)
                {
                    _selectedCamera.IsSelected = true;
                }

                // Publishes the wrapped camera, or null, to the shared service, whose handler in
                // the constructor maps it back to the same tile.
                _selectionSynchService.SelectedCamera = _selectedCamera?.Camera;

                NotifyOfPropertyChange(nameof(SelectedCamera));
            }
        }

        private int _currentCameraRowCount;

        public int CurrentCameraRowCount
        {
            // In expand mode the grid reports 1x1 regardless of the stored value; LayoutLogic
            // places tiles using the backing field.
            get { return IsInExpandMode ? 1 : _currentCameraRowCount; }
            private set
            {
                Set(ref _currentCameraRowCount, value);
            }
        }

        private int _currentCameraColumnCount;

        public int CurrentCameraColumnCount
        {
            get { return IsInExpandMode ? 1 : _currentCameraColumnCount; }
            private set
            {
                Set(ref _currentCameraColumnCount, value);
            }
        }

        /// <summary>
        /// Cameras count
        /// </summary>
        public PropertyProxy<int> CamerasCount { get; private set; }

        /// <summary>
        /// Keeps tile subscriptions, activation, selection and layout consistent with changes in
        /// the wrapped collection.
        /// </summary>
        private void CamerasOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var selectionFlag = false;
            var oldItems = e.OldItems;
            oldItems?.OfType<CameraViewModel>()
                .ForEach(item =>
                {
                    item.PropertyChanged -= CameraOnPropertyChanged;
                    // The selection leaves a removed tile before it closes, so the closed tile
                    // never builds a new image when it is unselected.
                    if (Equals(SelectedCamera, item))
                    {
                        selectionFlag = true;
                        SelectedCamera = null;
                    }
                    // Removed tiles are closed; the returned task is not awaited.
                    item.DeactivateAsync(true);
                });


            var newItems = e.NewItems;
            newItems?.OfType<CameraViewModel>()
                .ForEach(item =>
                {
                    item.PropertyChanged += CameraOnPropertyChanged;
                    // New tiles start listening and are activated.
                    ScreenExtensions.TryActivateAsync(item);
                });

            // Counted through the sorted view, so the count matches what LayoutLogic iterates.
            _layoutLogicData.CamerasCount = Cameras.OfType<object>().Count();

            if (_layoutLogicData.CamerasCount > 0)
            {
                // Reselects the first tile in sorted order when the selected tile was removed or
                // nothing was selected.
                if (selectionFlag || SelectedCamera == null)
                {
                    SelectedCamera = Cameras.OfType<CameraViewModel>().FirstOrDefault();
                    if (SelectedCamera != null)
                    {
                        // A newly chosen tile takes its expanded state from the layout agent.
                        SelectedCamera.IsImageExpanded = _layoutAgent.IsInExpandedMode;
                    }
                }
            }
            else
            {
                // An empty collection clears the selection, and the empty string is never stored;
                // LayoutLogic then keeps the previous grid size.
                SelectedCamera = null;
            }
            
            LayoutLogic(_layoutLogicData);
        }

        /// <summary>
        /// Stores the agent's responsive status for each direction and recomputes the grid.
        /// </summary>
        private void LayoutAgentOnLayoutChanged(object sender, LayoutManagerEventArgs e)
        {
            _layoutLogicData.Horizontal = e.HorizontalResponsiveStatus;
            _layoutLogicData.Vertical = e.VerticalResponsiveStatus;

            LayoutLogic(_layoutLogicData);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Reading Cameras builds the collection here, so the count is set before any change
            // notifications are subscribed.
            _layoutLogicData.CamerasCount = Cameras.OfType<object>().Count();
            CamerasCount = PropertyProxy.Create<IDataService, int>(_dataService, c => c.CameraCount);
            Cameras.CollectionChanged += CamerasOnCollectionChanged;
            _layoutAgent.LayoutChanged += LayoutAgentOnLayoutChanged;
        }

        /// <summary>
        /// Line deviation is activated first, then each tile one at a time; the tiles are skipped
        /// if the collection was never built.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            await ScreenExtensions.TryActivateAsync(LineDeviation);

            if (_cameraCollection != null)
            {
                foreach (var item in _cameraCollection)
                {
                    await ScreenExtensions.TryActivateAsync(item);
                }
            }
        }

        /// <summary>
        /// Deactivates line deviation and each tile. On close, it also removes both subscriptions
        /// and releases the collection.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await ScreenExtensions.TryDeactivateAsync(LineDeviation, close);
            if (close)
            {
                _layoutAgent.LayoutChanged -= LayoutAgentOnLayoutChanged;
            }

            if (_cameraCollection != null)
            {
                foreach (var item in _cameraCollection)
                {
                    await ScreenExtensions.TryDeactivateAsync(item, close);
                }
            }

            if (close)
            {
                if (Cameras != null)
                {
                    Cameras.CollectionChanged -= CamerasOnCollectionChanged;
                }
                
                var disposable = _sortedCameras.Source as IDisposable;
                // The view's source is detached before the wrapping collection is disposed, so the
                // view no longer refers to it. A source that is not disposable is simply detached.
                _sortedCameras.Source = null;
                disposable?.Dispose();
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Maps the tile count to grid dimensions, then assigns each tile a row and column in view
        /// order.
        /// </summary>
        private void LayoutLogic(LayoutLogicData layoutLogicData)
        {
            AllowCameraMove = layoutLogicData.CamerasCount > 1;
            switch (layoutLogicData.CamerasCount)
            {
                case 0:
                    break;
                case 1:
                    CurrentCameraColumnCount = 1;
                    CurrentCameraRowCount = 1;
                    break;
                case 2:
                    // Two tiles sit side by side when the horizontal status is above X2 or the
                    // vertical status is at or below X2; otherwise they stack in one column.
                    if (layoutLogicData.Horizontal > ResponsiveModeEnum.X2 || layoutLogicData.Vertical <= ResponsiveModeEnum.X2)
                    {
                        CurrentCameraColumnCount = 2;
                        CurrentCameraRowCount = 1;
                    }
                    else
                    {
                        CurrentCameraColumnCount = 1;
                        CurrentCameraRowCount = 2;
                    }
                    break;
                case 3:
                case 4:
                    CurrentCameraColumnCount = 2;
                    CurrentCameraRowCount = 2;
                    break;
                case 5:
                case 6:
                    CurrentCameraColumnCount = 3;
                    CurrentCameraRowCount = 2;
                    break;
                default:
                    // More than six tiles, or a negative count, throws
                    // ArgumentOutOfRangeException; zero leaves the dimensions unchanged.
                    throw new ArgumentOutOfRangeException(
                        "Tried to calculate rows/columns and number of items was not in 0-6 range.");
            }

            // Row-major placement using the backing column count, so expand mode does not collapse
            // positions. Example: five tiles in three columns get (0,0), (0,1), (0,2), (1,0) and
            // (1,1).
            var column = 0;
            var row = 0;

            foreach (var viewModel in this.Cameras)
            {
                var cameraViewModel = (CameraViewModel) viewModel;
                cameraViewModel.Row = row;
                cameraViewModel.Column = column;
                column++;
                if (column == _currentCameraColumnCount)
                {
                    column = 0;
                    row++;
                }
            }
        }

        /// <summary>
        /// Is in expand mode.
        /// </summary>
        public bool IsInExpandMode => _layoutAgent.IsInExpandedMode;

        /// <summary>
        /// Re-raises the expand flag and both grid dimensions, because their getters depend on the
        /// agent's expanded state.
        /// </summary>
        private void ExpandModeChanged(CameraViewModel camera, bool isExpanded)
        {
            NotifyOfPropertyChange(() => IsInExpandMode);
            NotifyOfPropertyChange(() => CurrentCameraRowCount);
            NotifyOfPropertyChange(() => CurrentCameraColumnCount);
        }

        /// <summary>
        /// Only IsInExpandedMode changes are handled; the agent's expanded view model is cast to
        /// CameraViewModel.
        /// </summary>
        private void LayoutAgentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_layoutAgent.IsInExpandedMode))
            {
                ExpandModeChanged((CameraViewModel) _layoutAgent.ExpandedViewModel, _layoutAgent.IsInExpandedMode);
            }
        }
    }
}
