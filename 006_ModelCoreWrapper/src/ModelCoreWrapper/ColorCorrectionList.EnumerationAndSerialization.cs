using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ModelCoreWrapper
{
    public partial class ColorCorrectionList
    {
        /// <summary>
        /// Builds a native list (first, last and end pointers over 72-byte corrections) holding copies of
        /// the given corrections; an empty list holds no block.
        /// </summary>
        public unsafe ColorCorrectionList(IEnumerable<ColorCorrection> argCorrections)
        {
            var corrections = argCorrections.ToArray();
            byte* first = corrections.Length == 0 ? null : (byte*)Module1.@new((ulong)corrections.Length * 72ul);
            for (int i = 0; i < corrections.Length; i++)
                System.Buffer.MemoryCopy(corrections[i].m_colorCorrection, first + i * 72, 72, 72);
            var list = (byte**)Module1.@new(24ul);
            list[0] = first;
            list[1] = list[2] = first + corrections.Length * 72;
            m_native_list = (NativeColorList*)list;
        }

        private unsafe int Count => (int)((*((byte**)m_native_list + 1) - *(byte**)m_native_list) / 72);

        public virtual IEnumerator<ColorCorrection> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return GetValue(i);
        }

        /// <summary>
        /// The corrections are written under c_corrections as their native blocks, one after the other.
        /// </summary>
        public virtual unsafe void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var bytes = new byte[Count * 72];
            if (bytes.Length > 0)
                System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)(*(byte**)m_native_list), bytes, 0, bytes.Length);
            info.AddValue(c_corrections, bytes);
        }

        private static unsafe IEnumerable<ColorCorrection> DeserializeCorrectionsFromSerializationInfo(SerializationInfo argInfo)
        {
            var bytes = (byte[])argInfo.GetValue(c_corrections, typeof(byte[]));
            var result = new List<ColorCorrection>();
            fixed (byte* p = bytes)
                for (int i = 0; i + 72 <= bytes.Length; i += 72)
                    result.Add(new ColorCorrection((GARTARO.ModelCore.ColorCorrection*)(p + i)));
            return result;
        }
    }
}
