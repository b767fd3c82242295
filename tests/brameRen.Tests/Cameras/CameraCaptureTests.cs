using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using brameRen.Client.Common.Models;
using brameRen.Common.Capturing;
using brameRen.Common.Contracts;
using brameRen.Settings.ViewModels;
using P1.CaptureCore;
using Xunit;

namespace brameRen.Tests.Cameras
{
    using Camera = brameRen.Common.Capturing.Camera;

    public class CameraCaptureTests
    {
        static string NewFolder() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        [Fact]
        public void ACaptureIsSavedIntoTheCaptureFolderAndCounted()
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = NewFolder();

            camera.Capture("First.IIQ").Wait(5000);

            Assert.True(File.Exists(Path.Combine(camera.CaptureDirectory, "First.IIQ")));
            Assert.Equal((1m, 1m, 0m, 0m), (camera.TakenImageCount, camera.SavedImageCount, camera.FailedImageCount, camera.PendingImageCount));
        }

        [Fact]
        public void ACaptureIsLoggedBesideTheImageWithItsFlightPlanDataAndAnnounced()
        {
            var folder = NewFolder();
            var announced = new List<string>();
            using (var camera = CameraPropertyTests.NewCamera("serial=SN2;gps=47.5,8.25,450;imu=0.5,-1.2,90"))
            {
                camera.CaptureDirectory = folder;
                camera.Events += (s, e) => announced.Add($"{e.Reason} {e.ImgData?.Name} {e.ImgData?.Properties.GpsId}");
                camera.AddFlightPlanData(new TakenImageData { GpsEventId = 42, LineNumber = 7, NumberInLine = 3, UtcMicroSeconds = 1700000000000000 });

                camera.Capture("Logged.IIQ").Wait(5000);
            }

            var exif = File.ReadAllLines(Path.Combine(folder, "ExifLog.csv"));
            Assert.StartsWith("Filename,GPS Event,", exif[0]);
            Assert.Equal(new[] { "Logged.IIQ", "42", "7", "3" }, exif[1].Split(',').Where((f, i) => i == 0 || i == 1 || i == 4 || i == 5));
            Assert.Equal(2, File.ReadAllLines(Path.Combine(folder, "ExifTabLog.txt")).Length);
            Assert.EndsWith("\tLogged.IIQ", File.ReadAllLines(Path.Combine(folder, "ImageIdLog.txt"))[1]);
            Assert.Equal(new[] { "ImageTaken Logged.IIQ 42" }, announced);
        }

        // The default template, and [LINE] and [LINE NUM] with nothing queued from the IXFlight peer (as the EXIF log writes them).
        [Theory]
        [InlineData("<FreeTextSegment><Content>cap-</Content></FreeTextSegment><BindableSegment><Content>XXXXXX</Content><DisplayName>[CAP NUM]</DisplayName></BindableSegment>", "cap-000001.IIQ")]
        [InlineData("<FreeTextSegment><Content>L</Content></FreeTextSegment><BindableSegment><Content>LINE</Content><DisplayName>[LINE]</DisplayName></BindableSegment>" +
            "<FreeTextSegment><Content>_N</Content></FreeTextSegment><BindableSegment><Content>NUM</Content><DisplayName>[LINE NUM]</DisplayName></BindableSegment>", "LXXXX_NXXXX.IIQ")]
        public void ACaptureIsSavedUnderTheTemplatesName(string segments, string name)
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = NewFolder();
            var saved = new ManualResetEventSlim();
            camera.PropertyDataChanged += (s, e) => { if (e.PropertyName == nameof(Camera.SavedImageCount)) saved.Set(); };
            var template = FileViewModel.DeserializeFileNameService($"<SegmentCollection>{segments}</SegmentCollection>", camera);
            camera.FilenamePrefix = FileViewModel.FileNameServiceToFilenameTemplate(template, camera);

            Assert.True(camera.ShutterRelease());

