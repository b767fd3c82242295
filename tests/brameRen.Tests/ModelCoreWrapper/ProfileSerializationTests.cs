using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ModelCoreWrapper;
using Xunit;

namespace brameRen.Tests.ModelCoreWrapper
{
    public class ProfileSerializationTests
    {
        static T RoundTrip<T>(T value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void AnLccProfileKeepsItsNameAndBytes()
        {
            var profile = RoundTrip(new McLCCProfile("IQ4-lens.lcc", new byte[] { 1, 2, 3 }));

            Assert.Equal("IQ4-lens.lcc", profile.displayName);
            Assert.Equal(new byte[] { 1, 2, 3 }, profile.rawData);
        }

        [Fact]
        public void AnIccProfileKeepsItsNameBytesAndLocality()
        {
            var profile = RoundTrip(new McICCProfile("IQ4-Flat.icc", new byte[] { 9, 8 }, true));

            Assert.Equal("IQ4-Flat.icc", profile.displayName);
            Assert.Equal(new byte[] { 9, 8 }, profile.rawData);
            Assert.True(profile.isLocal);
            Assert.Equal("IQ4", profile.ProductId);
        }
    }
}
