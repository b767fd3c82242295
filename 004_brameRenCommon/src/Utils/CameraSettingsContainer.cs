using System.Configuration;
using System.Xml.Serialization;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Used to store settings related to a plugin, for example, exposures, rotations, and settings. 
    /// It is a dictionary of dictionaries, with the Key the setting name (e.g. exposures), and the PreferenceDictionary a source name to value.
    /// </summary>
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public partial class CameraSettingsContainer : SerializableDictionary<string, PreferncesDictionary<string, string>>
    {
        /// <summary>
        /// Reading a missing setting name adds an empty inner dictionary, so the result is never
        /// null. A read can therefore grow the container and change what gets serialized.
        /// </summary>
        public new PreferncesDictionary<string, string> this[string key]
        {
            get
            {
                if (!ContainsKey(key))
                {
                    AddEmpty(key);
                }

                return base[key];
            }
            // Replaces the whole inner dictionary for that setting name.
            set { base[key] = value; }
        }

        private void AddEmpty(string key)
        {
            Add(key, new PreferncesDictionary<string, string>());
        }
    }
}
