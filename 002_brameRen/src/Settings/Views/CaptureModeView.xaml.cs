using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class CaptureModeView : UserControl
    {
        public CaptureModeView()
        {
            InitializeComponent();
        }
    }
}
