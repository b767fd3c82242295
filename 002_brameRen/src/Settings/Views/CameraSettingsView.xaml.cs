using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class CameraSettingsView : UserControl
    {
        public CameraSettingsView()
        {
            InitializeComponent();
        }
    }
}
