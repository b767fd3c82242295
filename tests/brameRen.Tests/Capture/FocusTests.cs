using System.Collections.ObjectModel;
using System.ComponentModel;
using brameRen.Camera.ViewModels;
using brameRen.Common.Capturing;
using brameRen.Common.Contracts;
using brameRen.Common.Core;
using brameRen.Common.Model;
using Moq;
using Xunit;
using static System.ComponentModel.CollectionViewExtensions;

namespace brameRen.Tests.Capture
{
    [Collection("UIServicesContext")]
    public class FocusTests
    {
        // The focus value typed in the selected unit reaches the camera as metres or encoder steps.
        [Theory]
        [InlineData(FocusDistanceUnits.Meters, 2.5, 2.5, 0u)]
        [InlineData(FocusDistanceUnits.Feet, 32.8084, 10.0, 0u)]
        [InlineData(FocusDistanceUnits.Steps, 12.9, 0.0, 12u)]
        public void TypedFocusValueIsReadInTheSelectedUnit(FocusDistanceUnits unit, double typed, double metres, uint steps)
        {
            CaptureTests.UseServices();
            var distanceTarget = new Mock<IBindingCameraProperty<double>>();
            distanceTarget.SetupProperty(p => p.Value);
            var encoderTarget = new Mock<IBindingCameraProperty<uint>>();
            encoderTarget.SetupProperty(p => p.Value);
            encoderTarget.Setup(p => p.IsEnabled).Returns(true);
            var camera = new Mock<IXCamera>();
            camera.Setup(c => c.FocusDistance).Returns(new Mock<IBindingCameraProperty<double>>().Object);
            camera.Setup(c => c.FocusEncoder).Returns(new Mock<IBindingCameraProperty<uint>>().Object);
            camera.Setup(c => c.FocusDriveDistanceTarget).Returns(distanceTarget.Object);
            camera.Setup(c => c.FocusDriveEncoderTarget).Returns(encoderTarget.Object);
            var units = new Mock<ICollectionView>();
            units.Setup(u => u.CurrentItem).Returns(new ProxyMenuItem { _toNative = i => unit });
            var appCore = new Mock<IAppCore>();
            appCore.Setup(a => a.FocusDistanceUnits).Returns(units.Object);
            var dataService = new Mock<IDataService>();
            dataService.Setup(d => d.CamerasNotification).Returns(new ObservableCollection<IXCamera>());
            var image = new ImageViewModel(camera.Object, null, new CaptureModeAgent(camera.Object), dataService.Object, appCore.Object);

            image.FocusDistanceTarget = typed;

            Assert.Equal(metres, distanceTarget.Object.Value, 3);
            Assert.Equal(steps, encoderTarget.Object.Value);
        }

    }
}
