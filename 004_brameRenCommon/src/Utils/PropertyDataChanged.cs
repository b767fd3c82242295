using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace brameRen.Common.Utils
{
    public delegate void PropertyDataChangedEventHandler<T>(object sender, PropertyDataChangedEventArgs<T> e);

    /// <summary>
    /// A property change that carries the old and the new value.
    /// </summary>
    public class PropertyDataChangedEventArgs<T> : PropertyChangedEventArgs
    {
        public PropertyDataChangedEventArgs(string propertyName, T oldValue, T newValue) : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }
        public T NewValue { get; }
    }

    /// <summary>
    /// Base for objects raising both PropertyChanged and the typed PropertyDataChanged.
    /// </summary>
    public class NotifyPropertyDataChangedImpl<T> : INotifyPropertyDataChanged<T>
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyDataChangedEventHandler<T> PropertyDataChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyDataChanged with both values, then PropertyChanged.
        /// </summary>
        protected virtual void OnPropertyDataChanged(T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            PropertyDataChanged?.Invoke(this, new PropertyDataChangedEventArgs<T>(propertyName, oldValue, newValue));
            OnPropertyChanged(propertyName);
        }
    }
}
