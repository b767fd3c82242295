/*
 * Keeps one process-wide, lazily created library of styles, presets and defaults, keyed by GUID,
 * and saves, reloads, removes and deletes them on disk. The dictionary is filled by an async
 * loader, and every read or write of it goes through that loader's Data under one lock. Readers
 * get snapshots, so the library can change while they enumerate. Saving writes sidecar profiles
 * next to the style first, then writes the style file, and can reload it into the dictionary. Each
 * file's origin comes from the configured load-path root its path falls under.
 */
using GARTARO.C1.Core;
using GARTARO.C1.Core.ICPEngineWrappers;
using GARTARO.C1.Framework;
using ModelCoreWrapper;
using P1.ResharperAnnotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GARTARO.C1.Common.ImageCore;
using GARTARO.C1.Core.Adjustments;

namespace brameRen.Common.P1.C1.Components
{
  public partial class StyleLibrary : INotifyPropertyChanged
  {
    #region Constants and Statics

    public const string StyleFileExtension = "costyle";
    public const string PresetFileExtension = "copreset";
    public const string DefaultsFileExtension = "codefault";
    public const string StylePackFileExtension = "costylepack";
    private const Log.TraceTag StyleTraceTag = (Log.TraceTag)18;
    private const ProcessingEngine LccConversionEngine = (ProcessingEngine)1200;
    /// <summary>
    /// ExecutionAndPublication makes concurrent first calls to SharedInstance run
    /// CreateStyleLibrary once and share the same instance.
    /// </summary>
    [NotNull] private static readonly Lazy<StyleLibrary> s_styleLibraryLazy = new Lazy<StyleLibrary>(CreateStyleLibrary, LazyThreadSafetyMode.ExecutionAndPublication);
    
    #endregion // Constants and Statics

    #region Properties

    /// <summary>
    ///   The (Application-)shared style library instance.
    /// </summary>
    public static StyleLibrary SharedInstance => s_styleLibraryLazy.Value;

    [NotNull]
    public Dictionary<Guid, IStyle> StylesByGuid
    {
      get
      {
        lock (mStylesLock)
        {
          // Builds a new dictionary under the lock, so callers get a copy that later adds or
          // removes do not change.
          return mStyles.ToDictionary(kvp => kvp.Key, kvp => (IStyle)kvp.Value);
        }
      }
    }

    /// <summary>
    ///   Shared style list.
    /// </summary>
    public IEnumerable<StyleInLibrary> Styles
    {
      get
      {
        // This is an iterator, so the lock and snapshot are taken at the first MoveNext, not when
        // the property is read.
        StyleInLibrary[] styles;

        lock (mStylesLock)
        {
          styles = mStyles.Values.ToArray();
        }

        foreach (StyleInLibrary style in styles)
        {
          yield return style;
        }
      }
    }

    #endregion // Properties

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion // Events

    #region Members

    [NotNull] private readonly AsyncLoader<Dictionary<Guid, StyleInLibrary>> mStylesLoader;
    [NotNull] private readonly object mStylesLock = new object();
    [NotNull] private readonly Dictionary<StyleOrigins, StyleLoadPathConfiguration> mLoadPaths;

    /// <summary>
    /// Every access goes through the loader's Data.
    /// </summary>
    [NotNull]
    private Dictionary<Guid, StyleInLibrary> mStyles => mStylesLoader.Data;

    #endregion // Members

    private static StyleLibrary CreateStyleLibrary()
    {
      // Times construction of the library, including setting up its loader.
      using (new StopwatchTimer("StyleLibrary"))
      {
        StyleLibrary retval = new StyleLibrary();

        return retval;
      }
    }

    public StyleInLibrary GetStyleByGuid(Guid argGuid)
    {
      lock (mStylesLock)
      {
        // Returns null both for an unknown GUID and for a null value stored under it.
        if (mStyles.TryGetValue(argGuid, out StyleInLibrary retval))
        {
          return retval;
        }
      }

      return null;
    }

