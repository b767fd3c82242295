/*
 * Routed event arguments that carry nothing beyond the event they are raised for.
 */
using System.Windows;

namespace brameRen.Client.Shared.Controls.Zoomer
{
    public class ResetZoomedImageEventArgs : RoutedEventArgs
    {
        public ResetZoomedImageEventArgs(RoutedEvent eventToRaise)
            : base(eventToRaise)
        {

        }
    }
}
