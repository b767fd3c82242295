/*
 * Builds proxy objects that tie a property of a storage object to a string preference entry,
 * choosing the proxy by the storage property's type. Create resolves the attribute's storage
 * property path and then picks, in this order: a proxy from converter methods named in the
 * attribute, a collection-view proxy, a binding proxy for double camera properties, a typed proxy
 * with invariant text conversions, or an enum proxy. Any other type gets null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using GARTARO.C1.Framework;

namespace brameRen.Common.Preferences
{
    public static class PrefPropertyProxyFactory
    {
        /// <summary>
        /// The result is untyped because the proxy's generic arguments depend on the resolved
        /// property type.
        /// </summary>
        public static object Create<TStorage>(TStorage storage, PrefsPropertyAttribute attr, PropertyInfo propertyInfo,
            PreferncesDictionary<string, string> prefsContainer) where TStorage : class, INotifyPropertyChanged
        {
            var storagePropName = attr.StoragePropertyName;
            // StoragePropertyName may be a dotted path. "Camera.Gain" first finds public property
            // Camera on TStorage, then Gain on Camera's type, and the last match decides the
            // branch.
            IEnumerable<string> props = storagePropName.Split('.');
            var storagePropertyInfo = typeof(TStorage).GetPublicProperties().FirstOrDefault(info => info.Name == props.First());
            props = props.Skip(1);
            storagePropertyInfo = props.Aggregate(storagePropertyInfo, (info, s) => info.PropertyType.GetPublicProperties().FirstOrDefault(pInfo => pInfo.Name == s));
            // When the resolved property is null, no branch runs and Create returns null.
            if (storagePropertyInfo != null)
            {
                var prefKey = attr.PreferenceKey;
                var defPrefVal = attr.DefaultPreferenceValue;
                // Having all three converter names set takes precedence over every type-based
                // branch below, whatever the storage property's type.
                if (attr.PrefsToValueConverterType != null && attr.PrefsToValueConverterProperty != null && attr.ValueToPrefsConverterProperty != null)
                {
                    return CreateProxy(storage, attr, propertyInfo, storagePropertyInfo, prefsContainer);
                }
                
                if (storagePropertyInfo.PropertyType == typeof(ICollectionView))
                {
                    // An empty default becomes "0", the position of the first item.
                    return new CollectionPropertyProxy<TStorage>(storage, storagePropName, prefKey, string.IsNullOrEmpty(defPrefVal) ? "0" : defPrefVal, prefsContainer);
                }
                
                // Only IBindingCameraProperty<double> is handled here. Other type arguments fall
                // through to the remaining checks.
                if (storagePropertyInfo.PropertyType.IsGenericType && storagePropertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(IBindingCameraProperty<>)
                    && storagePropertyInfo.PropertyType.GetGenericArguments()[0] == typeof(double))
                {
                    return new BindingPropertyProxy<TStorage, double>(storage, storagePropName, prefKey, 
                        string.IsNullOrEmpty(defPrefVal) ? "0" : defPrefVal, prefsContainer);
                }

                if (storagePropertyInfo.PropertyType == typeof(string))
                {
                    // Each typed proxy gets four conversions. The first two are the attribute's
                    // value-to-storage and storage-to-value converters, or identity when none is
                    // named. The last two turn the value into preference text and back; for
                    // strings both pass the text through unchanged.
                    return new PrefPropertyProxy<TStorage, string, string>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<string, TStorage>(attr).Compile(),
                        StorageToValueBuilder<string, TStorage>(attr).Compile(), (s, _) => s, (v, _) => v);
                }

                if (storagePropertyInfo.PropertyType == typeof(bool))
                {
                    // bool is written as "True" or "False", and bool.Parse also accepts other
                    // casings such as "true".
                    return new PrefPropertyProxy<TStorage, bool, bool>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<bool, TStorage>(attr).Compile(),
                        StorageToValueBuilder<bool, TStorage>(attr).Compile(), 
                        (v, _) => v.ToString(CultureInfo.InvariantCulture), 
                        (s, _) => bool.Parse(s));
                }

                if (storagePropertyInfo.PropertyType == typeof(int))
                {
                    // Invariant culture keeps the stored text independent of the machine's
                    // regional settings.
                    return new PrefPropertyProxy<TStorage, int, int>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<int, TStorage>(attr).Compile(),
                        StorageToValueBuilder<int, TStorage>(attr).Compile(),
                        (v, _) => v.ToString(CultureInfo.InvariantCulture),
                        (s, _) => int.Parse(s, CultureInfo.InvariantCulture));
                }
                if (storagePropertyInfo.PropertyType == typeof(ushort))
                {
                    return new PrefPropertyProxy<TStorage, ushort, ushort>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<ushort, TStorage>(attr).Compile(),
                        StorageToValueBuilder<ushort, TStorage>(attr).Compile(),
                        (v, _) => v.ToString(CultureInfo.InvariantCulture),
                        (s, _) => ushort.Parse(s, CultureInfo.InvariantCulture));
                }
                if (storagePropertyInfo.PropertyType == typeof(double))
                {
                    // Reading accepts surrounding spaces, a sign, a decimal point, thousands
                    // separators and an exponent, all in invariant form. For example, "1,234.5"
                    // gives 1234.5 and "1.5E3" gives 1500.
                    return new PrefPropertyProxy<TStorage, double, double>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<double, TStorage>(attr).Compile(),
                        StorageToValueBuilder<double, TStorage>(attr).Compile(),
                        (v, _) => v.ToString(CultureInfo.InvariantCulture),
                        (s, _) => double.Parse(s,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | 
                            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | 
                            NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture));
                }
                if (storagePropertyInfo.PropertyType == typeof(float))
                {
                    // float uses the same parsing rules as double.
                    return new PrefPropertyProxy<TStorage, float, float>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<float, TStorage>(attr).Compile(),
                        StorageToValueBuilder<float, TStorage>(attr).Compile(),
                        (v, _) => v.ToString(CultureInfo.InvariantCulture),
                        (s, _) => float.Parse(s,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | 
                            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | 
                            NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture));
                }
                if (storagePropertyInfo.PropertyType == typeof(TimeSpan))
                {
                    // TimeSpan is written in its default constant format, so 90 seconds becomes
                    // "00:01:30", which TimeSpan.Parse reads back.
                    return new PrefPropertyProxy<TStorage, TimeSpan, TimeSpan>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<TimeSpan, TStorage>(attr).Compile(),
                        StorageToValueBuilder<TimeSpan, TStorage>(attr).Compile(),
                        (v, _) => v.ToString(),
                        (s, _) => TimeSpan.Parse(s, CultureInfo.InvariantCulture));
                }
                if (storagePropertyInfo.PropertyType == typeof(Guid))
                {
                    // Guid uses its default hyphenated form in both directions.
                    return new PrefPropertyProxy<TStorage, Guid, Guid>(storage, storagePropName, prefKey, defPrefVal,
                        prefsContainer, ValueToStorageBuilder<Guid, TStorage>(attr).Compile(),
                        StorageToValueBuilder<Guid, TStorage>(attr).Compile(),
                        (v, _) => v.ToString(),
                        (s, _) => Guid.Parse(s));
                }
                if (storagePropertyInfo.PropertyType.IsEnum)
                {
                    // The enum type is known only at run time, so this branch builds its
                    // conversions as expression trees.
                    return CreateEnumProxy(storage, attr, propertyInfo, storagePropertyInfo, prefsContainer);
                }
            }
            return null;
        }
        
        /// <summary>
        /// Closes PrefPropertyProxy over TStorage, the first generic argument of the target
        /// property's type, and the storage property's type. It then passes the four converter
        /// MethodInfo objects, found by name. Camera converters are looked up on
        /// ValueToCameraConverterType and preference converters on PrefsToValueConverterType.
        /// </summary>
        private static object CreateProxy<TStorage>(TStorage storage, PrefsPropertyAttribute propertyAttribute, PropertyInfo propertyInfo,
            PropertyInfo storagePropertyInfo, PreferncesDictionary<string, string> preferencesContainer)
        {
            var typeArgs = new[] { typeof(TStorage), propertyInfo.PropertyType.GenericTypeArguments[0],  storagePropertyInfo.PropertyType};
            var type = typeof(PrefPropertyProxy<,,>).MakeGenericType(typeArgs);
            var storagePropName = propertyAttribute.StoragePropertyName;
            var prefKey = propertyAttribute.PreferenceKey;
            var defPrefVal = propertyAttribute.DefaultPreferenceValue;
            var args = new object[]
            {
                storage, storagePropName, prefKey, defPrefVal, preferencesContainer,
                propertyAttribute.ValueToCameraConverterType.GetMethod(propertyAttribute.ValueToCameraConverterProperty),
                propertyAttribute.ValueToCameraConverterType.GetMethod(propertyAttribute.CameraToValueConverterProperty),
                propertyAttribute.PrefsToValueConverterType.GetMethod(propertyAttribute.ValueToPrefsConverterProperty),
                propertyAttribute.PrefsToValueConverterType.GetMethod(propertyAttribute.PrefsToValueConverterProperty)
            };
            // Activator picks the constructor by the runtime types of args, so a signature
            // mismatch shows up only here, as an exception.
            return Activator.CreateInstance(type, args);
        }
        
        #region Dynamic invocation
        
        /// <summary>
        /// Returns an expression rather than a delegate, so Create compiles it for known types
        /// while CreateEnumProxy passes it on as is. With no converter type the expression is the
        /// identity (v, _) =&gt; v. Otherwise BuildDelegate wraps the method named by
        /// ValueToCameraConverterProperty.
        /// </summary>
        private static Expression<Func<T, TStorage, T>> ValueToStorageBuilder<T, TStorage>(PrefsPropertyAttribute attr)
        {
            return attr.ValueToCameraConverterType == null ? (Expression<Func<T, TStorage, T>>) ((v, _) => v) :
                ReflectionHelpers.BuildDelegate<Func<T, TStorage, T>>(attr.ValueToCameraConverterType.GetMethod(attr.ValueToCameraConverterProperty));
        }
        
        /// <summary>
        /// The identity case depends on CameraToValueConverterProperty, but the method is still
        /// looked up on ValueToCameraConverterType.
        /// </summary>
        private static Expression<Func<T, TStorage, T>> StorageToValueBuilder<T, TStorage>(PrefsPropertyAttribute attr)
        {
            return attr.CameraToValueConverterProperty == null ? (Expression<Func<T, TStorage, T>>) ((v, _) => v) :
                ReflectionHelpers.BuildDelegate<Func<T, TStorage, T>>(attr.ValueToCameraConverterType.GetMethod(attr.CameraToValueConverterProperty));
        }
        
        /// <summary>
        /// Writing calls the enum value's ToString(), and reading calls Enum.Parse ignoring case.
        /// For an enum member Fast, the preference holds "Fast", and "fast" also reads back as
        /// Fast.
        /// </summary>
        private static object CreateEnumProxy<TStorage>(TStorage storage, PrefsPropertyAttribute propertyAttribute, PropertyInfo propertyInfo,
            PropertyInfo storagePropertyInfo, PreferncesDictionary<string, string> preferencesContainer)
        {
            var typeArgs = new[] { typeof(TStorage), propertyInfo.PropertyType.GenericTypeArguments[0],  storagePropertyInfo.PropertyType};
            var type = typeof(PrefPropertyProxy<,,>).MakeGenericType(typeArgs);
            var storagePropName = propertyAttribute.StoragePropertyName;
            var prefKey = propertyAttribute.PreferenceKey;
            var defPrefVal = propertyAttribute.DefaultPreferenceValue;
            
            var sParam = Expression.Parameter(typeof(TStorage), "s");
            var vParam = Expression.Parameter(storagePropertyInfo.PropertyType, "v");
            // Throws at once if no parameterless ToString is found.
            var toStringMethodInfo = storagePropertyInfo.PropertyType.GetMethod(nameof(object.ToString), Type.EmptyTypes) ?? throw new ArgumentNullException("storagePropertyInfo.PropertyType.GetMethod(\"ToString\", Type.EmptyTypes)");
            
            var toString = Expression.Call(vParam, toStringMethodInfo);
            var storageFuncType = typeof(Func<,,>).MakeGenericType(new[]
            {
                storagePropertyInfo.PropertyType, typeof(TStorage), typeof(string)
            });
            // The lambda type Func<TEnum, TStorage, string> is built from the runtime enum type,
            // since TEnum is not a compile-time parameter here.
            var storgaeFunc = Expression.Lambda(storageFuncType, toString, vParam, sParam);

            Expression<Func<string, TStorage, object>> valueToStorageType = (s, _) => Enum.Parse(storagePropertyInfo.PropertyType, s, true);
            // Enum.Parse returns object, so the body is converted to the enum type to fit
            // Func<string, TStorage, TEnum>.
            var parse = Expression.Convert(valueToStorageType.Body, storagePropertyInfo.PropertyType);
            
            var valueFuncType = typeof(Func<,,>).MakeGenericType(new[]
            {
                typeof(string), typeof(TStorage), storagePropertyInfo.PropertyType
            });
            // Reuses the original lambda's parameters because the parse body refers to those exact
            // parameter objects. New parameters would leave the body's references unbound.
            var valueFunc = Expression.Lambda(valueFuncType, parse, valueToStorageType.Parameters);

            // The builders are generic in the enum type, so they are closed over it with
            // MakeGenericMethod and invoked by reflection.
            var factoryMethod2 = typeof(PrefPropertyProxyFactory).GetMethod(nameof(ValueToStorageBuilder), BindingFlags.Static | BindingFlags.NonPublic)
                .MakeGenericMethod(storagePropertyInfo.PropertyType, typeof(TStorage));
            var factoryMethod4 = typeof(PrefPropertyProxyFactory).GetMethod(nameof(StorageToValueBuilder), BindingFlags.Static | BindingFlags.NonPublic)
                .MakeGenericMethod(storagePropertyInfo.PropertyType, typeof(TStorage));

            // Unlike the typed branches, these arguments carry expression trees rather than
            // compiled delegates, and Activator selects the constructor that fits them.
            var args = new []
            {
                storage,
                storagePropName,
                prefKey,
                defPrefVal,
                preferencesContainer,
                factoryMethod2.Invoke(null, new object []{propertyAttribute}),
                factoryMethod4.Invoke(null, new object []{propertyAttribute}),
                storgaeFunc,
                valueFunc
            };
            return Activator.CreateInstance(type, args);
        }
        #endregion
    }
    
    /// <summary>
    /// Keeps a collection view's current position in a preference. On creation, and whenever the
    /// provider reports a change to the named property, it moves the view to the stored position
    /// and then writes later position changes back. The provider is held only weakly.
    /// </summary>
    internal class CollectionPropertyProxy<TPropertyProvider> : PropertyProxy<ICollectionView> where TPropertyProvider: class, INotifyPropertyChanged
    {
        public CollectionPropertyProxy(TPropertyProvider pProvider, string propName, string preferenceKey, string defaultPreferenceValue, PreferncesDictionary<string, string> preferencesContainer) 
            : base(pProvider, propName)
        {
            LogoFX.Core.WeakReference<TPropertyProvider> wr = LogoFX.Core.WeakReference<TPropertyProvider>.Create(pProvider);
            // _getter must be set before OnPropertyChanged below, which reads the view through it.
            _getter = CreateGetter(wr, propName);
            OnPropertyChanged(preferenceKey, defaultPreferenceValue, preferencesContainer);
            // Re-applies the stored position when the provider reports a new value for propName,
            // such as a replaced view.
            WeakEventHandler.PropertyChanged<TPropertyProvider, CollectionPropertyProxy<TPropertyProvider>>(pProvider, this, (provider, proxy, args) =>
            {
                if (args.PropertyName == propName) proxy.OnPropertyChanged(preferenceKey, defaultPreferenceValue, preferencesContainer);
            });
            // Stays null when BuildSet gives no setter for the property.
            _setter = CreateSetter(wr, propName);
        }

        private void OnPropertyChanged(string preferenceKey, string defaultPreferenceValue, PreferncesDictionary<string, string> preferencesContainer)
        {
            var collectionView = _getter();
            if (collectionView != null)
            {
                try
                {
                    // The text is parsed as a decimal, truncated to int and clamped to the item
                    // range. "2.7" with five items gives position 2, and "9" with three items
                    // gives 2. With no items the upper bound is -1, which moves the view before
                    // the first item.
                    var index = Math.Min(collectionView.SourceCollection.OfType<object>().Count() - 1, Math.Max(0, 
                                     (int)decimal.Parse(preferencesContainer[preferenceKey, defaultPreferenceValue], CultureInfo.InvariantCulture)));
                    collectionView.MoveCurrentToPosition((int)index);
                }
                catch (Exception e)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, $"Failed to apply preference key {preferenceKey}");
                    // The error is logged and rethrown, so it propagates out of the constructor or
                    // out of the provider's change notification.
                    throw;
                }
                // Each call adds a subscription that stores the view's position as invariant text
                // whenever the current item changes.
                WeakEventHandler.CurrentChanged<ICollectionView, CollectionPropertyProxy<TPropertyProvider>>(collectionView, this,
                    (view, proxy, args) =>
                    {
                        preferencesContainer[preferenceKey] = view.CurrentPosition.ToString(CultureInfo.InvariantCulture);
                    });
            }
        }

        /// <summary>
        /// The getter returns null instead of reading once the provider has been collected.
        /// </summary>
        private static Func<ICollectionView> CreateGetter(LogoFX.Core.WeakReference<TPropertyProvider> weakProvider, string propName)
        {
            var getDelegate = ReflectionHelpers.BuildGet<TPropertyProvider, ICollectionView>(propName);
            return () =>
            {
                if (weakProvider.Target is var pp && pp != null)
                    return getDelegate(pp);
                return null;
            };
        }

        private static Action<ICollectionView> CreateSetter(LogoFX.Core.WeakReference<TPropertyProvider> weakProvider, string propName)
        {
            var setDelegate = ReflectionHelpers.BuildSet<TPropertyProvider, ICollectionView>(propName);
            if (setDelegate == null)
            {
                return null;
            }
            // Setting does nothing once the provider has been collected.
            return (v) =>
            {
                if (weakProvider.Target is var pp && pp != null)
                    setDelegate(pp, v);
            };
        }
        
        
        private readonly Func<ICollectionView> _getter;
        private readonly Action<ICollectionView> _setter;
        protected override Func<ICollectionView> Getter => _getter;

        protected override Action<ICollectionView> Setter => _setter;
    }
}
