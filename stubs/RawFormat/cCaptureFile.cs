// Stand-in for the native raw-file reader cCaptureFile (native C++ in the original, can't be had):
// an unmanaged struct filled from the stand-in raw format (RawFile.cs).
using System;
using System.Runtime.InteropServices;
using StandIn.RawFormat;

public unsafe struct cCaptureFile
{
    public uint Width;
    public uint Height;
    public uint Channels;
    public uint CaptureNumber;
    public long PixelOffset;

    /// <summary>Opens a file of the stand-in raw format; null for a file in another format.</summary>
    public static cCaptureFile* Open(string path)
    {
        var raw = RawFile.ReadHeader(path);
        if (raw == null)
            return null;
        var file = (cCaptureFile*)Marshal.AllocHGlobal(sizeof(cCaptureFile));
        file->Width = (uint)raw.Width;
        file->Height = (uint)raw.Height;
        file->Channels = (uint)raw.Channels;
        file->CaptureNumber = raw.CaptureNumber;
        file->PixelOffset = raw.HeaderLength;
        return file;
    }

    /// <summary>Offsets of each pixel line from the start of the file, one per line.</summary>
    public static uint* BuildLineIndex(cCaptureFile* file)
    {
        var index = (uint*)Marshal.AllocHGlobal((int)file->Height * sizeof(uint));
        for (uint y = 0; y < file->Height; y++)
            index[y] = (uint)(file->PixelOffset + y * file->Width * file->Channels * 2);
        return index;
    }

    public static void Free(void* memory)
    {
        if (memory != null)
            Marshal.FreeHGlobal((IntPtr)memory);
    }
}
