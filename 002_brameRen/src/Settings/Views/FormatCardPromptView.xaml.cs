using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class FormatCardPromptView : UserControl
    {
        public FormatCardPromptView()
        {
            InitializeComponent();
        }
    }
}
