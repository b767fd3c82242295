// Stand-in for Caliburn.Micro's WPF platform provider: UI-thread marshalling through the WPF dispatcher,
// view load hooks, and closing the window a view model is shown in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class WpfPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action) => _dispatcher.BeginInvoke(action);

        public Task OnUIThreadAsync(Func<Task> action) =>
            _dispatcher.CheckAccess() ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();

        public void OnUIThread(Action action)
        {
            if (_dispatcher.CheckAccess()) action();
            else _dispatcher.Invoke(action);
        }

        public object GetFirstNonGeneratedView(object view) => view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element)) return;
            if (element.IsLoaded) { handler(element); return; }
            RoutedEventHandler loaded = null;
            loaded = (s, e) => { element.Loaded -= loaded; handler(element); };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element)) return;
            EventHandler updated = null;
            updated = (s, e) => { element.LayoutUpdated -= updated; handler(element); };
            element.LayoutUpdated += updated;
        }

        // Closes the window that shows the view model (its attached views, or their windows).
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) =>
            token =>
            {
                foreach (var window in views.OfType<DependencyObject>().Select(v => v as Window ?? Window.GetWindow(v))
                             .Where(w => w != null).Distinct().ToList())
                {
                    if (dialogResult != null)
                    {
                        try { window.DialogResult = dialogResult; continue; } // closes a dialog window
                        catch (InvalidOperationException) { } // not shown as a dialog
                    }
                    window.Close();
                }
                return Task.CompletedTask;
            };
    }
}
