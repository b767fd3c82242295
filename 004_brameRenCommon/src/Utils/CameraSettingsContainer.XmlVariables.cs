/*
 * Stores named string variables as XML text under a key of PreferncesContainer, and lets the
 * container register itself in a static property of a given type. The indexer getter reads one
 * var's value by name. The setter rewrites the whole XML for the key, changing one var's value or
 * adding a new var.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GARTARO.C1.Framework;

namespace brameRen.Common.Utils
{
    public partial class CameraSettingsContainer
    {
        // XmlSerializer (the settings loader) needs a parameterless constructor.
        public CameraSettingsContainer() : this(null, null) { }

        /// <summary>
        /// With a property name, that property is set to this instance. Without one, the first
        /// public static property whose type can hold this container, or whose current value
        /// already is one, is set; the second test runs that property's getter. A null type does
        /// nothing.
        /// </summary>
        public CameraSettingsContainer(Type containerType = null, string containerProperty = null)
        {
            if (containerType != null)
            {
                if (containerProperty != null)
                    containerType.GetProperty(containerProperty)?.SetValue(this, this);
                else
                    containerType.GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(_ => typeof(CameraSettingsContainer).IsAssignableFrom(_.PropertyType) || _.GetValue(null) is CameraSettingsContainer)?.SetValue(this, this);
            }
        }

        public string this[string sVar, string key]
        {
            get
            {
                // A missing or empty entry gives an empty string, while a var that is not found,
                // or XML that fails to parse, gives null.
                if (!PreferncesContainer.ContainsKey(key) || string.IsNullOrEmpty(PreferncesContainer[key]))
                    return String.Empty;
                try
                {
                    XElement root = XElement.Parse(PreferncesContainer[key]);
                    // The lookup accepts name either as an attribute or as the child element
                    // written by the setter below.
                    return root.Descendants("var")
                        .Where(e => ((string)e.Attribute("name") ?? (string)e.Element("name")) == sVar)
                        .Select(e => (string)e.Element("value")).FirstOrDefault();
                }
                catch (Exception e)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Incorrect container preference format");
                }
                return null;
            }
            set
            {
                Dictionary<string, Dictionary<string, string>> dic;
                try
                {
                    XElement root = XElement.Parse(PreferncesContainer[key]);
                    // Maps each var name to its child elements other than name. Bad XML, a var
                    // with no name, or a repeated name is logged, and the map starts empty, so the
                    // rewrite keeps only sVar.
                    dic = root.Descendants("var").ToDictionary(
                        e => (string)e.Attribute("name") ?? (string)e.Element("name"),
                        e => e.Elements().Where(a => a.Name != "name").ToDictionary(a => a.Name.LocalName, v => v.Value));
                }
                catch (Exception e)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Incorrect container preference format");
                    dic = new Dictionary<string, Dictionary<string, string>>();
                }
                // An existing var has only its value replaced and keeps other children such as
                // type. A new var gets type "string".
                if (dic.ContainsKey(sVar))
                    dic[sVar]["value"] = value;
                else
                    dic[sVar] = new Dictionary<string, string>
                    {
                        { "name", sVar },
                        { "value", value },
                        { "type", "string" }
                    };
                
                // Name is always written as a child element, even when it was read from an
                // attribute. Setting Gain to 5 on an empty map gives
                // <collection><var><name>Gain</name><value>5</value><type>string</type></var></collection>.
                PreferncesContainer[key] = new XDocument(
                    new XElement("collection", dic.Select(e => new XElement("var", new XElement("name", e.Key),
                        e.Value.Where(a => a.Key != "name").Select(a => new XElement(a.Key, a.Value)).ToArray()))
                    )).ToString();
            }
        }
    }
}
