using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class GpsView : UserControl
    {
        public GpsView()
        {
            InitializeComponent();
        }
    }
}
