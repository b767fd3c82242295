using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LogoFX.Client.Theming;

namespace brameRen.Client.Shared.Helpers
{
    /// <summary>
    /// The font sizes the user may lay over the skin: each sets the resource "AppFontSize".
    /// </summary>
    public static class FontThemeHelper
    {
        private sealed class FontSizeTheme : ICustomTheme
        {
            public FontSizeTheme(string name, double size)
            {
                Name = name;
                Resources = new ResourceDictionary { ["AppFontSize"] = size };
            }

            public string Name { get; }
            public ResourceDictionary Resources { get; }
        }

        public static IEnumerable<ICustomTheme> Themes { get; } =
            new[] { ("NORMAL", 12d), ("LARGE", 14d), ("LARGER", 16d) }.Select(t => (ICustomTheme)new FontSizeTheme(t.Item1, t.Item2)).ToList();
    }
}
