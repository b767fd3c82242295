using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class HdmiView : UserControl
    {
        public HdmiView()
        {
            InitializeComponent();
        }
    }
}
