// Stand-in for the engine's style library types (GARTARO.C1.Core; the engine framework is not served).
// Style files use this stand-in's own XML: <style engine="n"><p n="name" t="type">value</p>...</style>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GARTARO.C1.Common.ImageCore;
using ModelCoreWrapper;

namespace GARTARO.C1.Core
{
    public enum StyleOrigins { None, PackageStyle, User, PerTool }

    public class StyleInLibrary : IStyle
    {
        public IPropertySet Properties { get; private set; } = new PropertySet();
        public CoProcessingEngine ProcessingEngine { get; private set; }
        public StyleOrigins Origin { get; private set; }
        public string StyleName => Properties.GetValue<string>("StyleName");
        public Guid UUID => Properties.Contains("UUID") ? Properties.GetValue<Guid>("UUID") : Guid.Empty;
        public string FullPathFilename { get; private set; }
        public string Filename => Path.GetFileName(FullPathFilename ?? string.Empty);
        // Folders between the origin's root and the file, outermost first.
        public IEnumerable<string> RelativeSourceDirectory { get; private set; } = Enumerable.Empty<string>();

        public static StyleInLibrary StyleFromPropertySet(IPropertySet set, CoProcessingEngine engine, StyleOrigins origin, string fullPathFilename)
        {
            return new StyleInLibrary { Properties = set, ProcessingEngine = engine, Origin = origin, FullPathFilename = fullPathFilename };
        }

        // Null (and an error) when the file can't be read; a style name unlike the file name is
        // replaced by it, and a missing UUID is made, both reported through styleNameUpdated_Resave.
        public static StyleInLibrary Load(string fullPathFilename, StyleOrigins origin, string rootPath, List<ImagePersistency.SettingsParserError> errors, out bool styleNameUpdated_Resave)
        {
            styleNameUpdated_Resave = false;
            XElement root;
            try { root = XElement.Load(fullPathFilename); }
            catch (Exception e)
            {
                errors.Add(new ImagePersistency.SettingsParserError { Description = "Unreadable style " + fullPathFilename, Detail = e.Message });
                return null;
            }
            var set = new PropertySet();
            foreach (var p in root.Elements("p"))
                set.SetValue((string)p.Attribute("n"), ImagePersistency.Parse((string)p.Attribute("t"), p.Value));
            var name = Path.GetFileNameWithoutExtension(fullPathFilename);
            if (set.GetValue<string>("StyleName") != name) { set.SetValue("StyleName", name); styleNameUpdated_Resave = true; }
            if (!set.Contains("UUID")) { set.SetValue("UUID", Guid.NewGuid()); styleNameUpdated_Resave = true; }
            var engine = (CoProcessingEngine)int.Parse((string)root.Attribute("engine") ?? "0", CultureInfo.InvariantCulture);
            var style = StyleFromPropertySet(set, engine, origin, fullPathFilename);
            var dir = Path.GetDirectoryName(Path.GetFullPath(fullPathFilename));
            if (!string.IsNullOrEmpty(rootPath) && dir.StartsWith(Path.GetFullPath(rootPath), StringComparison.OrdinalIgnoreCase))
                style.RelativeSourceDirectory = dir.Substring(Path.GetFullPath(rootPath).Length)
                    .Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            return style;
        }

        // The lens cast profile beside the style: "<style>.<id>.lcc".
        public static string GetLocalLCCProfilePathForStyle(string displayName, string styleFullPathFilename)
        {
            return Path.Combine(Path.GetDirectoryName(styleFullPathFilename) ?? string.Empty,
                Path.GetFileNameWithoutExtension(styleFullPathFilename) + "." + displayName + ".lcc");
        }

        // The colour profile in the ICC folder beside the style: "ICC\<name>.icc".
        public static string GetLocalICCProfilePathForStyle(string displayName, string styleFullPathFilename, out string destinationDirectory)
        {
            destinationDirectory = Path.Combine(Path.GetDirectoryName(styleFullPathFilename) ?? string.Empty, "ICC");
            return Path.Combine(destinationDirectory, displayName + ".icc");
        }
    }

    public static class ImagePersistency
    {
        public class SettingsParserError
        {
            public string Description { get; set; }
            public string Detail { get; set; }
        }

        // Writes the text-convertible values of the style; in-memory objects (profiles) are left out.
        public static void WriteStyleLayer(string fullPathFilename, IStyle style)
        {
            var s = (StyleInLibrary)style;
            var root = new XElement("style", new XAttribute("engine", ((int)s.ProcessingEngine).ToString(CultureInfo.InvariantCulture)));
            foreach (var pair in s.Properties.Values)
                if (pair.Value is IConvertible || pair.Value is Guid)
                    root.Add(new XElement("p", new XAttribute("n", pair.Key), new XAttribute("t", pair.Value.GetType().FullName),
                        Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            root.Save(fullPathFilename);
        }

        internal static object Parse(string type, string text)
        {
            if (type == typeof(Guid).FullName) return Guid.Parse(text);
            var t = type == null ? null : Type.GetType(type);
            return t == null || t == typeof(string) ? text : Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }
    }

    public static class VariantEnumTranslationUtils
    {
        // The application's engine ids are the image core's, one to one.
        public static CoProcessingEngine TranslateICProcEngineToAppProcEngine(ProcessingEngine engine) => (CoProcessingEngine)(int)engine;
    }
}