            Assert.True(saved.Wait(5000));
            Assert.Equal(name, Path.GetFileName(camera.LastSavedImageData.Path));
        }

        [Fact]
        public void TheLowDiskFlagTurnsOnWhenTheCaptureFolderBecomesUnusable()
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = NewFolder();
            var data = new CameraData(camera);
            Assert.False(data.IsFreeDiskSpaceLow);

            camera.CaptureDirectory = "";

            Assert.True(data.IsFreeDiskSpaceLow);
        }

        [Fact]
        public void ACaptureWithNowhereToSaveCountsAsFailedAndIsNoLongerPending()
        {
            using var camera = CameraPropertyTests.NewCamera();

            Assert.ThrowsAny<Exception>(() => camera.Capture("Lost.IIQ").Wait(5000));

            Assert.Equal((1m, 0m, 1m, 0m), (camera.TakenImageCount, camera.SavedImageCount, camera.FailedImageCount, camera.PendingImageCount));
        }

        [Fact]
        public void OnlyTheCaptureAfterABlackReferenceIsMarkedDarkCalibrated()
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = NewFolder();
            Assert.True(camera.CanTakeBlackReference);
            Assert.True(camera.TakeBlackReference());
            Thread.Sleep(500);

            camera.Capture("Dark.IIQ").Wait(5000);
            var first = camera.LastSavedImageData.IsDarkCalibrated;
            camera.Capture("Next.IIQ").Wait(5000);

            Assert.Equal((true, false), (first, camera.LastSavedImageData.IsDarkCalibrated));
        }

        [Fact]
        public void LiveViewIsSwitchedOnAndOffOnTheCamera()
        {
            using var camera = CameraPropertyTests.NewCamera();
            var changes = new List<string>();
            camera.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            Assert.True(camera.IsLiveViewAvailable);

            camera.SetLiveViewEnabled(true);
            Assert.True(camera.IsLiveViewEnabled && camera.Native.IsLiveViewActive);
            camera.SetLiveViewEnabled(false);

            Assert.False(camera.IsLiveViewEnabled);
            Assert.Equal(2, changes.Count(n => n == nameof(IXCamera.IsLiveViewEnabled)));
        }

        [Fact]
        public void TheProviderHandsOutACameraForEachConnectedCamera()
        {
            var core = new CaptureCore(new DeviceManager("serial=A1;system=S1;unit=L|serial=A2;system=S1;unit=R"));
            var added = new List<Camera>();
            core.CameraAddedEventHandler += c => added.Add((Camera)c);

            Assert.True(core.Initialize());

            added.Sort((a, b) => string.CompareOrdinal(a.CameraSerial, b.CameraSerial));
            Assert.Equal(new[] { "A1", "A2" }, added.ConvertAll(c => c.CameraSerial));
            Assert.Equal(new[] { "Left", "Right" }, added.ConvertAll(c => c.UnitType.ToString()));
            added.ForEach(c => c.Dispose());
        }

        [Fact]
        public void TheHeadsOfAUnitCaptureTogetherAndCountAsOne()
        {
            var heads = new List<Camera>();
            var core = new CaptureCore(new DeviceManager("serial=B2;system=S2;unit=R|serial=B1;system=S2;unit=L"));
            core.CameraAddedEventHandler += c => heads.Add((Camera)c);
            core.Initialize();
            var unit = new MultiHeadCamera(heads);
            Assert.True(unit.Initialize().Result);
            unit.CaptureDirectory = NewFolder();
            unit.HdmiTransparency.Value = 30;
            var saved = new CountdownEvent(2);
            unit.PropertyDataChanged += (s, e) => { if (e.PropertyName == nameof(IXCamera.SavedImageCount)) saved.Signal(); };

            Assert.True(unit.ShutterRelease());

            Assert.True(saved.Wait(5000));
            Assert.Equal(("S2", "B1", 2m), (unit.CameraSerial, unit.Left.CameraSerial, unit.SavedImageCount));
            Assert.Equal(30u, unit.Right.HdmiTransparency.Value);
            unit.Dispose();
            heads.ForEach(h => h.Dispose());
            var rows = File.ReadAllLines(Path.Combine(unit.CaptureDirectory, "ExifLog.csv")).Skip(1).Select(r => r.Split(',')[0]);
            Assert.Equal(heads.Select(h => Path.GetFileName(h.LastSavedImageData.Path)).OrderBy(n => n), rows.OrderBy(n => n));
        }

        [Fact]
        public void ACameraThatComesBackLogsItsNextCapture()
        {
            // The setting file's folder is made after Start, so only the test's Rescan calls read it.
            var folder = NewFolder();
            var setting = Path.Combine(folder, "cameras.txt");
            var devices = new DeviceManager(setting);
            var core = new CaptureCore(devices);
            var cameras = new List<Camera>();
            core.CameraAddedEventHandler += c => cameras.Add((Camera)c);
            core.Initialize();
            Directory.CreateDirectory(folder);
            File.WriteAllText(setting, "serial=C1");
            devices.Rescan();
            cameras[0].CaptureDirectory = folder;
            cameras[0].Capture("Before.IIQ").Wait(5000);

            File.WriteAllText(setting, "");
            devices.Rescan();
            File.WriteAllText(setting, "serial=C1");
            devices.Rescan();
            cameras[1].CaptureDirectory = folder;
            cameras[1].Capture("After.IIQ").Wait(5000);
            core.Dispose();
            cameras[1].Dispose();

            Assert.EndsWith("\tAfter.IIQ", File.ReadAllLines(Path.Combine(folder, "ImageIdLog.txt")).Last());
        }
    }

    /// <summary>Runs alone: it feeds the shared BatchProcessor, as the processing service tests do.</summary>
    [Collection(nameof(brameRen.Tests.ProcessingScreens.ProcessingServiceTests))]
    public class CameraEnqueueTests
    {
        [Fact]
        public void WithTheEnqueuePreferenceASavedCaptureIsQueuedForExport()
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var batch = brameRen.Common.Processing.BatchProcessor.Instance;
            int finished = batch.DoneCount + batch.FailedCount;
            batch.IsEnqueueForBatchProcessing = true;
            try { camera.Capture("Queued.IIQ").Wait(5000); }
            finally { batch.IsEnqueueForBatchProcessing = false; }

            var path = Path.Combine(camera.CaptureDirectory, "Queued.IIQ");
            Assert.True(SpinWait.SpinUntil(() => batch.RequestQueue.Invoke(q => q.Any(r => r.SourceFiles[0].Path == path)), 5000));
            Assert.True(SpinWait.SpinUntil(() => batch.DoneCount + batch.FailedCount > finished, 10000));
        }
    }
}
