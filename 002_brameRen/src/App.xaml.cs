/*
 * Starts the WPF application as a single instance: Main lets only the first process build App,
 * whose constructor configures and initializes the LogoFX bootstrapper before the XAML is loaded
 * and the message loop runs.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using brameRen.Camera.ViewModels;
using brameRen.Capture.ViewModels;
using brameRen.ControlPanel.ViewModels;
using brameRen.Processing.ViewModels;
using brameRen.Settings.ViewModels;
using LogoFX.Client.Bootstrapping;
using LogoFX.Client.Bootstrapping.Adapters.SimpleContainer;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Services;

namespace brameRen
{
    /// <summary>
    /// Interaction logic for App
    /// </summary>
    public partial class App : ISingleInstanceApp
    {
        /// <summary>
        /// Key handed to SingleInstance&lt;App&gt;; processes that pass the same key compete for
        /// the same first-instance slot.
        /// </summary>
        private const string Unique = "{A3E7A21D-A755-47A0-9FBC-B032E901A869}";

        public App()
        {
            new AppBootstrapper()
                .UseResolver<ExtendedSimpleContainerAdapter>()
                .UseCommanding()
                .UseViewModelCreatorService().Initialize();
        }

        [System.STAThreadAttribute()]
        public static void Main()
        {
            // A later process gets false here and returns without creating App or any window.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// Arguments passed in through ISingleInstanceApp are ignored, and true is returned.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            return true;
        }
    }
}
