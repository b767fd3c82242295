using System.Windows.Controls;

namespace brameRen.ControlPanel.Views
{
    public partial class ControlPanelView : UserControl
    {
        public ControlPanelView()
        {
            InitializeComponent();
        }
    }
}
