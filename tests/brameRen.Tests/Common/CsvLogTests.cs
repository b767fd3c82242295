using System;
using System.IO;
using brameRen.Common.DataLogging;
using Xunit;

namespace brameRen.Tests.Common
{
    public class CsvLogTests
    {
        static string NewPath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");

        [Fact]
        public void WritesTheHeaderOnceAndAppendsLines()
        {
            var path = NewPath();
            using (var log = new CsvLog())
            {
                log.Header = new[] { "File", "Id" };
                log.Path = path;
                log.AddLine(new[] { "a.iiq", "1" });
                log.Path = path;
                log.AddLine(new[] { "b.iiq", "2" });
            }

            Assert.Equal(new[] { "File,Id", "a.iiq,1", "b.iiq,2" }, File.ReadAllLines(path));
        }

        [Fact]
        public void AHeaderSetAfterThePathIsWrittenToTheOpenFile()
        {
            var path = NewPath();
            using (var log = new CsvLog("{0}\t", path))
            {
                log.AddLine(new[] { "a", "1" });
                log.Header = new[] { "File", "Id" };
                log.AddLine(new[] { "b", "2" });
            }

            Assert.Equal(new[] { "a\t1", "File\tId", "b\t2" }, File.ReadAllLines(path));
        }
    }
}
