using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using brameRen.Common.Processing;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// Counts the captures (IIQ and TIF files) waiting in the recipe's RGB and NIR watch folders and
    /// keeps the count up to date as files come and go or the folders change.
    /// </summary>
    public class OfflineProcessingModel : PropertyChangedBase, IOfflineProcessingModel, IDisposable
    {
        private static readonly string[] Patterns = { "*.IIQ", "*.TIF" };
        private readonly List<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
        private decimal _filesToAddCounter;

        public OfflineProcessingModel(IProcessingRecipe recipe)
        {
            Recipe = recipe;
            recipe.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IProcessingRecipe.RgbWatchFolder) || e.PropertyName == nameof(IProcessingRecipe.NirWatchFolder)) Watch();
            };
            Watch();
        }

        public IProcessingRecipe Recipe { get; }

        public decimal FilesToAddCounter
        {
            get => _filesToAddCounter;
            private set => Set(ref _filesToAddCounter, value);
        }

        public void Dispose()
        {
            _watchers.ForEach(w => w.Dispose());
            _watchers.Clear();
        }

        private IEnumerable<string> Folders => new[] { Recipe.RgbWatchFolder, Recipe.NirWatchFolder }
            .Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)).Distinct(StringComparer.OrdinalIgnoreCase);

        private void Watch()
        {
            Dispose();
            foreach (var folder in Folders)
            {
                var watcher = new FileSystemWatcher(folder) { NotifyFilter = NotifyFilters.FileName };
                watcher.Created += (s, e) => Count();
                watcher.Deleted += (s, e) => Count();
                watcher.Renamed += (s, e) => Count();
                watcher.EnableRaisingEvents = true;
                _watchers.Add(watcher);
            }
            Count();
        }

        private void Count()
        {
            try
            {
                FilesToAddCounter = Folders.Sum(f => Patterns.Sum(p => (decimal)Directory.GetFiles(f, p).Length));
            }
            catch (IOException)
            {
                // A folder gone while counting: the next change counts again.
            }
        }
    }
}
