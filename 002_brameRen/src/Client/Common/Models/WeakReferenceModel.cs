using System.ComponentModel;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// A model that does not keep its target alive.
    /// </summary>
    public interface IWeakReferenceModel<out T> where T : class
    {
        /// <summary>
        /// Null once the target has been collected.
        /// </summary>
        T Target { get; }
    }

    public class WeakReferenceModel<T> : IWeakReferenceModel<T>, INotifyPropertyChanged where T : class
    {
        private readonly LogoFX.Core.WeakReference<T> _target;

        public WeakReferenceModel(T target)
        {
            _target = LogoFX.Core.WeakReference<T>.Create(target);
        }

        public T Target => _target.Target;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyOfPropertyChange(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
