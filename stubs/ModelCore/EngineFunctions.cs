// Stand-in for the native engine's functions that the engine wrapper (006) calls outside Module1: the
// sidecar id and buffer accessors, and the frees of the settings stores. Memory comes from the process heap.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GARTARO.ModelCore
{
    public static unsafe class NativeMethods
    {
        // A SideCarID block is the file name (a 32-byte std string) followed by the undo id.
        public static SideCarID* NewSideCarId(string fileName, ulong undoId)
        {
            var id = (byte*)Marshal.AllocHGlobal(40);
            StdStrings.Construct((std.StdString*)id, fileName);
            *(ulong*)(id + 32) = undoId;
            return (SideCarID*)id;
        }

        public static void DeleteSideCarId(SideCarID* id)
        {
            StdStrings.Destroy((std.StdString*)id);
            Marshal.FreeHGlobal((IntPtr)id);
        }

        public static bool SideCarIdEquals(SideCarID* a, SideCarID* b) =>
            GetSideCarUndoId(a) == GetSideCarUndoId(b) && StdStrings.Read(GetSideCarFileName(a)) == StdStrings.Read(GetSideCarFileName(b));

        public static ulong GetSideCarUndoId(SideCarID* id) => *(ulong*)((byte*)id + 32);

        public static std.StdString* GetSideCarFileName(SideCarID* id) => (std.StdString*)id;

        // A Buffer block is its byte vector (first, last and end pointers).
        public static std.ByteBlock* GetBufferData(Buffer* buffer) => (std.ByteBlock*)buffer;

        public static void DeleteBuffer(Buffer* buffer)
        {
            Marshal.FreeHGlobal(*(IntPtr*)buffer);
            Marshal.FreeHGlobal((IntPtr)buffer);
        }
    }

    // A std string is 32 bytes: up to 15 bytes of text inline (or a pointer to the text), length, capacity.
    internal static unsafe class StdStrings
    {
        internal static void Construct(std.StdString* s, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            byte* p = (byte*)s, text = p;
            if (bytes.Length > 15)
                *(byte**)p = text = (byte*)Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, (IntPtr)text, bytes.Length);
            text[bytes.Length] = 0;
            *(ulong*)(p + 16) = (ulong)bytes.Length;
            *(ulong*)(p + 24) = (ulong)Math.Max(bytes.Length, 15);
        }

        internal static void Destroy(std.StdString* s)
        {
            if (*(ulong*)((byte*)s + 24) > 15)
                Marshal.FreeHGlobal(*(IntPtr*)s);
        }

        internal static string Read(std.StdString* s)
        {
            byte* p = (byte*)s;
            return new string(*(ulong*)(p + 24) > 15 ? *(sbyte**)p : (sbyte*)p, 0, (int)*(ulong*)(p + 16), Encoding.UTF8);
        }
    }
}

namespace ModelCoreExcludes
{
    public static unsafe class HelperFunctions
    {
        // The engine's settings store has no stand-in: nothing in the wrapper creates one.
        public static void DestroyNativeBuffer(std.NativeBuffer* buffer) => throw new NotSupportedException("The engine stand-in has no settings store.");

        public static void delete(void* p, ulong size) => Marshal.FreeHGlobal((IntPtr)p);
    }
}

public static unsafe class NativeModule
{
    public static void DestroyDictionary(std.NativeObject* dictionary) => throw new NotSupportedException("The engine stand-in has no settings dictionary.");

    public static void delete(void* p, ulong size) => Marshal.FreeHGlobal((IntPtr)p);
}