    /// <summary>
    /// Return all defaults for a certain engine and product.
    /// </summary>
    /// <param name="productID">e.g. EV_FUJI_F770_EXR_SUX2</param>
    /// <param name="engine"></param>
    /// <returns></returns>
    public IEnumerable<StyleInLibrary> GetDefaultsForProduct(string productID, CoProcessingEngine engine)
    {
      foreach (StyleInLibrary style in Styles)
      {
        // A match needs all three: same engine, PerTool origin, and a style name equal to the
        // product ID ignoring case.
        if (style.ProcessingEngine == engine &&
            style.Origin == (StyleOrigins.PerTool) &&
            string.Compare(style.StyleName, productID, StringComparison.OrdinalIgnoreCase) == 0)
        {
          yield return style;
        }
      }
    }

    public IEnumerable<StyleInLibrary> GetDefaultsForProductFilteredByTool(string productID, CoProcessingEngine engine, ToolPresetInfo toolPresetInfo)
    {
      // Styles with no relative source directory are dropped. Otherwise only the first directory
      // segment is compared, ignoring case, with the tool's folder name.
      return GetDefaultsForProduct(productID, engine)
             .Where(s =>
                      s.RelativeSourceDirectory.Any() &&
                      s.RelativeSourceDirectory.First().Equals(toolPresetInfo.FolderNameOnDisk, StringComparison.InvariantCultureIgnoreCase));
    }

    #region LoadStyles

    private StyleLibrary()
    {
      // Load paths are set before the loader is created, because origin and path lookups during
      // loading read mLoadPaths.
      mLoadPaths = GetStyleLoadPaths();
      mStylesLoader = new AsyncLoader<Dictionary<Guid, StyleInLibrary>>(LoadStylesFromDisk, nameof(LoadStylesFromDisk), false);
      mStylesLoader.LoadingDone += StylesLoader_LoadingDone;
    }

    private Dictionary<StyleOrigins, StyleLoadPathConfiguration> GetStylePathConfigs()
    {
      var dictionary = new Dictionary<StyleOrigins, StyleLoadPathConfiguration>();

      // Factory styles
      string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      // Only the PackageStyle origin is configured: a "Styles" folder next to the running
      // assembly. The source path is null.
      dictionary.Add(StyleOrigins.PackageStyle, new StyleLoadPathConfiguration(Path.Combine(dir, "Styles"), null));

      return dictionary;
    }

    /// <summary>
    /// Retrieves the style load paths.
    /// </summary>
    /// <returns>The dictionary of Origins mapped to local Styles Load Paths and Styles Source Paths</returns>
    private Dictionary<StyleOrigins, StyleLoadPathConfiguration> GetStyleLoadPaths()
    {
      return GetStylePathConfigs();
    }

    private void StylesLoader_LoadingDone(object sender, EventArgs e)
    {
    }

    private IEnumerable<string> FilterStyleFiles(IEnumerable<string> files, List<string> filter)
    {
      // A null or empty filter lets every file through.
      bool isNullFilter = filter == null || filter.Count == 0;
      foreach (string fullpath in files)
      {
        string name = Path.GetFileNameWithoutExtension(fullpath);
        // Matches on the file name without its extension, ignoring case, so "Portrait.costyle"
        // passes a filter of "portrait".
        if (isNullFilter || filter.Contains(name, StringComparer.InvariantCultureIgnoreCase))
        {
          yield return fullpath;
        }
      }
    }

    private IEnumerable<StyleInLibrary> OrderStylesByFilter(IEnumerable<StyleInLibrary> styles, List<string> filter)
    {
      // Without a filter, styles are sorted by Filename.
      if ((filter == null) || (filter.Count == 0))
      {
        foreach (StyleInLibrary v in styles.OrderBy(s => s.Filename))
          yield return v;
      }
      else
      {
        // With a filter, output follows filter order. For each name only the first style whose
        // file name matches is yielded, and names with no match are skipped. Filter ["b","a"] over
        // a.costyle and b.costyle yields b then a.
        foreach (string name in filter)
        {
          StyleInLibrary s = styles.FirstOrDefault(style => string.Compare(Path.GetFileNameWithoutExtension(style.Filename), name, StringComparison.InvariantCultureIgnoreCase) == 0);
          if (s != null)
            yield return s;
        }
      }
    }

