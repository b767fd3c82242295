using System.Windows.Controls;

namespace brameRen.Camera.Views
{
    public partial class LineDeviationView : UserControl
    {
        public LineDeviationView()
        {
            InitializeComponent();
        }
    }
}
