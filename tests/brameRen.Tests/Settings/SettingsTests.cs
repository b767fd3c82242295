using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Preferences;
using brameRen.Common.Utils;
using brameRen.Client.Common.Models.SegmentedString;
using brameRen.Settings.AutoExposure.ViewModels;
using brameRen.Settings.CameraCoupling.ViewModels;
using brameRen.Settings.ViewModels;
using Caliburn.Micro;
using Moq;
using Xunit;

namespace brameRen.Tests.Settings
{
    // One class: the tests share the ambient UIServicesContext (and run apart from the capture tests that set it too).
    [Collection("UIServicesContext")]
    public class SettingsTests
    {
        private const string Template = "<?xml version=\"1.0\" encoding=\"utf-16\"?><SegmentCollection><FreeTextSegment><Content>cap-</Content></FreeTextSegment><BindableSegment><Content>XXXXXX</Content><DisplayName>[CAP NUM]</DisplayName></BindableSegment><FreeTextSegment><Content /></FreeTextSegment></SegmentCollection>";

        private static Mock<IAppCore> AppCore()
        {
            var appCore = new Mock<IAppCore>();
            appCore.Setup(a => a.Cameras).Returns(new ObservableCollection<IXCamera>());
            UIServicesContext.Current = new Mock<IUiServices>().Object;
            return appCore;
        }

        private static Mock<ICameraPropertyProvider> Camera(string serial)
        {
            var camera = new Mock<ICameraPropertyProvider>();
            camera.Setup(c => c.CameraSerial).Returns(serial);
            camera.SetupProperty(c => c.GroupId);
            camera.Setup(c => c.CanBeGrouped).Returns(true);
            return camera;
        }

        private static Mock<ICameraEnumPropertyEnumerable<StorageMode>> Storage(StorageMode start)
        {
            var current = start;
            var storage = new Mock<ICameraEnumPropertyEnumerable<StorageMode>>();
            storage.Setup(s => s.IsEnabled).Returns(true);
            storage.Setup(s => s.IsCurrentEquals(It.IsAny<StorageMode>())).Returns<StorageMode>(v => v == current);
            storage.Setup(s => s.MoveCurrentTo(It.IsAny<StorageMode>())).Returns<StorageMode>(v => { current = v; return true; });
            storage.Setup(s => s.Current).Returns(() => current);
            return storage;
        }

        [Fact]
        public void FileNameTemplatePreferenceReadsBackAndNamesTheCapture()
        {
            AppCore();
            var camera = Camera("CS001").Object;
            var capture = new Mock<ICaptureImageProperties>();
            capture.Setup(p => p.CaptureNumber).Returns(42u);

            var service = FileViewModel.DeserializeFileNameService(Template, camera);
            var prefix = FileViewModel.FileNameServiceToFilenameTemplate(service, camera);
            var stored = FileViewModel.SerializeFileNameService(service, camera);

            Assert.Equal("cap-000042", prefix(capture.Object));
            Assert.Same(service, FileViewModel.FilenameTemplateToFileNameService(prefix, camera));
            Assert.Equal(stored, FileViewModel.SerializeFileNameService(FileViewModel.DeserializeFileNameService(stored, camera), camera));
        }

