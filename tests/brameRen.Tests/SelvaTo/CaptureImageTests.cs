using System.IO;
using StandIn.RawFormat;
using Xunit;

namespace brameRen.Tests.SelvaTo
{
    public class CaptureImageTests
    {
        [Fact]
        public void ReadsTheCaptureNumberOfARawCapture()
        {
            var path = Path.GetTempFileName();
            new RawFile { Width = 4, Height = 3, CaptureNumber = 4711, Xmp = "<x/>" }.Write(path);

            using (var image = new global::SelvaTo.CaptureImage(path))
                Assert.Equal(4711u, image.GetCaptureNumber());
        }

        [Fact]
        public void AFileInAnotherFormatReadsCaptureNumberZero()
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 0x49, 0x49, 0x2A, 0x00, 8, 0, 0, 0 });

            using (var image = new global::SelvaTo.CaptureImage(path))
                Assert.Equal(0u, image.GetCaptureNumber());
        }
    }
}
