using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// Rejects typed or pasted text that <see cref="TextAllowed"/> refuses, on a TextBox or PasswordBox.
    /// </summary>
    public abstract class TextBoxBehavior : Behavior<Control>
    {
        protected abstract bool TextAllowed(string text);

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
            DataObject.AddPastingHandler(AssociatedObject, AssociatedObject_Pasting);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewTextInput -= AssociatedObject_PreviewTextInput;
            DataObject.RemovePastingHandler(AssociatedObject, AssociatedObject_Pasting);
            base.OnDetaching();
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !TextAllowed(e.Text);
        }

        private void AssociatedObject_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetData(typeof(string)) is string text && !TextAllowed(text))
            {
                e.CancelCommand();
            }
        }
    }
}
