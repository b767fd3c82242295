// Stand-in for the LogoFX bootstrapper extensions UseCommanding and UseViewModelCreatorService.
using System.Windows.Input;
using LogoFX.Client.Bootstrapping;
using Solid.Practices.IoC;

namespace LogoFX.Client.Mvvm.Commanding
{
    public static class CommandingBootstrapperExtensions
    {
        // Action commands also requery their condition when WPF suggests it (after user input).
        public static BootstrapperContainerBase<T> UseCommanding<T>(this BootstrapperContainerBase<T> bootstrapper)
            where T : class, IIocContainer
        {
            ActionCommandBase.GlobalRequery = handler => CommandManager.RequerySuggested += handler;
            return bootstrapper;
        }
    }
}

namespace LogoFX.Client.Mvvm.ViewModel.Services
{
    public static class ViewModelCreatorBootstrapperExtensions
    {
        // Registers IViewModelCreatorService, which builds registered and unregistered view models through the container.
        public static BootstrapperContainerBase<T> UseViewModelCreatorService<T>(this BootstrapperContainerBase<T> bootstrapper)
            where T : class, IIocContainer
        {
            bootstrapper.ContainerAdapter.RegisterInstance<IViewModelCreatorService>(
                new ViewModelCreatorService(bootstrapper.ContainerAdapter));
            return bootstrapper;
        }
    }
}
