using System.Windows.Controls;
using brameRen.Camera.ViewModels;

namespace brameRen.Camera.Views
{
    public partial class ProcessingDataView : UserControl
    {
        public ProcessingDataView()
        {
            InitializeComponent();
            MouseLeftButtonDown += (s, e) => (DataContext as ProcessingDataViewModel)?.StopBlinking(s, e);
        }
    }
}
