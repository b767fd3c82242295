using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class PathSelectorView : UserControl
    {
        public PathSelectorView()
        {
            InitializeComponent();
        }
    }
}
