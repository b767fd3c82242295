using System.Windows.Controls;

namespace brameRen.Processing.Views
{
    public partial class CirInputDialogView : UserControl
    {
        public CirInputDialogView()
        {
            InitializeComponent();
        }
    }
}
