using ModelCoreWrapper;
using Xunit;

namespace brameRen.Tests.ModelCoreWrapper
{
    public class ColorCorrectionTests
    {
        [Fact]
        public void ClampWithMinAboveMaxGivesMax()
        {
            Assert.Equal(0f, ColorCorrection.Clamp(5f, 10f, 0f));
        }

        static float[] Normalize(CorrectionType type, float highSat, float lowSat, float highHue, float lowHue, float r, float g, float b)
        {
            ColorCorrection.NormalizeValues(type, ref highSat, ref lowSat, ref highHue, ref lowHue, ref r, ref g, ref b);
            return new[] { highSat, lowSat, highHue, lowHue, r, g, b };
        }

        [Fact]
        public void BoundsKeepTheirMinimumDistanceAndChannelsAreClamped()
        {
            Assert.Equal(new[] { 2f, -2f, 2f, -2f, 0f, 255f, 10f }, Normalize(CorrectionType.Adv, 1, -1, 1, -1, -5, 300, 10));
        }

        [Fact]
        public void BasicCorrectionsGetUnboundedSaturation()
        {
            var values = Normalize(CorrectionType.Basic, 5, -5, 10, -10, 0, 0, 0);

            Assert.Equal(new[] { 1e7f, -1e7f }, new[] { values[0], values[1] });
        }

        [Fact]
        public void AHueSpanOver359IsTrimmedOnTheLargerSide()
        {
            var lowTrimmed = Normalize(CorrectionType.Skin, 5, -5, 180, -200, 0, 0, 0);
            var highTrimmed = Normalize(CorrectionType.Skin, 5, -5, 200, -180, 0, 0, 0);

            Assert.Equal(new[] { 180f, -179f }, new[] { lowTrimmed[2], lowTrimmed[3] });
            Assert.Equal(new[] { 179f, -180f }, new[] { highTrimmed[2], highTrimmed[3] });
        }

        [Fact]
        public void TheEmptyListBuildsWithoutTheEngine()
        {
            Assert.Empty(ColorCorrectionList.Empty);
        }
    }
}
