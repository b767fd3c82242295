using System;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Kinds of image file the application reads or writes.
    /// </summary>
    [Flags]
    public enum FilteredFileTypes
    {
        None = 0,
        Raw = 1,
        Tiff = 2,
        Jpeg = 4,
        Dng = 8,
        Other = 16
    }
}