    private List<StyleInLibrary> LoadStylesFromDirectory(string path, bool renameInternalStyleNameIfItDoesntMatchFilename, List<string> filter)
    {
      var retval = new List<StyleInLibrary>();
      try
      {
        if (Directory.Exists(path))
        {
          // Searches subfolders too. The list holds styles, then presets, then defaults, and is
          // reordered at the end.
          IEnumerable<string> styleFullpathFiles = Directory.GetFiles(path, ("*." + StyleFileExtension), SearchOption.AllDirectories)
                                                       .Concat(Directory.GetFiles(path, ("*." + PresetFileExtension), SearchOption.AllDirectories))
                                                       .Concat(Directory.GetFiles(path, ("*." + DefaultsFileExtension), SearchOption.AllDirectories));
          styleFullpathFiles = FilterStyleFiles(styleFullpathFiles, filter);
          foreach (string fullpath in styleFullpathFiles)
          {
            bool success = false;
            Exception exception = null;
            try
            {
              // A load that throws or returns null only logs and skips this file. The rest of the
              // folder still loads.
              StyleInLibrary s = LoadStyle(fullpath, out bool styleNameUpdated_Resave);
              if (s != null)
              {
                retval.Add(s);
                // When asked to, a style whose internal name was changed to match its filename is
                // written back to the same file.
                if (renameInternalStyleNameIfItDoesntMatchFilename && styleNameUpdated_Resave)
                {
                  WriteStyleToFile(s, fullpath);
                }
                success = true;
              }
            }
            catch (Exception ex)
            {
              exception = ex;
            }

            if (!success)
            {
              string details = exception == null ? string.Empty : $"[Exception: {exception}";
              Log.LogLine(Log.TraceLevel.Error, 0, $"Failed loading style: Filename {fullpath} {details}");
            }
          }
          // Filtering and ordering happen after all files have been tried.
          retval = OrderStylesByFilter(retval, filter).ToList();
        }
      }
      catch (Exception ex)
      {
        // A missing folder gives an empty list. Errors outside the per-file loop are logged here,
        // and whatever was collected by then is returned.
        Log.LogLine(Log.TraceLevel.Error, 0, "Failed loading style directory: " + (path ?? string.Empty) + ex);
      }
      return retval;
    }

    /// <summary>
    /// Loads a style from the given file, using the origin determined for its path.
    /// </summary>
    /// <param name="fullPathFilename"></param>
    /// <param name="styleNameUpdated_Resave"></param>
    /// <returns>An initialized style in case of success, null if not.</returns>
    public StyleInLibrary LoadStyle(string fullPathFilename, out bool styleNameUpdated_Resave)
    {
      // The origin comes from the longest configured root the file is under. Its root path is
      // passed to the loader along with it.
      StyleOrigins origin = GetOriginFromPath(fullPathFilename);
      string path = GetPath(origin);
      var loadParserErrors = new List<ImagePersistency.SettingsParserError>();
      StyleInLibrary retval = StyleInLibrary.Load(fullPathFilename, origin, path, loadParserErrors, out styleNameUpdated_Resave);
      // Parser errors are only logged. The style is still returned even if some settings failed to
      // parse.
      foreach (ImagePersistency.SettingsParserError error in loadParserErrors)
      {
        Log.LogLine(Log.TraceLevel.Error, 0, $"{error.Description}: {error.Detail}");
      }
      return retval;
    }

    #endregion

    #region SaveStyle

