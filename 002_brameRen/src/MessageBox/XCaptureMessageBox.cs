using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.MessageBox
{
    /// <summary>
    /// One button of a shown message: its text and the result it gives.
    /// </summary>
    public class MessageBoxButtonItem
    {
        public MessageBoxButtonItem(string text, ICommand command)
        {
            Text = text;
            Command = command;
        }

        public string Text { get; }
        public ICommand Command { get; }
    }

    /// <summary>
    /// A message waiting for its answer.
    /// </summary>
    public class MessageBoxItem
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public bool IsError { get; set; }
        public IList<MessageBoxButtonItem> Buttons { get; } = new List<MessageBoxButtonItem>();
        public ICommand CloseCommand { get; set; }
    }

    /// <summary>
    /// In-window message box that does not block: messages queue up and the shell shows the first;
    /// each Show task completes with the button pressed (None when closed without one).
    /// </summary>
    public class XCaptureMessageBox : PropertyChangedBase, IbrameRenMessageBox
    {
        public ObservableCollection<MessageBoxItem> Messages { get; } = new ObservableCollection<MessageBoxItem>();

        public MessageBoxItem Current => Messages.FirstOrDefault();

        public Task<MessageBoxResult> Show(string title, string innerText, MessageBoxImage image, MessageBoxButton buttons, string okText = "Ok",
            string cancelText = "Cancel", string yesText = "Yes", string noText = "No", Action okAction = null, Action cancelAction = null,
            Action yesAction = null, Action noAction = null, bool canBeClosed = true, bool isError = false)
        {
            var choices = new List<Tuple<string, MessageBoxResult, Action>>();
            if (buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel)
                choices.Add(Tuple.Create(okText, MessageBoxResult.OK, okAction));
            if (buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel)
            {
                choices.Add(Tuple.Create(yesText, MessageBoxResult.Yes, yesAction));
                choices.Add(Tuple.Create(noText, MessageBoxResult.No, noAction));
            }
            if (buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel)
                choices.Add(Tuple.Create(cancelText, MessageBoxResult.Cancel, cancelAction));
            return Enqueue(title, innerText, choices, canBeClosed, isError || image == MessageBoxImage.Error);
        }

        public Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons) =>
            Show(title, innerText, MessageBoxImage.None, buttons);

        public Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, bool canBeClosed, bool isError) =>
            Show(title, innerText, isError ? MessageBoxImage.Error : MessageBoxImage.None, buttons, canBeClosed: canBeClosed, isError: isError);

        // A button for each text given.
        public Task<MessageBoxResult> Show(string title, string innerText, string cancelText, string yesText, string noText) =>
            Enqueue(title, innerText, new[]
                {
                    Tuple.Create(yesText, MessageBoxResult.Yes, (Action)null),
                    Tuple.Create(noText, MessageBoxResult.No, (Action)null),
                    Tuple.Create(cancelText, MessageBoxResult.Cancel, (Action)null)
                }.Where(c => !string.IsNullOrEmpty(c.Item1)).ToList(), true, false);

        public Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, string okText = "Ok", string cancelText = "Cancel",
            string yesText = "Yes", string noText = "No") =>
            Show(title, innerText, MessageBoxImage.None, buttons, okText, cancelText, yesText, noText);

        public Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, Action okAction, Action cancelAction, Action yesAction,
            Action noAction) =>
            Show(title, innerText, MessageBoxImage.None, buttons, okAction: okAction, cancelAction: cancelAction, yesAction: yesAction, noAction: noAction);

        public Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, string okText, string cancelText, string yesText,
            string noText, Action okAction, Action cancelAction, Action yesAction, Action noAction) =>
            Show(title, innerText, MessageBoxImage.None, buttons, okText, cancelText, yesText, noText, okAction, cancelAction, yesAction, noAction);

        public Task<MessageBoxResult> ShowError(string title, string innerText) =>
            Show(title, innerText, MessageBoxImage.Error, MessageBoxButton.OK, isError: true);

        private Task<MessageBoxResult> Enqueue(string title, string text, IList<Tuple<string, MessageBoxResult, Action>> choices,
            bool canBeClosed, bool isError)
        {
            var completion = new TaskCompletionSource<MessageBoxResult>();
            var item = new MessageBoxItem { Title = title, Text = text, IsError = isError };
            void Answer(MessageBoxResult result, Action action)
            {
                if (!Messages.Remove(item)) return;
                NotifyOfPropertyChange(nameof(Current));
                action?.Invoke();
                completion.TrySetResult(result);
            }
            foreach (var choice in choices)
                item.Buttons.Add(new MessageBoxButtonItem(choice.Item1, new ActionCommand(() => Answer(choice.Item2, choice.Item3))));
            item.CloseCommand = ActionCommand.When(() => canBeClosed).Do(() => Answer(MessageBoxResult.None, null));
            Execute.OnUIThread(() =>
            {
                Messages.Add(item);
                NotifyOfPropertyChange(nameof(Current));
            });
            return completion.Task;
        }
    }
}
