using System.Drawing;
using System.IO;
using System.Linq;
using brameRen.Common.ImageCore;
using brameRen.Common.Processing;
using GARTARO.C1.Common.ImageCore;
using ImgCore;
using P1.COPE.Core;
using StandIn.RawFormat;
using Xunit;

namespace brameRen.Tests.Images
{
    public class ImageCoreTests
    {
        const string Xmp = "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
            "<rdf:Description xmlns:exif=\"http://ns.adobe.com/exif/1.0/\" xmlns:aux=\"http://ns.adobe.com/exif/1.0/aux/\" " +
            "exif:ISOSpeedRatings=\"200\" aux:SerialNumber=\"EH001234\" exif:GpsEventId=\"77\"/></rdf:RDF></x:xmpmeta>";

        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brameRen.Tests.Images")).FullName;

        static ImageCoreTests() => ImageCoreProcessor.Factory.Initialize(Folder, Path.Combine(Folder, "ImgCoreLog.txt"));

        // Left half (r, g, b), right half (r2, g2, b2), 16-bit values.
        static string WriteRaw(string name, int width, int height, ushort r, ushort g, ushort b, ushort r2, ushort g2, ushort b2, string xmp = Xmp, uint number = 4711)
        {
            var raw = new RawFile { Width = width, Height = height, CaptureNumber = number, Xmp = xmp, Pixels = new ushort[width * height * 3] };
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 3;
                    bool left = x < width / 2;
                    raw.Pixels[i] = left ? r : r2;
                    raw.Pixels[i + 1] = left ? g : g2;
                    raw.Pixels[i + 2] = left ? b : b2;
                }
            var path = Path.Combine(Folder, name);
            raw.Write(path);
            return path;
        }

        [Fact]
        public void ProcessesARawFileToTiffAndJpegFilesOfTheScaledSize()
        {
            var source = WriteRaw("export.IIQ", 40, 30, 50000, 30000, 10000, 10000, 30000, 50000);
            var image = new SimpleImageSettings(source, ProcessingEngine.ImgCore, false);
            var settings = image.GetBitmapICProcessSettings(0);
            settings.cropScaleView = 0.5f;

            foreach (var output in new[] { "export.tif", "export.jpg" }.Select(n => Path.Combine(Folder, n)))
            {
                File.Delete(output);
                var result = ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Export, processor =>
                {
                    processor.ClearFileDestinations();
                    processor.AddFileDestination(new IC_FileDestination { fileName = Utf8Marshaled_IC_MAX_PATH.Create(output) });
                    IC_Exception.Check(processor.SetSource(new ImageCoreProcessor.SourceSettings(image.Handle, source + ".cop")));
                    return processor.ProcessToFiles(settings, IC_ProcessQuality.Best);
                });

                IC_Exception.Check(result);
                using (var written = new Bitmap(output))
                    Assert.Equal(new Size(20, 15), written.Size);
            }
        }

        [Fact]
        public void ImageInfoReadsTheMetadataAndCaptureNumber()
        {
            var path = WriteRaw("info.IIQ", 8, 6, 1000, 1000, 1000, 1000, 1000, 1000);

            var info = ImageInfo.Create(new SimpleImageSettings(path, ProcessingEngine.ImgCore, false).Handle, path);

            Assert.Equal(200, info.Iso);
            Assert.Equal("EH001234", info.CameraSerial);
            Assert.Equal(new Size(8, 6), new Size(info.ImageWidth, info.ImageHeight));
            Assert.Equal(77ul, info.GpsId);
            Assert.Equal(4711u, info.CaptureNumber);
        }

        [Fact]
        public void ImageInfoIsNullForAnUnreadableFileAndForXmpWithoutKnownProperties()
        {
            var unreadable = Path.Combine(Folder, "unreadable.IIQ");
            File.WriteAllBytes(unreadable, new byte[] { 1, 2, 3, 4 });
            var unknownXmp = WriteRaw("unknownxmp.IIQ", 4, 4, 1, 1, 1, 1, 1, 1, "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><other/></x:xmpmeta>");

            Assert.Null(ImageInfo.Create(new SimpleImageSettings(unreadable, ProcessingEngine.ImgCore, false).Handle, unreadable));
            Assert.Null(ImageInfo.Create(new SimpleImageSettings(unknownXmp, ProcessingEngine.ImgCore, false).Handle, unknownXmp));
        }

        [Fact]
        public void HistogramOfAKnownImageCountsEachChannel()
        {
            // Left half 8-bit (200, 0, 0), right half grey 100: 50 pixels each.
            var path = WriteRaw("hist.IIQ", 10, 10, 200 * 257, 0, 0, 100 * 257, 100 * 257, 100 * 257);
            var image = new SimpleImageSettings(path, ProcessingEngine.ImgCore, false);

            var counts = Histogram.BuildFromFile(image.Handle, path + ".cop", image.GetBitmapICProcessSettings(0));

            Assert.Equal(50, counts[(int)Histogram.Channels.Red][200]);
            Assert.Equal(50, counts[(int)Histogram.Channels.Red][100]);
            Assert.Equal(50, counts[(int)Histogram.Channels.Green][0]);
            Assert.Equal(50, counts[(int)Histogram.Channels.Blue][100]);
            Assert.Equal(100, counts[(int)Histogram.Channels.Luma].Sum());
        }

        [Fact]
        public void WhiteBalancePickedOnAGreyPatchRendersItNeutral()
        {
            // A grey card under warm light: red strong, blue weak.
            var path = WriteRaw("wb.IIQ", 12, 12, 40000, 20000, 10000, 40000, 20000, 10000);
            var image = new SimpleImageSettings(path, ProcessingEngine.ImgCore, false);
            var settings = image.GetBitmapICProcessSettings(0);

            var rendered = ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Histogram, processor =>
            {
                processor.SetSource(new ImageCoreProcessor.SourceSettings(image.Handle, path + ".cop"));
                var wb = processor.PickWhiteBalance(settings, new PointF(0.5f, 0.5f), 3);
                settings.imageProcessSettings.whiteBalance = new IC_WhiteBalance { r = wb.R, g = wb.G, b = wb.B };
                using (var bitmap = new ImageCoreBitmap())
                {
                    IC_Exception.Check(processor.ProcessToBitmap(bitmap, ref settings, ImageCoreProcessor.ProcessQuality.Preview, Size.Empty, forceLoad: true));
                    return bitmap.ToClonedBitmap();
                }
            });

            var pixel = rendered.GetPixel(6, 6);
            Assert.Equal(pixel.R, pixel.G);
            Assert.Equal(pixel.G, pixel.B);
        }
    }
}
