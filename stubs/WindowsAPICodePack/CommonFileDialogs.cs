// Stand-in for the Windows API Code Pack common file dialogs: open (file or folder) and save dialogs
// shown through the Microsoft.Win32 file dialogs and the WinForms folder browser.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            Extensions = (extensionList ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Trim().TrimStart('*', '.')).Where(e => e.Length > 0).ToArray();
        }

        public string DisplayName { get; }

        internal string[] Extensions { get; }

        // "Name|*.a;*.b" as the Win32 dialogs take it.
        internal string ToWin32Filter() =>
            $"{DisplayName}|{(Extensions.Length == 0 ? "*.*" : string.Join(";", Extensions.Select(e => "*." + e)))}";
    }

    public abstract class CommonFileDialog
    {
        public string Title { get; set; }
        public string FileName { get; protected set; }
        public string InitialDirectory { get; set; }
        public bool RestoreDirectory { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool EnsureValidNames { get; set; }
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();

        public CommonFileDialogResult ShowDialog(Window ownerWindow) => Show(ownerWindow) ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;

        protected abstract bool Show(Window owner);

        // Shows a Win32 file dialog set up from this one and takes its file name on OK.
        protected bool ShowFileDialog(Win32.FileDialog dialog, Window owner)
        {
            dialog.Title = Title;
            dialog.InitialDirectory = InitialDirectory;
            dialog.RestoreDirectory = RestoreDirectory;
            dialog.CheckPathExists = EnsurePathExists;
            dialog.ValidateNames = EnsureValidNames;
            dialog.Filter = string.Join("|", Filters.Select(f => f.ToWin32Filter()));
            dialog.DefaultExt = Filters.SelectMany(f => f.Extensions).FirstOrDefault() ?? "";
            var ok = (owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog()) == true;
            if (ok) FileName = dialog.FileName;
            return ok;
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }

        protected override bool Show(Window owner)
        {
            if (!IsFolderPicker)
                return ShowFileDialog(new Win32.OpenFileDialog { CheckFileExists = EnsurePathExists }, owner);
            using (var dialog = new Forms.FolderBrowserDialog { Description = Title ?? "", SelectedPath = InitialDirectory ?? "" })
            {
                var result = owner != null ? dialog.ShowDialog(new Owner(new WindowInteropHelper(owner).Handle)) : dialog.ShowDialog();
                if (result != Forms.DialogResult.OK) return false;
                FileName = dialog.SelectedPath;
                return true;
            }
        }

        private sealed class Owner : Forms.IWin32Window
        {
            public Owner(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; }
        }
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        public bool OverwritePrompt { get; set; }

        protected override bool Show(Window owner) =>
            ShowFileDialog(new Win32.SaveFileDialog { OverwritePrompt = OverwritePrompt }, owner);
    }
}
