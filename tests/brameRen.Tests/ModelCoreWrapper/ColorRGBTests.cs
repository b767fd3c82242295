using GARTARO.C1.Common;
using Xunit;

namespace brameRen.Tests.ModelCoreWrapper
{
    public class ColorRGBTests
    {
        [Fact]
        public void NormalizeScalesTheLargestChannelToOne()
        {
            Assert.Equal(new ColorRGB(0.25f, 0.5f, 1f), new ColorRGB(0.2f, 0.4f, 0.8f).Normalize());
        }

        [Fact]
        public void NormalizeLeavesBlackUnchanged()
        {
            Assert.Equal(new ColorRGB(0f), new ColorRGB(0f).Normalize());
        }

        [Fact]
        public void ColoursWithPermutedChannelsAreNotEqual()
        {
            Assert.True(new ColorRGB(0.1f, 0.2f, 0.3f) == new ColorRGB(0.1f, 0.2f, 0.3f));
            Assert.True(new ColorRGB(0.1f, 0.2f, 0.3f) != new ColorRGB(0.3f, 0.2f, 0.1f));
        }
    }
}
