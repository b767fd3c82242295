// Stand-in for Caliburn.Micro's WPF window manager: shows a view model in a Window whose content is the
// view model (its view comes from an implicit DataTemplate), activating it and closing it with the window.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        private static readonly List<Window> Shown = new List<Window>();

        // settings: window property name -> value. The first window shown while no managed window is open becomes the main window.
        public async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = new Window { Content = rootModel, DataContext = rootModel };
            if (rootModel is IHaveDisplayName) window.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)));
            if (settings != null)
                foreach (var setting in settings) window.GetType().GetProperty(setting.Key)?.SetValue(window, setting.Value);
            (rootModel as IViewAware)?.AttachView(window, context);

            var closeApproved = false;
            window.Closing += async (s, e) =>
            {
                if (closeApproved || !(rootModel is IGuardClose guard)) return;
                e.Cancel = true;
                if (!await guard.CanCloseAsync()) return;
                closeApproved = true;
                window.Close();
            };
            window.Closed += async (s, e) =>
            {
                Shown.Remove(window);
                await ScreenExtensions.TryDeactivateAsync(rootModel, true);
            };

            await ScreenExtensions.TryActivateAsync(rootModel);
            var app = Application.Current;
            if (app != null && Shown.Count == 0) app.MainWindow = window;
            Shown.Add(window);
            window.Show();
        }
    }
}
