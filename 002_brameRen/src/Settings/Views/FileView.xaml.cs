using System.Windows.Controls;

namespace brameRen.Settings.Views
{
    public partial class FileView : UserControl
    {
        public FileView()
        {
            InitializeComponent();
        }
    }
}
