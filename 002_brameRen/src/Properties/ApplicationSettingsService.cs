using brameRen.Client.Common.UIServices;
using brameRen.Client.Common.Models;
using System.IO;
using Settings = brameRen.Properties.Settings;

namespace brameRen.Properties
{
    public class ApplicationSettingsService : IApplicationSettingsService
    {
        /// <summary>
        /// Returns true only when a corrupt user config was found and deleted. It returns false if
        /// the config opens, or if the error names no existing file. Other exception types are not
        /// caught.
        /// </summary>
        public bool VerifyPreferencesOrReset()
        {
            var result = false;
            try
            {
                // Open the configuration file using the ConfigurationUserLevel of PerUserRoamingAndLocal.
                System.Configuration.ConfigurationManager.OpenExeConfiguration(
                    System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                // The file name may sit on the exception itself or on an inner
                // ConfigurationErrorsException.
                string filename = string.Empty;

                // Get the filename that contain invalid or corrupted preferences.
                if (!string.IsNullOrEmpty(ex.Filename))
                {
                    filename = ex.Filename;
                }
                else if (ex.InnerException is System.Configuration.ConfigurationErrorsException ceex && !string.IsNullOrEmpty(ceex.Filename))
                {
                    filename = ceex.Filename;
                }

                // Restore default settings if filename is valid.
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    // Instantiate a FileInfo object for the config.
                    var fileInfo = new FileInfo(filename);

                    // Open a file system watcher to wait for the delete event.
                    var watcher = new FileSystemWatcher(fileInfo.Directory.FullName, fileInfo.Name);

                    // Delete; next time the application is opened and a settings object is
                    // create, the config will be not be found and will create a new one.
                    File.Delete(fileInfo.FullName);

                    result = true;

                    // The file can go between the check and the wait, whose Deleted event is then
                    // missed, so the wait is bounded.
                    if (File.Exists(fileInfo.FullName))
                    {
                        watcher.WaitForChanged(WatcherChangeTypes.Deleted, 5000);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Persists the user-scoped settings to the user config file.
        /// </summary>
        public void Save()
        {
            Settings.Default.Save();
        }

        /// <summary>
        /// Stores the string "False" under this key in the System container. It is only persisted
        /// on a later Save, which HandleException does right after.
        /// </summary>
        public void ResetHwAcceleration()
        {
            Settings.Default.System["brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.IsOpenCLEnabled"] = false.ToString();
        }
    }
}
