using System.Windows.Controls;

namespace brameRen.Settings.CameraCoupling.Views
{
    public partial class GroupMatrixView : UserControl
    {
        public GroupMatrixView()
        {
            InitializeComponent();
        }
    }
}
