using System.Windows.Controls;

namespace brameRen.MessageBox.Views
{
    public partial class MessageBoxView : UserControl
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }
    }
}
