// Stand-in for LogoFX.Client.Mvvm.Core's BindNotifier: calls back (new, old) when a named property changes.
// Listeners are kept per source and property; several on one property live side by side.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using LogoFX.Client.Mvvm.Commanding;

namespace LogoFX.Client.Mvvm.Core
{
    public static class BindNotifier
    {
        private sealed class Listener
        {
            public string Path;
            public Action<object, object> Callback;
            public object Last;
            public PropertyChangedEventHandler Handler;
        }

        private static readonly ConditionalWeakTable<object, List<Listener>> Listeners = new ConditionalWeakTable<object, List<Listener>>();

        public static void NotifyOn(this object source, string path, Action<object, object> callback)
        {
            if (!(source is INotifyPropertyChanged notifier) || callback == null) return;
            var listener = new Listener { Path = path, Callback = callback, Last = Find(source.GetType(), path)?.GetValue(source) };
            listener.Handler = (s, e) =>
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != listener.Path) return;
                var property = Find(s.GetType(), listener.Path);
                var value = property?.GetValue(s);
                var old = listener.Last;
                if (property != null && Equals(value, old)) return;
                listener.Last = value;
                listener.Callback(value, old);
            };
            lock (Listeners) Listeners.GetOrCreateValue(source).Add(listener);
            notifier.PropertyChanged += listener.Handler;
        }

        public static void NotifyOn<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> property,
            Action<TProperty, TProperty> callback) =>
            NotifyOn(source, ActionCommandBase.MemberName(property),
                (n, o) => callback(n is TProperty nv ? nv : default(TProperty), o is TProperty ov ? ov : default(TProperty)));

        // Removes every listener on this source and property.
        public static void UnNotifyOn(this object source, string path) => Remove(source, l => l.Path == path);

        // Removes only the listener registered with this callback.
        public static void UnNotifyOn(this object source, string path, Action<object, object> callback) =>
            Remove(source, l => l.Path == path && Equals(l.Callback, callback));

        private static void Remove(object source, Predicate<Listener> match)
        {
            if (!(source is INotifyPropertyChanged notifier)) return;
            var removed = new List<Listener>();
            lock (Listeners)
            {
                if (!Listeners.TryGetValue(source, out var list)) return;
                removed.AddRange(list.FindAll(match));
                list.RemoveAll(match);
            }
            foreach (var listener in removed) notifier.PropertyChanged -= listener.Handler;
        }

        // A property not found (explicitly implemented elsewhere) gives no values: every change is passed on.
        private static PropertyInfo Find(Type type, string name) =>
            type.GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0)
            ?? type.GetInterfaces().SelectMany(i => i.GetProperties()).FirstOrDefault(p => p.Name == name);
    }
}
