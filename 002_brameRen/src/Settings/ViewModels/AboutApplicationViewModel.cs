/*
 * Backs the About screen: it lazily builds a version-info view model, opens the license view
 * through the popup content switch service, and exports the application logs as a ZIP archive. The
 * export command shows a save dialog over the main window, then ExportLogsAsync copies the folder
 * that holds the log file into a temporary directory, replaces any existing target file and zips
 * the copy on a background task. Failures are logged and reported in an error message box, and the
 * temporary copy is deleted afterwards whether or not the zip succeeded.
 */
using brameRen.Common.Core;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Helpers;
using brameRen.Common.Utils;
using brameRen.License;
using brameRen.MessageBox;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Contracts;
using Microsoft.WindowsAPICodePack.Dialogs;
using GARTARO.C1.Framework;

namespace brameRen.Settings.ViewModels
{
    public class AboutApplicationViewModel : Screen, IAboutApplicationViewModel
    {
        #region Fields

        private readonly IPopupContentSwitchService _popupContentSwitchService;
        private readonly IAppCore _appCore;
        
        private IObjectViewModel _appVersionInfo;
        private ICommand _showLicenseDetailsCommand;
        private ICommand _exportLogsCommand;

        #endregion Fields

        #region Constructor
        /// <summary>
        ///     Initializes a new instance of the <see cref="AboutApplicationViewModel" /> class.
        /// </summary>
        public AboutApplicationViewModel(IAppCore appCore)
        {
            _appCore = appCore;
            // Resolved from UIServicesContext.Current at construction, so that context must be set
            // up before this view model is created.
            _popupContentSwitchService = UIServicesContext.Current.GetService<IPopupContentSwitchService>();
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        ///     Gets the application version information.
        /// </summary>
        /// <value>
        ///     The application version information.
        /// </value>
        public IObjectViewModel AppVersionInfo
        {
            get
            {
                // Created on the first read and cached, so every later read returns the same
                // instance.
                return _appVersionInfo ??
                       (_appVersionInfo = new SystemAboutViewModel(new VersionInfo(brameRen.Common.Helpers.AppVersionInfo.Instance)));
            }
        }

        public override string DisplayName => "ABOUT";

        public ICommand ShowLicenseDetailsCommand
        {
            get
            {
                return _showLicenseDetailsCommand ??
                       (_showLicenseDetailsCommand =
                           new ActionCommand(
                               () =>
                               {
                                   // The license view gets the same popup service, so it can
                                   // switch the popup content itself.
                                   _popupContentSwitchService.ShowContent(new LicenseViewModel(_popupContentSwitchService), true);
                               }));
            }
        }

        public ICommand ExportLogsCommand
        {
            get { return _exportLogsCommand ?? (_exportLogsCommand = ActionCommand.Do(async () =>
            {
                CommonSaveFileDialog dialog = new CommonSaveFileDialog
                {
                    OverwritePrompt = true,
                    EnsurePathExists = true
                };
                dialog.Filters.Add(new CommonFileDialogFilter("ZIP Files (*.zip)", "*.zip"));
                dialog.Title = "Export Logs as";

                // Cancelling or closing the dialog returns here and nothing is exported.
                if (dialog.ShowDialog(Application.Current.MainWindow) != CommonFileDialogResult.Ok)
                {
                    return;
                }

                await ExportLogsAsync(dialog.FileName);
            })); }
        }

        /// <summary>
        /// Zips a copy of the log folder into the file (".zip" added when missing).
        /// </summary>
        internal async Task ExportLogsAsync(string fileName)
        {
            var zipPath = fileName;
            // The test is case-insensitive, so "logs.ZIP" is kept as it is, "logs" becomes
            // "logs.zip" and "logs.txt" becomes "logs.txt.zip".
            if(".zip" != Path.GetExtension(zipPath)?.ToLower())
            {
                zipPath += ".zip";
            }

            // The whole folder containing the log file is exported, not only that one file.
            var directoryPath = Path.GetDirectoryName(_appCore.LogFilePath);
            var tempDirectory = DirectoryExtensions.CreateTemporaryDirectory();
            try
            {
                await DirectoryExtensions.CopyDirectoryAsync(directoryPath, tempDirectory);
                // ZipFile.CreateFromDirectory throws if the destination already exists, so the old
                // file is removed first; the dialog's OverwritePrompt has already asked the user.
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

                await Task.Factory.StartNew(() =>
                {
                    // Runs on a thread-pool task so compression does not block the UI thread;
                    // false keeps the temporary folder's own name out of the archive, so the
                    // copied files sit at its root.
                    ZipFile.CreateFromDirectory(tempDirectory, zipPath, CompressionLevel.Optimal, false);
                });
            }
            catch (Exception e)
            {
                // Catches failures from the copy, the delete and the zip alike; nothing is
                // rethrown, so the command always completes normally.
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Application, e, "Failed to compress application logs. Exception:");
                await ShowExportErrorAsync(e);
            }
            finally
            {
                if (Directory.Exists(tempDirectory))
                {
                    // Recursive delete of the temporary copy, which runs after both success and
                    // failure.
                    Directory.Delete(tempDirectory, true);
                }
            }
        }

        // Apart from ExportLogsAsync, so the export loads without the message box's WPF types.
        private static async Task ShowExportErrorAsync(Exception e)
        {
            // The message box service is resolved only when an error has to be shown.
            await UIServicesContext.Current.GetService<IbrameRenMessageBox>().ShowError("Export Log Error", $"An error occured during application logs export.{Environment.NewLine}Error message: '{e.Message}'");
        }

        #endregion Properties
    }
}
