using System.Runtime.InteropServices;

namespace ModelCoreWrapper
{
    internal partial class MarshallingHelper
    {
        /// <summary>
        /// Copies a native byte vector (first, last and end pointers) into a new managed array.
        /// </summary>
        public unsafe static byte[] NativeByteArrayToManagedByteArray(std.ByteBlock* argBytes)
        {
            byte* first = *(byte**)argBytes;
            var result = new byte[*((byte**)argBytes + 1) - first];
            if (result.Length > 0)
                Marshal.Copy((System.IntPtr)first, result, 0, result.Length);
            return result;
        }
    }
}
