// Stand-in for LogoFX.Client.Mvvm.ViewModel.Services: creates view models through the container,
// registered or not (unregistered classes are built with their constructor dependencies resolved).
using System;
using Solid.Practices.IoC;

namespace LogoFX.Client.Mvvm.ViewModel.Services
{
    public interface IViewModelCreatorService
    {
        T CreateViewModel<T>();
    }

    public class ViewModelCreatorService : IViewModelCreatorService
    {
        private readonly IDependencyResolver _resolver;

        public ViewModelCreatorService(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        public T CreateViewModel<T>() =>
            (T)(_resolver.Resolve(typeof(T)) ?? throw new InvalidOperationException($"No view model can be made for {typeof(T)}"));
    }
}
