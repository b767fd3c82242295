using System;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Model;
using brameRen.Properties;
using brameRen.Shell.ViewModels;
using Caliburn.Micro;
using LogoFX.Client.Bootstrapping.Adapters.SimpleContainer;
using Solid.Practices.IoC;
using Xunit;

namespace brameRen.Tests.App
{
    public class ModuleTests
    {
        // The registrations whose classes load without WPF (the others need PresentationFramework).
        [Theory]
        [InlineData(typeof(IUiServices), typeof(UiServices))]
        [InlineData(typeof(IEventAggregator), typeof(EventAggregator))]
        [InlineData(typeof(IProgressService), typeof(ProgressService))]
        [InlineData(typeof(IPopupContentSwitchService), typeof(PopupContentSwitchService))]
        [InlineData(typeof(ISelectionSynchService), typeof(SelectionSynchService))]
        [InlineData(typeof(ILayoutAgent), typeof(LayoutAgent))]
        [InlineData(typeof(IWindowResolutionProvider), typeof(WindowResolutionProvider))]
        [InlineData(typeof(IGpsDataModel), typeof(GpsDataModel))]
        [InlineData(typeof(IApplicationSettingsService), typeof(ApplicationSettingsService))]
        [InlineData(typeof(IDataService), typeof(DataService))]
        [InlineData(typeof(IProcessingService), typeof(ProcessingService))]
        [InlineData(typeof(IMainViewModel), typeof(MainViewModel))]
        public void ModuleRegistrationResolvesToOneInstance(Type service, Type implementation)
        {
            var container = new ExtendedSimpleContainerAdapter();
            container.RegisterInstance<IDependencyResolver>(container);
            new Module().RegisterModule(container);

            var instance = container.Resolve(service);

            Assert.IsType(implementation, instance);
            Assert.Same(instance, container.Resolve(service));
        }
    }
}
