using System.IO;
using System.Xml.Serialization;
using brameRen.Common.Utils;
using Xunit;

namespace brameRen.Tests.Common
{
    public class SettingsContainerTests
    {
        // The settings loader stores SettingsSerializeAs.Xml values with XmlSerializer.
        static T SaveAndLoad<T>(T container)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, container);
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(writer.ToString()));
        }

        static T Load<T>(string xml) => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));

        [Fact]
        public void ContainersSurviveASaveAndAFreshLoad()
        {
            var cameras = new CameraSettingsContainer();
            cameras["CF000123"]["Exposure"] = "1.5";
            var recipes = new RecipeSettingsContainer();
            recipes["recipe-1"]["Format"] = "Tiff";
            var system = new SystemSettingsContainer { ["GpsLeapSeconds"] = "18" };

            Assert.Equal("1.5", SaveAndLoad(cameras)["CF000123"]["Exposure"]);
            Assert.Equal("Tiff", SaveAndLoad(recipes)["recipe-1"]["Format"]);
            Assert.Equal("18", SaveAndLoad(system)["GpsLeapSeconds"]);
        }

        [Fact]
        public void TheDefaultSettingValuesLoadAsEmptyContainers()
        {
            Assert.Empty(Load<CameraSettingsContainer>("<CameraSettingsContainer />"));
            Assert.Empty(Load<RecipeSettingsContainer>("<RecipeSettingsContainer />"));
            Assert.Empty(Load<SystemSettingsContainer>("<SystemSettingsContainer />"));
        }
    }
}
