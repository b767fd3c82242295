using System.Collections;
using brameRen.Common.Capturing;
using LogoFX.Client.Mvvm.ViewModel;

namespace brameRen.Settings.ViewModels
{
    public partial class SettingsViewModel
    {
        /// <summary>
        /// The tab list: System first, then one tab per online camera and one per offline camera,
        /// following both lists as cameras come and go.
        /// </summary>
        private IEnumerable CreateCameras()
        {
            _cameraCollection = new WrappingCollection
            {
                FactoryMethod = o => o as ISystemPreferencesViewModel ?? new CameraSettingsViewModel((ICameraPropertyProvider)o)
            };
            _cameraCollection.CollectionChanged += CamerasOnCollectionChanged;
            _cameraCollection.AddSource(new[] { _viewModelCreatorService.CreateViewModel<SystemPreferencesViewModel>() });
            _cameraCollection.AddSource(_appCore.Cameras);
            _cameraCollection.AddSource(_appCore.OfflineCameras);
            return _cameraCollection;
        }
    }
}