        [Fact]
        public void StorageChoiceMapsToHostAndLocalStorageAndBack()
        {
            AppCore();
            var expected = new[]
            {
                ("HOST", StorageMode.IfPresent, StorageMode.Disable), ("LOCAL", StorageMode.Disable, StorageMode.IfPresent),
                ("BOTH", StorageMode.Enable, StorageMode.Enable), ("AUTO", StorageMode.IfPresent, StorageMode.IfPresent)
            };
            foreach (var (choice, host, local) in expected)
            {
                // Starts from a combination that reads as another entry, so the choice is written.
                var hostStorage = Storage(choice == "LOCAL" ? StorageMode.Enable : StorageMode.Disable);
                var localStorage = Storage(choice == "LOCAL" ? StorageMode.Disable : StorageMode.Enable);
                var camera = Camera("CS001");
                camera.Setup(c => c.CaptureSetupHostStorage).Returns(hostStorage.Object);
                camera.Setup(c => c.CaptureSetupLocalStorage).Returns(localStorage.Object);

                new FileViewModel(camera.Object).SelectedStorage = choice;

                Assert.Equal((host, local), (hostStorage.Object.Current, localStorage.Object.Current));
                Assert.Equal(choice, new FileViewModel(camera.Object).SelectedStorage);
            }

            // A combination without its own entry reads as AUTO and is not written back.
            var disabled = Camera("CS001");
            disabled.Setup(c => c.CaptureSetupHostStorage).Returns(Storage(StorageMode.Disable).Object);
            disabled.Setup(c => c.CaptureSetupLocalStorage).Returns(Storage(StorageMode.Disable).Object);
            Assert.Equal("AUTO", new FileViewModel(disabled.Object).SelectedStorage);
            Assert.Equal((StorageMode.Disable, StorageMode.Disable), (disabled.Object.CaptureSetupHostStorage.Current, disabled.Object.CaptureSetupLocalStorage.Current));
        }

        [Fact]
        public void CameraGroupsAreStoredAndReadBack()
        {
            var appCore = AppCore();
            var service = (CameraCouplingService)SystemCaptureViewModel.DeserializeCameraCouplingService(
                "<?xml version=\"1.0\" encoding=\"utf-16\"?><CameraGroupCollection></CameraGroupCollection>", appCore.Object);
            var camera = Camera("CS001");
            service.SetGroup(camera.Object, service.Groups[1]);

            var stored = SystemCaptureViewModel.SerializeCameraCouplingService(service, appCore.Object);
            var read = SystemCaptureViewModel.DeserializeCameraCouplingService(stored, appCore.Object);

            Assert.Equal(3, read.Groups.Count);
            Assert.Equal(1, read.IndexOfGroup(camera.Object.GroupId));
            Assert.Equal(stored, SystemCaptureViewModel.SerializeCameraCouplingService(read, appCore.Object));
        }

        [Fact]
        public void CameraThatMayNotBeGroupedStaysOut()
        {
            IPermanentCameraGroupItemModel refused = null;
            var service = new CameraCouplingService(m => refused = m, s => { }, 3);
            var camera = Camera("CS001");
            camera.Setup(c => c.CanBeGrouped).Returns(false);

            service.SetGroup(camera.Object, service.Groups[0]);

            Assert.Same(camera.Object, refused.Camera);
            Assert.Equal(Guid.Empty, camera.Object.GroupId);
            Assert.Empty(service.Groups[0].Cameras);
        }

        [Fact]
        public void UnreadableGroupsRaiseTheAlertAndLeaveTheServiceAsItIs()
        {
            string alert = null;
            var service = new CameraCouplingService(m => { }, s => alert = s, 0);

            CameraMatrixSerializer.Deserialize("<CameraGroupCollection><CameraGroup Name=\"A\" Id=\"no guid\" /></CameraGroupCollection>", service);

            Assert.NotNull(alert);
            Assert.Empty(service.Groups);
        }

