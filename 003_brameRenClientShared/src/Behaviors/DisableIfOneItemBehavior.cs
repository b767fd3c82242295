using System.Collections;
using System.Linq;
using System.Windows;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// This behavior disables associated object if item amount is equal to 1.
    /// This behavior can be used with <see cref="T:System.Windows.Controls.ItemsControl"/>.
    /// </summary>
    public sealed class DisableIfOneItemBehavior : ItemsControlBehavior
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for IsEnabledValue. 
        /// </summary>
        public static readonly DependencyProperty IsEnabledValueProperty =
            DependencyProperty.Register(nameof(IsEnabledValue),
                                        typeof(bool),
                                        typeof(DisableIfOneItemBehavior),
                                        new PropertyMetadata(true, IsEnabledValuePropertyChanged));

        private static void IsEnabledValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((DisableIfOneItemBehavior)d).IsEnabledValueChanged();

        /// <summary>
        /// Gets or sets the main value used to enable
        /// or disable associated object.
        /// </summary>
        public bool IsEnabledValue
        {
            get => (bool)GetValue(IsEnabledValueProperty);

            set => SetValue(IsEnabledValueProperty, value);
        }

        /// <summary>
        /// Last known item count, kept so a change of IsEnabledValue can be re-evaluated without
        /// recounting.
        /// </summary>
        private int _count;

        private void IsEnabledValueChanged()
        {
            UpdateEnability(_count);
        }

        private void UpdateEnability(int count)
        {
            // With zero or one item the control stays disabled whatever IsEnabledValue says; only
            // above one item does IsEnabledValue decide. Before attaching there is nothing to set.
            if (AssociatedObject == null)
            {
                return;
            }
            if (count > 1)
            {
                AssociatedObject.IsEnabled = IsEnabledValue;
            }
            else
            {
                AssociatedObject.IsEnabled = false;
            }
        }

        private void UpdateEnability(object items)
        {
            if (items is ICollection collection)
            {
                _count = collection.Count;
            }
            else if (items is IEnumerable enumerable)
            {
                // A plain enumerable is fully walked to count it, so a lazy sequence is enumerated
                // once per change.
                _count = enumerable.OfType<object>().Count();
            }
            else
            {
                _count = 0;
            }

            UpdateEnability(_count);
        }

        /// <summary>
        /// On a collection change this receives only the changed items, so the count is taken from
        /// the control's whole item list.
        /// </summary>
        protected override void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            UpdateEnability(AssociatedObject?.Items);
        }
    }
}
