/*
 * Conducts one camera's settings pages, keeping every added page active, and exposes them through
 * a collection view whose current item acts as the selected menu entry. Each page is created
 * lazily around the camera provider and registered, so a later camera change can push the new
 * provider into it. Setting Camera rebuilds the FMC flag and group index proxies, pushes the
 * camera to the registered pages and ties DisplayName to the file page's camera name. On
 * initialize the pages are added in a fixed order, with the FMC page only when the camera supports
 * FMC mode; on deactivate the current page's name is saved in the selection sync service and
 * restored on the next activation.
 */
using Caliburn.Micro;
using System.Threading.Tasks;
using System.Threading;
using brameRen.Client.Common.Interfaces;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.Core;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Client.Mvvm.ViewModel.Contracts;
using GARTARO.C1.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using LogoFX.Client.Mvvm.ViewModel.Extensions;

namespace brameRen.Settings.ViewModels
{
    public sealed class CameraSettingsViewModel : Conductor<IScreen>.Collection.AllActive,
        ISystemPreferencesViewModel,
        IRemovable,
        IModelWrapper<ICameraPropertyProvider>
    {
        private readonly ISelectionSynchService _selectionSynchService;
        private readonly IAppCore _appCore;

        private FileViewModel _fileViewModel;
        private ImageViewModel _imageViewModel;
        private LinkViewModel _linkViewModel;
        private GpsViewModel _gpsViewModel;
        private HdmiViewModel _hdmiViewModel;
        private NetworkViewModel _networkViewModel;
        private FmcViewModel _fmcViewModel;
        private ServiceViewModel _serviceViewModel;
        private AboutViewModel _aboutViewModel;

        private ICameraPropertyProvider _camera;
        private IObjectViewModel _cameraInfoViewModel;
        /// <summary>
        /// Holds one setter per page created through RegisterModel; the capacity of 5 is only a
        /// starting size, since up to nine pages can register.
        /// </summary>
        private readonly List<Action<ICameraPropertyProvider>> _cameraSetters = new List<Action<ICameraPropertyProvider>>(5);

        public CameraSettingsViewModel(ICameraPropertyProvider model)
        {
            Model = model;
            _selectionSynchService = UIServicesContext.Current.GetService<ISelectionSynchService>();
            _appCore = UIServicesContext.Current.GetService<IAppCore>();

            // A null model throws here; otherwise the setter runs OnCameraChanged before
            // initialization, so only the proxies and the page wiring are built at this point.
            Camera = model ?? throw new ArgumentNullException(nameof(model));
            // Raises the IsCameraActive notification whenever the camera's IsActive changes.
            Camera.NotifyOn(p => p.IsActive, (n, o) => NotifyOfPropertyChange(nameof(IsCameraActive)));
        }

        // System Settings Menu Items 
        public FileViewModel FileViewModel =>
            _fileViewModel ?? (_fileViewModel = RegisterModel(new FileViewModel(Camera)));

        public ImageViewModel ImageViewModel =>
            _imageViewModel ?? (_imageViewModel = RegisterModel(new ImageViewModel(Camera)));

        public LinkViewModel LinkViewModel =>
            _linkViewModel ?? (_linkViewModel = RegisterModel(new LinkViewModel(Camera)));

        public GpsViewModel GpsViewModel =>
            _gpsViewModel ?? (_gpsViewModel = RegisterModel(new GpsViewModel(Camera)));

        public HdmiViewModel HdmiViewModel =>
            _hdmiViewModel ?? (_hdmiViewModel = RegisterModel(new HdmiViewModel(Camera)));

        public NetworkViewModel NetworkViewModel =>
            _networkViewModel ?? (_networkViewModel = RegisterModel(new NetworkViewModel(Camera)));

        public FmcViewModel FmcViewModel =>
            _fmcViewModel ?? (_fmcViewModel = RegisterModel(new FmcViewModel(Camera)));

        public ServiceViewModel ServiceViewModel =>
            _serviceViewModel ?? (_serviceViewModel = RegisterModel(new ServiceViewModel(Camera)));

        public AboutViewModel AboutViewModel =>
            _aboutViewModel ?? (_aboutViewModel = RegisterModel(new AboutViewModel(Camera)));

        public bool IsOnline => Model.IsOnline;


        public ICameraPropertyProvider Camera
        {
            get { return _camera; }
            private set
            {
                if (Equals(value, _camera)) return;
                _camera = value;
                OnCameraChanged();
                NotifyOfPropertyChange(nameof(Camera));
            }
        }

        public bool IsCameraActive => Camera.IsActive;

        public bool IsCameraOnline => Model.IsOnline;

        /// <summary>
        /// Order is 1 for an online camera and 2 for an offline one.
        /// </summary>
        public int Order => IsOnline ? 1 : 2;

        public int Index { get; set; }

        public IObjectViewModel CameraInfo =>
            _cameraInfoViewModel ?? (_cameraInfoViewModel = new CameraInfoViewModel(Camera));

        public ICollectionView MenuItems { get; private set; }

        /// <summary>
        /// Null when there is no current item or the current item is not an IScreen.
        /// </summary>
        private IScreen ActiveMenuItem => MenuItems.CurrentItem as IScreen;

        private MouseButtonEventHandler _selectItem;
        public MouseButtonEventHandler SelectItem
        {
            get
            {
                // Created once and cached; clicking an element moves the menu's current item to
                // that element's DataContext, and senders that are not FrameworkElements are
                // ignored.
                return _selectItem ?? (_selectItem = (sender, args) =>
                {
                    var frameworkElement = sender as FrameworkElement;
                    if (frameworkElement != null)
                    {
                        MenuItems.MoveCurrentTo(frameworkElement.DataContext);
                    }
                });
            }
        }

        public PropertyProxy<bool> IsFmcOn { get; private set; }
        public PropertyProxy<int> GroupIndex { get; private set; }

        #region Conductor/Screen overrides/
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // GetDefaultView returns the shared default view for Items; it is created before the
            // pages are added so that it tracks every addition.
            MenuItems = CollectionViewSource.GetDefaultView(Items);
            MenuItems.CurrentChanged += MenuItemsOnCurrentChanged;

            Items.Add(FileViewModel);
            Items.Add(ImageViewModel);
            Items.Add(LinkViewModel);
            Items.Add(GpsViewModel);
            Items.Add(HdmiViewModel);
            Items.Add(NetworkViewModel);
            // The FMC page is added only when the camera offers FMC mode, which keeps the menu
            // order the same apart from that entry.
            if (Camera.FmcMode.IsAvailable)
            {
                Items.Add(FmcViewModel);
            }
            Items.Add(ServiceViewModel);
            Items.Add(AboutViewModel);
        }

