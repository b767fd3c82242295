// Stand-in raw capture format (our own, not any camera maker's), written by the camera stand-in
// and read by the image, 4-band and raw-reader stand-ins. Layout, little endian:
//   8 bytes  magic "SIRAW01\0"
//   uint32   width, height, channels (3 = RGB, 1 = one band such as NIR), capture number
//   int32    length of the XMP text in bytes, then the XMP text (UTF-8)
//   uint16   width * height * channels samples, row by row, channels interleaved
using System;
using System.IO;
using System.Text;

namespace StandIn.RawFormat
{
    public sealed class RawFile
    {
        public static readonly byte[] Magic = Encoding.ASCII.GetBytes("SIRAW01\0");
        public const string Extension = ".IIQ";

        public int Width { get; set; }
        public int Height { get; set; }
        public int Channels { get; set; } = 3;
        public uint CaptureNumber { get; set; }
        public string Xmp { get; set; } = "";
        public ushort[] Pixels { get; set; }

        public int HeaderLength => Magic.Length + 5 * 4 + Encoding.UTF8.GetByteCount(Xmp ?? "");

        public ushort this[int x, int y, int c] => Pixels[(y * Width + x) * Channels + c];

        public static bool IsRawFile(string path)
        {
            if (!File.Exists(path))
                return false;
            using (var s = File.OpenRead(path))
            {
                var magic = new byte[Magic.Length];
                return s.Read(magic, 0, magic.Length) == magic.Length && StartsWithMagic(magic);
            }
        }

        static bool StartsWithMagic(byte[] data)
        {
            for (int i = 0; i < Magic.Length; i++)
                if (data[i] != Magic[i])
                    return false;
            return true;
        }

        /// <summary>Reads the header only (Pixels stays null); null when the file is not in this format.</summary>
        public static RawFile ReadHeader(string path) => Read(path, false);

        /// <summary>Reads header and pixels; null when the file is not in this format.</summary>
        public static RawFile Read(string path) => Read(path, true);

        static RawFile Read(string path, bool withPixels)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                var magic = reader.ReadBytes(Magic.Length);
                if (magic.Length != Magic.Length || !StartsWithMagic(magic))
                    return null;
                var raw = new RawFile
                {
                    Width = (int)reader.ReadUInt32(),
                    Height = (int)reader.ReadUInt32(),
                    Channels = (int)reader.ReadUInt32(),
                    CaptureNumber = reader.ReadUInt32()
                };
                raw.Xmp = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                if (withPixels)
                {
                    var bytes = reader.ReadBytes(raw.Width * raw.Height * raw.Channels * 2);
                    raw.Pixels = new ushort[bytes.Length / 2];
                    Buffer.BlockCopy(bytes, 0, raw.Pixels, 0, bytes.Length);
                }
                return raw;
            }
        }

        public void Write(string path)
        {
            if (Pixels == null)
                Pixels = new ushort[Width * Height * Channels];
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                var xmp = Encoding.UTF8.GetBytes(Xmp ?? "");
                writer.Write(Magic);
                writer.Write((uint)Width);
                writer.Write((uint)Height);
                writer.Write((uint)Channels);
                writer.Write(CaptureNumber);
                writer.Write(xmp.Length);
                writer.Write(xmp);
                var bytes = new byte[Pixels.Length * 2];
                Buffer.BlockCopy(Pixels, 0, bytes, 0, bytes.Length);
                writer.Write(bytes);
            }
        }
    }
}
