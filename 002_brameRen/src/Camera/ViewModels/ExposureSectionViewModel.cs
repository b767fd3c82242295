using System.Windows.Input;
using brameRen.Client.Common.Models;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Model;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel;

namespace brameRen.ExposureLevel.ViewModels
{
    /// <summary>
    /// The exposure section of a camera tile: ISO, aperture, shutter speed and bias lists of the
    /// camera (held weakly), and its shutter release.
    /// </summary>
    public class ExposureSectionViewModel : ObjectViewModel<IWeakReferenceModel<IXCamera>>
    {
        private ICommand _shutterReleaseCommand;

        public ExposureSectionViewModel(IAppCore appCore, IXCamera camera, IDataService dataService)
            : base(new WeakReferenceModel<IXCamera>(camera))
        {
        }

        public IXCamera Camera => Model.Target;

        public ICommand ShutterReleaseCommand => _shutterReleaseCommand ?? (_shutterReleaseCommand =
            ActionCommand.When(() => Camera?.CaptureEnabled?.Value ?? false).Do(() => Camera?.ShutterRelease())
                .RequeryOnPropertyChanged(Camera?.CaptureEnabled, () => Camera.CaptureEnabled.Value));
    }
}
