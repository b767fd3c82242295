using System.Windows.Controls;

namespace brameRen.Processing.Views
{
    public partial class ProgressView : UserControl
    {
        public ProgressView()
        {
            InitializeComponent();
        }
    }
}
