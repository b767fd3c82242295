using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class SystemAboutView : UserControl
    {
        public SystemAboutView()
        {
            InitializeComponent();
        }
    }
}
