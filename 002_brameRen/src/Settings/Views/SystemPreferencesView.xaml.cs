using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class SystemPreferencesView : UserControl
    {
        public SystemPreferencesView()
        {
            InitializeComponent();
        }
    }
}
