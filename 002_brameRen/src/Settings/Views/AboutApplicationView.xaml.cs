using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class AboutApplicationView : UserControl
    {
        public AboutApplicationView()
        {
            InitializeComponent();
        }
    }
}
