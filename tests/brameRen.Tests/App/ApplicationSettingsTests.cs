using System.Configuration;
using System.IO;
using brameRen.Properties;
using Xunit;

namespace brameRen.Tests.App
{
    public class ApplicationSettingsTests
    {
        [Fact]
        public void CorruptUserConfigIsDeletedAndReported()
        {
            var path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            var saved = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "<configuration><not closed");
                var service = new ApplicationSettingsService();

                Assert.True(service.VerifyPreferencesOrReset());
                Assert.False(File.Exists(path));
                Assert.False(service.VerifyPreferencesOrReset());
            }
            finally
            {
                if (saved != null) File.WriteAllBytes(path, saved);
            }
        }
    }
}
