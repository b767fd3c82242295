using System.Drawing;
using ModelCoreWrapper;
using Xunit;

namespace brameRen.Tests.ModelCoreWrapper
{
    public class CropRectangleTests
    {
        [Fact]
        public void FromRectangleCentresTheCropAndKeepsItsEdges()
        {
            var crop = CropRectangle.FromRectangle(new RectangleF(10, 20, 100, 50));

            Assert.Equal(new PointF(60, 45), crop.Center);
            Assert.Equal(new[] { 10f, 20f, 110f, 70f }, new[] { crop.Left, crop.Top, crop.Right, crop.Bottom });
        }

        [Fact]
        public void CropsAreEqualOnlyWhenCentreAndSizeMatch()
        {
            var crop = new CropRectangle(new PointF(60, 45), new SizeF(100, 50));

            Assert.True(crop == new CropRectangle(60, 45, 100, 50));
            Assert.True(crop != new CropRectangle(60, 45, 50, 100));
        }
    }
}
