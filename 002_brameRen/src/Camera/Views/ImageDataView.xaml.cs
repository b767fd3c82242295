using System.Windows.Controls;

namespace brameRen.Camera.Views
{
    public partial class ImageDataView : UserControl
    {
        public ImageDataView()
        {
            InitializeComponent();
        }
    }
}
