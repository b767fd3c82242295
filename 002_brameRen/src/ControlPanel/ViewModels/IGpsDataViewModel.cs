/*
 * A Caliburn screen exposing its camera through a PropertyProxy over IXCamera.
 */
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;

namespace brameRen.ControlPanel.ViewModels
{
    public interface IGpsDataViewModel : IScreen
    {
        PropertyProxy<IXCamera> Camera { get; }
    }
}