        [Fact]
        public async Task LogExportWritesAZipOfTheLogFolder()
        {
            var appCore = AppCore();
            var logs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "app.log"), "line");
            File.WriteAllText(Path.Combine(logs, "UnhandledExceptionLog.txt"), "crash");
            appCore.Setup(a => a.LogFilePath).Returns(Path.Combine(logs, "app.log"));
            var zip = Path.Combine(logs, "export");
            try
            {
                await new AboutApplicationViewModel(appCore.Object).ExportLogsAsync(zip);

                using (var archive = ZipFile.OpenRead(zip + ".zip"))
                    Assert.Equal(new[] { "UnhandledExceptionLog.txt", "app.log" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
            }
            finally
            {
                Directory.Delete(logs, true);
            }
        }

        [Fact]
        public void NetworkCommandsGoWithTheCamera()
        {
            var camera = Camera("CS001");
            camera.Setup(c => c.NetRevertSettings).Returns(new Mock<ICameraAction>().Object);
            camera.Setup(c => c.NetApplySettingsNow).Returns(new Mock<ICameraAction>().Object);
            camera.Setup(c => c.NetApplySettingsOnRestart).Returns(new Mock<ICameraAction>().Object);
            var page = new NetworkViewModel(camera.Object);
            Assert.NotNull(page.ApplySettingsOnRestartCommand);

            page.PropertyProvider = null;

            Assert.Null(page.RevertSettingsCommand);
            Assert.Null(page.ApplySettingsNowCommand);
            Assert.Null(page.ApplySettingsOnRestartCommand);
        }

        // The template preference as FileViewModel declares it.
        [CamerasContainer(typeof(brameRen.Tests.Common.PreferencesTests.Store), "Cameras")]
        public class TemplatePrefs
        {
            [PrefsProperty("test.Template", typeof(ICameraPropertyProvider), "FilenamePrefix", DefaultPreferenceValue = SettingsTests.Template,
                ValueToCameraConverterType = typeof(FileViewModel), CameraToValueConverterProperty = nameof(FileViewModel.FilenameTemplateToFileNameService),
                ValueToCameraConverterProperty = nameof(FileViewModel.FileNameServiceToFilenameTemplate), PrefsToValueConverterType = typeof(FileViewModel),
                PrefsToValueConverterProperty = nameof(FileViewModel.DeserializeFileNameService), ValueToPrefsConverterProperty = nameof(FileViewModel.SerializeFileNameService))]
            public PropertyProxy<IFileNameBuildingService<ICaptureImageProperties>> Template { get; set; }
        }

        [Fact]
        public void FileNameTemplateEditsAreWrittenToThePreferenceAtOnce()
        {
            var camera = Camera("CS077");
            camera.SetupProperty(c => c.FilenamePrefix);
            var prefs = new TemplatePrefs();
            AppPreferences.BindProperties(prefs, camera.Object);
            var service = (FileNameBuildingService)prefs.Template.Value;

            service.Segments.Add(new FreeTextSegment { Content = "x" });
            service.Segments[0].Content = "flight-";

            Assert.Contains("flight-</Content>", brameRen.Tests.Common.PreferencesTests.Store.Cameras["CS077"]["test.Template"]);
            Assert.Contains("<Content>x</Content>", brameRen.Tests.Common.PreferencesTests.Store.Cameras["CS077"]["test.Template"]);
        }

        [Fact]
        public async Task AReopenedCaptureModeScreenStillWritesThePreference()
        {
            var appCore = AppCore();
            appCore.SetupProperty(a => a.CaptureMode);
            var services = new Mock<IUiServices>();
            services.Setup(s => s.GetService<IAppCore>()).Returns(appCore.Object);
            UIServicesContext.Current = services.Object;
            var screen = new CaptureModeViewModel();

            await ScreenExtensions.TryActivateAsync(screen);
            await ScreenExtensions.TryDeactivateAsync(screen, true);
            await ScreenExtensions.TryActivateAsync(screen);
            screen.CaptureMode.Value = CameraCaptureMode.Auto;

            Assert.Equal(CameraCaptureMode.Auto, appCore.Object.CaptureMode);
        }

        [Fact]
        public void MovingShutterUpReordersTheAutoExposureItems()
        {
            var items = new ObservableList<IAutoExposureProperty>(new[] { "ISO", "APERTURE", "SHUTTER" }.Select(n => Mock.Of<IAutoExposureProperty>(p => p.Name == n)));
            var model = new AutoExposureModel(Mock.Of<IAutoExposureSettings>(s => s.Items == items));
            var shown = false;
            model.PropertyChanged += (s, e) => shown |= e.PropertyName == nameof(AutoExposureModel.Items);
            IOrderChanger shutter = model.Items.Single(i => i.Item.Name == "SHUTTER");

            shutter.UpCommand.Execute(null);

            Assert.Equal(new[] { "ISO", "SHUTTER", "APERTURE" }, items.Select(i => i.Name));
            Assert.Equal(1, shutter.Index);
            Assert.True(shown);
            Assert.False(model.Items.First().UpCommand.CanExecute(null));
        }
    }
}
