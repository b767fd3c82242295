/*
 * Links one property of a storage object to one entry of a string preference dictionary,
 * converting values in both directions. Four conversion functions arrive as expressions, methods
 * or delegates; the first two constructors compile them and chain to the third. On construction,
 * the saved entry or its default is pushed into storage through the setter; if neither exists, the
 * current storage value is saved instead. After that, every set and every change signalled through
 * OnPropertyChanged writes the converted value back to the dictionary. Storage is held weakly, so
 * the proxy does not keep it alive.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using brameRen.Common.Utils;
using GARTARO.C1.Framework;
using LogoFX.Core;

namespace brameRen.Common.Preferences
{
    /// <summary>
    /// TPropValue is the type the proxy exposes and TStoragePropValue is the type of the storage
    /// property. The conversion functions translate between these two and to and from the
    /// preference string.
    /// </summary>
    class PrefPropertyProxy<TStorage, TPropValue, TStoragePropValue> : PropertyProxy<TPropValue> where TStorage : class, INotifyPropertyChanged
    {
        readonly Func<TPropValue> _getter;
        readonly Action<TPropValue> _setter;
        readonly Action<TPropValue> _updatePreferences;
        
        /// <summary>
        /// Each expression's parameters must match its target delegate, with the value or stored
        /// value first and storage second, or Expression.Lambda throws.
        /// </summary>
        public PrefPropertyProxy(TStorage storage, string propName, string preferenceKey, string defaultPreferenceValue, PreferncesDictionary<string, string> preferencesContainer, 
            LambdaExpression valueToStorageExp, LambdaExpression storageToValueExp, 
            LambdaExpression valueToPrefExp, LambdaExpression prefToValueExp)
            : this(storage, propName, preferenceKey, defaultPreferenceValue, preferencesContainer, 
                  Expression.Lambda<Func<TPropValue, TStorage, TStoragePropValue>>(valueToStorageExp.Body, valueToStorageExp.Parameters).Compile(),
                  Expression.Lambda<Func<TStoragePropValue, TStorage, TPropValue>>(storageToValueExp.Body, storageToValueExp.Parameters).Compile(),
                  Expression.Lambda<Func<TPropValue, TStorage, string>>(valueToPrefExp.Body, valueToPrefExp.Parameters).Compile(),
                  Expression.Lambda<Func<string, TStorage, TPropValue>>(prefToValueExp.Body, prefToValueExp.Parameters).Compile())
        {}
        
        /// <summary>
        /// Builds the same four delegates from method infos, through
        /// ReflectionHelpers.BuildDelegate.
        /// </summary>
        public PrefPropertyProxy(TStorage storage, string propName, string preferenceKey, string defaultPreferenceValue, PreferncesDictionary<string, string> preferencesContainer, 
            MethodInfo valueToStorageMethod, MethodInfo storageToValueMethod, 
            MethodInfo valueToPrefMethod, MethodInfo prefToValueMethod)
            : this(storage, propName, preferenceKey, defaultPreferenceValue, preferencesContainer, 
                  ReflectionHelpers.BuildDelegate<Func<TPropValue, TStorage, TStoragePropValue>>(valueToStorageMethod).Compile(),
                  ReflectionHelpers.BuildDelegate<Func<TStoragePropValue, TStorage, TPropValue>>(storageToValueMethod).Compile(),
                  ReflectionHelpers.BuildDelegate<Func<TPropValue, TStorage, string>>(valueToPrefMethod).Compile(),
                  ReflectionHelpers.BuildDelegate<Func<string, TStorage, TPropValue>>(prefToValueMethod).Compile())
        {}
        
        public PrefPropertyProxy(TStorage storage, string propName, string preferenceKey, string defaultPreferenceValue, PreferncesDictionary<string, string> preferencesContainer, 
            Func<TPropValue, TStorage, TStoragePropValue> valueToStorageFunc, Func<TStoragePropValue, TStorage, TPropValue> storageToValueFunc, 
            Func<TPropValue, TStorage, string> valueToPrefFunc, Func<string, TStorage, TPropValue> prefToValueFunc)
            : base(storage, propName)
        {
            var weakStorage = LogoFX.Core.WeakReference<TStorage>.Create(storage);

            // Saving is skipped when there is no container or key. The conversion receives the
            // weak target, which may be null once storage has been collected.
            _updatePreferences = value =>
            {
                if (preferencesContainer == null || preferenceKey == null)
                {
                    return;
                }

                preferencesContainer[preferenceKey] = valueToPrefFunc(value, weakStorage.Target);
            };
            
            _getter = CreateGetter(weakStorage, propName, storageToValueFunc);

            _setter = CreateSetter(weakStorage, propName, preferenceKey, preferencesContainer, valueToStorageFunc);

            // The initial sync needs a writable storage property; for a read-only one, nothing is
            // loaded or saved here.
            if (preferencesContainer != null && preferenceKey != null && _setter != null)
            {
                // If both the default and the returned entry are null, the storage's current value
                // is written to the dictionary. Otherwise prefToValueFunc converts the entry, for
                // example "5" to 5, and the setter stores it and saves it back.
                var prefValue = preferencesContainer[preferenceKey, defaultPreferenceValue];
                if (defaultPreferenceValue != null || prefValue != null)
                {
                    // prefToValueFunc receives the strong storage reference from the constructor,
                    // not the weak target.
                    _setter(prefToValueFunc(prefValue, storage));
                }
                else
                {
                    _updatePreferences(_getter());
                }
            }
        }

        /// <summary>
        /// Returns default(TPropValue) once storage has been collected; otherwise reads the storage
        /// property and converts it.
        /// </summary>
        private static Func<TPropValue> CreateGetter(LogoFX.Core.WeakReference<TStorage> weakStorage, string propName,
            Func<TStoragePropValue, TStorage, TPropValue> storageToValueFunc)
        {
            var getterStorage = ReflectionHelpers.BuildGet<TStorage, TStoragePropValue>(propName);
            return () =>
            {
                var storage = weakStorage.Target;
                if (storage == null)
                {
                    return default(TPropValue);
                }

                return storageToValueFunc(getterStorage(storage), storage);
            };
        }

        /// <summary>
        /// Returns null when the storage property has no setter, which also disables the initial
        /// sync in the constructor. The returned setter writes the converted value to storage and
        /// then saves v. It does nothing when storage is gone or the container or key is missing,
        /// so storage is not written in those cases either.
        /// </summary>
        private Action<TPropValue> CreateSetter(LogoFX.Core.WeakReference<TStorage> weakStorage, string propName,
            string preferenceKey, PreferncesDictionary<string, string> preferencesContainer,
            Func<TPropValue, TStorage, TStoragePropValue> valueToStorageFunc)
        {
            var setterStorage = ReflectionHelpers.BuildSet<TStorage, TStoragePropValue>(propName);
            if (setterStorage == null)
            {
                return null;
            }

            return v =>
            {
                var storage = weakStorage.Target;
                try
                {
                    if (storage == null || preferencesContainer == null || preferenceKey == null)
                    {
                        return;
                    }

                    setterStorage(storage, valueToStorageFunc(v, storage));

                    _updatePreferences(v);
                    // A value that raises its own change events is observed weakly, so edits made
                    // inside it are saved too. Each set adds a subscription for the value just
                    // set.
                    if (v is INotifyPropertyChanged preferenceValue)
                    {
                        WeakEventHandler.PropertyChanged<INotifyPropertyChanged, PrefPropertyProxy<TStorage, TPropValue, TStoragePropValue>>(
                            preferenceValue,
                            this, (changed, proxy, arg3) => proxy._updatePreferences((TPropValue) (object) changed));
                    }
                }
                catch (Exception e)
                {
                    // Logs the storage type and property name, then rethrows so the caller sees
                    // the failure.
                    Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.Debug,
                        $"Failed to set {typeof(TStorage).Name} property {propName}.");
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Debug, e, "Exception: ");
                    throw;
                }
            };
        }

        /// <summary>
        /// Re-reads the storage value and saves it before raising the change, so the dictionary
        /// follows changes made on the storage side.
        /// </summary>
        protected override void OnPropertyChanged(string name)
        {
            _updatePreferences(_getter());
            base.OnPropertyChanged(name);
        }
        
        protected override Func<TPropValue> Getter => _getter;

        protected override Action<TPropValue> Setter => _setter;
    }

}