        private void MenuItemsOnCurrentChanged(object sender, EventArgs eventArgs)
        {
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (ActiveMenuItem != null)
            {
                // The page's display name, not the page object, is saved; ActivateItem matches it
                // back by name.
                _selectionSynchService.SelectedSubTabName = ((IHaveDisplayName)ActiveMenuItem).DisplayName;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Restores the active tab from the last time this tab was active.
        /// </summary>
        private void ActivateItem()
        {
            if (_selectionSynchService.SelectedSubTabName != null)
            {
                // Matches by substring in either direction and takes the first page in Items
                // order, so a saved name contained in a page name, or containing one, selects that
                // page; if nothing matches, item is null.
                IScreen item = Items.FirstOrDefault(i => ((IHaveDisplayName)i).DisplayName.Contains(_selectionSynchService.SelectedSubTabName) ||
                                                                _selectionSynchService.SelectedSubTabName.Contains(((IHaveDisplayName)i).DisplayName));
                MenuItems.MoveCurrentTo(item);
            }
            else
            {
                // With no saved name, the first page in Items becomes current.
                MenuItems.MoveCurrentToFirst();
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            ActivateItem();
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be removed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can be removed; otherwise, <c>false</c>.
        /// </value>
        public bool IsRemovable { get { return !Camera.IsOnline; } }
        #endregion

        #region IRemovable implementation
        /// <summary>
        /// A camera can be removed only while it is offline.
        /// </summary>
        public bool CanBeRemoved { get { return IsRemovable; } }
        /// <summary>
        /// Removes nothing itself; it only reports whether removal is allowed.
        /// </summary>
        public bool Remove() { return IsRemovable; }
        #endregion

        /// <summary>
        /// The constraint guarantees every registered page has a PropertyProvider that a later
        /// camera change can set.
        /// </summary>
        private TModel RegisterModel<TModel>(TModel model) where TModel : IHave<ICameraPropertyProvider>
        {
            _cameraSetters.Add(provider => model.PropertyProvider = provider);
            return model;
        }

        private void OnCameraChanged()
        {
            // Before initialization OnInitializeAsync has not filled Items yet, so the FMC page is
            // toggled only afterwards.
            if (IsInitialized)
            {
                if (Camera.FmcMode.IsAvailable)
                {
                    Items.Add(FmcViewModel);
                }
                else
                {
                    Items.Remove(FmcViewModel);
                }
            }

            IsFmcOn = PropertyProxy.Create(Camera.FmcMode, m => m.IsOn);

            GroupIndex = PropertyProxy.Create(Camera, c => c.GroupId,
               (id) => _appCore.CameraCouplingService.IndexOfGroup(id), null);

            // On the first call from the constructor the list is still empty, because pages are
            // created lazily and receive the camera through their constructors.
            _cameraSetters.Apply(action => action(Camera));

            // DisplayName follows later CameraName changes through this subscription, and the next
            // line copies the current value; reading FileViewModel here creates and registers the
            // file page if it does not exist yet.
            FileViewModel.CameraName.WeakSubscribe(this, (cameraName, viewModel, args) => viewModel.DisplayName = cameraName.Value);
            DisplayName = FileViewModel.CameraName.Value;
        }

        object IModelWrapper.Model => Model;

        /// <summary>
        ///     Gets the Camera model used to initialize current instance.
        /// </summary>
        /// <value>
        ///     The model.
        /// </value>
        public ICameraPropertyProvider Model { get; private set; }
    }
}
