// Stand-in for LogoFX.Client.Bootstrapping: builds the container from the composition modules, runs the
// WPF application's startup, exit and unhandled-exception events through overridable handlers, and shows
// the root view model in a window.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Solid.Practices.IoC;
using Solid.Practices.Modularity;

namespace LogoFX.Client.Bootstrapping
{
    public class BootstrapperContainerBase<TContainerAdapter> where TContainerAdapter : class, IIocContainer
    {
        protected BootstrapperContainerBase(TContainerAdapter containerAdapter)
        {
            ContainerAdapter = containerAdapter ?? throw new ArgumentNullException(nameof(containerAdapter));
        }

        public TContainerAdapter ContainerAdapter { get; }

        // Caliburn's IoC (IoC.Get) resolves through the container adapter.
        public BootstrapperContainerBase<TContainerAdapter> UseResolver<TResolver>() where TResolver : IDependencyResolver
        {
            if (!(ContainerAdapter is TResolver))
                throw new InvalidOperationException($"{typeof(TContainerAdapter)} is not a {typeof(TResolver)}");
            IoC.GetInstance = (service, key) => ContainerAdapter.Resolve(service);
            IoC.GetAllInstances = service => new[] { ContainerAdapter.Resolve(service) }.Where(i => i != null);
            IoC.BuildUp = instance => { };
            return this;
        }

        // Sets the WPF platform provider, registers every composition module of the application's assemblies
        // and hooks the application's events. Called from the Application's constructor.
        public void Initialize()
        {
            var app = Application.Current ?? throw new InvalidOperationException("No WPF Application to bootstrap");
            PlatformProvider.Current = new WpfPlatformProvider();
            ContainerAdapter.RegisterInstance<IDependencyResolver>(ContainerAdapter);
            CompositionModules.RegisterAll(ContainerAdapter,
                new[] { GetType().Assembly, Assembly.GetEntryAssembly() }.Where(a => a != null));
            app.Startup += (s, e) => OnStartup(s, e);
            app.Exit += (s, e) => OnExit(s, e);
            app.DispatcherUnhandledException += (s, e) => OnUnhandledException(s, e);
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        // Resolves TRootObject at startup and shows it as the main window.
        public class WithRootObject<TRootObject> : BootstrapperContainerBase<TContainerAdapter> where TRootObject : class
        {
            protected WithRootObject(TContainerAdapter containerAdapter) : base(containerAdapter)
            {
            }

            protected override void OnStartup(object sender, StartupEventArgs e)
            {
                base.OnStartup(sender, e);
                var root = ContainerAdapter.Resolve<TRootObject>()
                           ?? throw new InvalidOperationException($"The root object {typeof(TRootObject)} cannot be resolved");
                new WindowManager().ShowWindowAsync(root);
            }
        }
    }
}
