using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using brameRen.Camera.ViewModels;
using brameRen.Client.Shared.Controls.Zoomer;

namespace brameRen.Camera.Views
{
    public partial class ImageView : UserControl
    {
        public ImageView()
        {
            InitializeComponent();
        }

        private ImageViewModel Image => DataContext as ImageViewModel;

        private void OnTap(object sender, UpdatePlayModeVisibilityEventArgs e) => Image?.ImageTapCommand.Execute(null);

        private void OnResetZoomedImage(object sender, ResetZoomedImageEventArgs e) => Image?.OnResetZoomedImage(e);

        private void OnRequestWhiteBalance(object sender, RequestWhiteBalanceEventArgs e) => Image?.MeasureWhiteBalance(e);

        private void OnFocusDragStarted(object sender, DragStartedEventArgs e) => Image?.FocusStartDragCommand.Execute(null);

        private void OnFocusDragCompleted(object sender, DragCompletedEventArgs e) => Image?.FocusEndDragCommand.Execute(e);

        private void OnFocusTextVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (FocusText.IsVisible) FocusText.Focus();
        }

        // Return takes the typed value (into the selected unit's conversion); Esc drops it.
        private void OnFocusKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) FocusText.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            Image?.FocusKeyUpCommand.Execute(e);
        }

        private void OnFocusTextLostFocus(object sender, KeyboardFocusChangedEventArgs e) => Image?.DisableFocusValueInputCommand.Execute(null);
    }
}
