using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class NetworkView : UserControl
    {
        public NetworkView()
        {
            InitializeComponent();
        }
    }
}
