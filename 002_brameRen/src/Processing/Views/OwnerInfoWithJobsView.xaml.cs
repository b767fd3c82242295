using System.Windows.Controls;

namespace brameRen.Processing.Views
{
    public partial class OwnerInfoWithJobsView : UserControl
    {
        public OwnerInfoWithJobsView()
        {
            InitializeComponent();
        }
    }
}
