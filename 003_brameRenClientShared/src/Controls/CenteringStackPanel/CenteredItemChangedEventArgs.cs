/*
 * Holds the data for a routed event about a change of centered item: the UI container and,
 * optionally, the data item in it. Container can be set only through the constructor.
 */
using System.Windows;

namespace brameRen.Client.Shared.Controls.CenteringStackPanel
{
    public class CenteredItemChangedEventArgs : RoutedEventArgs
    {
        public UIElement Container { get; private set; }
        public object Item { get; set; }

        /// <summary>
        /// Item defaults to null, so callers that pass only a container get an event whose Item
        /// stays null.
        /// </summary>
        public CenteredItemChangedEventArgs(RoutedEvent routedEvent, object source, UIElement container, object item = null)
            : base(routedEvent, source)
        {
            this.Container = container;
            this.Item = item;
        }

        private CenteredItemChangedEventArgs() { }

        private CenteredItemChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        private CenteredItemChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }
}
