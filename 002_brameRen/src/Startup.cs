/*
 * Performs the startup and shutdown steps that AppBootstrapper calls in order: check preferences,
 * load stored preferences into the themes manager and system capture view model, and show a
 * splash. It then blocks one second and closes the splash once base startup returns. It also
 * handles unhandled exceptions by resetting one hardware acceleration setting when a matching COM
 * error is found, saving settings and appending a report to a log file. On exit it saves settings.
 */
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.MessageBox;
using brameRen.Properties;
using LogoFX.Client.Theming;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using brameRen.Common.Preferences;
using brameRen.Settings.ViewModels;
using System.Threading.Tasks;

namespace brameRen
{
    class Startup
    {
        private readonly IThemesManager _themesManager;
        private readonly ISystemCaptureViewModel _systemCaptureViewModel;
        private readonly IApplicationSettingsService _applicationSettingsService;
        private readonly IbrameRenMessageBox _brameRenMessageBox;
        private readonly Assembly _assembly;
        private Window _splashScreen;

        public Startup(
            IThemesManager themesManager
            , ISystemCaptureViewModel systemCaptureViewModel
            , IApplicationSettingsService applicationSettingsService
            , IbrameRenMessageBox brameRenMessageBox
            , Assembly assembly)
        {
            _themesManager = themesManager;
            _systemCaptureViewModel = systemCaptureViewModel;
            _applicationSettingsService = applicationSettingsService;
            _brameRenMessageBox = brameRenMessageBox;
            _assembly = assembly;
        }

        /// <summary>
        /// Each returned object is disposed as soon as its empty using block ends, the themes
        /// manager first, then the system capture view model.
        /// </summary>
        internal void LoadPreferences()
        {
            using (AppPreferences.SetPropertiesFromPrefes(_assembly, _themesManager))
            {
            }
            using (AppPreferences.SetPropertiesFromPrefes(_assembly, _systemCaptureViewModel))
            {
            }
        }

        internal void ShowSplashScreen()
        {
            _splashScreen = new SplashScreen();
            _splashScreen.Show();
        }

        /// <summary>
        /// Needs ShowSplashScreen first, or _splashScreen is null. The one-second wait blocks the
        /// calling thread, which during OnStartup is the UI thread.
        /// </summary>
        internal void WaitAndHideSplashScreen()
        {
            Task.Delay(1000).Wait();
            _splashScreen.Close();
        }

        internal bool IsAppPreferencesValid()
        {
            // VerifyPreferencesOrReset returns true only after it found and deleted a corrupt
            // config file, so false here means the preferences are usable.
            if (!_applicationSettingsService.VerifyPreferencesOrReset()) return true;

            System.Windows.MessageBox.Show("Your preferences file is corrupt or invalid. This can happen as a result of an application crash or if the computer was shut down before iX Capture closes down completely." + Environment.NewLine + Environment.NewLine +
                "All preferences have been reset to default values, and the application must be restarted.", "Corrupted Application Settings",
                MessageBoxButton.OK, MessageBoxImage.Hand);

            return false;
        }

        internal void HandleException(Exception e)
        {
            try
            {
                if (_applicationSettingsService != null)
                {
                    // Walks the InnerException chain; after the loop e holds the innermost
                    // exception, which is the one logged below. For example, a wrapper around a
                    // COMException with that HResult resets the hardware acceleration flag, and e
                    // then becomes the COMException.
                    for (var currentException = e; currentException != null; currentException = currentException.InnerException)
                    {
                        e = currentException;
                        if (currentException is COMException && currentException.HResult == unchecked((int)0x88980406))
                        {
                            _applicationSettingsService.ResetHwAcceleration();
                        }
                    }
                    // Saving here keeps the reset flag, and any other pending setting changes,
                    // before the application ends.
                    _applicationSettingsService.Save();
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Appends, so reports from earlier runs stay in the file; an exception while
                // opening or writing it is caught so the handler itself does not throw.
                using (var writer = File.AppendText(Path.Combine(CaptureCoreSettings.ApplicationLogsFolder, "UnhandledExceptionLog.txt")))
                {
                    writer.WriteLine();
                    writer.WriteLine("***********************************   {0}   *****************************************", DateTime.Now.ToString("G"));
                    writer.WriteLine("Application will be terminated because of unhandled exception:");
                    Func<Exception, bool> methodInvoker = exception =>
                    {
                        writer.WriteLine("Type: " + exception.GetType());
                        writer.WriteLine("Message: " + exception.Message);
                        writer.WriteLine("Stack trace:");
                        writer.WriteLine(exception.StackTrace);
                        return true;
                    };
                    methodInvoker(e);
                    if (e is AggregateException aggregateException)
                    {
                        writer.WriteLine("-----Inner Exception:");
                        // Handle passes each inner exception to methodInvoker, which returns true,
                        // so none is rethrown.
                        aggregateException.Handle(methodInvoker);
                    }
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
            }
        }

        internal void Exit()
        {
            // Persists settings changed during the session; AppBootstrapper calls this after the
            // base exit handling.
            _applicationSettingsService?.Save();
        }
    }
}
