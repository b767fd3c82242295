using System.Text;

namespace ModelCoreWrapper
{
    internal partial class StringInteropHelper
    {
        /// <summary>
        /// A native std string is 32 bytes: the text inline in the first 16 bytes (or a pointer to it when
        /// the capacity is over 15), then the length and the capacity. The text is UTF-8.
        /// </summary>
        internal static unsafe string NativeStringToManagedString(std.StdString* argString)
        {
            byte* p = (byte*)argString;
            sbyte* text = *(ulong*)(p + 24) > 15 ? *(sbyte**)p : (sbyte*)p;
            return new string(text, 0, (int)*(ulong*)(p + 16), Encoding.UTF8);
        }

        internal static unsafe string NativeStringToManagedString(sbyte* argString)
        {
            if (argString == null)
                return null;
            int length = 0;
            while (argString[length] != 0)
                length++;
            return new string(argString, 0, length, Encoding.UTF8);
        }
    }
}
