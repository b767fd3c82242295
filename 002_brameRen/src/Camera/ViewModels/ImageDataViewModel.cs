/*
 * Wraps an IImageInfo model in a LogoFX object view model, adding no members of its own.
 */
using LogoFX.Client.Mvvm.ViewModel;
using brameRen.Client.Common.Models;

namespace brameRen.Camera.ViewModels
{
    public class ImageDataViewModel : ObjectViewModel<IImageInfo>
    {
        public ImageDataViewModel(IImageInfo model)
            : base(model)
        {
        }
    }
}
