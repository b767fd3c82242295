using System.Windows.Controls;

namespace brameRen.Processing.Views
{
    public partial class OfflineProcessingView : UserControl
    {
        public OfflineProcessingView()
        {
            InitializeComponent();
        }
    }
}