    internal bool SaveAdjustmentsClipboardEntryListAsStyle(ICoreVariant sourceVariant, [NotNull] AdjustmentsClipboardEntryList entries, string styleSource, string fullpathFilename, string filenameWithoutCoStyle, bool addToStyleList)
    {
      // Drops the "Style" entry so it is not pasted into the new style's properties.
      if (entries.Contains("Style"))
        entries.Remove("Style");
      
      var propertySet = new PropertySet();
      foreach (var entry in entries)
      {
        // Only checked, non-null entries are pasted.
        if ((entry != null) && entry.IsChecked)
          entry.PasteToStylePropertySet(propertySet, true);
      }

      return SavePropertySetAsStyle(propertySet, entries.ProcessingEngine, styleSource, fullpathFilename, filenameWithoutCoStyle, addToStyleList);
    }

    public bool SavePropertySetAsStyle(IPropertySet style, CoProcessingEngine engine, string styleSource, string fullpathFilename, string filenameWithoutCoStyle, bool addToStyleList)
    {
      StyleOrigins origin;

      try
      {
        // Sidecar profiles are written first. If that throws, nothing else is written and false is
        // returned.
        MakeSideCarsLocal(style, fullpathFilename);
      }
      catch (Exception ex)
      {
        // Well - it looks like we cannot save the style
        Log.LogLineApplication("Unable to save sidecars for style " + fullpathFilename + " because of exception " + ex
                               + " aborting");
        return false;
      }

      // An empty filename gives origin None. Otherwise the origin comes from the target folder.
      if (!string.IsNullOrEmpty(fullpathFilename))
      {
        string path = Path.GetDirectoryName(fullpathFilename);
        origin = GetOriginFromPath(path);
      }
      else
        origin = StyleOrigins.None;

      // These overwrite values in the caller's property set. Each save gets a fresh UUID, so
      // saving twice to the same file gives two different identities.
      style.SetValue("StyleName", filenameWithoutCoStyle);
      style.SetValue("UUID", Guid.NewGuid());
      style.SetValue("StyleSource", styleSource);

      StyleInLibrary newStyle = StyleInLibrary.StyleFromPropertySet(style, engine, origin, fullpathFilename);

      // Creates any missing folders on the target path before writing.
      FileHelpers.CreateDirectoryRecursive(fullpathFilename);
      // Write errors are logged, and this method then returns false.
      if (!WriteStyleToFile(newStyle, fullpathFilename))
      {
        return false;
      }

      if (addToStyleList)
      {
        // Reloading from disk means the library holds the style as it was saved, with any
        // load-time name fixes.
        newStyle = LoadStyle(fullpathFilename, out bool styleNameUpdated_Resave);
        if (newStyle == null)
        {
          return false;
        }
        lock (mStylesLock)
        {
          string newStyleFullPath = Path.GetFullPath(newStyle.FullPathFilename);
          // Looks for an existing entry stored at the same file. Full paths are compared ignoring
          // case, and entries with no path compare as empty.
          StyleInLibrary oldStyle = (from kvp in mStyles
                                     select new
                                              {
                                                kvp,
                                                fullStylePath = kvp.Value?.FullPathFilename ?? String.Empty,
                                              })
                                    .Select(a => new
                                                 {
                                                   a.kvp,
                                                   correctedStylePath = string.IsNullOrWhiteSpace(a.fullStylePath) ? string.Empty : Path.GetFullPath(a.fullStylePath),
                                                 })
                                    .Where(a => newStyleFullPath.Equals(a.correctedStylePath, StringComparison.InvariantCultureIgnoreCase))
                                    .Select(a => a.kvp.Value)
                                    .FirstOrDefault();

          // The entry that pointed at the overwritten file is removed so the file is not listed
          // twice under different UUIDs.
          if (oldStyle != null && oldStyle.UUID != newStyle.UUID)
          {
            RemoveFromList(oldStyle);
          }
          // Dictionary.Add throws if the UUID is already present. The reloaded style carries the
          // UUID set just above.
          mStyles.Add(newStyle.UUID, newStyle);
        }
      }

      return true;
    }

