using System.Windows.Controls;

namespace brameRen.Camera.Views
{
    public partial class ExposureSectionView : UserControl
    {
        public ExposureSectionView()
        {
            InitializeComponent();
        }
    }
}
