/*
 * Defines an asynchronous message box: every overload returns a task of MessageBoxResult to await
 * or continue on, and the overloads differ in the captions, per-button actions and close or error
 * flags they take.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace brameRen.MessageBox
{
    public interface IbrameRenMessageBox
    {
        /// <summary>
        /// Captions default to Ok, Cancel, Yes and No; canBeClosed defaults to true and isError to
        /// false.
        /// </summary>
        Task<MessageBoxResult> Show(string title, string innerText, MessageBoxImage image, MessageBoxButton buttons, string okText = "Ok", string cancelText = "Cancel", string yesText = "Yes", string noText = "No", Action okAction = null, Action cancelAction = null, Action yesAction = null, Action noAction = null, bool canBeClosed = true, bool isError = false);
        /// <summary>
        /// A call with only title, text and buttons binds here, as C# prefers the overload that
        /// needs no default arguments.
        /// </summary>
        Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons);
        Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, bool canBeClosed, bool isError);
        Task<MessageBoxResult> Show(string title, string innerText, string cancelText, string yesText, string noText);
        Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, string okText = "Ok", string cancelText = "Cancel", string yesText = "Yes",
                string noText = "No");
        Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, Action okAction, Action cancelAction, Action yesAction, Action noAction);
        Task<MessageBoxResult> Show(string title, string innerText, MessageBoxButton buttons, string okText, string cancelText, string yesText, string noText,
                Action okAction, Action cancelAction, Action yesAction, Action noAction);

        Task<MessageBoxResult> ShowError(string title, string innerText);
    }
}