    private static void MakeSideCarsLocal(IPropertySet argStyle, string argStyleFullPathFilename)
    {
      // The ICC profile is handled before the LCC profile. Exceptions from either go to
      // SavePropertySetAsStyle.
      MakeICCLocal(argStyle, argStyleFullPathFilename);
      MakeLCCLocal(argStyle, argStyleFullPathFilename);
    }

    private static void MakeLCCLocal(IPropertySet argStyle, string argStyleFullPathFilename)
    {
      if (!argStyle.Contains("LCCSideCarInMemory"))
      {
        return;
      }

      McLCCProfile profile = argStyle.GetValue<McLCCProfile>("LCCSideCarInMemory");

      // Missing, null or empty in-memory LCC data leaves the property set unchanged.
      if ((profile == null) || profile.Empty)
      {
        return;
      }

      string newLCCFilename = StyleInLibrary.GetLocalLCCProfilePathForStyle(profile.displayName, argStyleFullPathFilename);
      // The persisted reference holds the profile's display name.
      argStyle.SetValue("LccidForPersistency", new McSideCarID(profile.displayName, 0));
      // An existing sidecar file is kept, not overwritten.
      if (!File.Exists(newLCCFilename))
      {
        FileHelpers.WriteAllBytesRecursively(newLCCFilename, profile.rawData);
      }
    }

    private static void MakeICCLocal(IPropertySet argStyle, string argStyleFullPathFilename)
    {
      if (!argStyle.Contains("ColorProfile"))
      {
        return;
      }

      McICCProfile profile = argStyle.GetValue<McICCProfile>("ColorProfile");
      if ((profile == null) || profile.Empty)
      {
        return;
      }

      // Only profiles marked local are copied next to the style.
      if (!profile.isLocal)
      {
        return;
      }

      string newICCFilename = StyleInLibrary.GetLocalICCProfilePathForStyle(profile.displayName, argStyleFullPathFilename, out string destDir);
      // Unlike the LCC case, the persisted reference holds the destination directory returned by
      // the path helper, not the profile name.
      argStyle.SetValue("ColorProfileForPersistency", new McSideCarID(destDir, 0));
      if (!File.Exists(newICCFilename))
      {
        FileHelpers.WriteAllBytesRecursively(newICCFilename, profile.rawData);
      }
    }

    public static bool WriteStyleToFile(IStyle style, string fullpathFilename)
    {
      try
      {
        // Failures are logged and reported as false.
        ImagePersistency.WriteStyleLayer(fullpathFilename, style);
        return true;
      }
      catch (Exception ex)
      {
        // Logs "null" in place of a missing path.
        Log.LogException(Log.TraceLevel.Error, 0, ex, "Failed writing style to " + (fullpathFilename ?? "null"));
        return false;
      }
    }

    private bool ValidateFile(string argPath)
    {
      // A file counts as valid only if it lies under one of the configured load roots.
      if (!PathIsFindableByLibrary(argPath))
      {
        return false;
      }

      return true;
    }

    #endregion

    #region RemoveStyle

    public bool PathIsFindableByLibrary(string path)
    {
      var fullpath = Path.GetFullPath(path);
      // A plain, case-insensitive string prefix test against each root. No directory boundary is
      // checked.
      return mLoadPaths.Values.Any(p => fullpath.StartsWith(p.Path, StringComparison.InvariantCultureIgnoreCase));
    }

    internal bool DeleteStyle(IStyle iS)
    {
      // Anything that is not a StyleInLibrary, or has no file path, gives false without touching
      // the library.
      var style = iS as StyleInLibrary;
      try
      {
        if (string.IsNullOrEmpty(style?.FullPathFilename)) { return false; }

        // The file is deleted before the entry is removed. If deletion throws, the library keeps
        // the style and false is returned.
        File.Delete(style.FullPathFilename);

        RemoveFromList(style);
        return true;
      }
      catch (Exception ex)
      {
        Log.LogLine(Log.TraceLevel.Error, StyleTraceTag, "Could not delete style/preset: " + ex);
      }
      return false;
    }

