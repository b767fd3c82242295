using System;
using System.ComponentModel;
using System.Globalization;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using GARTARO.C1.Framework;

namespace brameRen.Common.Preferences
{
    /// <summary>
    /// Keeps the Value of a camera binding property (IBindingCameraProperty&lt;TValue&gt;) in step
    /// with a preference: the stored value is applied first, then every change is written back.
    /// </summary>
    internal class BindingPropertyProxy<TStorage, TValue> : PropertyProxy<TValue> where TStorage : class, INotifyPropertyChanged
    {
        private readonly Func<TValue> _getter;
        private readonly Action<TValue> _setter;

        public BindingPropertyProxy(TStorage storage, string propName, string preferenceKey, string defaultPreferenceValue,
            PreferncesDictionary<string, string> preferencesContainer) : base(storage, propName)
        {
            var weakStorage = LogoFX.Core.WeakReference<TStorage>.Create(storage);
            var getProperty = ReflectionHelpers.BuildGet<TStorage, IBindingCameraProperty<TValue>>(propName);
            Func<IBindingCameraProperty<TValue>> property = () => weakStorage.Target is TStorage s ? getProperty(s) : null;
            Action<TValue> store = v => preferencesContainer[preferenceKey] = Convert.ToString(v, CultureInfo.InvariantCulture);

            _getter = () => property() is IBindingCameraProperty<TValue> p ? p.Value : default(TValue);
            _setter = v =>
            {
                var p = property();
                if (p == null) return;
                p.Value = v;
                store(v);
            };

            var stored = preferencesContainer[preferenceKey, defaultPreferenceValue];
            try
            {
                if (stored != null) _setter((TValue)Convert.ChangeType(stored, typeof(TValue), CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, $"Failed to apply preference key {preferenceKey}");
            }

            var current = property();
            if (current != null)
            {
                WeakEventHandler.PropertyChanged(current, this, (p, proxy, args) =>
                {
                    if (args.PropertyName != nameof(IBindingCameraProperty<TValue>.Value)) return;
                    store(p.Value);
                    proxy.OnPropertyChanged(nameof(Value));
                });
            }
        }

        protected override Func<TValue> Getter => _getter;

        protected override Action<TValue> Setter => _setter;
    }
}
