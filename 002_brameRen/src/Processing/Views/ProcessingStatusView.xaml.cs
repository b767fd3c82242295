using System.Linq;
using System.Windows;
using System.Windows.Controls;
using brameRen.Processing.ViewModels;

namespace brameRen.Processing.Views
{
    public partial class ProcessingStatusView : UserControl
    {
        public ProcessingStatusView()
        {
            InitializeComponent();
        }

        // Tells an expanded group when its header leaves or re-enters the top of the list.
        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            foreach (var owner in Owners.Items.OfType<OwnerInfoWithJobsViewModel>().Where(o => o.IsExpanded))
            {
                if (!(Owners.ItemContainerGenerator.ContainerFromItem(owner) is FrameworkElement container)) continue;
                var top = container.TranslatePoint(new Point(), Scroller).Y;
                if (top < 0 && owner.IsHeaderVisible) owner.ScrolledUp();
                else if (top >= 0 && !owner.IsHeaderVisible) owner.ScrolledDown();
            }
        }
    }
}
