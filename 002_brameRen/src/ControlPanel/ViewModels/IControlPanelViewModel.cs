/*
 * A Caliburn screen that also exposes a read-only presentation context string.
 */
using Caliburn.Micro;

namespace brameRen.ControlPanel.ViewModels
{
    public interface IControlPanelViewModel : IScreen
    {
        string PresentationContext { get; }
    }
}
