using System;
using brameRen.Client.Common.Converters;
using brameRen.Client.Common.UIServices;
using Caliburn.Micro;
using brameRen.Client.Common.Models.SegmentedString;
using brameRen.Common.Capturing;
using Moq;
using Xunit;

namespace brameRen.Tests.App
{
    public class ClientCommonTests
    {
        private const string Template = "<?xml version=\"1.0\" encoding=\"utf-16\"?><SegmentCollection><FreeTextSegment><Content>cap-</Content></FreeTextSegment><BindableSegment><Content>XXXXXX</Content><DisplayName>[CAP NUM]</DisplayName></BindableSegment><FreeTextSegment><Content>_</Content></FreeTextSegment><BindableSegment><Content>HHMMSS</Content><DisplayName>[CAM TIME]</DisplayName></BindableSegment></SegmentCollection>";

        [Fact]
        public void FileNameTemplateReadsBackAndBuildsNamesFromTheCapture()
        {
            var capture = new Mock<ICaptureImageProperties>();
            capture.Setup(p => p.CaptureNumber).Returns(42u);
            capture.Setup(p => p.CameraTime).Returns(new DateTime(2024, 5, 6, 7, 8, 9));
            var service = new FileNameBuildingService(s => true) { ExampleFileNameExtension = ".IIQ" };

            FileNameBuilderSerializer.Deserialize(Template, service);
            var copy = new FileNameBuildingService(s => true);
            FileNameBuilderSerializer.Deserialize(FileNameBuilderSerializer.Serialize(service), copy);

            Assert.Equal("cap-000042_070809", copy.GetBuildingListAsString(capture.Object));
            Assert.Equal("cap-XXXXXX_HHMMSS.IIQ", service.ExampleFileName);
        }

        [Fact]
        public void FilteredOutSegmentsAreDropped()
        {
            var service = new FileNameBuildingService(s => s.DisplayName != "[CAM TIME]");

            FileNameBuilderSerializer.Deserialize(Template, service);

            Assert.Equal("cap-XXXXXX_", service.GetBuildingListAsString(null));
        }

        [Fact]
        public void CameraFolderRoundTrips()
        {
            var camera = new Mock<ICameraPropertyProvider>();
            camera.Setup(c => c.CameraSerial).Returns("CS001");
            var root = System.IO.Path.Combine("data", "captures");

            var folder = DirectoryPerCameraConverter.Convert(root, camera.Object);

            Assert.Equal(System.IO.Path.Combine(root, "CS001"), folder);
            Assert.Equal(folder, DirectoryPerCameraConverter.Convert(folder, camera.Object));
            Assert.Equal(root, DirectoryPerCameraConverter.ConvertBack(folder, camera.Object));
        }

        [Fact]
        public void PopupContentClosingItselfDismissesThePopup()
        {
            var popup = new PopupContentSwitchService();
            var prompt = new Screen();
            var closings = 0;
            popup.ContentClosing += (s, e) => closings++;

            popup.ShowContent(prompt);
            Assert.True(prompt.IsActive);
            ScreenExtensions.TryDeactivateAsync(prompt, true).Wait();

            Assert.Null(popup.Content);
            Assert.Equal(1, closings);
        }
    }
}
