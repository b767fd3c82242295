/*
 * Keeps named string variables in XML text under a key of PreferncesContainer, each var carrying
 * its name as an attribute, and can register itself in a static property of a given type. Unlike
 * the recipe and camera containers, the setter edits the parsed document in place rather than
 * rebuilding it, so unrelated content is kept.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GARTARO.C1.Framework;

namespace brameRen.Common.Utils
{
    public partial class SystemSettingsContainer
    {
        // XmlSerializer (the settings loader) needs a parameterless constructor.
        public SystemSettingsContainer() : this(null, null) { }

        /// <summary>
        /// Sets the named property, or the first public static property able to hold or already
        /// holding a SystemSettingsContainer, to this instance.
        /// </summary>
        public SystemSettingsContainer(Type containerType = null, string containerProperty = null)
        {
            if (containerType != null)
            {
                if (containerProperty != null)
                    containerType.GetProperty(containerProperty)?.SetValue(this, this);
                else
                    containerType.GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(_ => typeof(SystemSettingsContainer).IsAssignableFrom(_.PropertyType) || _.GetValue(null) is SystemSettingsContainer)?.SetValue(this, this);
            }
        }
        
        public string this[string sVar, string key]
        {
            get
            {
                if (!PreferncesContainer.ContainsKey(key) || string.IsNullOrEmpty(PreferncesContainer[key]))
                    return null;
                try
                {
                    XElement root = XElement.Parse(PreferncesContainer[key]);
                    // Vars without a name attribute are skipped. The first match's value child is
                    // returned, or null when nothing matches.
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
                XDocument root;
                try
                {
                    root = XDocument.Parse(PreferncesContainer[key]);
                }
                catch (Exception e)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Incorrect container preference format");
                    // An entry that fails to parse is logged and replaced by an empty document, so
                    // its previous text is lost on save.
                    root = new XDocument();
                }
                // The setter updates the var whose name attribute matches the variable name.
                var variable = root.Descendants("var").FirstOrDefault(e => (string)e.Attribute("name") == sVar);
                if (variable == null)
                {
                    (root.Root ?? (XContainer)root).Add(new XElement("var",
                        new XAttribute("name", sVar),
                        new XElement("value", value)));
                }
                else
                {
                    variable.Element("value").SetValue(value);
                }

                // XDocument.ToString writes the XML without a declaration.
                PreferncesContainer[key] = root.ToString();
            }
        }
    }
}
