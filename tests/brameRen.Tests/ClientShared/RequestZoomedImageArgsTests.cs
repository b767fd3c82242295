using System.Drawing;
using brameRen.Client.Shared.Controls.Zoomer;
using Xunit;

namespace brameRen.Tests.ClientShared
{
    public class RequestZoomedImageArgsTests
    {
        // The Zoomer publishes the image crop and the on-screen rectangle it is drawn into.
        [Fact]
        public void Keeps_the_crop_and_the_destination_apart()
        {
            var args = new RequestZoomedImageArgs(new Rectangle(600, 200, 800, 600), new Rectangle(0, 0, 800, 600));

            Assert.Equal(new Rectangle(600, 200, 800, 600), args.SourceRect);
            Assert.Equal(new Rectangle(0, 0, 800, 600), args.DestinationRect);
        }
    }
}
