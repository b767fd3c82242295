// Stand-in for Solid.Practices.Modularity: a module registers its dependencies into a container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Solid.Practices.Modularity
{
    public interface ICompositionModule<in TRegistrator>
    {
        void RegisterModule(TRegistrator dependencyRegistrator);
    }

    // Finds every concrete ICompositionModule<T> in the assemblies whose T accepts the registrator,
    // creates it (public or internal class) and lets it register.
    public static class CompositionModules
    {
        public static int RegisterAll(object registrator, IEnumerable<Assembly> assemblies)
        {
            var count = 0;
            foreach (var type in assemblies.Distinct().SelectMany(LoadableTypes)
                         .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                var contract = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType
                    && i.GetGenericTypeDefinition() == typeof(ICompositionModule<>)
                    && i.GetGenericArguments()[0].IsInstanceOfType(registrator));
                if (contract == null) continue;
                var module = Activator.CreateInstance(type, true);
                try { contract.GetMethod("RegisterModule").Invoke(module, new[] { registrator }); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                count++;
            }
            return count;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
