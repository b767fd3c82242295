using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace brameRen.Client.Shared.Controls
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// Scrolls the item's container to the middle of the scroll viewer that holds it; the
        /// scroll viewer clamps the offsets to its extent.
        /// </summary>
        public static void ScrollToCenterOfView(this ItemsControl itemsControl, object item)
        {
            if (item == null || !(itemsControl.ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container))
            {
                return;
            }

            DependencyObject current = container;
            while (current != null && !(current is ScrollViewer))
            {
                current = VisualTreeHelper.GetParent(current);
            }
            if (!(current is ScrollViewer scrollViewer))
            {
                return;
            }

            Point position = container.TransformToAncestor(scrollViewer).Transform(new Point(0, 0));
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + position.Y + (container.ActualHeight - scrollViewer.ViewportHeight) / 2);
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + position.X + (container.ActualWidth - scrollViewer.ViewportWidth) / 2);
        }
    }
}
