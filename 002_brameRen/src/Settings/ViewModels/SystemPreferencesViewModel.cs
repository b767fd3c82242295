/*
 * A one-active conductor that hosts two settings pages, capture and about. It creates both through
 * the view model creator service, adds them in that order at initialization, and activates the
 * first page only when nothing is active yet. The IRemovable members all report that it cannot be
 * removed.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Caliburn.Micro;
using brameRen.Common.Utils;
using brameRen.Client.Common.Interfaces;
using LogoFX.Client.Mvvm.ViewModel.Services;

namespace brameRen.Settings.ViewModels
{
    public sealed class SystemPreferencesViewModel : Conductor<IScreen>.Collection.OneActive, ISystemPreferencesViewModel, IRemovable
    {
        private readonly IViewModelCreatorService _viewModelCreatorService;

        private IScreen _settingsCapture;
        private IScreen _settingsAbout;

        public SystemPreferencesViewModel(IViewModelCreatorService viewModelCreatorService)
        {
            _viewModelCreatorService = viewModelCreatorService;
            // Starts as a proxy holding -1.
            GroupIndex = PropertyProxy.Create(-1);
        }

        /// <summary>
        /// Created once and cached, so Items and this property refer to the same instance.
        /// </summary>
        public IScreen SettingsCapture => _settingsCapture ??
                                               (_settingsCapture =
                                                   _viewModelCreatorService.CreateViewModel<ISystemCaptureViewModel>());

        public IScreen SettingsAbout => _settingsAbout ?? (_settingsAbout =
                                            _viewModelCreatorService.CreateViewModel<IAboutApplicationViewModel>());

        public override string DisplayName
        {
            get { return "System"; }
            // Assignments are ignored, so the name always stays "System".
            set { }
        }

        private void ActivateItem()
        {
        }

        #region Conductor<IScreen>.Collection.OneActive overrides

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // The order of these adds decides that the capture page is the one activated first.
            Items.Add(SettingsCapture);
			Items.Add(SettingsAbout);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Checks for an active item first, so reactivating the conductor keeps whichever page
            // was last active.
            if (ActiveItem == null)
            {
                // This calls the conductor's ActivateItemAsync(IScreen), not the private
                // parameterless ActivateItem.
                await ActivateItemAsync(Items.FirstOrDefault(), cancellationToken);
            }
        }

        #endregion

        #region IRemovable implementation

        public bool IsRemovable
        {
            get { return false; }
        }

        public bool CanBeRemoved
        {
            get { return false; }
        }

        /// <summary>
        /// Never removes anything and always returns false, matching IsRemovable and CanBeRemoved.
        /// </summary>
        public bool Remove()
        {
            return false;
        }

        #endregion

        public PropertyProxy<int> GroupIndex { get; private set; }

        public bool IsCameraActive { get; private set; }

        public bool IsCameraOnline
        {
            get { return false; }
        }

        public int Order => 0;

        public int Index { get; set; }
    }
}
