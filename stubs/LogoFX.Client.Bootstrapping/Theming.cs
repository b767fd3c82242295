// Stand-in for LogoFX.Client.Theming: skins found in assemblies, one current at a time, merged into the
// application's resources together with custom themes (such as a font size) laid over them.
// A skin is each compiled ResourceDictionary under Themes/Skins/ of an added assembly, in file-name order;
// its name is the dictionary's "ThemeName" string when it has one, else the file name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace LogoFX.Client.Theming
{
    public interface ICustomTheme
    {
        string Name { get; }
        ResourceDictionary Resources { get; }
    }

    public interface ITheme
    {
        string Name { get; }
        void ApplyCustomThemes(IEnumerable<ICustomTheme> customThemes);
    }

    public interface IThemesManager : INotifyPropertyChanged
    {
        ITheme CurrentTheme { get; set; }
        IEnumerable<ITheme> Themes { get; }
        int CurrentIndex { get; set; }
    }

    public class ThemesManager : IThemesManager
    {
        private const string SkinsFolder = "themes/skins/";
        private readonly List<Assembly> _assemblies = new List<Assembly>();
        private List<ITheme> _themes;
        private ITheme _currentTheme;

        public event PropertyChangedEventHandler PropertyChanged;

        // Loads the assembly (a file name is taken from the application's folder); its skins are read when first needed.
        public void AddDirectAssembly(string fileName)
        {
            var path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            _assemblies.Add(Assembly.LoadFrom(path));
            _themes = null;
        }

        public IEnumerable<ITheme> Themes => _themes ?? (_themes = _assemblies.SelectMany(FindSkins).ToList());

        public ITheme CurrentTheme
        {
            get => _currentTheme;
            set
            {
                if (ReferenceEquals(_currentTheme, value)) return;
                var old = _currentTheme as Theme;
                old?.Remove();
                _currentTheme = value;
                (value as Theme)?.Apply(old?.CustomThemes);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentTheme)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentIndex)));
            }
        }

        public int CurrentIndex
        {
            get => _currentTheme == null ? -1 : Themes.ToList().IndexOf(_currentTheme);
            set
            {
                var themes = Themes.ToList();
                if (value >= 0 && value < themes.Count) CurrentTheme = themes[value];
            }
        }

        private static IEnumerable<ITheme> FindSkins(Assembly assembly)
        {
            var name = assembly.GetName().Name;
            using (var stream = assembly.GetManifestResourceStream(name + ".g.resources"))
            {
                if (stream == null) return Enumerable.Empty<ITheme>();
                using (var reader = new ResourceReader(stream))
                    return reader.Cast<DictionaryEntry>().Select(e => (string)e.Key)
                        .Where(k => k.StartsWith(SkinsFolder, StringComparison.OrdinalIgnoreCase) && k.EndsWith(".baml", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                        .Select(k => (ITheme)new Theme(Path.GetFileNameWithoutExtension(k),
                            new Uri($"/{name};component/{k.Substring(0, k.Length - 5)}.xaml", UriKind.Relative)))
                        .ToList();
            }
        }
    }

    internal sealed class Theme : ITheme
    {
        private readonly string _fileName;
        private readonly Uri _source;
        private ResourceDictionary _dictionary;
        private bool _applied;

        public Theme(string fileName, Uri source)
        {
            _fileName = fileName;
            _source = source;
        }

        private ResourceDictionary Dictionary => _dictionary ?? (_dictionary = (ResourceDictionary)Application.LoadComponent(_source));

        public string Name => Dictionary["ThemeName"] as string ?? _fileName;

        public List<ICustomTheme> CustomThemes { get; private set; } = new List<ICustomTheme>();

        public void ApplyCustomThemes(IEnumerable<ICustomTheme> customThemes)
        {
            if (_applied) Merge(false, CustomThemes.Select(c => c.Resources));
            CustomThemes = customThemes?.Where(c => c != null).ToList() ?? new List<ICustomTheme>();
            if (_applied) Merge(true, CustomThemes.Select(c => c.Resources));
        }

        // The custom themes of the theme it replaces stay on, laid over this one.
        public void Apply(List<ICustomTheme> customThemes)
        {
            if (customThemes != null) CustomThemes = customThemes;
            Merge(true, new[] { Dictionary }.Concat(CustomThemes.Select(c => c.Resources)));
            _applied = true;
        }

        public void Remove()
        {
            Merge(false, new[] { Dictionary }.Concat(CustomThemes.Select(c => c.Resources)));
            _applied = false;
        }

        private static void Merge(bool add, IEnumerable<ResourceDictionary> dictionaries)
        {
            var merged = Application.Current?.Resources.MergedDictionaries;
            if (merged == null) return;
            foreach (var dictionary in dictionaries.Where(d => d != null))
            {
                if (add) merged.Add(dictionary);
                else merged.Remove(dictionary);
            }
        }

        public override string ToString() => Name;
    }
}
