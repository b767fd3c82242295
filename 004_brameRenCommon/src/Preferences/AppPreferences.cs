/*
 * Binds preference-marked properties to storage objects and to saved preference dictionaries,
 * using reflection. A type carries one container attribute (system, cameras or recipe), and its
 * public properties carry PrefsPropertyAttribute. ParseAttributes pairs the two for every marked
 * property. BindProperties assigns a proxy to each matching property of a provider and returns a
 * BindingDestroyer that later sets those properties back to null. SetPropertiesFromPrefes scans an
 * assembly for container types and creates proxies that push saved values into a storage object.
 * The remove and enumerate helpers walk the same scan, which is cached per container attribute
 * type in LazyCache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using brameRen.Utils;
using GARTARO.C1.Framework;
using LogoFX.Core;

namespace brameRen.Common.Preferences
{
	public static class AppPreferences
	{
        /// <summary>
        /// Only properties whose attribute names IProcessingRecipe as the storage type get a proxy.
        /// The lambda returns null for the rest, and the private BindProperties skips nulls. The
        /// preference dictionary is the recipe container's entry for this recipe's Id.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<System.Action> BindRecipeProperties<TPropertyProvide>(TPropertyProvide propertiesProvider, IProcessingRecipe recipe) where TPropertyProvide : class
        {
            return AppPreferences.BindProperties<TPropertyProvide, RecipeContainerAttribute>(propertiesProvider, new Func<PrefsPropertyAttribute, PropertyInfo, RecipeContainerAttribute, object>((pAttr, pInfo, prefContainer) => (pAttr.PropertyStorageType != typeof(IProcessingRecipe)) ? null : PrefPropertyProxyFactory.Create<IProcessingRecipe>(recipe, pAttr, pInfo, AppPreferences.ContainerForStorage<RecipeContainerAttribute>(prefContainer, recipe))));
        }

        /// <summary>
        /// Works like the recipe variant but matches on TCameraInterface. ContainerForStorage picks
        /// the container entry by the storage's CameraSerial, so camera must implement
        /// ICameraPropertyProvider or the cast there throws.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<System.Action> BindCameraProperties<TPropertyProvide, TCameraInterface>(TPropertyProvide propertiesProvider, TCameraInterface camera) where TPropertyProvide : class where TCameraInterface : class, System.ComponentModel.INotifyPropertyChanged
        {
            return AppPreferences.BindProperties<TPropertyProvide, CamerasContainerAttribute>(propertiesProvider, new Func<PrefsPropertyAttribute, PropertyInfo, CamerasContainerAttribute, object>((pAttr, pInfo, prefContainer) => (pAttr.PropertyStorageType != typeof(TCameraInterface)) ? null : PrefPropertyProxyFactory.Create<TCameraInterface>(camera, pAttr, pInfo, AppPreferences.ContainerForStorage<CamerasContainerAttribute>(prefContainer, camera))));
        }

        /// <summary>
        /// Assigns proxies to the provider's marked properties and returns a disposable that undoes
        /// the binding. The storage's interfaces pick the container attribute: camera or
        /// recipe-provider storage uses CamerasContainerAttribute, a plain recipe uses
        /// RecipeContainerAttribute, and anything else uses SystemContainerAttribute.
        /// TPropertyProvide must carry that attribute, because ParseAttributes calls First on it.
        /// Binding happens inside this call; the returned object only holds the undo actions.
        /// </summary>
        public static IDisposable BindProperties<TPropertyProvide, TPropertyStorage>(TPropertyProvide propertiesProvider, TPropertyStorage propertyStorage) where TPropertyProvide : class where TPropertyStorage : class, INotifyPropertyChanged
        {
            AppPreferences.BindingDestroyer bindingDestroyer = new AppPreferences.BindingDestroyer(null);
            // A storage that implements both provider interfaces gets both binding passes
            // appended, one per interface.
            if (propertyStorage is ICameraPropertyProvider || propertyStorage is IProcessingRecipeProvider)
            {
                ICameraPropertyProvider cameraPropertyProvider = propertyStorage as ICameraPropertyProvider;
                if (cameraPropertyProvider != null)
                {
                    bindingDestroyer.Append(AppPreferences.BindCameraProperties<TPropertyProvide, ICameraPropertyProvider>(propertiesProvider, cameraPropertyProvider));
                }
                IProcessingRecipeProvider processingRecipeProvider = propertyStorage as IProcessingRecipeProvider;
                if (processingRecipeProvider != null)
                {
                    // Uses the camera path with IProcessingRecipeProvider as the interface type,
                    // so only attributes that name exactly that type match here.
                    bindingDestroyer.Append(AppPreferences.BindCameraProperties<TPropertyProvide, IProcessingRecipeProvider>(propertiesProvider, processingRecipeProvider));
                }
            }
            else if (propertyStorage is IProcessingRecipe)
            {
                bindingDestroyer.Append(AppPreferences.BindRecipeProperties<TPropertyProvide>(propertiesProvider, propertyStorage as IProcessingRecipe));
            }
            else
            {
                // In the fallback case, attributes must name TPropertyStorage exactly, and the
                // dictionary is the system container itself rather than a per-key entry.
                bindingDestroyer.Append(AppPreferences.BindProperties<TPropertyProvide, SystemContainerAttribute>(propertiesProvider, new Func<PrefsPropertyAttribute, PropertyInfo, SystemContainerAttribute, object>((pAttr, pInfo, prefContainer) => (pAttr.PropertyStorageType != typeof(TPropertyStorage)) ? null : PrefPropertyProxyFactory.Create<TPropertyStorage>(propertyStorage, pAttr, pInfo, AppPreferences.ContainerForStorage<SystemContainerAttribute>(prefContainer, propertyStorage)))));
            }
            return bindingDestroyer;
        }

        /// <summary>
        /// Scans the assembly for types marked with each container attribute, in the order system,
        /// cameras, recipes, and creates proxies that load saved values into valuesStorage. The
        /// three scans share one list, which becomes the action list of the returned
        /// BindingDestroyer.
        /// </summary>
        public static IDisposable SetPropertiesFromPrefes<TStorage>(System.Reflection.Assembly assemblyWithPrefs, TStorage valuesStorage) where TStorage : class, INotifyPropertyChanged
		{
            return new AppPreferences.BindingDestroyer(new Action<System.Reflection.Assembly, TStorage, List<Action>>[]
            {
                delegate(System.Reflection.Assembly assembly, TStorage storage, List<Action> list)
                {
                    AppPreferences.ParseAssemblyForAttribute<SystemContainerAttribute, TStorage>(assembly, storage, list);
                },
                delegate(System.Reflection.Assembly assembly, TStorage storage, List<Action> list)
                {
                    AppPreferences.ParseAssemblyForAttribute<CamerasContainerAttribute, TStorage>(assembly, storage, list);
                },
                delegate(System.Reflection.Assembly assembly, TStorage storage, List<Action> list)
                {
                    AppPreferences.ParseAssemblyForAttribute<RecipeContainerAttribute, TStorage>(assembly, storage, list);
                }
            }.Aggregate(new List<Action>(), delegate(List<Action> list, Action<System.Reflection.Assembly, TStorage, List<Action>> action)
            {
                // This Aggregate is a sequential loop: every delegate appends to the same list,
                // and that list is returned unchanged each time.
                action(assemblyWithPrefs, valuesStorage, list);
                return list;
            }));
		}

		/// <summary>
		/// Stores a query for the types in the assembly that carry TContainerAttribute, keyed by
		/// the attribute type's hash code. The key ignores the assembly, so a later call with a
		/// different assembly reuses the first stored query. The LINQ query is deferred: GetTypes
		/// and the attribute checks run again each time the cached sequence is enumerated.
		/// </summary>
		static void ValidateAttributesCache<TContainerAttribute>(System.Reflection.Assembly assemblyWithPrefs) where TContainerAttribute : System.Attribute
        {
            int hashCode = typeof(TContainerAttribute).GetHashCode();
            if (!AppPreferences.LazyCache.Value.ContainsKey(hashCode))
            {
                AppPreferences.LazyCache.Value[hashCode] = 
                    from t in assemblyWithPrefs.GetTypes()
                    where t.GetCustomAttribute<TContainerAttribute>() != null
                    select t;
            }
        }

        static void ParseAssemblyForAttribute<TContainerAttribute, TStorage>(System.Reflection.Assembly assemblyWithPrefs, TStorage valuesStorage, List<Action> destroyers) where TContainerAttribute : System.Attribute where TStorage : class, INotifyPropertyChanged
        {
            // The cache entry must exist first, because SetPropertiesFromPrefs returns silently
            // when it finds no entry.
            AppPreferences.ValidateAttributesCache<TContainerAttribute>(assemblyWithPrefs);
            AppPreferences.SetPropertiesFromPrefs<TContainerAttribute, TStorage>(valuesStorage, destroyers);
        }

		/// <summary>
		/// Removes every given serial from the cameras container of each cached camera-preference
		/// type. The removal runs once per marked property of a type, so serials is enumerated that
		/// many times and must be re-enumerable. A type with no marked properties removes nothing.
		/// </summary>
		public static void RemoveCameraPerfsForSerials(System.Reflection.Assembly assemblyWithPrefs, IEnumerable<string> serials)
		{
            AppPreferences.ValidateAttributesCache<CamerasContainerAttribute>(assemblyWithPrefs);
            int hashCode = typeof(CamerasContainerAttribute).GetHashCode();
            if (!AppPreferences.LazyCache.Value.ContainsKey(hashCode))
            {
                return;
            }
            Caliburn.Micro.EnumerableExtensions.Apply<Type>(AppPreferences.LazyCache.Value[hashCode], delegate(Type propProviderType)
            {
                AppPreferences.ParseAttributes<CamerasContainerAttribute>(propProviderType, delegate(PrefsPropertyAttribute pAttr, PropertyInfo pInfo, CamerasContainerAttribute prefContainerAttr)
                {
                    serials.ForEach(delegate(string s)
                    {
                        prefContainerAttr.Container.Remove(s);
                    });
                });
            });
		}

        /// <summary>
        /// Recipe counterpart of RemoveCameraPerfsForSerials; here the strings are used as recipe
        /// container keys.
        /// </summary>
        public static void RemoveRecipePerfsForSerials(System.Reflection.Assembly assemblyWithPrefs, IEnumerable<string> serials)
        {
            AppPreferences.ValidateAttributesCache<RecipeContainerAttribute>(assemblyWithPrefs);
            int hashCode = typeof(RecipeContainerAttribute).GetHashCode();
            if (!AppPreferences.LazyCache.Value.ContainsKey(hashCode))
            {
                return;
            }
            Caliburn.Micro.EnumerableExtensions.Apply<Type>(AppPreferences.LazyCache.Value[hashCode], delegate(Type propProviderType)
            {
                AppPreferences.ParseAttributes<RecipeContainerAttribute>(propProviderType, delegate(PrefsPropertyAttribute pAttr, PropertyInfo pInfo, RecipeContainerAttribute prefContainerAttr)
                {
                    serials.ForEach(delegate(string s)
                    {
                        prefContainerAttr.Container.Remove(s);
                    });
                });
            });
        }

        /// <summary>
        /// Calls serialAction with each key of the cameras container, once per marked property of
        /// every cached type. A type with three marked properties therefore reports each serial
        /// three times.
        /// </summary>
        public static void ParseCameraPerfsAttrForSerial(System.Reflection.Assembly assemblyWithPrefs, Action<string> serialAction)
        {
            AppPreferences.ValidateAttributesCache<CamerasContainerAttribute>(assemblyWithPrefs);
            int hashCode = typeof(CamerasContainerAttribute).GetHashCode();
            if (!AppPreferences.LazyCache.Value.ContainsKey(hashCode))
            {
                return;
            }
            Caliburn.Micro.EnumerableExtensions.Apply<Type>(AppPreferences.LazyCache.Value[hashCode], delegate(Type propProviderType)
            {
                AppPreferences.ParseAttributes<CamerasContainerAttribute>(propProviderType, delegate(PrefsPropertyAttribute pAttr, PropertyInfo pInfo, CamerasContainerAttribute prefContainerAttr)
                {
                    prefContainerAttr.Container.Keys.Apply(serialAction);
                });
            });
        }

        /// <summary>
        /// Recipe counterpart: reports each recipe container key, repeated once per marked property
        /// in the same way.
        /// </summary>
        public static void ParseRecipePerfsAttrForSerial(System.Reflection.Assembly assemblyWithPrefs, Action<string> serialAction)
        {
            AppPreferences.ValidateAttributesCache<RecipeContainerAttribute>(assemblyWithPrefs);
            int hashCode = typeof(RecipeContainerAttribute).GetHashCode();
            if (!AppPreferences.LazyCache.Value.ContainsKey(hashCode))
            {
                return;
            }
            Caliburn.Micro.EnumerableExtensions.Apply<Type>(AppPreferences.LazyCache.Value[hashCode], delegate(Type propProviderType)
            {
                AppPreferences.ParseAttributes<RecipeContainerAttribute>(propProviderType, delegate(PrefsPropertyAttribute pAttr, PropertyInfo pInfo, RecipeContainerAttribute prefContainerAttr)
                {
                    prefContainerAttr.Container.Keys.Apply(serialAction);
                });
            });
        }

        /// <summary>
        /// For each cached type, creates a proxy for every marked property whose storage type
        /// equals TPropertyStorage or is a base type or interface of it. An attribute declared on
        /// ICameraPropertyProvider therefore also matches a concrete camera class. The created
        /// proxy is not kept here.
        /// </summary>
        static void SetPropertiesFromPrefs<TContainerAttribute, TPropertyStorage>(TPropertyStorage valuesStorage, List<Action> destroyers) where TContainerAttribute : System.Attribute where TPropertyStorage : class, INotifyPropertyChanged
        {
            int hashCode = typeof(TContainerAttribute).GetHashCode();
            if (!AppPreferences.LazyCache.Value.ContainsKey(hashCode))
            {
                return;
            }
            AppPreferences.LazyCache.Value[hashCode].Aggregate(destroyers, delegate(List<Action> list, Type propProviderType)
            {
                AppPreferences.ParseAttributes<TContainerAttribute>(propProviderType, delegate(PrefsPropertyAttribute pAttr, PropertyInfo pInfo, TContainerAttribute prefContainerAttr)
                {
                    Type type = typeof(TPropertyStorage);
                    if (pAttr.PropertyStorageType != type && !pAttr.PropertyStorageType.IsAssignableFrom(type))
                    {
                        return;
                    }
                    // Any failure, including a bad cast inside ContainerForStorage, is dropped so
                    // the remaining properties are still processed.
                    try
                    {
                        PrefPropertyProxyFactory.Create<TPropertyStorage>(valuesStorage, pAttr, pInfo, AppPreferences.ContainerForStorage<TContainerAttribute>(prefContainerAttr, valuesStorage));
                    }
                    catch (System.Exception)
                    {
                    }
                });
                return list;
            });
        }

		/// <summary>
		/// Walks the marked properties of TPropertiesProvider, asks factoryFunc for a value, and
		/// assigns each non-null result to the provider instance. Each successful assignment adds
		/// an undo action that sets the property back to null. A failure on one property is logged
		/// and skipped, and earlier bindings stay in place.
		/// </summary>
		static List<Action> BindProperties<TPropertiesProvider, TPreferenceContainerAttr>(TPropertiesProvider propertiesProvider, Func<PrefsPropertyAttribute, PropertyInfo, TPreferenceContainerAttr, object> factoryFunc) where TPropertiesProvider : class where TPreferenceContainerAttr : System.Attribute
		{
			List<Action> destroyers = new List<Action>();
			AppPreferences.ParseAttributes<TPreferenceContainerAttr>(typeof(TPropertiesProvider), delegate (PrefsPropertyAttribute pAttr, PropertyInfo pInfo, TPreferenceContainerAttr prefContainer)
			{
				try
				{
					object obj = factoryFunc(pAttr, pInfo, prefContainer);
					if (obj == null)
					{
						return;
					}
					pInfo.SetValue(propertiesProvider, obj);
					PropertyInfo infoForDestroyer = pInfo;
                    // The undo action holds the provider weakly, so the returned list does not
                    // keep it alive. If the provider has been collected, the undo does nothing.
                    LogoFX.Core.WeakReference<TPropertiesProvider> weakPropertiesProvider = LogoFX.Core.WeakReference<TPropertiesProvider>.Create(propertiesProvider);
                    destroyers.Add(delegate
					{
						try
						{
                            TPropertiesProvider target = weakPropertiesProvider.Target;
                            if (target != null)
							{
								infoForDestroyer.SetValue(target, null);
							}
						}
						catch (System.Exception e)
						{
							Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Debug, e, "Failed to un-bind preference observer " + infoForDestroyer.Name);
						}
					});
				}
				catch (System.Exception e)
				{
					Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Debug, e, "Failed to set preference value of property " + pInfo.Name);
				}
			});
			return destroyers;
		}

		static void ParseAttributes<TPreferenceContainerAttr>(Type propertiesPoviderType, Action<PrefsPropertyAttribute, PropertyInfo, TPreferenceContainerAttr> result) where TPreferenceContainerAttr : System.Attribute
		{
			// First throws when the type lacks TPreferenceContainerAttr, so callers must pass only
			// types that carry it. Inherited attributes count, both on the type and on its
			// properties.
			TPreferenceContainerAttr preferenceContainerAttr = propertiesPoviderType.GetCustomAttributes(typeof(TPreferenceContainerAttr), true).OfType<TPreferenceContainerAttr>().First<TPreferenceContainerAttr>();
			// Only public instance properties are inspected. A property without
			// PrefsPropertyAttribute is skipped, and a property with several uses the first.
			foreach (PropertyInfo pInfo in propertiesPoviderType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				PrefsPropertyAttribute pAttr = pInfo.GetCustomAttributes(typeof(PrefsPropertyAttribute), true).OfType<PrefsPropertyAttribute>().FirstOrDefault<PrefsPropertyAttribute>();
				if (pAttr != null)
				{
					result(pAttr, pInfo, preferenceContainerAttr);
				}
			}
		}

        /// <summary>
        /// Picks the preference dictionary that a proxy reads and writes. Camera and recipe
        /// attributes hold a container indexed by camera serial or recipe Id, so storage must
        /// implement ICameraPropertyProvider or IProcessingRecipe respectively. Any other attribute
        /// must expose a Container property that is itself the dictionary. The getter is built by
        /// name, so every attribute needs a property called Container.
        /// </summary>
        static PreferncesDictionary<string, string> ContainerForStorage<TAttribute>(TAttribute attr, object storage) where TAttribute : Attribute
        {
            if (typeof(TAttribute) == typeof(CamerasContainerAttribute))
            {
                return ReflectionHelpers.BuildGet<TAttribute, CameraSettingsContainer>("Container").Invoke(attr)[((ICameraPropertyProvider)storage).CameraSerial];
            }
            if (typeof(TAttribute) == typeof(RecipeContainerAttribute))
            {
                return ReflectionHelpers.BuildGet<TAttribute, RecipeSettingsContainer>("Container").Invoke(attr)[((IProcessingRecipe)storage).Id];
            }
            return ReflectionHelpers.BuildGet<TAttribute, PreferncesDictionary<string, string>>("Container").Invoke(attr);
        }

        /// <summary>
        /// Maps a container attribute type's hash code to the query of types that carry it. All
        /// methods here share it, and only ValidateAttributesCache adds entries.
        /// </summary>
        static readonly Lazy<Dictionary<int, IEnumerable<Type>>> LazyCache = new Lazy<Dictionary<int, IEnumerable<Type>>>(() => new Dictionary<int, IEnumerable<Type>>());
		
		/// <summary>
		/// Holds the undo actions produced by binding and runs them on Dispose or, if Dispose is
		/// never called, from the finalizer.
		/// </summary>
		class BindingDestroyer : IDisposable
		{
			IEnumerable<Action> _destroyActions;

			public BindingDestroyer(IEnumerable<Action> destroyActions = null)
			{
				this._destroyActions = (destroyActions ?? new List<Action>());
			}

			internal bool IsEmpty
			{
				get
				{
                    return this._destroyActions.Any<Action>();
				}
			}

			internal void Append(IEnumerable<Action> destroyActions)
			{
				// Concat is lazy, but the appended lists are already built, so this only chains
				// them. Duplicate actions are kept, and each one would run.
				this._destroyActions = _destroyActions.Concat(destroyActions);
			}

			/// <summary>
			/// Runs every action once, in order, then nulls the list so a second Dispose or the
			/// finalizer does nothing. An action that throws stops the rest and leaves the list
			/// set.
			/// </summary>
			public void Dispose()
			{
				if (this._destroyActions == null)
				{
					return;
				}
				this._destroyActions.Apply(delegate (Action a)
				{
					a();
				});
				this._destroyActions = null;
			}

			/// <summary>
			/// If the object is dropped without Dispose, the undo actions run on the finalizer
			/// thread. GC.SuppressFinalize is not called, so a disposed instance still reaches here
			/// and returns early.
			/// </summary>
			~BindingDestroyer()
			{
				if (this._destroyActions == null)
				{
					return;
				}
				this.Dispose();
			}
		}
	}
}