    /// <summary>
    ///   Remove a given style from the library.
    /// </summary>
    public void RemoveFromList(StyleInLibrary s)
    {
      lock (mStylesLock)
      {
        // An unknown UUID is ignored.
        mStyles.Remove(s.UUID);
      }
    }

    #endregion

    #region WellKnownPaths

    [NotNull]
    public string GetPath(StyleOrigins origin)
    {
      // Origins without a configured path give an empty string, never null.
      if (mLoadPaths.TryGetValue(origin, out StyleLoadPathConfiguration value))
      {
        return value.Path;
      }

      return string.Empty;
    }

    public StyleOrigins GetOriginFromPath(string path)
    {
      var fullpath = Path.GetFullPath(path);
      var foundLongestPathMatch = -1;
      var theOrigin = StyleOrigins.None;
      foreach (var pathConfig in mLoadPaths)
      {
        // Unlike PathIsFindableByLibrary, this prefix test is case-sensitive. The longest matching
        // root wins, so with roots C:\S and C:\S\U a file under C:\S\U takes the second root's
        // origin. No match leaves None.
        if (fullpath.StartsWith(pathConfig.Value.Path) && (pathConfig.Value.Path.Length > foundLongestPathMatch))
        {
          foundLongestPathMatch = pathConfig.Value.Path.Length;
          theOrigin = pathConfig.Key;
        }
      }

      return theOrigin;
    }

    #endregion

    #region Sidecar helpers

    [NotNull]
    public static string CreateLocalLCCFileName(string argDestinationDirectory, string argFilename, string argLccid)
    {
      // Builds "<dir>\<filename>.<lccid>.lcc", so ("d","Portrait","X1") gives d\Portrait.X1.lcc.
      return Path.Combine(argDestinationDirectory, argFilename + "." + argLccid + ".lcc");
    }

    #endregion

    #region Upgrading

    /// <summary>
    ///   Converts a LCC to a tool style in the user styles directory. The style name is taken from the file name of the preset path.
    /// </summary>
    /// <param name="srcLCCPath">The full path of the source LCC file.</param>
    /// <param name="styleSource">The source recorded in the created style.</param>
    /// <param name="relativePresetPath">The path of the style file to create, relative to the user styles directory.</param>
    public void ConvertLCCToStyle(string srcLCCPath, string styleSource, string relativePresetPath)
    {
      // The target path is the User origin's configured path joined with the relative preset path.
      string addFile = Path.Combine(GetPath(StyleOrigins.User), relativePresetPath);

      var propertySet = new PropertySet();
      string name = Path.GetFileNameWithoutExtension(srcLCCPath);

      byte[] arr = null;
      try
      {
        // Read failures are swallowed here and treated like an empty file below.
        arr = File.ReadAllBytes(srcLCCPath);
      }
      catch { }

      if ((arr == null) || (arr.Length == 0))
      {
        Log.LogLine(Log.TraceLevel.Error, StyleTraceTag, "Unable to read the sidecar for the style, aborting");
        return;
      }

      // The profile is named after the source LCC file without its extension.
      var prof = new McLCCProfile(name, arr);

      propertySet.SetValue("LCCSideCarInMemory", prof);
      propertySet.SetValue("LensColorCast", true);
      // The style name is the target file's name, the engine is translated from the fixed
      // conversion engine, and the new style is added to the library. Whether the save succeeded
      // is not reported to the caller.
      SavePropertySetAsStyle(propertySet, VariantEnumTranslationUtils.TranslateICProcEngineToAppProcEngine(LccConversionEngine), styleSource, addFile, Path.GetFileNameWithoutExtension(addFile), true);
    }

    #endregion // Upgrading
  }
}
