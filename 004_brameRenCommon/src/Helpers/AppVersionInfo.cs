using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace brameRen.Common.Helpers
{
    public class AppVersionInfo : IAppInfo
    {
        private static readonly Lazy<AppVersionInfo> Lazy = new Lazy<AppVersionInfo>
            (() => new AppVersionInfo());
        public static AppVersionInfo Instance => Lazy.Value;
        public string AppName { get; private set; }
        public string AppVersion { get; private set; }
        public string BuildNumber { get; private set; }
        public string CommitId { get; private set; }
        public string Copyright { get; private set; }
        
        private AppVersionInfo()
        {
            var entry = Assembly.GetEntryAssembly();
            var name = entry.GetName();
            var version = name.Version;
            AppName = name.Name;
            AppVersion = $"{version.Major}.{version.Minor}.{version.Build}";
            BuildNumber = version.Revision.ToString(CultureInfo.InvariantCulture);
            var description = entry.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)
                                .OfType<AssemblyDescriptionAttribute>().FirstOrDefault();
            var attribute = Attribute.GetCustomAttribute(entry, typeof(AssemblyCopyrightAttribute), false) as AssemblyCopyrightAttribute;
            Copyright = attribute != null ? attribute.Copyright : "-";
            try
            {
                // Takes the first eight characters of the second space-separated word of the
                // description. A missing description, fewer than two words, or a second word
                // shorter than eight characters all land in the catch and leave "-".
                CommitId = description.Description.Split(' ')[1].Substring(0, 8);
            }
            catch
            {
                CommitId = "-";
            }
        }
    }
}
