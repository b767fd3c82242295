/*
 * Owns a 24-byte native list that it copies from the pointer it is built from, so the source list
 * stays with its owner. Items come out as ColorCorrection wrappers made from the native elements,
 * and equality and hashing go through native helpers. Disposal destroys the record before freeing
 * its memory. Deserialization rebuilds the list from stored corrections by chaining to the
 * constructor that takes a sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ModelCoreWrapper
{
    [Serializable]
    public partial class ColorCorrectionList : IEnumerable<ColorCorrection>, ISerializable, IDisposable
    {
        private unsafe NativeColorList* m_native_list;

        private ColorCorrectionList(SerializationInfo argInfo, StreamingContext argContext)
            : this(DeserializeCorrectionsFromSerializationInfo(argInfo))
        {
        }

        public unsafe ColorCorrectionList(NativeColorList* argList)
        {
            // This is a raw 24-byte block: if copy construction throws, the finally block frees
            // it, and if allocation returned null, the copy is skipped and the field stays null.
            NativeColorList* copy = (NativeColorList*)Module1.@new(24ul);
            bool constructed = false;
            try
            {
                if (copy != null)
                {
                    Module1.CopyConstructNativeRecord((NativeRecord39*)copy, (NativeRecord39*)argList);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete((void*)copy, 24ul);
                }
            }
            m_native_list = copy;
        }

        public unsafe ColorCorrection GetValue(int argIndex)
        {
            // The index is passed on as an unsigned value, with no range check in this method.
            return new ColorCorrection(Module1.GetNativeListItem(m_native_list, (ulong)argIndex));
        }

        public override unsafe bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }
            if (object.ReferenceEquals(o, this))
            {
                return true;
            }
            ColorCorrectionList other = o as ColorCorrectionList;
            if (other == null)
            {
                return false;
            }
            return Module1.AreNativeRecordsEqual((NativeRecord39*)other.m_native_list, (NativeRecord39*)m_native_list);
        }

        public override unsafe int GetHashCode()
        {
            return Helpers.Convert64BitHashTo32Bit((long)Module1.HashNativeList(m_native_list));
        }

        public virtual IEnumerator GetEnumerator2()
        {
            // Non-generic enumeration routes through this virtual method to the generic
            // enumerator.
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator2();
        }

        private unsafe void ReleaseNative()
        {
            NativeColorList* list = m_native_list;
            if (list != null)
            {
                // Destroy comes before delete, so the record's contents are torn down while its
                // memory is still valid.
                Module1.DestroyNativeRecord((NativeRecord39*)list);
                Module1.delete((void*)list, 24ul);
                m_native_list = null;
            }
        }

        protected virtual void Dispose(bool argDisposing)
        {
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ColorCorrectionList()
        {
            Dispose(false);
        }

        public static bool UnitTestMode = false;
        /// <summary>
        /// A shared static instance built from an empty array; disposing it releases the native
        /// list for every user.
        /// </summary>
        public static readonly ColorCorrectionList Empty = new ColorCorrectionList((IEnumerable<ColorCorrection>)new ColorCorrection[0]);
        private static string c_corrections = "Corrections";
    }
}
