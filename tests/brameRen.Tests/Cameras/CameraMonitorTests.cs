using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using brameRen.Common.Capturing;
using Xunit;

namespace brameRen.Tests.Cameras
{
    using Camera = brameRen.Common.Capturing.Camera;

    public class CameraMonitorTests
    {
        /// <summary>Releases the shutter on the monitor and the camera and waits for the camera to be ready again.</summary>
        static uint Release(Camera camera, CameraMonitor monitor)
        {
            var ready = new ManualResetEventSlim();
            System.ComponentModel.PropertyChangedEventHandler onReady = (s, e) => { if (camera.CaptureEnabled.Value) ready.Set(); };
            var count = camera.GetNumberOfImagesTaken();
            camera.CaptureEnabled.PropertyChanged += onReady;
            monitor.ShutterReleased();
            Assert.True(camera.Native.ShutterRelease());
            SpinWait.SpinUntil(() => camera.GetNumberOfImagesTaken() > count, 5000);
            Assert.True(ready.Wait(5000));
            camera.CaptureEnabled.PropertyChanged -= onReady;
            Thread.Sleep(300);
            return camera.GetNumberOfImagesTaken();
        }

        [Fact]
        public void ReleaseReadyReceivedAndSavedOfOneImageMatchWithoutFailures()
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = Path.GetTempPath();
            var monitor = new CameraMonitor(camera);
            var failures = new List<string>();
            monitor.ShutterReleaseFailed += (s, e) => failures.Add("release");
            monitor.ImageReceivingFailed += (s, e) => failures.Add("received");
            monitor.ImageSavingFailed += (s, e) => failures.Add("saved");

            var id = Release(camera, monitor);
            monitor.ImageReceived(id);
            monitor.PipelineStarted(id, "CF.IIQ");
            monitor.ImageSaved(id);

            Assert.Empty(failures);
        }

        [Fact]
        public void AnImageThatNeverArrivesIsReportedWhenTheNextOneDoes()
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = Path.GetTempPath();
            var monitor = new CameraMonitor(camera);
            var lost = new List<uint>();
            monitor.ImageReceivingFailed += (s, e) => lost.Add(e.FailedImageInfo.ImageId);

            var first = Release(camera, monitor);
            var second = Release(camera, monitor);
            monitor.ImageReceived(second);

            Assert.Equal(new[] { first }, lost);
        }

        [Fact]
        public void AnOutOfSyncReportKeepsTheLaterImagesPending()
        {
            using var camera = CameraPropertyTests.NewCamera();
            camera.CaptureDirectory = Path.GetTempPath();
            var monitor = new CameraMonitor(camera);
            var lost = new List<uint>();
            monitor.ImageReceivingFailed += (s, e) => lost.Add(e.FailedImageInfo.ImageId);

            var first = Release(camera, monitor);
            var second = Release(camera, monitor);
            monitor.ImageReceived(first);
            monitor.ImageSaved(first);
            monitor.Dispose();

            Assert.Equal(new[] { second }, lost);
        }
    }
}
