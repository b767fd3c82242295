using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Exposes one property of a storage object as Value and raises PropertyChanged("Value") when
    /// the storage reports a change of that property. Derived classes give Getter and Setter.
    /// </summary>
    public abstract class PropertyProxy<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected PropertyProxy(object storage, string propName)
        {
            // Only the first part of a dotted name is observed on the storage.
            var observed = propName?.Split('.')[0];
            if (storage is INotifyPropertyChanged notifier)
            {
                WeakEventHandler.PropertyChanged(notifier, this, (s, proxy, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == observed)
                        proxy.OnPropertyChanged(nameof(Value));
                });
            }
        }

        protected abstract Func<T> Getter { get; }

        protected abstract Action<T> Setter { get; }

        public T Value
        {
            get { return Getter == null ? default(T) : Getter(); }
            set
            {
                if (Setter == null) throw new InvalidOperationException("The proxied property is read-only.");
                Setter(value);
            }
        }

        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public static class PropertyProxy
    {
        /// <summary>
        /// Two-way proxy of the property named by the expression (writes go back when it has a setter).
        /// </summary>
        public static PropertyProxy<TValue> Create<TStorage, TValue>(TStorage storage, Expression<Func<TStorage, TValue>> property) where TStorage : class
        {
            return Create(storage, property, v => v, v => v);
        }

        /// <summary>
        /// Proxy converting the storage value on read and, when convertBack is given, on write.
        /// </summary>
        public static PropertyProxy<TResult> Create<TStorage, TValue, TResult>(TStorage storage, Expression<Func<TStorage, TValue>> property,
            Func<TValue, TResult> convert, Func<TResult, TValue> convertBack = null) where TStorage : class
        {
            var member = (property.Body as MemberExpression)?.Member as PropertyInfo;
            var getter = property.Compile();
            Action<TResult> setter = null;
            if (convertBack != null && member != null && member.GetSetMethod() != null)
                setter = v => member.SetValue(storage, convertBack(v));
            // The proxy holds the storage; the storage holds the proxy only weakly.
            return new DelegateProxy<TResult>(storage, member?.Name, () => storage == null ? default(TResult) : convert(getter(storage)), setter);
        }

        /// <summary>
        /// A proxy holding its own value.
        /// </summary>
        public static PropertyProxy<T> Create<T>(T value)
        {
            var holder = new ValueHolder<T> { Value = value };
            return new DelegateProxy<T>(holder, nameof(holder.Value), () => holder.Value, v => holder.Value = v);
        }

        private sealed class DelegateProxy<T> : PropertyProxy<T>
        {
            public DelegateProxy(object storage, string propName, Func<T> getter, Action<T> setter) : base(storage, propName)
            {
                Getter = getter;
                Setter = setter;
            }

            protected override Func<T> Getter { get; }

            protected override Action<T> Setter { get; }
        }

        private sealed class ValueHolder<T> : INotifyPropertyChanged
        {
            private T _value;
            public event PropertyChangedEventHandler PropertyChanged;

            public T Value
            {
                get { return _value; }
                set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
            }
        }
    }
}
