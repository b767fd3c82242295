/*
 * Drives application startup and shutdown around the LogoFX bootstrapper. OnStartup checks and
 * loads preferences and keeps a splash screen up while the base startup runs. Unhandled dispatcher
 * exceptions go to Startup before the base handling, and on exit settings are saved after the base
 * shutdown.
 */
using Caliburn.Micro;
using LogoFX.Client.Bootstrapping;
using LogoFX.Client.Bootstrapping.Adapters.SimpleContainer;
using System;
using System.Windows;
using brameRen.Shell.ViewModels;
using brameRen.Client.Common.UIServices;
using System.Windows.Threading;

namespace brameRen
{
    internal class AppBootstrapper : BootstrapperContainerBase<ExtendedSimpleContainerAdapter>.WithRootObject<ShellViewModel>
    {
        public AppBootstrapper() : base(new ExtendedSimpleContainerAdapter())
        {
        }

        protected override void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // _startup is still null if the exception occurs before OnStartup resolves it, so the
            // handler is skipped then.
            _startup?.HandleException(e.Exception);
            base.OnUnhandledException(sender, e);
        }

        private Startup _startup;

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // View models look their services up here, so it is set before anything is resolved.
            UIServicesContext.Current = IoC.Get<IUiServices>();
            _startup = IoC.Get<Startup>();

            if (!_startup.IsAppPreferencesValid())
            {
                // Exit code 1 ends the process before the base startup runs; the preferences were
                // already reset and the user told to restart.
                Environment.Exit(1);
            }

            _startup.LoadPreferences();

            _startup.ShowSplashScreen();

            base.OnStartup(sender, e);

            _startup.WaitAndHideSplashScreen();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            base.OnExit(sender, e);
            _startup?.Exit();
        }
    }
}
