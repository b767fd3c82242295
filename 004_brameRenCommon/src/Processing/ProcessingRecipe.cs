using System;
using System.Linq;
using Caliburn.Micro;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using GARTARO.C1.Core;

namespace brameRen.Common.Processing
{
    /// <summary>
    /// A named processing recipe kept in the preferences under its Id; its system and camera types
    /// decide which cameras list it.
    /// </summary>
    public class ProcessingRecipe : PropertyChangedBase, IProcessingRecipe
    {
        public const string DefaultRecipeName = "Recipe";

        /// <summary>The "no processing" entry every camera lists.</summary>
        public static readonly ProcessingRecipe NoRecipe = new ProcessingRecipe("NoRecipe") { Name = "No Recipe" };

        private string _name = DefaultRecipeName;
        private string _rgbWatchFolder;
        private string _nirWatchFolder;

        public ProcessingRecipe() : this(SerialNumberAnalyzer.RecipePrefix + Guid.NewGuid().ToString("N"))
        {
        }

        public ProcessingRecipe(string id)
        {
            Id = id;
            SystemTypes = new CollectionPresenter<SystemType>(Enum.GetValues(typeof(SystemType)).Cast<SystemType>(), t => t.ToString());
            CameraTypes = new CollectionPresenter<CameraType>(Enum.GetValues(typeof(CameraType)).Cast<CameraType>(), t => t.ToString());
        }

        public string Id { get; }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        /// <summary>Given by the processing side; null until then.</summary>
        public IProcessingSettings ProcessingSettings { get; set; }

        public IStyle Style { get; set; }

        public CollectionPresenter<SystemType> SystemTypes { get; }

        public CollectionPresenter<CameraType> CameraTypes { get; }

        public string RgbWatchFolder
        {
            get => _rgbWatchFolder;
            set => Set(ref _rgbWatchFolder, value);
        }

        public string NirWatchFolder
        {
            get => _nirWatchFolder;
            set => Set(ref _nirWatchFolder, value);
        }
    }
}
