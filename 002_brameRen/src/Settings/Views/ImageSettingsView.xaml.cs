using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class ImageSettingsView : UserControl
    {
        public ImageSettingsView()
        {
            InitializeComponent();
        }
    }
}
