using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// Represents a behavior which is applied to a <see cref="ListBox"/> to scroll the
    /// whole items panels so the selected element is at the top 
    /// in contrary to only scrolling so the element is simply visible.
    /// 
    /// See here: https://stackoverflow.com/a/48118644
    /// </summary>
    public class BringIntoViewListBoxBehavior : ItemsControlBehavior<ListBox>
    {
        #region Public Properties

        /// <summary>
        /// Defaults to true, so the behavior acts as soon as it is attached.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(nameof(IsEnabled), typeof(bool), typeof(BringIntoViewListBoxBehavior), new PropertyMetadata(true, IsEnabledPropertyChanged));

        private bool _disabledEvents;

        private static void IsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BringIntoViewListBoxBehavior) d).IsEnabledChanged((bool) e.OldValue, (bool) e.NewValue);
        }

        private void IsEnabledChanged(bool oldValue, bool newValue)
        {
            // Only enabling acts: the current selection is scrolled to the top at once. Disabling
            // just makes ItemSelected return early.
            if (newValue)
            {
                // Containers exist only after generation has finished, so this is skipped until
                // then.
                if (AssociatedObject?.SelectedItem != null && AssociatedObject.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    ListBoxItem selectedItem = (ListBoxItem) AssociatedObject.ItemContainerGenerator.ContainerFromItem(AssociatedObject.SelectedItem);
                    if (selectedItem != null)
                    {
                        ItemSelected(selectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether bring into view is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return (bool) GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Handles changes of the items source.
        /// </summary>
        protected override void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            // Only items that currently have a container are hooked or unhooked. Items without one
            // get no handlers.
            if (oldItems != null)
            {
                foreach (object data in oldItems)
                {
                    ListBoxItem item = (ListBoxItem) AssociatedObject.ItemContainerGenerator.ContainerFromItem(data);
                    if (item != null)
                    {
                        item.Selected -= ItemSelected;
                        item.LayoutUpdated -= ItemLayoutUpdate;
                    }
                }
            }
            if (newItems != null)
            {
                foreach (object data in newItems)
                {
                    ListBoxItem item = (ListBoxItem) AssociatedObject.ItemContainerGenerator.ContainerFromItem(data);
                    if (item != null)
                    {
                        item.Selected += ItemSelected;
                        item.LayoutUpdated += ItemLayoutUpdate;
                    }
                }
            }
        }

        private void ItemLayoutUpdate(object sender, System.EventArgs e)
        {
            // Runs on every layout pass of any hooked item. It walks items in order, skipping
            // those without a container.
            foreach (object data in AssociatedObject.Items)
            {
                ListBoxItem item = (ListBoxItem) AssociatedObject.ItemContainerGenerator.ContainerFromItem(data);
                if (item != null)
                {
                    Point topLeftContainer = item.TransformToAncestor(AssociatedObject).TransformBounds(new Rect(new Point(0, 0), item.RenderSize)).TopLeft;
                    // The first container whose top edge is at or below the list's top edge
                    // becomes the selection. Items scrolled above it have a negative Y.
                    if (topLeftContainer.Y >= 0)
                    {
                        // The flag keeps this selection from scrolling the list, so scrolling only
                        // moves the selection and does not fight the user.
                        _disabledEvents = true;
                        item.IsSelected = true;
                        _disabledEvents = false;
                        break;
                    }
                }
            }
        }

        private void ItemSelected(object sender, RoutedEventArgs e)
        {
            if (_disabledEvents == true || IsEnabled == false) return; // Bring into view is disabled or item select is processed
            if (sender != e.OriginalSource) return; // Select item event from sub item

            ListBoxItem item = e.OriginalSource as ListBoxItem;
            ItemSelected(item);
        }

        private void ItemSelected(ListBoxItem item)
        {
            ScrollToTopOfView(AssociatedObject, item);
        }

        private static void ScrollToTopOfView(ItemsControl itemsControl, UIElement container)
        {
            // Walk up the visual tree find the first scrollable parent.
            ScrollContentPresenter scrollContentPresenter = null;
            // Stops at the ItemsControl, so a scroll viewer outside the list is never used.
            for (Visual vis = container; vis != null && !Equals(vis, itemsControl); vis = VisualTreeHelper.GetParent(vis) as Visual)
            {
                if ((scrollContentPresenter = vis as ScrollContentPresenter) != null)
                {
                    break; 
                }
            }

            // If the container had no ScrollContentPresenter than it is not
            // a child of the ItemsControl and cannot be brought into view.
            if (scrollContentPresenter == null)
            {
                return;
            }

            // Find the IScrollInfo or fallback to it's panel.
            IScrollInfo scrollInfo = scrollContentPresenter.CanContentScroll
                                          ? (scrollContentPresenter.Content as IScrollInfo ?? FirstVisualChild(scrollContentPresenter.Content as ItemsPresenter) as IScrollInfo ?? scrollContentPresenter)
                                          : scrollContentPresenter;

            // Calculate where the container is relative to the scroll info.
            // The item has to be scrolled in its parent panel to become completely visible, so TransformBounds cannot be used.
            Point offsetPos = container.TransformToAncestor((Visual) scrollInfo).Transform(new Point(0, 0));

            // Remember the position in the scrollable plane.
            Point scrollPos = new Point(offsetPos.X + scrollInfo.HorizontalOffset, offsetPos.Y + scrollInfo.VerticalOffset);

            // Add special StackPanel / VirtualizingStackPanel handling.
            if (scrollInfo is StackPanel || scrollInfo is VirtualizingStackPanel)
            {
                // With logical scrolling these panels measure offsets in items, not pixels, so the
                // container's index replaces its pixel position. For example, index 4 gives offset
                // 4.
                double itemIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(container);
                if (((scrollInfo as StackPanel)?.Orientation ?? ((VirtualizingStackPanel)scrollInfo).Orientation) == Orientation.Horizontal)
                {
                    scrollPos.X = itemIndex;
                }
                else
                {
                    scrollPos.Y = itemIndex;
                }
            }

            // Bring the item into view.
            if (scrollInfo.CanVerticallyScroll) scrollInfo.SetVerticalOffset(CenteringOffset(scrollPos.Y, scrollInfo.ViewportHeight, scrollInfo.ExtentHeight));
            // Both axes are set independently, each only if that axis can scroll.
            if (scrollInfo.CanHorizontallyScroll) scrollInfo.SetHorizontalOffset(CenteringOffset(scrollPos.X, scrollInfo.ViewportWidth, scrollInfo.ExtentWidth));
        }

        private static double CenteringOffset(double top, double viewport, double extent)
        {
            // Returns the position unchanged, so the item's leading edge becomes the new offset
            // and the item lands at the top of the viewport.
            return top;
        }

        private static DependencyObject FirstVisualChild(Visual visual)
        {
            if (visual == null)
                return null;

            if (VisualTreeHelper.GetChildrenCount(visual) == 0)
                return null;

            // For an ItemsPresenter, the first visual child is the items panel.
            return VisualTreeHelper.GetChild(visual, 0);
        }

        #endregion Protected Methods
    }
}
