using System.Windows.Controls;

namespace brameRen.Processing.Views
{
    public partial class ProcessingPreferencesView : UserControl
    {
        public ProcessingPreferencesView()
        {
            InitializeComponent();
        }
    }
}
