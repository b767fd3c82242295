/*
 * Wraps a camera's ActiveImage and ActiveCaptureImage in property proxies so both can be bound
 * through one object.
 */
using brameRen.Common.Capturing;

namespace brameRen.Camera.ViewModels
{
    public interface IActiveImage
    {
        brameRen.Common.Utils.PropertyProxy<IImage> Image { get; }
        brameRen.Common.Utils.PropertyProxy<ICaptureImage> CaptureImage { get; }
    }

    public class ActiveImage : IActiveImage
    {
        /// <summary>
        /// Both proxies are built once over the given camera and have no setter, so an instance
        /// stays tied to that camera.
        /// </summary>
        public ActiveImage(IXCamera camera)
        {
            Image = brameRen.Common.Utils.PropertyProxy.Create(camera, cam => cam.ActiveImage);
            CaptureImage = brameRen.Common.Utils.PropertyProxy.Create(camera, cam => cam.ActiveCaptureImage);
        }

        public brameRen.Common.Utils.PropertyProxy<IImage> Image { get; }

        public brameRen.Common.Utils.PropertyProxy<ICaptureImage> CaptureImage { get; }
    }
}
