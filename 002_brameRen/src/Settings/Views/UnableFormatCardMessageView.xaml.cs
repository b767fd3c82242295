using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class UnableFormatCardMessageView : UserControl
    {
        public UnableFormatCardMessageView()
        {
            InitializeComponent();
        }
    }
}
