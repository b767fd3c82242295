using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Preferences;
using brameRen.Common.Utils;
using P1.CaptureCore;
using Xunit;

namespace brameRen.Tests.Cameras
{
    using Camera = brameRen.Common.Capturing.Camera;

    public class CameraPropertyTests
    {
        /// <summary>A Camera over one simulated camera of the SDK stand-in.</summary>
        internal static Camera NewCamera(string setting = "name=Cam;serial=SN1;model=0x110")
        {
            var devices = new DeviceManager(setting);
            ICamera native = null;
            devices.CameraConnected += c => native = c;
            devices.Start();
            return new Camera(native);
        }

        [Fact]
        public void AValueIsReadWrittenAndComesBackThroughTheObserver()
        {
            using var camera = NewCamera();
            var transparency = camera.HdmiTransparency;
            var changes = new List<string>();
            transparency.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            Assert.Equal(50u, transparency.Value);

            transparency.Value = 70;

            using (var native = camera.Native.GetProperty(camera.HackedToCorePropertyId[HackedPropertyId.HdmiTransparancy]))
                Assert.Equal(70u, native.GetValueUInt32());
            Assert.Contains("Value", changes);
            Assert.Equal(70u, transparency.Value);
        }

        // The camera-name preference as FileViewModel declares it (the page itself needs WPF for the camera's storage lists).
        [CamerasContainer(typeof(brameRen.Tests.Common.PreferencesTests.Store), "Cameras")]
        public class NamePrefs
        {
            [PrefsProperty("CameraName", typeof(ICameraPropertyProvider), "CameraName", DefaultPreferenceValue = "")]
            public PropertyProxy<string> CameraName { get; set; }
        }

        [Fact]
        public void TheDevicesNameShowsUntilANameTypedOnTheFilePageReachesTheCamera()
        {
            using var camera = NewCamera("name=Cam;serial=SN16;model=0x110");
            var page = new NamePrefs();
            AppPreferences.BindProperties(page, (ICameraPropertyProvider)camera);
            Assert.Equal(("Cam", "Cam"), (camera.CameraName, page.CameraName.Value));

            page.CameraName.Value = "Wing";

            Assert.Equal(("Wing", "Wing"), (camera.CameraName, camera.Native.Name));
        }

        [Fact]
        public void APickedWhiteBalanceIsWrittenToTheCamera()
        {
            using var camera = NewCamera();

            camera.SetCustomWhiteBalance(new GARTARO.C1.Common.ColorRGB(1f, 2f, 1.5f));

            using (var native = camera.Native.GetProperty((uint)EnumCameraPropertyId.Custom_White_Balance))
                Assert.Equal("1,2,1.5", native.ToString());
        }

        [Fact]
        public void ARangePropertyShowsItsRangeAndTheCameraClampsAWrite()
        {
            using var camera = NewCamera();
            var threshold = camera.FocusPeakingThreshold;
            Assert.Equal((0u, 100u), (threshold.MinValue, threshold.MaxValue));

            threshold.Value = 150;

            Assert.Equal(100u, threshold.Value);
        }

        [Fact]
        public void AReadOnlyPropertyIsAvailableButNotEnabled()
        {
            using var camera = NewCamera();
            var count = camera.CaptureCount;
            Assert.True(count.IsAvailable);
            Assert.False(count.IsEnabled);
            Assert.Null(count.MutableCurrent);
        }

        [Fact]
        public void AForceDisabledPropertyStaysOffAfterTheCameraReportsIt()
        {
            using var camera = NewCamera();
            camera.CaptureDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            IBindingCameraProperty<uint> counter = new BindingCameraPropertyForceDisabled<uint>(EnumCameraPropertyId.Capture_Count, camera);
            var saved = new ManualResetEventSlim();
            camera.PropertyDataChanged += (s, e) => { if (e.PropertyName == nameof(Camera.SavedImageCount)) saved.Set(); };

            Assert.True(camera.ShutterRelease());
            Assert.True(saved.Wait(5000));

            Assert.False(counter.IsAvailable);
            Assert.False(counter.IsEnabled);
        }

        [Fact]
        public void HackedPropertiesAreFoundByGroupAndNameAndTheOthersGetSpareIds()
        {
            using var camera = NewCamera();
            var native = camera.Native;
            var found = HackedCaptureCoreProperties.ForCamera(native, new Dictionary<int, HackedCaptureCoreProperties.HackedCaptureCorePropertyDescriptor>
            {
                [0] = new HackedCaptureCoreProperties.HackedCaptureCorePropertyDescriptor(new[] { "Video", "hdmi" }, "LAYOUT{old name}"),
                [1] = new HackedCaptureCoreProperties.HackedCaptureCorePropertyDescriptor("HDMI", "No Such Setting"),
                [2] = new HackedCaptureCoreProperties.HackedCaptureCorePropertyDescriptor("Nowhere", "Layout"),
            });

            Assert.True(found[0].IsValid);
            Assert.Equal((uint)EnumIxdeVikCameraPropertyId.Hdmi_Layout, found[0].Id);
            Assert.Equal(EnumValueType.Enum, found[0].ValueType);
            Assert.False(found[1].IsValid);
            Assert.Equal(new[] { uint.MaxValue, uint.MaxValue - 1 }, new[] { found[1].Id, found[2].Id }.OrderByDescending(i => i));
        }
    }
}
