/*
 * Pushes a view model's tooltip content and show duration onto the element this behavior is
 * attached to, through ToolTipService. Update does all of the work. It runs when the
 * TooltipViewModel property changes and again on attach, so a value bound before attaching is
 * applied once an element exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using brameRen.Client.Common.Interfaces;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// Adds tooltip to the associated object.
    /// </summary>
    public class AddTooltipBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for TooltipViewModel. 
        /// </summary>
        public static readonly DependencyProperty TooltipViewModelProperty =
            DependencyProperty.Register(nameof(TooltipViewModel),
                                        typeof(IHaveTooltip),
                                        typeof(AddTooltipBehavior),
                                        new PropertyMetadata(null, TooltipPropertyChanged));

        /// <summary>
        /// The dependency property system needs a static callback, so this one passes the change to
        /// the behavior instance that owns the changed value.
        /// </summary>
        private static void TooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((AddTooltipBehavior)d).TooltipChanged((IHaveTooltip)e.OldValue, (IHaveTooltip)e.NewValue);

        /// <summary>
        /// Gets or sets the tooltip view model.
        /// </summary>
        public IHaveTooltip TooltipViewModel
        {
            get => (IHaveTooltip)GetValue(TooltipViewModelProperty);

            set => SetValue(TooltipViewModelProperty, value);
        }

        private void TooltipChanged(IHaveTooltip oldValue, IHaveTooltip newValue)
        {
            // The old and new values are ignored, because Update reads the current property value
            // again.
            Update();
        }

        private void Update()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            if (TooltipViewModel == null)
            {
                // A null view model removes the tooltip, and the show duration is left as it was.
                ToolTipService.SetToolTip(AssociatedObject, null);
            }
            else
            {
                ToolTipService.SetToolTip(AssociatedObject, TooltipViewModel.ToolTip);
                ToolTipService.SetShowDuration(AssociatedObject, TooltipViewModel.ToolTipDuration);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Update();
        }
    }
}
