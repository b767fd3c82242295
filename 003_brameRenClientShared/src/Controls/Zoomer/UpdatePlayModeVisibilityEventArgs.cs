/*
 * Routed event arguments that add no data; they only pass the given event to the base.
 */
using System.Windows;

namespace brameRen.Client.Shared.Controls.Zoomer
{
    public class UpdatePlayModeVisibilityEventArgs : RoutedEventArgs
    {
        public UpdatePlayModeVisibilityEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {

        }
    }
}
