using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GARTARO.C1.Framework;

namespace brameRen.Common.Utils
{
    public partial class CameraSettingsContainer
    {
        // XmlSerializer (the settings loader) needs a parameterless constructor.
        public CameraSettingsContainer() : this(null, null) { }

        /// <summary>
        /// Registers this instance on a static property, in the same way as the recipe container.
        /// </summary>
        public CameraSettingsContainer(Type containerType = null, string containerProperty = null)
        {
            if (containerType != null)
            {
                if (containerProperty != null)
                    containerType.GetProperty(containerProperty)?.SetValue(this, this);
                else
                    containerType.GetProperties().FirstOrDefault(_ => _.GetValue(null) is CameraSettingsContainer)?.SetValue(this, this);
            }
        }

        public string this[string sVar, string key]
        {
            get
            {
                // A missing or empty entry gives an empty string, but a parse failure gives null.
                if (!PreferncesContainer.ContainsKey(key) || string.IsNullOrEmpty(PreferncesContainer[key]))
                    return String.Empty;
                try
                {
                    XElement root = XElement.Parse(PreferncesContainer[key]);
                    // The lookup uses a name attribute, but the setter below writes name as a
                    // child element.
                    return root.Descendants("var")
                        .Where(e => e.Attributes().Any(a => a.Name == "name"))
                        .Where(e => e.Attribute("name").Value == sVar)
                        .Select(e => e.Element("value").Value).FirstOrDefault();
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
                    // Duplicate or malformed var entries make this throw, and the stored content
                    // is then rebuilt from scratch.
                    dic = root.Descendants("var").ToDictionary(
                        e => e.Attribute("name").Value,
                        e => e.Elements("value").ToDictionary(a => a.Attribute("name").Value, v => v.Value));
                }
                catch (Exception e)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Incorrect container preference format");
                    dic = new Dictionary<string, Dictionary<string, string>>();
                }
                // A new variable gets name, value and type child elements, with type always
                // "string".
                if (dic.ContainsKey(sVar))
                    dic[sVar]["value"] = value;
                else
                    dic[sVar] = new Dictionary<string, string>
                    {
                        { "name", sVar },
                        { "value", value },
                        { "type", "string" }
                    };
                
                PreferncesContainer[key] = new XDocument(
                    new XElement("collection", dic.Select(e => new XElement("var", 
                        e.Value.Select(a => new XElement(a.Key, a.Value)).ToArray()))
                    )).ToString();
            }
        }
    }
}
