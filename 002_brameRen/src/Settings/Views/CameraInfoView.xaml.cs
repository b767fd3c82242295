using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class CameraInfoView : UserControl
    {
        public CameraInfoView()
        {
            InitializeComponent();
        }
    }
}
