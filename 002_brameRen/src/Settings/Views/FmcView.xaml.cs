using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class FmcView : UserControl
    {
        public FmcView()
        {
            InitializeComponent();
        }
    }
}
