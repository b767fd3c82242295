using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class LinkView : UserControl
    {
        public LinkView()
        {
            InitializeComponent();
        }
    }
}
