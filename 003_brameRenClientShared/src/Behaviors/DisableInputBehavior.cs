/*
 * Swallows mouse-button presses on the attached element by marking them handled in both the
 * tunneling preview phase and the bubbling phase. Keyboard and other input events are not touched
 * here.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// This behavior disables any user input for the associated object.
    /// </summary>
    public sealed class DisableInputBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // Both routes are hooked, so a press is stopped whichever phase reaches this element
            // first.
            AssociatedObject.PreviewMouseDown += AssociatedObject_MouseDown;
            AssociatedObject.MouseDown += AssociatedObject_MouseDown;
        }

        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= AssociatedObject_MouseDown;
            AssociatedObject.MouseDown -= AssociatedObject_MouseDown;

            base.OnDetaching();
        }
    }
}
