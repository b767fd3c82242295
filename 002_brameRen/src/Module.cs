/*
 * Registers the services, view models and helpers the application resolves with the dependency
 * container. A ThemesManager and the loaded brameRen assembly are registered as ready-made
 * instances, and the rest are mapped from interface or class to implementation. All of them are
 * singletons except IGpsDataViewModel and OnlineCaptureViewModel, which are transient.
 * AppBootstrapper later resolves IUiServices and Startup from this container. Startup's
 * constructor takes the ThemesManager, ISystemCaptureViewModel, settings service, message box and
 * Assembly registered here.
 */
using System;
using System.Reflection;
using Caliburn.Micro;
using brameRen.Capture.ViewModels;
using brameRen.Camera.ViewModels;
using brameRen.Common;
using brameRen.Common.Contracts;
using brameRen.Common.Core;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Common.Model;
using brameRen.ControlPanel.ViewModels;
using brameRen.Client.Common.Models;
using brameRen.MessageBox;
using brameRen.Processing.ViewModels;
using brameRen.Properties;
using brameRen.Settings.ViewModels;
using brameRen.Shell.ViewModels;
using brameRen.Client.Common.UIServices;
using LogoFX.Client.Theming;
using Solid.Practices.IoC;
using Solid.Practices.Modularity;

namespace brameRen
{
    class Module : ICompositionModule<IDependencyRegistrator>
    {
        public void RegisterModule(IDependencyRegistrator dependencyRegistrator)
        {
            var themesManager = new ThemesManager();
            // Adds brameRen.Client.Shared.dll to the assemblies this manager works with, before
            // the manager is registered.
            themesManager.AddDirectAssembly("brameRen.Client.Shared.dll");
            dependencyRegistrator
                .RegisterInstance<IThemesManager>(themesManager);

            // Value is read on the next line, so the assembly is loaded during registration rather
            // than on first use; Startup receives this instance as its Assembly argument.
            var assembly = new Lazy<Assembly>(() => Assembly.Load("brameRen"));
            dependencyRegistrator.RegisterInstance(assembly.Value);
            // Singletons hand every consumer the same instance, so state held by, for example,
            // IMainViewModel or the event aggregator is shared across the app, while the two
            // AddTransient entries give a new view model on each resolve. IProcessingService is
            // written with its full namespace to pick the one from
            // brameRen.Client.Common.UIServices.
            dependencyRegistrator
                .AddSingleton<IUiServices, UiServices>()
                .AddSingleton<IWindowManager, WindowManager>()
                .AddSingleton<IEventAggregator, EventAggregator>()
                .AddSingleton<IProgressService, ProgressService>()
                .AddSingleton<IPopupContentSwitchService, PopupContentSwitchService>()
                .AddSingleton<ISelectionSynchService, SelectionSynchService>()
                .AddSingleton<brameRen.Client.Common.UIServices.IProcessingService, ProcessingService>()
                .AddSingleton<ILayoutAgent, LayoutAgent>()
                .AddSingleton<IWindowResolutionProvider, WindowResolutionProvider>()
                .AddSingleton<IAppCore, AppCore>()
                .AddSingleton<IbrameRenMessageBox, XCaptureMessageBox>()
                .AddSingleton<ShellViewModel>()
                .AddSingleton<IMainViewModel, MainViewModel>()
                .AddSingleton<IGpsDataModel, GpsDataModel>()
                .AddTransient<IGpsDataViewModel, GpsDataViewModel>()
                .AddSingleton<CameraListViewModel>()
                .AddSingleton<ICaptureViewModel, CaptureViewModel>()
                .AddSingleton<IControlPanelViewModel, ControlPanelViewModel>()
                .AddSingleton<ISettingsViewModel, SettingsViewModel>()
                .AddSingleton<IProcessingViewModel, ProcessingViewModel>()
                .AddSingleton<IProcessingDataViewModel, ProcessingDataViewModel>()
                .AddSingleton<ISystemAboutViewModel, SystemAboutViewModel>()
                .AddSingleton<SystemPreferencesViewModel>()
                .AddSingleton<ISystemCaptureViewModel, SystemCaptureViewModel>()
                .AddSingleton<IProcessingPreferencesViewModel, ProcessingPreferencesViewModel>()
                .AddSingleton<IProcessingStatusViewModel, ProcessingStatusViewModel>()
                .AddTransient<brameRen.Capture.ViewModels.OnlineCaptureViewModel>()
                .AddSingleton<CaptureDataViewModel>()
                .AddSingleton<IAboutApplicationViewModel, AboutApplicationViewModel>()
                .AddSingleton<IApplicationSettingsService, ApplicationSettingsService>()
                .AddSingleton<IDataModelsFactory, DataModelsFactoryFactory>()
                .AddSingleton<Startup>()
                .AddSingleton<IDataService, DataService>()
                .AddSingleton<IiXFlightService, IxFlightService>();
        }
    }
}
