using System.Windows.Controls;

namespace brameRen.Processing.Views
{
    public partial class ProcessingTaskView : UserControl
    {
        public ProcessingTaskView()
        {
            InitializeComponent();
        }
    }
}
