// Stand-in for Solid.Practices.IoC: the container contracts the composition module registers through.
using System;

namespace Solid.Practices.IoC
{
    public interface IDependencyRegistrator
    {
        void AddInstance(Type service, object instance);
        void AddSingleton(Type service, Type implementation);
        void AddTransient(Type service, Type implementation);
    }

    public interface IDependencyResolver
    {
        object Resolve(Type service);
    }

    public interface IIocContainer : IDependencyRegistrator, IDependencyResolver
    {
    }

    // Chainable generic registration forms over the three registrator calls.
    public static class DependencyRegistratorExtensions
    {
        public static IDependencyRegistrator RegisterInstance<TService>(this IDependencyRegistrator r, TService instance)
        {
            r.AddInstance(typeof(TService), instance);
            return r;
        }

        public static IDependencyRegistrator AddSingleton<TService, TImplementation>(this IDependencyRegistrator r)
            where TImplementation : TService
        {
            r.AddSingleton(typeof(TService), typeof(TImplementation));
            return r;
        }

        public static IDependencyRegistrator AddSingleton<TService>(this IDependencyRegistrator r) where TService : class
        {
            r.AddSingleton(typeof(TService), typeof(TService));
            return r;
        }

        public static IDependencyRegistrator AddTransient<TService, TImplementation>(this IDependencyRegistrator r)
            where TImplementation : TService
        {
            r.AddTransient(typeof(TService), typeof(TImplementation));
            return r;
        }

        public static IDependencyRegistrator AddTransient<TService>(this IDependencyRegistrator r) where TService : class
        {
            r.AddTransient(typeof(TService), typeof(TService));
            return r;
        }

        public static T Resolve<T>(this IDependencyResolver resolver) => (T)resolver.Resolve(typeof(T));
    }
}
