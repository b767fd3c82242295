using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using brameRen.Common.Utils;
using brameRen.Processing.CirInputDialog;
using Xunit;
using Entry = System.Tuple<brameRen.Common.Utils.GpsImageId, System.Tuple<string, brameRen.Common.Utils.FileExtensions.MultiImageMetadata>>;

namespace brameRen.Tests.ProcessingScreens
{
    public class CirModelTests
    {
        // The loads report back on the caller's context, as on the UI thread.
        public CirModelTests() => System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());

        static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brameRen.Tests.Cir", Guid.NewGuid().ToString("N"), name)).FullName;

        static void Capture(string folder, string name, ulong eventId, string time) =>
            File.WriteAllText(Path.Combine(folder, name), "raw<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
                $"<rdf:Description xmlns:exif=\"http://ns.adobe.com/exif/1.0/\" exif:GPSDateStamp=\"2026:12:14\" exif:GPSTimeStamp=\"{time}\" exif:GpsEventId=\"{eventId}\"/></rdf:RDF></x:xmpmeta>");

        static SortedSet<Entry> Set(IEnumerable<Entry> entries) =>
            new SortedSet<Entry>(entries, new CirModel.KeyComparer<Tuple<string, FileExtensions.MultiImageMetadata>>());

        [Fact]
        public async Task TwoFoldersArePairedByNearGpsIdsWithProgress()
        {
            string rgb = Folder("rgb"), nir = Folder("nir");
            Capture(rgb, "r1.IIQ", 1, "10:00:00");
            Capture(rgb, "r2.IIQ", 0, "10:00:05");
            Capture(rgb, "r3.IIQ", 3, "10:00:09");
            Capture(nir, "n1.IIQ", 1, "10:00:00.02");
            Capture(nir, "n2.IIQ", 0, "10:00:05.05");
            Capture(nir, "n4.IIQ", 7, "10:00:20");
            var loader = CirModel.CreateSingleHeadFolderLoader();

            var nirLoad = CirModel.StartLoadTaskFor(nir, new List<Entry>(), CirModel.CreateSingleHeadFolderLoader());
            var rgbEntries = await CirModel.StartLoadTaskFor(rgb, new List<Entry>(), loader);
            var nirEntries = await nirLoad;
            Assert.Equal("3 files loaded.", loader.ProgressLabel);
            Assert.False(loader.IsProgressing);
            var pairs = CirModel.PairDataByKey(Set(rgbEntries), Set(nirEntries), new CirModel.KeyComparer<object>());

            Assert.Equal(new[] { "r1.IIQ>n1.IIQ", "r2.IIQ>n2.IIQ" }, pairs.Select(p => Path.GetFileName(p.Item1.Item1) + ">" + Path.GetFileName(p.Item2.Item1)));
            Assert.True(System.Threading.SpinWait.SpinUntil(() => loader.MaxCount == 3, 5000));
        }

        [Fact]
        public async Task ACancelledLoadEndsWithoutAResult()
        {
            var folder = Folder("rgb");
            Capture(folder, "r1.IIQ", 1, "10:00:00");
            Capture(folder, "r2.IIQ", 2, "10:00:01");
            CirModel.CancellableCounterWithProgress<List<string>, string> loader = null, reset = null;
            loader = CirModel.CancellableCounterWithProgress.Create<List<string>, string>((list, path) =>
            {
                list.Add(path);
                loader.TokenSource.Cancel();
                return list;
            });
            // A reset while loading (Load pressed again) stops the running load.
            reset = CirModel.CancellableCounterWithProgress.Create<List<string>, string>((list, path) =>
            {
                list.Add(path);
                reset.Reset();
                return list;
            });
            var resetLoad = CirModel.StartLoadTaskFor(folder, new List<string>(), reset);

            Assert.Null(await CirModel.StartLoadTaskFor(folder, new List<string>(), loader));
            Assert.Equal("Cancelled.", loader.ProgressLabel);
            Assert.Null(CirModel.StartLoadTaskFor(Path.Combine(folder, "none"), new List<string>(), loader));
            Assert.Null(await resetLoad);
            Assert.Equal("Cancelled.", reset.ProgressLabel);
        }
    }
}
