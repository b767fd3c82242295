using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
