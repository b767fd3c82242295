using System.Windows.Controls;

namespace brameRen.Camera.Views
{
    public partial class CameraListView : UserControl
    {
        public CameraListView()
        {
            InitializeComponent();
        }
    }
}
