using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using brameRen.Common.Capturing;
using brameRen.Common.Preferences;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using Moq;
using Xunit;

namespace brameRen.Tests.Common
{
    public class PreferencesTests
    {
        // Stands for the application's user settings (Settings.Default.System/Cameras/Recipes).
        public static class Store
        {
            public static SystemSettingsContainer System { get; set; } = new SystemSettingsContainer();
            public static CameraSettingsContainer Cameras { get; set; } = new CameraSettingsContainer();
            public static RecipeSettingsContainer Recipes { get; set; } = new RecipeSettingsContainer();
        }

        public class SystemStorage : INotifyPropertyChanged
        {
            int _count;
            public event PropertyChangedEventHandler PropertyChanged;
            public int Count
            {
                get { return _count; }
                set { _count = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count))); }
            }
        }

        [SystemContainer(typeof(Store), "System")]
        public class SystemPrefs
        {
            [PrefsProperty("test.Count", typeof(SystemStorage), "Count", DefaultPreferenceValue = "3")]
            public PropertyProxy<int> Count { get; set; }
        }

        [CamerasContainer(typeof(Store), "Cameras")]
        public class CameraPrefs
        {
            [PrefsProperty("test.Folder", typeof(ICameraPropertyProvider), "CaptureDirectory")]
            public PropertyProxy<string> Folder { get; set; }
        }

        [RecipeContainer(typeof(Store), "Recipes")]
        public class RecipePrefs
        {
            [PrefsProperty("test.Name", typeof(IProcessingRecipe), "Name")]
            public PropertyProxy<string> Name { get; set; }

            [PrefsProperty("test.RgbWatchFolder", typeof(IProcessingRecipe), "RgbWatchFolder")]
            public PropertyProxy<string> RgbWatchFolder { get; set; }
        }

        // What the settings loader does on save and at the next start.
        static T SaveAndLoad<T>(T container)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, container);
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(writer.ToString()));
        }

        static Mock<ICameraPropertyProvider> Camera(string serial, string folder)
        {
            var camera = new Mock<ICameraPropertyProvider>();
            camera.SetupGet(c => c.CameraSerial).Returns(serial);
            camera.SetupProperty(c => c.CaptureDirectory, folder);
            return camera;
        }

        static Mock<IProcessingRecipe> Recipe(string id, string name)
        {
            var recipe = new Mock<IProcessingRecipe>();
            recipe.SetupGet(r => r.Id).Returns(id);
            recipe.SetupProperty(r => r.Name, name);
            recipe.SetupProperty(r => r.RgbWatchFolder);
            return recipe;
        }

        [Fact]
        public void ASystemPreferenceIsBoundWrittenBackAndRestoredAfterSaveAndLoad()
        {
            var storage = new SystemStorage();
            var prefs = new SystemPrefs();
            using (AppPreferences.BindProperties(prefs, storage))
            {
                Assert.Equal(3, storage.Count);
                prefs.Count.Value = 5;
                Assert.Equal("5", Store.System["test.Count"]);
                storage.Count = 7;
                Assert.Equal("7", Store.System["test.Count"]);
                Assert.Equal(7, prefs.Count.Value);
            }
            Assert.Null(prefs.Count);

            Store.System = SaveAndLoad(Store.System);
            var restored = new SystemStorage();
            AppPreferences.BindProperties(new SystemPrefs(), restored);
            Assert.Equal(7, restored.Count);
        }

        [Fact]
        public void CameraAndRecipePreferencesAreKeptPerSerialAndPerId()
        {
            var camera = Camera("CF001", @"C:\first");
            AppPreferences.BindProperties(new CameraPrefs(), camera.Object);
            camera.Object.CaptureDirectory = @"D:\captures";
            camera.Raise(c => c.PropertyChanged += null, new PropertyChangedEventArgs("CaptureDirectory"));
            var recipe = Recipe("recipe-1", "Default");
            var recipePrefs = new RecipePrefs();
            AppPreferences.BindProperties(recipePrefs, recipe.Object);
            recipePrefs.Name.Value = "Night";
            recipePrefs.RgbWatchFolder.Value = @"D:\rgb";

            Store.Cameras = SaveAndLoad(Store.Cameras);
            Store.Recipes = SaveAndLoad(Store.Recipes);
            var sameCamera = Camera("CF001", @"C:\first");
            var otherCamera = Camera("CF002", @"C:\other");
            AppPreferences.BindProperties(new CameraPrefs(), sameCamera.Object);
            AppPreferences.BindProperties(new CameraPrefs(), otherCamera.Object);
            // Recipes are read back as AppCore reads them at start: each stored id, then its members.
            var recipeIds = new List<string>();
            AppPreferences.ParseRecipePerfsAttrForSerial(typeof(PreferencesTests).Assembly, recipeIds.Add);
            Assert.Contains("recipe-1", recipeIds);
            var sameRecipe = Recipe("recipe-1", "Default");
            using (AppPreferences.SetPropertiesFromPrefes(typeof(PreferencesTests).Assembly, sameRecipe.Object)) { }

            Assert.Equal(@"D:\captures", sameCamera.Object.CaptureDirectory);
            Assert.Equal(@"C:\other", otherCamera.Object.CaptureDirectory);
            Assert.Equal("Night", sameRecipe.Object.Name);
            Assert.Equal(@"D:\rgb", sameRecipe.Object.RgbWatchFolder);
        }

        [Fact]
        public void RemovingPrefsOfACameraOrARecipeDropsThem()
        {
            AppPreferences.BindProperties(new CameraPrefs(), Camera("CF009", @"C:\x").Object);
            AppPreferences.BindProperties(new RecipePrefs(), Recipe("recipe-9", "Day").Object);

            AppPreferences.RemoveCameraPerfsForSerials(typeof(PreferencesTests).Assembly, new[] { "CF009" });
            AppPreferences.RemoveRecipePerfsForSerials(typeof(PreferencesTests).Assembly, new[] { "recipe-9" });

            Assert.False(Store.Cameras.ContainsKey("CF009"));
            Assert.False(Store.Recipes.ContainsKey("recipe-9"));
        }
    }
}
