using Solid.Practices.IoC;

namespace brameRen.Client.Common.UIServices
{
    /// <summary>
    /// Services of the running application, looked up by type.
    /// </summary>
    public interface IUiServices
    {
        /// <summary>
        /// Null when nothing is registered for T.
        /// </summary>
        T GetService<T>();
    }

    /// <summary>
    /// Looks services up in the application's container.
    /// </summary>
    public class UiServices : IUiServices
    {
        private readonly IDependencyResolver _resolver;

        public UiServices(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        public T GetService<T>() => (T)_resolver.Resolve(typeof(T));
    }

    /// <summary>
    /// The services of the running application; set at start before any view model is resolved.
    /// </summary>
    public static class UIServicesContext
    {
        public static IUiServices Current { get; set; }
    }
}
