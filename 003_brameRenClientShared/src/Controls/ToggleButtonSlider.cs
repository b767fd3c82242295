/*
 * Runs a two-position slider as an on/off switch and keeps the bool IsChecked and the slider Value
 * in step. While the thumb is dragged, value changes are ignored, and IsChecked flips once when
 * the drag ends. Any other value change sets IsChecked from whether Value reached Maximum. Setting
 * IsChecked moves Value to Maximum or Minimum.
 */
using System.Windows;
using System.Windows.Controls;

namespace brameRen.Client.Shared.Controls
{
    public class ToggleButtonSlider : Slider
    {
        public ToggleButtonSlider()
        {
            // Minimum stays at its default of 0, and snapping is on, so Value settles at 0 or 1
            // and Maximum marks the checked position.
            Maximum = 1;
            IsSnapToTickEnabled = true;
        }

        /// <summary>
        /// True from drag start to drag end, so thumb positions passed during the drag don't change
        /// IsChecked.
        /// </summary>
        private bool _isStarted;

        protected override void OnThumbDragStarted(System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            _isStarted = true;
        }
        protected override void OnThumbDragCompleted(System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            // The new state depends only on the previous one, not on where the thumb was released;
            // the property callback then moves Value to the matching end.
            IsChecked = !IsChecked;
            _isStarted = false;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!_isStarted)
            {
                // For example, a change of Value from 0 to 1 outside a drag checks the control.
                IsChecked = newValue == Maximum;
            }
        }

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToggleButtonSlider),
              new PropertyMetadata(false, (s, e) =>
              {
                  var toggle = s as ToggleButtonSlider;

                  if (toggle != null)
                  {
                      // Setting Value here re-enters OnValueChanged, which writes back the same
                      // IsChecked, so this callback is not raised again.
                      if ((bool)e.NewValue)
                      {
                          toggle.Value = toggle.Maximum;
                      }
                      else
                      {
                          toggle.Value = toggle.Minimum;
                      }
                  }
              }));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public static readonly DependencyProperty IsAnimationActiveProperty =
         DependencyProperty.Register("IsAnimationActive", typeof(bool), typeof(ToggleButtonSlider), new PropertyMetadata(true));

        public bool IsAnimationActive
        {
            get { return (bool)GetValue(IsAnimationActiveProperty); }
            set { SetValue(IsAnimationActiveProperty, value); }
        }

        public string CheckedStateTitle { get; set; }
        public string UncheckedStateTitle { get; set; }
        public CornerRadius CornerRadius { get; set; }
    }
}
