using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
