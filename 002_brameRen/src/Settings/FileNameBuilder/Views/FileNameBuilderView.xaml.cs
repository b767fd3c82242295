using System.Windows.Controls;

namespace brameRen.Settings.FileNameBuilder.Views
{
    public partial class FileNameBuilderView : UserControl
    {
        public FileNameBuilderView()
        {
            InitializeComponent();
        }
    }
}
