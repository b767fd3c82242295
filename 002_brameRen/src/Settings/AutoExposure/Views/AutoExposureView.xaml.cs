using System.Windows.Controls;

namespace brameRen.Settings.AutoExposure.Views
{
    public partial class AutoExposureView : UserControl
    {
        public AutoExposureView()
        {
            InitializeComponent();
        }
    }
}
