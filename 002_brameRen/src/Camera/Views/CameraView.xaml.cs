using System.Windows;
using System.Windows.Controls;
using brameRen.Camera.ViewModels;

namespace brameRen.Camera.Views
{
    public partial class CameraView : UserControl
    {
        public CameraView()
        {
            InitializeComponent();
            PreviewMouseLeftButtonDown += (s, e) => (DataContext as CameraViewModel)?.Click();
        }

        private void OnPictureSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is CameraViewModel camera) camera.PictureWidth = e.NewSize.Width;
        }
    }
}
