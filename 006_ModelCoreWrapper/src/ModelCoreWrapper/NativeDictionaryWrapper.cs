/*
 * NativeDictionaryWrapper holds one native dictionary through a raw pointer and gives derived
 * classes protected wrappers for native actions, boolean queries, and getters and setters for int,
 * long, double, float and multi-shot-type values. Each wrapper body is a single forwarding call
 * with no lock, no pointer check and no conversion, except the two multi-shot wrappers, which cast
 * between two types. Teardown runs through Dispose, which always calls ReleaseDictionary and runs
 * ReleaseManaged only when disposing is true. ReleaseDictionary clears the pointer after freeing
 * it, so any later release call finds null and does nothing.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ModelCoreWrapper
{
    /// <summary>
    /// A wrapper class that communicates between C# and the native dictionary
    /// </summary>
    public unsafe partial class NativeDictionaryWrapper : IDisposable
    {
        /// <summary>
        /// Pointer for the dictionary
        /// </summary>
        private NativeDictionary2* m_dictionaryPointer;

        /// <summary>
        /// A lock
        /// </summary>
        private readonly object m_lock;

        /// <summary>
        /// Releases the native dictionary
        /// </summary>
        private void ReleaseDictionary()
        {
            // The pointer is read once into this local, so the null test and both release calls
            // act on the same value.
            NativeDictionary2* eventPtr;

            // A null pointer means there is no dictionary to free, either because none was set or
            // because an earlier call already released it. The method then returns without
            // touching native memory.
            if ((eventPtr = m_dictionaryPointer) != null)
            {
                // The dictionary is passed to DestroyDictionary as a NativeObject pointer. This
                // teardown runs before the memory is freed on the next line, so it still works on
                // a live object; swapping the two calls would make DestroyDictionary read freed
                // memory.
                NativeModule.DestroyDictionary((NativeObject*)eventPtr);
                // This frees the storage behind the pointer, passing 16ul as its size argument.
                // After this call the field still holds the old address until the next line clears
                // it.
                NativeModule.delete(eventPtr, 16ul);
                // Clearing the field is what makes release idempotent. Without it, a second pass
                // through Dispose(true) or Dispose(false) would destroy and free the same address
                // twice.
                m_dictionaryPointer = null;
            }
        }

        private void ReleaseManaged()
        {
        }

        /// <summary>
        /// Each of the forty InvokeNative methods forwards to the NativeAction method with the same
        /// number, for example InvokeNative07 calls NativeAction07. Nothing is returned, and an
        /// exception from the native call reaches the caller unchanged.
        /// </summary>
        protected void InvokeNative01()
        {
            // No lock is taken and m_dictionaryPointer is not read here, so whether the call is
            // valid before setup or after Dispose depends entirely on NativeAction01.
            NativeAction01();
        }

        protected void InvokeNative02()
        {
            NativeAction02();
        }

        protected void InvokeNative03()
        {
            NativeAction03();
        }

        protected void InvokeNative04()
        {
            NativeAction04();
        }

        protected void InvokeNative05()
        {
            NativeAction05();
        }

        protected void InvokeNative06()
        {
            NativeAction06();
        }

        protected void InvokeNative07()
        {
            NativeAction07();
        }

        protected void InvokeNative08()
        {
            NativeAction08();
        }

        protected void InvokeNative09()
        {
            NativeAction09();
        }

        protected void InvokeNative10()
        {
            NativeAction10();
        }

        protected void InvokeNative11()
        {
            NativeAction11();
        }

        protected void InvokeNative12()
        {
            NativeAction12();
        }

        protected void InvokeNative13()
        {
            NativeAction13();
        }

        protected void InvokeNative14()
        {
            NativeAction14();
        }

        protected void InvokeNative15()
        {
            NativeAction15();
        }

        protected void InvokeNative16()
        {
            NativeAction16();
        }

        protected void InvokeNative17()
        {
            NativeAction17();
        }

        protected void InvokeNative18()
        {
            NativeAction18();
        }

        protected void InvokeNative19()
        {
            NativeAction19();
        }

        protected void InvokeNative20()
        {
            NativeAction20();
        }

        protected void InvokeNative21()
        {
            NativeAction21();
        }

        protected void InvokeNative22()
        {
            NativeAction22();
        }

        protected void InvokeNative23()
        {
            NativeAction23();
        }

        protected void InvokeNative24()
        {
            NativeAction24();
        }

        protected void InvokeNative25()
        {
            NativeAction25();
        }

        protected void InvokeNative26()
        {
            NativeAction26();
        }

        protected void InvokeNative27()
        {
            NativeAction27();
        }

        protected void InvokeNative28()
        {
            NativeAction28();
        }

        protected void InvokeNative29()
        {
            NativeAction29();
        }

        protected void InvokeNative30()
        {
            NativeAction30();
        }

        protected void InvokeNative31()
        {
            NativeAction31();
        }

        protected void InvokeNative32()
        {
            NativeAction32();
        }

        protected void InvokeNative33()
        {
            NativeAction33();
        }

        protected void InvokeNative34()
        {
            NativeAction34();
        }

        protected void InvokeNative35()
        {
            NativeAction35();
        }

        protected void InvokeNative36()
        {
            NativeAction36();
        }

        protected void InvokeNative37()
        {
            NativeAction37();
        }

        protected void InvokeNative38()
        {
            NativeAction38();
        }

        protected void InvokeNative39()
        {
            NativeAction39();
        }

        /// <summary>
        /// InvokeNative40 is the last action wrapper and follows the same one-to-one numbering as
        /// the others.
        /// </summary>
        protected void InvokeNative40()
        {
            NativeAction40();
        }

        /// <summary>
        /// Each of the forty QueryNative methods returns the result of the NativeQuery method with
        /// the same number, for example QueryNative12 returns NativeQuery12(). The U1 attribute
        /// describes the return value as a one-byte boolean for marshaling.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative01()
        {
            // The boolean is returned as it arrives; the wrapper does not cache it, so every call
            // asks the native side again.
            return NativeQuery01();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative02()
        {
            return NativeQuery02();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative03()
        {
            return NativeQuery03();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative04()
        {
            return NativeQuery04();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative05()
        {
            return NativeQuery05();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative06()
        {
            return NativeQuery06();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative07()
        {
            return NativeQuery07();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative08()
        {
            return NativeQuery08();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative09()
        {
            return NativeQuery09();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative10()
        {
            return NativeQuery10();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative11()
        {
            return NativeQuery11();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative12()
        {
            return NativeQuery12();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative13()
        {
            return NativeQuery13();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative14()
        {
            return NativeQuery14();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative15()
        {
            return NativeQuery15();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative16()
        {
            return NativeQuery16();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative17()
        {
            return NativeQuery17();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative18()
        {
            return NativeQuery18();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative19()
        {
            return NativeQuery19();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative20()
        {
            return NativeQuery20();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative21()
        {
            return NativeQuery21();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative22()
        {
            return NativeQuery22();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative23()
        {
            return NativeQuery23();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative24()
        {
            return NativeQuery24();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative25()
        {
            return NativeQuery25();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative26()
        {
            return NativeQuery26();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative27()
        {
            return NativeQuery27();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative28()
        {
            return NativeQuery28();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative29()
        {
            return NativeQuery29();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative30()
        {
            return NativeQuery30();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative31()
        {
            return NativeQuery31();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative32()
        {
            return NativeQuery32();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative33()
        {
            return NativeQuery33();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative34()
        {
            return NativeQuery34();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative35()
        {
            return NativeQuery35();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative36()
        {
            return NativeQuery36();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative37()
        {
            return NativeQuery37();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative38()
        {
            return NativeQuery38();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative39()
        {
            return NativeQuery39();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool QueryNative40()
        {
            // QueryNative40 closes the query group; like the others it adds no check of its own
            // around the native result.
            return NativeQuery40();
        }

        /// <summary>
        /// ReadInt01 through ReadInt13 each return the matching GetNativeInt value. Each pairs by
        /// number with a WriteInt method, so a value written with WriteInt05 is read back with
        /// ReadInt05.
        /// </summary>
        protected int ReadInt01()
        {
            // The int comes back without range checks or defaulting, so zero or a negative value
            // is passed on exactly as the native getter returns it.
            return GetNativeInt01();
        }

        protected int ReadInt02()
        {
            return GetNativeInt02();
        }

        protected int ReadInt03()
        {
            return GetNativeInt03();
        }

        protected int ReadInt04()
        {
            return GetNativeInt04();
        }

        protected int ReadInt05()
        {
            return GetNativeInt05();
        }

        protected int ReadInt06()
        {
            return GetNativeInt06();
        }

        protected int ReadInt07()
        {
            return GetNativeInt07();
        }

        protected int ReadInt08()
        {
            return GetNativeInt08();
        }

        protected int ReadInt09()
        {
            return GetNativeInt09();
        }

        protected int ReadInt10()
        {
            return GetNativeInt10();
        }

        protected int ReadInt11()
        {
            return GetNativeInt11();
        }

        protected int ReadInt12()
        {
            return GetNativeInt12();
        }

        protected int ReadInt13()
        {
            return GetNativeInt13();
        }

        /// <summary>
        /// WriteInt01 through WriteInt13 each pass their argument to the SetNativeInt method with
        /// the same number. There are thirteen setters to match the thirteen getters above.
        /// </summary>
        protected void WriteInt01(int argInt)
        {
            // The argument reaches the setter unchanged; the wrapper applies no validation or
            // clamping.
            SetNativeInt01(argInt);
        }

        protected void WriteInt02(int argInt)
        {
            SetNativeInt02(argInt);
        }

        protected void WriteInt03(int argInt)
        {
            SetNativeInt03(argInt);
        }

        protected void WriteInt04(int argInt)
        {
            SetNativeInt04(argInt);
        }

        protected void WriteInt05(int argInt)
        {
            SetNativeInt05(argInt);
        }

        protected void WriteInt06(int argInt)
        {
            SetNativeInt06(argInt);
        }

        protected void WriteInt07(int argInt)
        {
            SetNativeInt07(argInt);
        }

        protected void WriteInt08(int argInt)
        {
            SetNativeInt08(argInt);
        }

        protected void WriteInt09(int argInt)
        {
            SetNativeInt09(argInt);
        }

        protected void WriteInt10(int argInt)
        {
            SetNativeInt10(argInt);
        }

        protected void WriteInt11(int argInt)
        {
            SetNativeInt11(argInt);
        }

        protected void WriteInt12(int argInt)
        {
            SetNativeInt12(argInt);
        }

        protected void WriteInt13(int argInt)
        {
            SetNativeInt13(argInt);
        }

        /// <summary>
        /// ReadLong returns the full 64-bit value from GetNativeLong, so no narrowing happens on
        /// the way out.
        /// </summary>
        protected long ReadLong()
        {
            return GetNativeLong();
        }

        /// <summary>
        /// The parameter is named argInt but typed long, so the whole 64-bit value goes to
        /// SetNativeLong. For example, 5000000000 passes through intact, though it would not fit in
        /// an int.
        /// </summary>
        protected void WriteLong(long argInt)
        {
            SetNativeLong(argInt);
        }

        /// <summary>
        /// The double from GetNativeDouble is returned as is, with no rounding in this method.
        /// </summary>
        protected double ReadDouble()
        {
            return GetNativeDouble();
        }

        /// <summary>
        /// WriteDouble pairs with ReadDouble and hands its argument straight to SetNativeDouble.
        /// </summary>
        protected void WriteDouble(double argDouble)
        {
            SetNativeDouble(argDouble);
        }

        /// <summary>
        /// ReadFloat01 through ReadFloat05 each return the single-precision value from the
        /// GetNativeFloat method with the same number.
        /// </summary>
        protected float ReadFloat01()
        {
            return GetNativeFloat01();
        }

        protected float ReadFloat02()
        {
            return GetNativeFloat02();
        }

        protected float ReadFloat03()
        {
            return GetNativeFloat03();
        }

        protected float ReadFloat04()
        {
            return GetNativeFloat04();
        }

        protected float ReadFloat05()
        {
            return GetNativeFloat05();
        }

        /// <summary>
        /// WriteFloat01 through WriteFloat05 each set the float with the same number, so
        /// WriteFloat03 pairs with ReadFloat03.
        /// </summary>
        protected void WriteFloat01(float argSingle)
        {
            SetNativeFloat01(argSingle);
        }

        protected void WriteFloat02(float argSingle)
        {
            SetNativeFloat02(argSingle);
        }

        protected void WriteFloat03(float argSingle)
        {
            SetNativeFloat03(argSingle);
        }

        protected void WriteFloat04(float argSingle)
        {
            SetNativeFloat04(argSingle);
        }

        protected void WriteFloat05(float argSingle)
        {
            SetNativeFloat05(argSingle);
        }

        /// <summary>
        /// Unlike the other getters, this one converts its result. The native value is cast
        /// explicitly to McMultiShotType before it is returned.
        /// </summary>
        protected McMultiShotType ReadMultiShotType()
        {
            return (McMultiShotType)GetNativeMultiShotType();
        }

        /// <summary>
        /// The reverse of ReadMultiShotType: the McMultiShotType argument is cast explicitly to
        /// GARTARO.ModelCore.MultiShotType before it reaches SetNativeMultiShotType.
        /// </summary>
        protected void WriteMultiShotType(McMultiShotType argValue)
        {
            SetNativeMultiShotType((GARTARO.ModelCore.MultiShotType)argValue);
        }

        /// <summary>
        /// Disposes instance
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both paths free the native dictionary; only the true path also runs ReleaseManaged.
            if (disposing)
                ReleaseManaged();
            // This runs whatever the value of disposing, so the native dictionary is freed on both
            // paths. Because ReleaseDictionary nulls the pointer, calling Dispose a second time
            // reaches this line again but frees nothing.
            ReleaseDictionary();
        }

        /// <summary>
        /// Disposes instance
        /// </summary>
        public void Dispose()
        {
            // The managed path runs first, and then finalization is suppressed for this instance.
            Dispose(true);
            // This runs only after Dispose(true) returns, so if that call throws, finalization is
            // not suppressed for this instance.
            GC.SuppressFinalize(this);
        }
    }
}
