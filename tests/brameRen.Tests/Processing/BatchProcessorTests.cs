using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using brameRen.Common.Processing;
using Newtonsoft.Json;
using Xunit;

namespace brameRen.Tests.Processing
{
    public class BatchProcessorTests
    {
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brameRen.Tests.Batch", Guid.NewGuid().ToString("N"))).FullName;
        static BatchProcessor Processor => BatchProcessor.Instance;

        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        static BatchRequest Export(string source, string destination) => new BatchRequest
        {
            ProcessingType = ProcessingType.ExportFromRaw,
            SourceFiles = { new BatchJobSourceFile { Path = source, Type = BatchJobFileType.Source_Rgb } },
            Products = { new BatchProcessor.BatchJobProduct { File = new BatchJobFile { Path = destination, Type = BatchJobFileType.Export } } }
        };

        [Fact]
        public void AMissingSourceFileCountsAsFailedAndIsListedInTheFailedJobs()
        {
            int total = Processor.TotalCount, failed = Processor.FailedCount;

            Processor.EnqueueFromQueue(new[] { Export(Path.Combine(Folder, "missing.IIQ"), Path.Combine(Folder, "missing.jpg")) });

            Assert.True(WaitFor(() => Processor.FailedCount == failed + 1));
            Assert.Equal(total + 1, Processor.TotalCount);
            Assert.Contains("missing.jpg -> Input file does not exist.", BatchProcessor.GetFailedJobsContents());
        }

        [Fact]
        public void PauseHoldsNewJobsUntilItsCompletionSourceIsSet()
        {
            int failed = Processor.FailedCount;
            var pause = Processor.Pause("test");

            Processor.EnqueueFromQueue(new[] { Export(Path.Combine(Folder, "held.IIQ"), Path.Combine(Folder, "held.jpg")) });
            Thread.Sleep(500);
            Assert.Equal(failed, Processor.FailedCount);

            pause.SetResult(null);
            Assert.True(WaitFor(() => Processor.FailedCount == failed + 1));
        }

        [Fact]
        public void TheQueueWrittenOnChangeIsReadBackByEnqueueFromQueue()
        {
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };
            var queueFile = Path.Combine(Folder, "RequestQueue.txt");
            var source = Path.Combine(Folder, "queued.IIQ");
            System.Collections.Specialized.NotifyCollectionChangedEventHandler persist = (sender, args) =>
                (sender as IBatchProcessorQueue<BatchRequest>)?.PerformAsync(items => File.WriteAllText(queueFile, JsonConvert.SerializeObject(items, settings)));
            Processor.RequestQueue.CollectionChanged += persist;
            try
            {
                Processor.EnqueueFromQueue(new[] { Export(source, Path.Combine(Folder, "queued.jpg")) });
                Assert.True(WaitFor(() => File.Exists(queueFile) && File.ReadAllText(queueFile).Contains("queued.IIQ")));
            }
            finally
            {
                Processor.RequestQueue.CollectionChanged -= persist;
            }

            var restored = JsonConvert.DeserializeObject<IEnumerable<BatchRequest>>(File.ReadAllText(queueFile), settings).Where(r => r.SourceFiles[0].Path == source).ToList();
            int failed = Processor.FailedCount;
            Processor.EnqueueFromQueue(restored);

            Assert.Single(restored);
            Assert.Equal(BatchJobFileType.Export, restored[0].Products.Single().File.Type);
            Assert.True(WaitFor(() => Processor.FailedCount == failed + 1));
            Assert.Equal(2, Processor.RequestQueue.Count(r => r.SourceFiles[0].Path == source));
        }

