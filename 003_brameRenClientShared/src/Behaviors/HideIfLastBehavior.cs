/*
 * Collapses the attached element when CurrentItem is the container of the last item in its owning
 * ItemsControl, and makes it visible otherwise. UpdateVisibility does the work. It runs when
 * CurrentItem changes, when the element loads, and whenever the owning control's Items collection
 * raises CollectionChanged. The behavior keeps a single subscription to that collection in
 * _observedItems and drops it on detach.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace brameRen.Client.Shared.Behaviors
{
    public class HideIfLastBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for CurrentItem. 
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(nameof(CurrentItem),
                                        typeof(DependencyObject),
                                        typeof(HideIfLastBehavior),
                                        new PropertyMetadata(null, CurrentItemChanged));

        private static void CurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((HideIfLastBehavior)d).UpdateVisibility();

        public DependencyObject CurrentItem
        {
            get => (DependencyObject)GetValue(CurrentItemProperty);

            set => SetValue(CurrentItemProperty, value);
        }

        private INotifyCollectionChanged _observedItems;

        #region Implementation of Behavior

        protected override void OnDetaching()
        {
            ObserveItems(null);
            base.OnDetaching();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateVisibility();
            // Before the element loads, UpdateVisibility exits early, so it runs again once Loaded
            // fires.
            if (AssociatedObject != null && !AssociatedObject.IsLoaded)
            {
                AssociatedObject.Loaded += AssociatedObjectLoaded;
            }
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself; later item count changes are tracked through the
            // parent's item collection.
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            UpdateVisibility();
        }

        private void ObserveItems(INotifyCollectionChanged items)
        {
            // When the collection is the same one, returning here keeps the handler from being
            // added a second time.
            if (ReferenceEquals(items, _observedItems))
            {
                return;
            }
            if (_observedItems != null)
            {
                _observedItems.CollectionChanged -= ItemsCollectionChanged;
            }
            _observedItems = items;
            if (_observedItems != null)
            {
                _observedItems.CollectionChanged += ItemsCollectionChanged;
            }
        }

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateVisibility();

        private void UpdateVisibility()
        {
            // Nothing is decided until the element is loaded and CurrentItem is set.
            if (AssociatedObject == null || !AssociatedObject.IsLoaded || CurrentItem == null)
            {
                return;
            }
            Visibility visibility = Visibility.Visible;
            var parent = ItemsControl.ItemsControlFromItemContainer(CurrentItem);
            // The subscription is made before the empty check, so a later first addition triggers
            // a new evaluation; a null parent drops any earlier subscription.
            ObserveItems(parent?.Items);
            if (parent?.Items == null || parent.Items.Count == 0)
            {
                return;
            }

            int lastIndex = parent.Items.Count - 1;
            // IndexFromContainer gives -1 for an object that is not a generated container, which
            // never matches lastIndex, so the element stays visible. With three items lastIndex is
            // 2: the container at index 2 collapses and the one at index 1 shows.
            int currentIndex = parent.ItemContainerGenerator.IndexFromContainer(CurrentItem);
            if (lastIndex == currentIndex)
            {
                visibility = Visibility.Collapsed;
            }
            AssociatedObject.Visibility = visibility;
        }

        #endregion
    }
}
