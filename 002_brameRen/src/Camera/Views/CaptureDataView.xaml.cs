using System.Windows.Controls;

namespace brameRen.Camera.Views
{
    public partial class CaptureDataView : UserControl
    {
        public CaptureDataView()
        {
            InitializeComponent();
        }
    }
}
