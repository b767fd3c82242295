using System.Windows.Controls;

namespace brameRen.Shell.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
