using System;
using System.Collections.Generic;
using GARTARO.C1.Core;

namespace brameRen.Common.P1.C1.Components
{
  public partial class StyleLibrary
  {
    /// <summary>
    /// Loads the styles of every load path; a UUID met twice keeps its first style.
    /// </summary>
    private Dictionary<Guid, StyleInLibrary> LoadStylesFromDisk()
    {
      var styles = new Dictionary<Guid, StyleInLibrary>();
      foreach (var config in mLoadPaths.Values)
      {
        foreach (var style in LoadStylesFromDirectory(config.Path, false, config.FileNameFilter))
        {
          if (!styles.ContainsKey(style.UUID))
            styles.Add(style.UUID, style);
        }
      }
      return styles;
    }
  }
}
