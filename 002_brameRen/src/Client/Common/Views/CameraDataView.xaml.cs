using System.Windows.Controls;

namespace brameRen.Client.Common.Views
{
    public partial class CameraDataView : UserControl
    {
        public CameraDataView()
        {
            InitializeComponent();
        }
    }
}
