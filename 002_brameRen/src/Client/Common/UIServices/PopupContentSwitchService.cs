using System;
using System.ComponentModel;
using Caliburn.Micro;

namespace brameRen.Client.Common.UIServices
{
    /// <summary>
    /// Shows one view model at a time in the shell's popup area.
    /// </summary>
    public interface IPopupContentSwitchService : INotifyPropertyChanged
    {
        /// <summary>
        /// The content shown, null when no popup is open.
        /// </summary>
        object Content { get; }

        bool ShowCloseButton { get; }

        /// <summary>
        /// Replaces any open popup. showCloseButton adds the popup's own close button.
        /// </summary>
        void ShowContent(object content, bool showCloseButton = false);

        void Close();

        /// <summary>
        /// Raised when the shown content goes, by Close or by the content closing itself.
        /// </summary>
        event EventHandler ContentClosing;
    }

    public class PopupContentSwitchService : PropertyChangedBase, IPopupContentSwitchService
    {
        private object _content;
        private bool _showCloseButton;

        public event EventHandler ContentClosing;

        public object Content
        {
            get => _content;
            private set => Set(ref _content, value);
        }

        public bool ShowCloseButton
        {
            get => _showCloseButton;
            private set => Set(ref _showCloseButton, value);
        }

        public void ShowContent(object content, bool showCloseButton = false)
        {
            Close();
            ShowCloseButton = showCloseButton;
            Content = content;
            if (content is IDeactivate deactivate) deactivate.Deactivated += OnContentDeactivated;
            ScreenExtensions.TryActivateAsync(content);
        }

        public void Close()
        {
            var content = _content;
            if (content == null) return;
            if (content is IDeactivate deactivate) deactivate.Deactivated -= OnContentDeactivated;
            Content = null;
            ScreenExtensions.TryDeactivateAsync(content, true);
            ContentClosing?.Invoke(this, EventArgs.Empty);
        }

        // Content that closes itself (TryDeactivate(true)) dismisses the popup.
        private System.Threading.Tasks.Task OnContentDeactivated(object sender, DeactivationEventArgs e)
        {
            if (e.WasClosed && ReferenceEquals(sender, _content)) Close();
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
