/*
 * Hooks a window's preview keyboard-focus events on attach and provides a helper that turns an
 * input element into a short readable label.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace brameRen.Client.Shared.Behaviors
{
    public class FocusDebugBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewGotKeyboardFocus += AssociatedObject_PreviewGotKeyboardFocus;
            AssociatedObject.PreviewLostKeyboardFocus += AssociatedObject_PreviewLostKeyboardFocus;
        }

        /// <summary>
        /// Returns "&lt;NULL&gt;" for null, the Name of a FrameworkElement when that name is
        /// non-empty, and the type name otherwise; for example, a TextBox with no Name yields
        /// "TextBox".
        /// </summary>
        private string ControlName(IInputElement inputElement)
        {
            if (inputElement == null)
            {
                return "<NULL>";
            }

            if (inputElement is FrameworkElement frameworkElement && string.IsNullOrEmpty(frameworkElement.Name) == false)
            {
                return frameworkElement.Name;
            }

            return inputElement.GetType().Name;
        }

        private void AssociatedObject_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void AssociatedObject_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
    }
}
