using System.Windows.Controls;

namespace brameRen.Capture.Views
{
    public partial class CaptureView : UserControl
    {
        public CaptureView()
        {
            InitializeComponent();
        }
    }
}
