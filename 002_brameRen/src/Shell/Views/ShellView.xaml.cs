using System.Windows;
using System.Windows.Controls;
using brameRen.Shell.ViewModels;

namespace brameRen.Shell.Views
{
    public partial class ShellView : UserControl
    {
        public ShellView()
        {
            InitializeComponent();
            SizeChanged += (s, e) => (DataContext as ShellViewModel)?.SetWindowSize(e.NewSize.Width, e.NewSize.Height);
        }

        private void OnPopupClose(object sender, RoutedEventArgs e) => (DataContext as ShellViewModel)?.Popup.Close();
    }
}
