using System.Windows.Controls;

namespace brameRen.ControlPanel.Views
{
    public partial class GpsDataView : UserControl
    {
        public GpsDataView()
        {
            InitializeComponent();
        }
    }
}
