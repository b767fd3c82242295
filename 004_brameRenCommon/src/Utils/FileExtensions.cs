using System;
using System.IO;
using System.Text;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Reads the capture identity of an image file from the XMP packet it carries.
    /// </summary>
    public static class FileExtensions
    {
        public struct MultiImageMetadata
        {
            public static readonly MultiImageMetadata Unknown = new MultiImageMetadata { UnitNumber = -1 };

            public GpsImageId Id;
            public int UnitNumber;
        }

        const int ScanLimit = 4 * 1024 * 1024;

        public static bool GetGpsImageId(this string path, out GpsImageId id)
        {
            id = default(GpsImageId);
            var xmp = ReadXmp(path);
            if (xmp == null) return false;
            try
            {
                var date = xmp.GpsDate();
                var time = xmp.GpsTime(out _);
                ulong eventId;
                try { eventId = xmp.GpsEventId(); } catch (Exception) { eventId = 0; }
                id = new GpsImageId(eventId, date.Date + time.TimeOfDay);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// False (and Unknown) when the file has no GPS identity or no head number.
        /// </summary>
        public static bool GetMultiHeadMetadata(this string path, out MultiImageMetadata data)
        {
            data = MultiImageMetadata.Unknown;
            if (!path.GetGpsImageId(out var id)) return false;
            var unit = ReadXmp(path)?.UnitNumber() ?? 0;
            if (unit <= 0) return false;
            data = new MultiImageMetadata { Id = id, UnitNumber = unit };
            return true;
        }

        /// <summary>
        /// The first "x:xmpmeta" packet within the first 4 MB of the file, or null.
        /// </summary>
        private static XmpHelper ReadXmp(string path)
        {
            try
            {
                byte[] head;
                using (var stream = File.OpenRead(path))
                {
                    head = new byte[Math.Min(stream.Length, ScanLimit)];
                    var read = 0;
                    while (read < head.Length) { var n = stream.Read(head, read, head.Length - read); if (n <= 0) break; read += n; }
                }
                var text = Encoding.UTF8.GetString(head);
                var start = text.IndexOf("<x:xmpmeta", StringComparison.Ordinal);
                var end = text.IndexOf("</x:xmpmeta>", StringComparison.Ordinal);
                if (start < 0 || end < start) return null;
                return new XmpHelper(text.Substring(start, end - start + "</x:xmpmeta>".Length));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
