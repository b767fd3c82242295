/*
 * Gives derived behaviors a single callback, OnItemsChanged(old, new), for the items an
 * ItemsControl shows. When ItemsSource is bound, the same Binding is copied onto a private
 * BindingWrapper element. That wrapper's property-changed callback reports each new source, and
 * the control's DataContext is copied across to it by hand. When ItemsSource is not bound,
 * ItemsSource or else Items is reported. Each reported collection that raises CollectionChanged is
 * subscribed and the previous one unsubscribed. Each later change is then passed on as only its
 * removed and added items.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// A base class for behaviors that work with <see cref="Control"/>
    /// which can be represented as <see cref="T:System.Windows.Controls.ItemsControl"/>
    /// </summary>
    public abstract class ItemsControlBehavior<T> : Behavior<T>
        where T : ItemsControl
    {
        #region Implementation of IBehavior

        /// <summary>
        /// Attaches the behavior to the element.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            // An element that is already loaded raises no Loaded event until it is reloaded, so
            // the first report happens here instead.
            if (AssociatedObject.IsLoaded)
            {
                Update();
            }
            else
            {
                AssociatedObject.Loaded += AssociatedObject_Loaded;
            }
        }

        /// <summary>
        /// Detach the behavior from the element.
        /// </summary>
        protected override void OnDetaching()
        {
            // Removing a Loaded handler that was never added does nothing.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            Binding binding = BindingOperations.GetBinding(AssociatedObject, ItemsControl.ItemsSourceProperty);
            // Binding the wrapper, instead of reading ItemsSource once, gives a callback with the
            // old and new value each time the bound source changes.
            if (binding != null)
            {
                // Each call creates a new wrapper; the earlier one has its binding cleared first.
                if (_wrapper != null)
                {
                    // Clearing resets the old wrapper's ItemsSource to null, and its change
                    // callback then unsubscribes from the collection that wrapper had reported.
                    BindingOperations.ClearBinding(_wrapper, BindingWrapper.ItemsSourceProperty);
                }

                _wrapper = new BindingWrapper(this);
                // The wrapper sits outside the element tree and inherits no DataContext, so
                // without this line the binding would resolve against nothing.
                _wrapper.DataContext = AssociatedObject.DataContext;
                // Setting the binding evaluates it, and the callback reports the current source
                // with a null old value.
                BindingOperations.SetBinding(_wrapper, BindingWrapper.ItemsSourceProperty, binding);
            }
            else
            {
                // When unbound, an explicitly set ItemsSource wins; otherwise the control's own
                // Items collection is used.
                if (AssociatedObject.ItemsSource != null)
                {
                    ItemsChanged(null, AssociatedObject.ItemsSource);
                }
                else if (AssociatedObject.Items != null)
                {
                    ItemsChanged(null, AssociatedObject.Items);
                }
            }
        }

        private void ItemsChanged(object oldValue, object newValue)
        {
            OnItemsChanged(oldValue, newValue);
        }

        #endregion

        #region NotifyCollectionChanged

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged((INotifyCollectionChanged)sender, e);
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_wrapper != null)
            {
                // Keeps the wrapper's binding resolving against the control's current DataContext.
                _wrapper.DataContext = AssociatedObject.DataContext;
            }
        }

        #endregion

        /// <summary>
        /// Invoke this method when some relevant item collection has been changed.
        /// </summary>
        /// <param name="collection">The collection that posted notification.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> that holds additional collection change related info.</param>
        private void OnCollectionChanged(INotifyCollectionChanged collection, NotifyCollectionChangedEventArgs e)
        {
            // OldItems and NewItems are lists, so this call picks the abstract IEnumerable
            // overload directly and leaves subscriptions alone; for a Reset both are null.
            OnItemsChanged(e.OldItems, e.NewItems);
        }

        protected abstract void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems);

        /// <summary>
        /// A value that is not IEnumerable, such as a non-collection source, reaches derived
        /// classes as null.
        /// </summary>
        private void OnItemsChanged(object oldItems, object newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= CollectionChanged;
            }

            if (newItems is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += CollectionChanged;
            }

            OnItemsChanged(oldItems as IEnumerable, newItems as IEnumerable);
        }

        #region BindingWrapper

        private BindingWrapper _wrapper;

        private sealed class BindingWrapper : FrameworkElement
        {
            /// <summary>
            /// Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
            /// </summary>
            public static readonly DependencyProperty ItemsSourceProperty =
                DependencyProperty.Register(nameof(ItemsSource),
                                            typeof(object),
                                            typeof(BindingWrapper),
                                            new PropertyMetadata(null, ItemsSourcePropertyChanged));

            private readonly ItemsControlBehavior<T> _parent;

            private static void ItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((BindingWrapper)d).ItemsSourceChanged(e.OldValue, e.NewValue);

            public object ItemsSource
            {
                get => GetValue(ItemsSourceProperty);

                set => SetValue(ItemsSourceProperty, value);
            }

            public BindingWrapper(ItemsControlBehavior<T> parent)
            {
                _parent = parent;
            }

            private void ItemsSourceChanged(object oldValue, object newValue)
            {
                _parent.ItemsChanged(oldValue, newValue);
            }
        }

        #endregion
    }

    /// <summary>
    /// A base class for behaviors that work with <see cref="T:System.Windows.Controls.ItemsControl"/>.
    /// </summary>
    public abstract class ItemsControlBehavior : ItemsControlBehavior<ItemsControl>
    {
    }
}
