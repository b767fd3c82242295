/*
 * Keeps named string variables as XML text under a key of PreferncesContainer, each var identified
 * by a name child element, and can register itself in a static property of a given type. The
 * getter reads one value. The setter parses the whole entry, changes or adds one var, and writes
 * the XML back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GARTARO.C1.Framework;

namespace brameRen.Common.Utils
{
    public partial class RecipeSettingsContainer
    {
        // XmlSerializer (the settings loader) needs a parameterless constructor.
        public RecipeSettingsContainer() : this(null, null) { }

        /// <summary>
        /// Sets the named property, or else the first public static property that can hold or
        /// already holds a RecipeSettingsContainer, to this instance. Nothing happens when
        /// containerType is null.
        /// </summary>
        public RecipeSettingsContainer(Type containerType = null, string containerProperty = null)
        {
            if (containerType != null)
            {
                if (containerProperty != null)
                    containerType.GetProperty(containerProperty)?.SetValue(this, this);
                else
                    containerType.GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(_ => typeof(RecipeSettingsContainer).IsAssignableFrom(_.PropertyType) || _.GetValue(null) is RecipeSettingsContainer)?.SetValue(this, this);
            }
        }
        
        public string this[string sVar, string key]
        {
            get
            {
                // A missing or empty entry returns null, as do no match and XML that fails to
                // parse.
                if (!PreferncesContainer.ContainsKey(key) || string.IsNullOrEmpty(PreferncesContainer[key]))
                    return null;
                try
                {
                    XElement root = XElement.Parse(PreferncesContainer[key]);
                    // The getter looks for a name child element, as the setter writes it.
                    return root.Descendants("var")
                        .Where(e => e.Elements().Any(a => a.Name == "name"))
                        .Where(e => e.Element("name").Value == sVar)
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
                    // Every var needs a name child and a unique name. A missing name, a duplicate
                    // or bad XML is logged, and the setter starts from an empty map, so only sVar
                    // survives the rewrite.
                    dic = root.Descendants("var").ToDictionary(
                        e => e.Element("name").Value,
                        e => e.Elements().ToDictionary(a => a.Name.LocalName, v => v.Value));
                }
                catch (Exception e)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Incorrect container preference format");
                    dic = new Dictionary<string, Dictionary<string, string>>();
                }
                // An existing var has only its value changed. A new var gets name, value and type
                // "string".
                if (dic.ContainsKey(sVar))
                    dic[sVar]["value"] = value;
                else
                    dic[sVar] = new Dictionary<string, string>
                    {
                        { "name", sVar },
                        { "value", value},
                        { "type", "string" }
                    };
                
                // Each var's children are written from its map, name included. Setting Speed to 3
                // on an empty map gives
                // <collection><var><name>Speed</name><value>3</value><type>string</type></var></collection>.
                PreferncesContainer[key] = new XDocument(
                    new XElement("collection", dic.Select(e => new XElement("var", 
                        e.Value.Select(a => new XElement(a.Key, a.Value)).ToArray()))
                    )).ToString();
            }
        }
    }
}
