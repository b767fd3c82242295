// Stand-in for LogoFX's ExtendedSimpleContainerAdapter: the Solid.Practices container contracts over
// Caliburn's SimpleContainer. Constructors get their dependencies resolved; a class that is not
// registered is still built when asked for.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Solid.Practices.IoC;
using CmContainer = Caliburn.Micro.SimpleContainer;

namespace LogoFX.Client.Bootstrapping.Adapters.SimpleContainer
{
    public class ExtendedSimpleContainerAdapter : IIocContainer
    {
        private readonly CmContainer _container = new CmContainer();

        public void AddInstance(Type service, object instance) => _container.RegisterInstance(service, null, instance);

        public void AddSingleton(Type service, Type implementation)
        {
            object instance = null;
            var sync = new object();
            _container.RegisterHandler(service, null, c =>
            {
                lock (sync) return instance ?? (instance = Build(implementation));
            });
        }

        public void AddTransient(Type service, Type implementation) =>
            _container.RegisterHandler(service, null, c => Build(implementation));

        public object Resolve(Type service)
        {
            if (_container.HasHandler(service, null)) return _container.GetInstance(service, null);
            return service.IsClass && !service.IsAbstract && service != typeof(string) && !typeof(Delegate).IsAssignableFrom(service)
                ? Build(service)
                : null;
        }

        private object Build(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                              ?? throw new InvalidOperationException($"{type} has no public constructor");
            var args = constructor.GetParameters()
                .Select(p => Resolve(p.ParameterType) ?? (p.HasDefaultValue ? p.DefaultValue : null))
                .ToArray();
            try { return constructor.Invoke(args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }
}
