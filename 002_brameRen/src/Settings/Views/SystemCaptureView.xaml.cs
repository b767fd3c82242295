using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class SystemCaptureView : UserControl
    {
        public SystemCaptureView()
        {
            InitializeComponent();
        }
    }
}
