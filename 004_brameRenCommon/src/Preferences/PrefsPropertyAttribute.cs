/*
 * Marks a property whose value is kept in a preference entry. It names the key, the storage type
 * and storage property, an optional default, and type and property names for converters.
 */
using System;
using brameRen.Common.Utils;

namespace brameRen.Common.Preferences
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrefsPropertyAttribute : System.Attribute
    {
        public readonly string PreferenceKey;

        public readonly string StoragePropertyName;

        public readonly Type PropertyStorageType;

        private string _defaultPreferenceValue;

        /// <summary>
        /// When both the provider type and the provider property are set, the default is read from
        /// that static string property on each access and the stored value is ignored. Otherwise
        /// the value set here is returned, which is null if it was never set.
        /// </summary>
        public string DefaultPreferenceValue
        {
            get
            {
                if (DefaultPreferenceProviderType != null && DefaultPreferenceProviderProperty != null)
                {
                    return ReflectionHelpers.BuildStaticGet<string>(DefaultPreferenceProviderType, DefaultPreferenceProviderProperty).Invoke();
                }
                return _defaultPreferenceValue;
            }
            set
            {
                _defaultPreferenceValue = value;
            }
        }

        /// <summary>
        /// PropertyStorageType is compared with the storage type when binding. It must name that
        /// type or, for the assembly scan, a base type or interface of it.
        /// </summary>
        public PrefsPropertyAttribute(string preferenceKey, Type propertyStorageType, string storagePropertyName)
        {
            PreferenceKey = preferenceKey;
            StoragePropertyName = storagePropertyName;
            PropertyStorageType = propertyStorageType;
        }

        public Type DefaultPreferenceProviderType { get; set; }

        public string DefaultPreferenceProviderProperty { get; set; }

        public Type PrefsToValueConverterType { get; set; }

        public string PrefsToValueConverterProperty { get; set; }

        public string ValueToPrefsConverterProperty { get; set; }

        public Type ValueToCameraConverterType { get; set; }

        public string ValueToCameraConverterProperty { get; set; }

        public string CameraToValueConverterProperty { get; set; }
    }
}
