using System.Windows.Controls;

namespace brameRen.Processing.Views
{
    public partial class ProcessingView : UserControl
    {
        public ProcessingView()
        {
            InitializeComponent();
        }
    }
}
