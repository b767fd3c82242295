/*
 * Holds a raw pointer to a native dictionary and exposes protected forwarding methods that pass
 * work and settings straight to matching Execute and Apply methods. These are numbered stages with
 * no argument, option setters for bools, ints and floats, and enum setters that cast each managed
 * enum to its GARTARO.ModelCore counterpart. None of these forwarders adds checks or state of its
 * own. Teardown follows the IDisposable pattern: Dispose() and the finalizer both funnel into
 * Dispose(bool), which frees the native store through ReleaseNativeDictionary. Dispose() then
 * suppresses finalization so the store is not released a second time.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using RecipePropertyString = GARTARO.C1.Core.RecipePropertyStrings;

namespace ModelCoreWrapper {
    public unsafe partial class DictionaryWrapper : IDisposable { 
        /// <summary>
        /// This is the native dictionary the instance owns, and null means there is nothing to
        /// free. ReleaseNativeDictionary tears it down and sets the field back to null, which turns
        /// any later release on the same instance into a no-op.
        /// </summary>
        private GARTARO.ModelCore.NativeDictionary* m_dictionaryPointer;
        private readonly object m_lock;

        /// <summary>
        /// The finalizer takes the Dispose(false) path, which also frees the native
        /// store.
        /// </summary>
        ~DictionaryWrapper()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Frees the native dictionary in two steps and then clears the field. For example, a first
        /// Dispose() finds a non-null pointer, destroys and deletes it, and stores null. A second
        /// Dispose() reads null and returns without touching native memory, so the block is not
        /// freed twice through this path.
        /// </summary>
        private void ReleaseNativeDictionary() {
            GARTARO.ModelCore.NativeDictionary* dictionary;
            // The field is read once into a local so the null test and both native calls act on
            // the same address.
            GARTARO.ModelCore.NativeDictionary* current = this.m_dictionaryPointer;
            if (current != null) {
                dictionary = current;
                // The contents are torn down through the NativeBuffer view of the same address
                // before the memory itself is released on the next line. Swapping the two calls
                // would run teardown on freed memory.
                ModelCoreExcludes.HelperFunctions.DestroyNativeBuffer((std.NativeBuffer*)dictionary);
                ModelCoreExcludes.HelperFunctions.delete((void*)dictionary, 16UL);
                // The field is cleared only after both native calls return, so if either throws,
                // the pointer is left in place.
                this.m_dictionaryPointer = null;
            }
        }

        private void ReleaseManagedResources()
        {
        }

        /// <summary>
        /// Each RunStageNN, from 01 to 59, forwards to ExecuteStageNN with the same number and
        /// returns nothing. Being protected, they are reachable from this class and from derived
        /// types, not from outside callers.
        /// </summary>
        protected void RunStage01()
        {
            // No disposal test is made before forwarding, so whether a stage may run after Dispose
            // is decided entirely by the ExecuteStage method it calls.
            this.ExecuteStage01();
        }

        protected void RunStage02()
        {
            this.ExecuteStage02();
        }

        protected void RunStage03()
        {
            this.ExecuteStage03();
        }

        protected void RunStage04()
        {
            this.ExecuteStage04();
        }

        protected void RunStage05()
        {
            this.ExecuteStage05();
        }

        protected void RunStage06()
        {
            this.ExecuteStage06();
        }

        protected void RunStage07()
        {
            this.ExecuteStage07();
        }

        protected void RunStage08()
        {
            this.ExecuteStage08();
        }

        protected void RunStage09()
        {
            this.ExecuteStage09();
        }

        protected void RunStage10()
        {
            this.ExecuteStage10();
        }

        protected void RunStage11()
        {
            this.ExecuteStage11();
        }

        protected void RunStage12()
        {
            this.ExecuteStage12();
        }

        protected void RunStage13()
        {
            this.ExecuteStage13();
        }

        protected void RunStage14()
        {
            this.ExecuteStage14();
        }

        protected void RunStage15()
        {
            this.ExecuteStage15();
        }

        protected void RunStage16()
        {
            this.ExecuteStage16();
        }

        protected void RunStage17()
        {
            this.ExecuteStage17();
        }

        protected void RunStage18()
        {
            this.ExecuteStage18();
        }

        protected void RunStage19()
        {
            this.ExecuteStage19();
        }

        protected void RunStage20()
        {
            this.ExecuteStage20();
        }

        protected void RunStage21()
        {
            this.ExecuteStage21();
        }

        protected void RunStage22()
        {
            this.ExecuteStage22();
        }

        protected void RunStage23()
        {
            this.ExecuteStage23();
        }

        protected void RunStage24()
        {
            this.ExecuteStage24();
        }

        protected void RunStage25()
        {
            this.ExecuteStage25();
        }

        protected void RunStage26()
        {
            this.ExecuteStage26();
        }

        protected void RunStage27()
        {
            this.ExecuteStage27();
        }

        protected void RunStage28()
        {
            this.ExecuteStage28();
        }

        protected void RunStage29()
        {
            this.ExecuteStage29();
        }

        protected void RunStage30()
        {
            this.ExecuteStage30();
        }

        protected void RunStage31()
        {
            this.ExecuteStage31();
        }

        protected void RunStage32()
        {
            this.ExecuteStage32();
        }

        protected void RunStage33()
        {
            this.ExecuteStage33();
        }

        protected void RunStage34()
        {
            this.ExecuteStage34();
        }

        protected void RunStage35()
        {
            this.ExecuteStage35();
        }

        protected void RunStage36()
        {
            this.ExecuteStage36();
        }

        protected void RunStage37()
        {
            this.ExecuteStage37();
        }

        protected void RunStage38()
        {
            this.ExecuteStage38();
        }

        protected void RunStage39()
        {
            this.ExecuteStage39();
        }

        protected void RunStage40()
        {
            this.ExecuteStage40();
        }

        protected void RunStage41()
        {
            this.ExecuteStage41();
        }

        protected void RunStage42()
        {
            this.ExecuteStage42();
        }

        protected void RunStage43()
        {
            this.ExecuteStage43();
        }

        protected void RunStage44()
        {
            this.ExecuteStage44();
        }

        protected void RunStage45()
        {
            this.ExecuteStage45();
        }

        protected void RunStage46()
        {
            this.ExecuteStage46();
        }

        protected void RunStage47()
        {
            this.ExecuteStage47();
        }

        protected void RunStage48()
        {
            this.ExecuteStage48();
        }

        protected void RunStage49()
        {
            this.ExecuteStage49();
        }

        protected void RunStage50()
        {
            this.ExecuteStage50();
        }

        protected void RunStage51()
        {
            this.ExecuteStage51();
        }

        protected void RunStage52()
        {
            this.ExecuteStage52();
        }

        protected void RunStage53()
        {
            this.ExecuteStage53();
        }

        protected void RunStage54()
        {
            this.ExecuteStage54();
        }

        protected void RunStage55()
        {
            this.ExecuteStage55();
        }

        protected void RunStage56()
        {
            this.ExecuteStage56();
        }

        protected void RunStage57()
        {
            this.ExecuteStage57();
        }

        protected void RunStage58()
        {
            this.ExecuteStage58();
        }

        protected void RunStage59()
        {
            this.ExecuteStage59();
        }

        /// <summary>
        /// MarshalAs(UnmanagedType.U1) gives this bool a one-byte size wherever it is marshaled to
        /// native code, instead of the four-byte default. Within a managed call it changes nothing,
        /// and true or false is passed on unchanged. The same holds for SetOptionFlag02 to 11.
        /// </summary>
        protected void SetOptionFlag01([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag01(argBool);
        }

        protected void SetOptionFlag02([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag02(argBool);
        }

        protected void SetOptionFlag03([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag03(argBool);
        }

        protected void SetOptionFlag04([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag04(argBool);
        }

        protected void SetOptionFlag05([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag05(argBool);
        }

        protected void SetOptionFlag06([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag06(argBool);
        }

        protected void SetOptionFlag07([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag07(argBool);
        }

        protected void SetOptionFlag08([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag08(argBool);
        }

        protected void SetOptionFlag09([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag09(argBool);
        }

        protected void SetOptionFlag10([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag10(argBool);
        }

        protected void SetOptionFlag11([MarshalAs(UnmanagedType.U1)] bool argBool)
        {
            this.ApplyOptionFlag11(argBool);
        }

        /// <summary>
        /// The int is handed on as is, with no range check, so negative values and zero reach
        /// ApplyOptionInt01 unchanged. SetOptionInt02 to 05 behave the same way.
        /// </summary>
        protected void SetOptionInt01(int argInt)
        {
            this.ApplyOptionInt01(argInt);
        }

        protected void SetOptionInt02(int argInt)
        {
            this.ApplyOptionInt02(argInt);
        }

        protected void SetOptionInt03(int argInt)
        {
            this.ApplyOptionInt03(argInt);
        }

        protected void SetOptionInt04(int argInt)
        {
            this.ApplyOptionInt04(argInt);
        }

        protected void SetOptionInt05(int argInt)
        {
            this.ApplyOptionInt05(argInt);
        }

        /// <summary>
        /// The float is forwarded unconverted, including NaN and infinities, since nothing here
        /// compares or clamps it. SetOptionValue02 to 14 follow the same pattern.
        /// </summary>
        protected void SetOptionValue01(float argSingle)
        {
            this.ApplyOptionValue01(argSingle);
        }

        protected void SetOptionValue02(float argSingle)
        {
            this.ApplyOptionValue02(argSingle);
        }

        protected void SetOptionValue03(float argSingle)
        {
            this.ApplyOptionValue03(argSingle);
        }

        protected void SetOptionValue04(float argSingle)
        {
            this.ApplyOptionValue04(argSingle);
        }

        protected void SetOptionValue05(float argSingle)
        {
            this.ApplyOptionValue05(argSingle);
        }

        protected void SetOptionValue06(float argSingle)
        {
            this.ApplyOptionValue06(argSingle);
        }

        protected void SetOptionValue07(float argSingle)
        {
            this.ApplyOptionValue07(argSingle);
        }

        protected void SetOptionValue08(float argSingle)
        {
            this.ApplyOptionValue08(argSingle);
        }

        protected void SetOptionValue09(float argSingle)
        {
            this.ApplyOptionValue09(argSingle);
        }

        protected void SetOptionValue10(float argSingle)
        {
            this.ApplyOptionValue10(argSingle);
        }

        protected void SetOptionValue11(float argSingle)
        {
            this.ApplyOptionValue11(argSingle);
        }

        protected void SetOptionValue12(float argSingle)
        {
            this.ApplyOptionValue12(argSingle);
        }

        protected void SetOptionValue13(float argSingle)
        {
            this.ApplyOptionValue13(argSingle);
        }

        protected void SetOptionValue14(float argSingle)
        {
            this.ApplyOptionValue14(argSingle);
        }

        /// <summary>
        /// An explicit enum cast converts by underlying number, not by member name. If the managed
        /// DestinationRootFolder value is 2, the native call receives 2, whatever that member is
        /// called on the native side. In the default unchecked context the cast does not validate,
        /// so an out-of-range value passes through as an undefined native enum value.
        /// </summary>
        protected void SetDestinationRootFolder(DestinationRootFolder argValue)
        {
            this.ApplyDestinationRootFolder((GARTARO.ModelCore.DestinationRootFolder)argValue);
        }

        protected void SetFileFormat(FileFormat argValue)
        {
            this.ApplyFileFormat((GARTARO.ModelCore.FileFormat)argValue);
        }

        protected void SetMetadataIncludeKeywordsMode(MetadataIncludeKeywordsMode argValue)
        {
            this.ApplyMetadataIncludeKeywordsMode((GARTARO.ModelCore.MetadataIncludeKeywordsMode)argValue);
        }

        /// <summary>
        /// The managed and native enum names differ here (RecipeProcessQuality becomes
        /// ProcessQuality). The numeric values of the two must line up member by member for the
        /// cast to mean the same setting.
        /// </summary>
        protected void SetRecipeProcessQuality(RecipeProcessQuality argValue)
        {
            this.ApplyProcessQuality((GARTARO.ModelCore.ProcessQuality)argValue);
        }

        protected void SetResolutionUnit(ResolutionUnit argValue)
        {
            this.ApplyResolutionUnit((GARTARO.ModelCore.ResolutionUnit)argValue);
        }

        protected void SetScalingMethod(ScalingMethod argValue)
        {
            this.ApplyScalingMethod((GARTARO.ModelCore.ScalingMethod)argValue);
        }

        protected void SetSharpeningOutputControl(SharpeningOutputControl argValue)
        {
            this.ApplySharpeningOutputControl((GARTARO.ModelCore.SharpeningOutputControl)argValue);
        }

        protected void SetSharpeningOutputMethod(SharpeningOutputMethod argValue)
        {
            this.ApplySharpeningOutputMethod((GARTARO.ModelCore.SharpeningOutputMethod)argValue);
        }

        protected void SetTiffCompressionMethod(TiffCompressionMethod argValue)
        {
            this.ApplyTiffCompressionMethod((GARTARO.ModelCore.TiffCompressionMethod)argValue);
        }

        protected void SetWatermarkType(WatermarkType argValue)
        {
            this.ApplyWatermarkType((GARTARO.ModelCore.WatermarkType)argValue);
        }

        /// <summary>
        /// The same numeric mapping applies, from SharpeningOutputViewingDistanceUnit to the native
        /// type of that name. The setter and its Apply method use the shorter
        /// SharpeningViewingDistanceUnit.
        /// </summary>
        protected void SetSharpeningViewingDistanceUnit(SharpeningOutputViewingDistanceUnit argValue)
        {
            this.ApplySharpeningViewingDistanceUnit((GARTARO.ModelCore.SharpeningOutputViewingDistanceUnit)argValue);
        }

        /// <summary>
        /// CropExportMethod is cast and forwarded the same way, and none of these setters stores
        /// the value on this instance.
        /// </summary>
        protected void SetCropExportMethod(CropExportMethod argValue)
        {
            this.ApplyCropExportMethod((GARTARO.ModelCore.CropExportMethod)argValue);
        }

        /// <summary>
        /// Overrides in derived types should call this base method so the native store is still
        /// released. Without that call, ReleaseNativeDictionary would not run.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // disposing is true when Dispose() is called and false when the finalizer runs. Each
            // path releases the native store; only the first also releases managed resources.
            if (disposing)
            {
                this.ReleaseManagedResources();
            }
            // This runs on both paths because the garbage collector does not track the native
            // block. The finalizer path is the last chance to free it when Dispose() was never
            // called.
            this.ReleaseNativeDictionary();
        }

        /// <summary>
        /// This is the public entry point for deterministic cleanup. A repeated call finds a null
        /// pointer and frees nothing.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // This is called after the release, so if Dispose(true) throws, the finalizer stays
            // registered and will run Dispose(false) later. On success it stops the finalizer from
            // running at all.
            GC.SuppressFinalize(this);
        } 
    }
}
