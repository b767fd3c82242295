using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class ServiceView : UserControl
    {
        public ServiceView()
        {
            InitializeComponent();
        }
    }
}