        static string WriteTiff(string name, Color color, bool ramp = true)
        {
            var path = Path.Combine(Folder, name);
            using (var bitmap = new Bitmap(32, 24))
            {
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        bitmap.SetPixel(x, y, Color.FromArgb(color.R, color.G, ramp ? (x * 8 + y * 5) % 256 : color.B));
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Tiff);
            }
            return path;
        }

        [Fact]
        public void ACirRequestYieldsRgbiIrgAndNdviFiles()
        {
            int done = Processor.DoneCount;
            var products = new[] { BatchJobFileType.Cir_Rgbi, BatchJobFileType.Cir_Irg, BatchJobFileType.Cir_Ndvi }
                .Select(t => new BatchProcessor.BatchJobProduct { File = new BatchJobFile { Path = Path.Combine(Folder, t + ".tif"), Type = t } }).ToList();
            var request = new BatchRequest
            {
                ProcessingType = ProcessingType.Cir,
                SourceFiles =
                {
                    new BatchJobSourceFile { Path = WriteTiff("rgb.tif", Color.FromArgb(50, 100, 0)), Type = BatchJobFileType.Source_Rgb },
                    new BatchJobSourceFile { Path = WriteTiff("nir.tif", Color.FromArgb(200, 200, 0)), Type = BatchJobFileType.Source_Nir }
                },
                Products = products,
                Cir = new BatchProcessor.CirParams { TempDirectory = Folder, Rgb = new DistortionFreeParams(), Nir = new DistortionFreeParams() }
            };

            Processor.EnqueueFromQueue(new[] { request });

            Assert.True(WaitFor(() => Processor.DoneCount == done + 1), BatchProcessor.GetFailedJobsContents());
            Assert.All(products, p => Assert.Equal(BatchJobResult.Done, p.Status));
            using (var rgbi = new Bitmap(products[0].File.Path))
            using (var irg = new Bitmap(products[1].File.Path))
            using (var ndvi = new Bitmap(products[2].File.Path))
            {
                Assert.Equal(new Size(32, 24), rgbi.Size);
                // NIR (mean of 200, 200 and the blue ramp) leads IRG; red 50 follows.
                Assert.Equal(50, irg.GetPixel(16, 12).G);
                Assert.True(irg.GetPixel(16, 12).R > 100);
                // NDVI = (NIR - R) / (NIR + R) from -1..1 to 0..255: NIR well above red gives well above the middle.
                Assert.True(ndvi.GetPixel(16, 12).R > 170);
            }
        }

        [Fact]
        public void ACirPairWithAStackingWarningIsCountedOnceSoTheProgressStopsAt100Percent()
        {
            int total = Processor.TotalCount, warnings = Processor.WarningCount, finished = Processor.DoneCount + Processor.WarningCount + Processor.FailedCount;
            var output = Directory.CreateDirectory(Path.Combine(Folder, "warned")).FullName;
            // A flat NIR image gives the tie points nothing to match: stacking ends with a warning.
            var request = new BatchRequest
            {
                ProcessingType = ProcessingType.Cir,
                SourceFiles =
                {
                    new BatchJobSourceFile { Path = WriteTiff("warned-rgb.tif", Color.FromArgb(50, 100, 0)), Type = BatchJobFileType.Source_Rgb },
                    new BatchJobSourceFile { Path = WriteTiff("warned-nir.tif", Color.FromArgb(200, 200, 200), false), Type = BatchJobFileType.Source_Nir }
                },
                Products = { new BatchProcessor.BatchJobProduct { File = new BatchJobFile { Path = Path.Combine(output, "warned-irg.tif"), Type = BatchJobFileType.Cir_Irg } } },
                Cir = new BatchProcessor.CirParams { TempDirectory = output, Rgb = new DistortionFreeParams(), Nir = new DistortionFreeParams() }
            };

            Processor.EnqueueFromQueue(new[] { request });

            Assert.True(WaitFor(() => request.Products.All(p => p.Status == BatchJobResult.Done) && !Processor.RequestQueue.Contains(request)), BatchProcessor.GetFailedJobsContents());
            var counted = new ManualResetEventSlim();
            brameRen.Common.Utils.ForegroundActionBlock.SharedBlock.Post(counted.Set);
            Assert.True(counted.Wait(5000));
            Assert.Equal(warnings + 1, Processor.WarningCount);
            // The readers' progress: (done + warning + failed) / total.
            Assert.Equal(Processor.TotalCount - total, Processor.DoneCount + Processor.WarningCount + Processor.FailedCount - finished);
        }
    }
}
