using System.Windows.Controls;

namespace brameRen.Capture.Views
{
    public partial class OnlineCaptureView : UserControl
    {
        public OnlineCaptureView()
        {
            InitializeComponent();
        }
    }
}
