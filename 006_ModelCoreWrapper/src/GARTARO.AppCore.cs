/*
 * Static helpers on Module1 that support a native model core. They set up, copy, move, destroy and
 * free raw native records, iterators and allocators through pointers. They also hash value structs
 * and map the core's color-correction and scaling-unit enums to and from the wrapper's enums. Most
 * helpers are thin: they reinterpret a pointer as another type or forward to one routine such as
 * DestroyRecord, AssignRecord, CopyFiMap, MoveNativeGl or Deallocate, then return a pointer so
 * calls can be chained. Many cursors and iterators are handled as one 64-bit value in their first
 * eight bytes, which the copy, compare and init helpers read and write directly. The DEBUG symbol
 * defined here keeps the System.Diagnostics.Debug.Fail calls in the scaling-unit conversions,
 * since that method is conditional on DEBUG.
 */
#define DEBUG

using System;

partial class Module1 {

    /// <summary>
    /// Writes a fixed 64-bit starting value into the first eight bytes of a and returns a, so the
    /// hasher starts from that value; whatever those bytes held before is overwritten.
    /// </summary>
    internal static unsafe std._Fnv1a_hasher* InitFnvHasher(std._Fnv1a_hasher* a)
    {
        *((long*)a) = unchecked((long)(14695981039346656037));
        return a;
    }

    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* a)
    {
        // Forwards the same address to __ExceptionPtrDestroy; nothing else is touched.
        __ExceptionPtrDestroy((void*)a);
    }

    /// <summary>
    /// Copies _Rhs into a through __ExceptionPtrCopy and returns a, so it acts as assignment and
    /// can be chained.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* a, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)a, (void*)_Rhs);
        return a;
    }

    /// <summary>
    /// Allocates nothing: _Size is ignored and _Where is returned as given, so the caller must
    /// already own enough storage at that address.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// _N counts 2-byte chars, so it is doubled to a byte count before memmove; moving 5 chars
    /// moves 10 bytes. Because memmove is used, the source and destination ranges may overlap.
    /// </summary>
    internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N)
    {
        return (char*)(memmove((void*)_S1, (void*)_S2, _N * 2));
    }

    /// <summary>
    /// The single-byte form of wmemmove: _Count goes to memmove unchanged, and overlapping ranges
    /// are allowed.
    /// </summary>
    internal static unsafe sbyte* CopyBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        return (sbyte*)(memmove((void*)_First1, (void*)_First2, _Count));
    }
    internal static unsafe void AssignByte(sbyte* _Left, sbyte* _Right)
    {
        *(_Left) = *(_Right);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BytesEqual(sbyte* _Left, sbyte* _Right)
    {
        // True only when both pointed-to bytes hold the same value; the byte cast and the compare
        // against 0 reduce to a plain equality test.
        return (((byte)(*(_Left) == *(_Right) ? 1 : 0)) != 0);
    }
    /// <summary>
    /// Keeps only the low 8 bits of the int in an unchecked context, so 65 gives 65 and 200 gives
    /// -56.
    /// </summary>
    internal static unsafe sbyte MetaToSByte(int* _Meta)
    {
        return (sbyte)(*(_Meta));
    }
    /// <summary>
    /// Casting through byte first maps negative sbyte values into 128..255 instead of
    /// sign-extending them; -1 gives 255, not -1.
    /// </summary>
    internal static unsafe int ByteValue(sbyte* _Ch)
    {
        return (byte)(*(_Ch));
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MetaEqual(int* _Left, int* _Right)
    {
        return (((byte)(*(_Left) == *(_Right) ? 1 : 0)) != 0);
    }
    /// <summary>
    /// Maps -1, the value EofValue returns, to 0 and passes every other value through: 7 stays 7
    /// and -1 becomes 0.
    /// </summary>
    internal static unsafe int NormalizeMeta(int* _Meta)
    {
        int result;
        {
            int _Meta_Copy_0 = *(_Meta);
            if (_Meta_Copy_0 == -1)
            {
                result = 0;
            }
            else
            {
                result = _Meta_Copy_0;
            }
        }

        return result;
    }
    internal static int EofValue()
    {
        return -1;
    }
    /// <summary>
    /// This method and the following SwapContainers and ResetIterator have empty bodies, so calls
    /// leave the pointed-to memory unchanged.
    /// </summary>
    internal static unsafe void ReleaseContainer(std._Container_base0* a)
    {
    }
    internal static unsafe void SwapContainers(std._Container_base0* a, std._Container_base0* A_0)
    {
    }
    internal static unsafe void ResetIterator(std._Iterator_base0* a, void* A_0)
    {
    }
    /// <summary>
    /// Returns a null container pointer whatever a holds.
    /// </summary>
    internal static unsafe std._Container_base0* GetIteratorContainer(std._Iterator_base0* a)
    {
        return (std._Container_base0*)(0);
    }
    /// <summary>
    /// Only sets the first eight bytes of a to 0 and returns a; A_0 is not read.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std._Container_base12* AssignContainer(std._Container_base12* a, std._Container_base12* A_0)
    {
        *((long*)a) = 0;
        return a;
    }

    /// <summary>
    /// Copies the parent's first eight bytes into the iterator only when _Parent is non-null; a
    /// null _Parent leaves the iterator as it was rather than clearing it.
    /// </summary>
    internal static unsafe void SetIteratorParent(std._Iterator_base12* a, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *((long*)a) = *((long*)_Parent);
        }
    }

    internal static unsafe std.HandleSlot* GetHandle(std.HandleSlot* a)
    {
        return a;
    }

    /// <summary>
    /// Returns a without reading or copying anything from A_0.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.HandleSlot* AssignHandle(std.HandleSlot* a, std.HandleSlot* A_0)
    {
        return a;
    }

    /// <summary>
    /// Returns long.MaxValue, the largest signed 64-bit value.
    /// </summary>
    internal static long MaxStreamSize()
    {
        return unchecked((long)(9223372036854775807));
    }

    internal static ulong IdentityCount(ulong _Count)
    {
        return _Count;
    }

    internal static unsafe void* AllocateBytes(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    internal static ulong LengthValue(ulong _Len)
    {
        return _Len;
    }

    /// <summary>
    /// Empty body, so the count at a is not changed.
    /// </summary>
    internal static unsafe void ReleaseRefCount(std._Ref_count_base* a)
    {
    }

    /// <summary>
    /// Returns null whatever type_info is passed.
    /// </summary>
    internal static unsafe void* GetTypeInfoPointer(std._Ref_count_base* a, type_info* A_0)
    {
        return (null);
    }

    /// <summary>
    /// Passes the fixed value 16384 to SetIosBaseWidth and returns the same stream base for
    /// chaining.
    /// </summary>
    internal static unsafe std.ios_base* SetIosBinaryMode(std.ios_base* _Iosbase)
    {
        SetIosBaseWidth(_Iosbase, 16384);
        return _Iosbase;
    }

    /// <summary>
    /// Passes the fixed pair 8192 and 12288 to SetIosBaseFormat and returns the stream base for
    /// chaining.
    /// </summary>
    internal static unsafe std.ios_base* SetIosTextMode(std.ios_base* _Iosbase)
    {
        SetIosBaseFormat(_Iosbase, 8192, 12288);
        return _Iosbase;
    }

    /// <summary>
    /// The hash is the object's id from GetObjectId and the hasher a is not read, so two objects
    /// hash alike exactly when their ids match.
    /// </summary>
    internal static unsafe ulong HashObject(std.ObjectHasher* a, GARTARO.ModelCore.Object* obj)
    {
        return GetObjectId(obj);
    }

    /// <summary>
    /// Passes the struct's address to ComputeHashRange with a length of 16 and 0 as the third
    /// argument. The Point, RGB, ColorCorrection, Crop and Size hashers below differ only in the
    /// length they pass: 8, 12, 72, 16 and 8.
    /// </summary>
    internal static unsafe ulong HashUuid(std.UuidHasher* a, GARTARO.ModelCore.UniqueId* uuid)
    {
        return ComputeHashRange((void*)uuid, (16), 0);
    }

    /// <summary>
    /// Passes RunExitCleanup's address to _atexit_m; the second and third register methods do the
    /// same with their own cleanup methods.
    /// </summary>
    internal static unsafe void RegisterExitHandler()
    {
        _atexit_m((delegate*<void>)(&RunExitCleanup));
    }

    /// <summary>
    /// Destroys the channel with DestroyRecord through its std.NativeRecord39 view. ReleaseCs,
    /// ReleaseCu, ReleaseCo, ReleaseJy, ReleaseEk, ReleaseCq, ReleaseCr and ReleaseKv reach the
    /// same routine.
    /// </summary>
    internal static unsafe void ReleaseCp(GARTARO.ModelCore.NativeElementChannel* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    internal static unsafe ulong HashPoint(std.PointHasher* a, GARTARO.ModelCore.Point* pt)
    {
        return ComputeHashRange((void*)pt, (8), 0);
    }

    internal static unsafe ulong HashRgb(std.RgbHasher* a, GARTARO.ModelCore.RGB* rgb)
    {
        return ComputeHashRange((void*)rgb, (12), 0);
    }

    internal static unsafe ulong HashColorCorrection(std.ColorCorrectionHasher* a, GARTARO.ModelCore.ColorCorrection* cc)
    {
        return ComputeHashRange((void*)cc, (72), 0);
    }

    internal static unsafe ulong HashCrop(std.CropHasher* a, GARTARO.ModelCore.Crop* crop)
    {
        return ComputeHashRange((void*)crop, (16), 0);
    }

    internal static unsafe ulong HashSize(std.SizeHasher* a, GARTARO.ModelCore.Size* pt)
    {
        return ComputeHashRange((void*)pt, (8), 0);
    }

    internal static unsafe void RegisterSecondExitHandler()
    {
        _atexit_m((delegate*<void>)(&RunSecondExitCleanup));
    }

    internal static unsafe void ReleaseCs(GARTARO.ModelCore.Sharpening* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    internal static unsafe void ResetKeyValueVariant(GARTARO.Universal.Log.KeyValueVariant.Value* a)
    {
    }

    internal static unsafe void RegisterThirdExitHandler()
    {
        _atexit_m((delegate*<void>)(&RunThirdExitCleanup));
    }

    internal static unsafe void ReleaseCu(GARTARO.ModelCore.CoreUnit* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    /// <summary>ColorCorrectionPieType to CorrectionType.</summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionType3(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        // Basic, Adv and Skin map one-to-one onto the wrapper's members, and ToPieCorrectionType
        // is the exact inverse, so a round trip returns the input.
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                {
                    return ModelCoreWrapper.CorrectionType.Basic;
                }

            case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
                {
                    return ModelCoreWrapper.CorrectionType.Adv;
                }

            case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
                {
                    return ModelCoreWrapper.CorrectionType.Skin;
                }
        }

        // Reached only for a value outside the three cases; after reporting the failure, Adv is
        // returned so callers still get a usable type.
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    /// <summary>CorrectionType to ColorCorrectionPieType.</summary>
    internal static GARTARO.ModelCore.ColorCorrectionPieType ToPieCorrectionType(ModelCoreWrapper.CorrectionType argType)
    {
        // A wrapper value outside the three cases falls through to the report below and yields
        // Adv, the same fallback ToCorrectionType3 uses.
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                {
                    return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
                }

            case ModelCoreWrapper.CorrectionType.Adv:
                {
                    return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
                }

            case ModelCoreWrapper.CorrectionType.Skin:
                {
                    return GARTARO.ModelCore.ColorCorrectionPieType.Skin;
                }
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
    }

    /// <summary>
    /// Assigns through AssignRecord on the std.NativeRecord39 views of both lists and returns a, so
    /// assignments chain.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.ModelCore.NativeColorList* AssignCo(GARTARO.ModelCore.NativeColorList* a, GARTARO.ModelCore.NativeColorList* A_0)
    {
        AssignRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    internal static unsafe void ReleaseCo(GARTARO.ModelCore.NativeColorList* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    /// <summary>
    /// Always destroys the contents first; bit 0 of A_0 then decides whether the 24-byte block is
    /// also freed. A_0 of 1 or 3 releases the memory; 0 or 2 keeps it. The same pointer is returned
    /// in both cases, so after a freeing call it no longer refers to owned memory.
    /// </summary>
    internal static unsafe void* DeleteCo(GARTARO.ModelCore.NativeColorList* a, uint A_0)
    {
        DestroyRecord((std.NativeRecord39*)(a));
        if ((((A_0 & 1) != 0)))
        {
            delete((void*)(a), (24));
        }

        return (void*)(a);
    }

    /// <summary>ScalingUnit to scaling unit wrapper.</summary>
    internal static ModelCoreWrapper.ScalingUnit ToWrapperScalingUnit(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        // The four units map by name, and ToPieScalingUnit is the exact inverse.
        switch (argUnit)
        {
            case GARTARO.ModelCore.ScalingUnit.Pixel:
                {
                    return ModelCoreWrapper.ScalingUnit.Pixel;
                }

            case GARTARO.ModelCore.ScalingUnit.Inch:
                {
                    return ModelCoreWrapper.ScalingUnit.Inch;
                }

            case GARTARO.ModelCore.ScalingUnit.Millimeter:
                {
                    return ModelCoreWrapper.ScalingUnit.Millimeter;
                }

            case GARTARO.ModelCore.ScalingUnit.Centimeter:
                {
                    return ModelCoreWrapper.ScalingUnit.Centimeter;
                }
        }

        // Any value outside the four cases is reported and then falls back to Pixel.
        System.Diagnostics.Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    /// <summary>Scaling unit wrapper to ScalingUnit.</summary>
    internal static GARTARO.ModelCore.ScalingUnit ToPieScalingUnit(ModelCoreWrapper.ScalingUnit argUnit)
    {
        // A wrapper unit outside the four cases also falls back to Pixel after the report below.
        switch (argUnit)
        {
            case ModelCoreWrapper.ScalingUnit.Pixel:
                {
                    return GARTARO.ModelCore.ScalingUnit.Pixel;
                }

            case ModelCoreWrapper.ScalingUnit.Inch:
                {
                    return GARTARO.ModelCore.ScalingUnit.Inch;
                }

            case ModelCoreWrapper.ScalingUnit.Millimeter:
                {
                    return GARTARO.ModelCore.ScalingUnit.Millimeter;
                }

            case ModelCoreWrapper.ScalingUnit.Centimeter:
                {
                    return GARTARO.ModelCore.ScalingUnit.Centimeter;
                }
        }

        System.Diagnostics.Debug.Fail("Unknown scaling unit");
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }

    /// <summary>
    /// This dictionary type and std.NativeDictionary (ReleaseJt) are both destroyed through their
    /// std.NativeObject view with DestroyNativeObject.
    /// </summary>
    internal static unsafe void ReleaseCz(GARTARO.ModelCore.NativeDictionary2* a)
    {
        DestroyNativeObject((std.NativeObject*)(a));
    }

    internal static unsafe void ReleaseJt(std.NativeDictionary* a)
    {
        DestroyNativeObject((std.NativeObject*)(a));
    }

    /// <returns>key id</returns>
    /// <summary>
    /// lsc to its key id
    /// </summary>
    internal static GARTARO.ModelCore.AdjLayerKey GetAdjLayerKey(GARTARO.ModelCore.LayerSideCarType argType)
    {
        // Only Adjustment yields AdjLayerKey; every other side-car type yields AdjExpLayerKey.
        return (((argType != GARTARO.ModelCore.LayerSideCarType.Adjustment) ? GARTARO.ModelCore.AdjLayerKey.AdjExpLayerKey : GARTARO.ModelCore.AdjLayerKey.AdjLayerKey));
    }

    /// <summary>
    /// Destroys the holder through its std.KeyTree view with DestroyKeyTree.
    /// </summary>
    internal static unsafe void ReleaseEx(std.KeyTreeHolder* a)
    {
        DestroyKeyTree((std.KeyTree*)(a));
    }

    /// <summary>
    /// Calls CopyRecord, while AssignCsFromCopy below calls AssignRecord on the same type, so the
    /// two are not interchangeable when either is changed.
    /// </summary>
    internal static unsafe GARTARO.ModelCore.Sharpening* AssignCs(GARTARO.ModelCore.Sharpening* a, GARTARO.ModelCore.Sharpening* A_0)
    {
        CopyRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    /// <summary>
    /// Destroys through the std.NativeGx view with DestroyNativeGx.
    /// </summary>
    internal static unsafe void ReleaseJw(std.NativeJw* a)
    {
        DestroyNativeGx((std.NativeGx*)(a));
    }

    /// <summary>
    /// NativeElementSet and std.NativeJx share the NativeGl routines: DestroyNativeGl here,
    /// CopyNativeGl for assignment and MoveNativeGl for move assignment.
    /// </summary>
    internal static unsafe void ReleaseEw(GARTARO.ModelCore.NativeElementSet* a)
    {
        DestroyNativeGl((std.NativeGl*)(a));
    }

    internal static unsafe GARTARO.ModelCore.NativeElementSet* AssignEw(GARTARO.ModelCore.NativeElementSet* a, GARTARO.ModelCore.NativeElementSet* A_0)
    {
        CopyNativeGl((std.NativeGl*)(a), (std.NativeGl*)(A_0));
        return a;
    }

    internal static unsafe void ReleaseJx(std.NativeJx* a)
    {
        DestroyNativeGl((std.NativeGl*)(a));
    }

    /// <summary>
    /// Assigns through AssignRecord; CopyJy below uses CopyRecord on the same type.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.ModelCore.CoreRecord* AssignJy(GARTARO.ModelCore.CoreRecord* a, GARTARO.ModelCore.CoreRecord* A_0)
    {
        AssignRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    internal static unsafe void ReleaseJy(GARTARO.ModelCore.CoreRecord* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    /// <summary>
    /// CoreEl and std.NativeJz share the FiMap routines: DestroyFiMap here, CopyFiMap for
    /// assignment and MoveFiMap for move assignment.
    /// </summary>
    internal static unsafe void ReleaseEl(GARTARO.ModelCore.CoreEl* a)
    {
        DestroyFiMap((std.FiMap*)(a));
    }

    internal static unsafe GARTARO.ModelCore.CoreEl* AssignEl(GARTARO.ModelCore.CoreEl* a, GARTARO.ModelCore.CoreEl* A_0)
    {
        CopyFiMap((std.FiMap*)(a), (std.FiMap*)(A_0));
        return a;
    }

    internal static unsafe GARTARO.ModelCore.CoreRecord* CopyJy(GARTARO.ModelCore.CoreRecord* a, GARTARO.ModelCore.CoreRecord* A_0)
    {
        CopyRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    internal static unsafe void ReleaseJz(std.NativeJz* a)
    {
        DestroyFiMap((std.FiMap*)(a));
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.ModelCore.NativeElementChannel* AssignCp(GARTARO.ModelCore.NativeElementChannel* a, GARTARO.ModelCore.NativeElementChannel* A_0)
    {
        AssignRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.ModelCore.Sharpening* AssignCsFromCopy(GARTARO.ModelCore.Sharpening* a, GARTARO.ModelCore.Sharpening* A_0)
    {
        AssignRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    /// <summary>
    /// Empty body, so the side car is left unchanged.
    /// </summary>
    internal static unsafe void ResetInMemorySideCar(GARTARO.ModelCore.InMemorySideCar* a)
    {
    }

    internal static unsafe GARTARO.ModelCore.CoreEl* MoveAssignEl(GARTARO.ModelCore.CoreEl* a, GARTARO.ModelCore.CoreEl* A_0)
    {
        MoveFiMap((std.FiMap*)(a), (std.FiMap*)(A_0));
        return a;
    }

    internal static unsafe GARTARO.ModelCore.NativeDictionary2* AssignCz(GARTARO.ModelCore.NativeDictionary2* a, GARTARO.ModelCore.NativeDictionary2* A_0)
    {
        AssignNativeObject((std.NativeObject*)(a), (std.NativeObject*)(A_0));
        return a;
    }

    internal static unsafe GARTARO.ModelCore.NativeElementSet* MoveAssignEw(GARTARO.ModelCore.NativeElementSet* a, GARTARO.ModelCore.NativeElementSet* A_0)
    {
        MoveNativeGl((std.NativeGl*)(a), (std.NativeGl*)(A_0));
        return a;
    }

    /// <summary>
    /// LayerSettings and std.KeyAccessor share the LayerMap routines: DestroyLayerMap to release
    /// and AssignLayerMap to assign.
    /// </summary>
    internal static unsafe void ReleaseEj(GARTARO.ModelCore.LayerSettings* a)
    {
        DestroyLayerMap((std.LayerMap*)(a));
    }

    internal static unsafe GARTARO.ModelCore.LayerSettings* AssignEj(GARTARO.ModelCore.LayerSettings* a, GARTARO.ModelCore.LayerSettings* A_0)
    {
        AssignLayerMap((std.LayerMap*)(a), (std.LayerMap*)(A_0));
        return a;
    }

    internal static unsafe void ReleaseKa(std.KeyAccessor* a)
    {
        DestroyLayerMap((std.LayerMap*)(a));
    }

    internal static unsafe std.KeyAccessor* AssignKa(std.KeyAccessor* a, std.KeyAccessor* _Right)
    {
        AssignLayerMap((std.LayerMap*)(a), (std.LayerMap*)(_Right));
        return a;
    }

    internal static unsafe std.NativeJz* MoveAssignJz(std.NativeJz* a, std.NativeJz* _Right)
    {
        MoveFiMap((std.FiMap*)(a), (std.FiMap*)(_Right));
        return a;
    }

    internal static unsafe std.NativeJz* AssignJz2(std.NativeJz* a, std.NativeJz* _Right)
    {
        CopyFiMap((std.FiMap*)(a), (std.FiMap*)(_Right));
        return a;
    }

    internal static unsafe std.NativeJx* MoveAssignJx(std.NativeJx* a, std.NativeJx* _Right)
    {
        MoveNativeGl((std.NativeGl*)(a), (std.NativeGl*)(_Right));
        return a;
    }

    internal static unsafe std.NativeJx* AssignJx2(std.NativeJx* a, std.NativeJx* _Right)
    {
        CopyNativeGl((std.NativeGl*)(a), (std.NativeGl*)(_Right));
        return a;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NotEqualFk(std.NativeFk* a, std.NativeFk* _Right)
    {
        // True when the first eight bytes of the two values differ; the nested casts collapse to
        // one inequality of those 64-bit values. EqualFk below is its exact opposite.
        return ((((byte)((((byte)((*((long*)a) == *((long*)_Right) ? 1 : 0)) != 0) ? 1 : 0))) != 0) ? 0 : 1) != 0;
    }

    /// <summary>
    /// Copies the container's first eight bytes into the cursor and returns the cursor; only that
    /// one 64-bit field moves.
    /// </summary>
    internal static unsafe std.NodeCursor* CopyGxToKb(std.NativeGx* a, std.NodeCursor* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NotEqualEv(std.KeyCursor* a, std.KeyCursor* _Right)
    {
        // The same 64-bit inequality as NotEqualFk, written with fewer cast layers; EqualEv is its
        // opposite.
        return ((*((long*)a) == *((long*)_Right) ? 1 : 0) == 0 ? 1 : 0) != 0;
    }

    /// <summary>
    /// Copies the tree's first eight bytes into the key cursor and returns the cursor.
    /// </summary>
    internal static unsafe std.KeyCursor* CopyKdToEv(std.KeyTree* a, std.KeyCursor* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    internal static unsafe std.NativeDictionary* AssignJt(std.NativeDictionary* a, std.NativeDictionary* _Right)
    {
        AssignNativeObject((std.NativeObject*)(a), (std.NativeObject*)(_Right));
        return a;
    }

    internal static unsafe void ResetKm(GARTARO.Universal.SharedReference* a)
    {
        // Releases through ReleaseSharedReference on the same address.
        ReleaseSharedReference((GARTARO.Universal.SharedReference*)(a));
    }

    /// <summary>
    /// Zeroes a's first eight bytes, then gives SetSharedReference other's stored 64-bit value, so
    /// a's old value is not carried into that call; that old value is not released here.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.Universal.SharedReference* AssignKm(GARTARO.Universal.SharedReference* a, GARTARO.Universal.SharedReference* other)
    {
        *((long*)a) = 0;
        SetSharedReference((GARTARO.Universal.SharedReference*)(a), *((long*)other));
        return a;
    }

    /// <summary>
    /// Copies one 64-bit field; CopyCvValue below does the same for the same pair of types.
    /// </summary>
    internal static unsafe std.ValueTarget* CopyCvToCy(std.ValueSource* a, std.ValueTarget* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    internal static unsafe void ResetCv(std.ValueSource* a)
    {
        // Destroys through DestroyValueSource on the same address.
        DestroyValueSource((std.ValueSource*)(a));
    }

    internal static unsafe std.ByteAllocator* IdentityKp2(std.ByteAllocator* a)
    {
        return a;
    }

    /// <summary>
    /// The hasher a is not read; the result is HashUlong of the key, the same as HashUlongKey
    /// without a hasher.
    /// </summary>
    internal static unsafe ulong HashKqKey(std.UlongKeyHasher* a, ulong* _Keyval)
    {
        return HashUlong(_Keyval);
    }

    /// <summary>
    /// Record types 37, 36 and 40 each have their own destroy routine, while type 39 (ReleaseKv)
    /// goes to the shared DestroyRecord.
    /// </summary>
    internal static unsafe void ReleaseKs(std.NativeRecord37* a)
    {
        DestroyRecord37(a);
    }

    internal static unsafe void ReleaseKt(std.NativeRecord36* a)
    {
        DestroyRecord36(a);
    }

    internal static unsafe void ReleaseKu(std.NativeRecord40* a)
    {
        DestroyRecord40(a);
    }

    internal static unsafe void ReleaseKv(std.NativeRecord39* a)
    {
        DestroyRecord(a);
    }

    /// <summary>
    /// The hasher a is not read and the key goes to HashInt; HashIntKey is the hasher-free form.
    /// </summary>
    internal static unsafe ulong HashLqKey(std.IntKeyHasher* a, int* _Keyval)
    {
        return HashInt(_Keyval);
    }

    /// <summary>
    /// Unlike most helpers, it returns the target b, not a, after AssignConfig(a, b).
    /// </summary>
    internal static unsafe std.ConfigTarget* AssignCnToCx(std.ConfigPointer* a, std.ConfigTarget* b)
    {
        AssignConfig(a, b);
        return b;
    }

    internal static unsafe std.SByteAllocator* IdentityMb2(std.SByteAllocator* a)
    {
        return a;
    }

    internal static unsafe void ReleaseCq(GARTARO.ModelCore.Vignetting* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    internal static unsafe void ReleaseCr(GARTARO.ModelCore.CropSettings* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    /// <summary>
    /// The same destroy-then-optional-free pattern as DeleteCo, but the freed block is 16 bytes;
    /// DeleteEj and DeleteCz also free 16 bytes when bit 0 of A_0 is set.
    /// </summary>
    internal static unsafe void* DeleteEl(GARTARO.ModelCore.CoreEl* a, uint A_0)
    {
        DestroyFiMap((std.FiMap*)(a));
        if ((((A_0 & 1) != 0)))
        {
            delete((void*)(a), (16));
        }

        return (void*)(a);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.ModelCore.CoreEk* AssignEk(GARTARO.ModelCore.CoreEk* a, GARTARO.ModelCore.CoreEk* A_0)
    {
        AssignRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    internal static unsafe void ReleaseEk(GARTARO.ModelCore.CoreEk* a)
    {
        DestroyRecord((std.NativeRecord39*)(a));
    }

    internal static unsafe void* DeleteEj(GARTARO.ModelCore.LayerSettings* a, uint A_0)
    {
        DestroyLayerMap((std.LayerMap*)(a));
        if ((((A_0 & 1) != 0)))
        {
            delete((void*)(a), (16));
        }

        return (void*)(a);
    }

    internal static unsafe void* DeleteCz(GARTARO.ModelCore.NativeDictionary2* a, uint A_0)
    {
        DestroyNativeObject((std.NativeObject*)(a));
        if ((((A_0 & 1) != 0)))
        {
            delete((void*)(a), (16));
        }

        return (void*)(a);
    }

    /// <summary>
    /// This and the following Reset helpers with empty bodies leave their memory untouched.
    /// </summary>
    internal static unsafe void ResetMm(std.CharBufferHolder* a)
    {
    }

    internal static unsafe void ResetMn(std.MnAllocator* a)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.ModelCore.Vignetting* AssignCq(GARTARO.ModelCore.Vignetting* a, GARTARO.ModelCore.Vignetting* A_0)
    {
        AssignRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe GARTARO.ModelCore.CropSettings* AssignCr(GARTARO.ModelCore.CropSettings* a, GARTARO.ModelCore.CropSettings* A_0)
    {
        AssignRecord((std.NativeRecord39*)(a), (std.NativeRecord39*)(A_0));
        return a;
    }

    internal static unsafe void ResetMq(std.EmptyStateA* a)
    {
    }

    internal static unsafe void ResetMr(std.EmptyStateB* a)
    {
    }

    internal static unsafe void ResetMu(std.CharBuffer* a)
    {
    }

    internal static unsafe void ResetMv(std.BlockPointer* a)
    {
    }

    /// <summary>
    /// True when the iterators' first 64-bit values differ; CompareFg is the matching equality
    /// test.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NotEqualFg(std.FgIterator* a, std.FgIterator* _Right)
    {
        return ((((byte)((((byte)((*((long*)a) == *((long*)_Right) ? 1 : 0)) != 0) ? 1 : 0))) != 0) ? 0 : 1) != 0;
    }

    internal static unsafe std.FgIterator* ClearFg2(std.FgIterator* a)
    {
        // Passes the iterator's address to ClearFgNode through its FgNode view and returns the
        // iterator; ClearFh2 does the same through ClearFhNode.
        ClearFgNode((std.FgNode*)(a));
        return a;
    }

    internal static unsafe std.IteratorPointer* GetFgEnd(std.FgIterator* a)
    {
        // Reads an address from the iterator's first eight bytes and adds 28 bytes to it: a stored
        // 0x1000 gives 0x101C. GetFhEnd applies the same offset.
        return ((std.IteratorPointer*)(*((long*)a) + 28));
    }

    internal static unsafe void FreeMw(std.MwIterator* a)
    {
        // Frees the block whose address sits in a's first eight bytes, passing 64 as the size.
        // FreeNb, FreeNe and FreeNx also pass 64, FreeNl passes 72, FreeNv 32 and FreeOa 56.
        Deallocate((void*)(*((long*)a)), (64));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NotEqualFh(std.FhIterator* a, std.FhIterator* _Right)
    {
        return ((((byte)((((byte)((*((long*)a) == *((long*)_Right) ? 1 : 0)) != 0) ? 1 : 0))) != 0) ? 0 : 1) != 0;
    }

    internal static unsafe std.FhIterator* ClearFh2(std.FhIterator* a)
    {
        ClearFhNode((std.FhNode*)(a));
        return a;
    }

    internal static unsafe std.HandlePointer* GetFhEnd(std.FhIterator* a)
    {
        return ((std.HandlePointer*)(*((long*)a) + 28));
    }

    /// <summary>
    /// Returns a and ignores _Al; the other Select*Allocator helpers that take two allocators of
    /// one type follow the same rule.
    /// </summary>
    internal static unsafe std.AllocatorA* SelectNaAllocator(std.AllocatorA* a, std.AllocatorA* _Al)
    {
        return a;
    }

    /// <summary>
    /// Returns the same address reinterpreted as an allocator; nothing is converted or copied, as
    /// in every Cast/View helper here.
    /// </summary>
    internal static unsafe std.AllocatorA* CastNbToNa(std.NbHandle* a)
    {
        return ((std.AllocatorA*)(a));
    }

    internal static unsafe void FreeNb(std.NbHandle* a)
    {
        Deallocate((void*)(*((long*)a)), (64));
    }

    internal static unsafe std.AllocatorC* SelectNdAllocator(std.AllocatorC* a, std.AllocatorC* _Al)
    {
        return a;
    }

    internal static unsafe std.AllocatorC* CastNeToNd(std.NeHead* a)
    {
        return ((std.AllocatorC*)(a));
    }

    internal static unsafe void FreeNe(std.NeHead* a)
    {
        Deallocate((void*)(*((long*)a)), (64));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EqualFk(std.NativeFk* a, std.NativeFk* _Right)
    {
        // True when both first 64-bit values match; NotEqualFk returns the opposite.
        return ((((byte)(*((long*)a) == *((long*)_Right) ? 1 : 0))) != 0);
    }

    /// <summary>
    /// Stores _Pnode's address as the cursor's 64-bit value, and _Plist is not used;
    /// InitEvFromNode, InitFkFromNode and InitGuFromNode follow the same rule.
    /// </summary>
    internal static unsafe std.NodeCursor* InitKbFromNode(std.NodeCursor* a, std.NodePointer* _Pnode, std.NkIterator* _Plist)
    {
        *((long*)a) = ((long)(_Pnode));
        return a;
    }

    internal static unsafe std.NkIterator* CastNlToNk(std.NlIterator* a)
    {
        return ((std.NkIterator*)(a));
    }

    internal static unsafe void FreeNl(std.NlIterator* a)
    {
        Deallocate((void*)(*((long*)a)), (72));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EqualEv(std.KeyCursor* a, std.KeyCursor* _Right)
    {
        return ((((byte)(*((long*)a) == *((long*)_Right) ? 1 : 0))) != 0);
    }

    internal static unsafe std.KeyCursor* InitEvFromNode(std.KeyCursor* a, std.NodeHandle* _Pnode, std.NodeList* _Plist)
    {
        *((long*)a) = ((long)(_Pnode));
        return a;
    }

    /// <summary>
    /// Treats the list's first eight bytes as the address of its head slot and returns that
    /// address.
    /// </summary>
    internal static unsafe std.NodeHandle** GetNuHead(std.NodeList* a)
    {
        return ((std.NodeHandle**)(*((long*)a)));
    }

    internal static unsafe std.NodeList* CastNvToNu(std.NodeListHolder* a)
    {
        return ((std.NodeList*)(a));
    }

    internal static unsafe std.NodeList* ViewNvAsNu(std.NodeListHolder* a)
    {
        return ((std.NodeList*)(a));
    }

    internal static unsafe void FreeNv(std.NodeListHolder* a)
    {
        Deallocate((void*)(*((long*)a)), (32));
    }

    /// <summary>
    /// Orders keys by their enum values with strict less-than, so equal keys compare false both
    /// ways; a is not read.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LessAdjLayerKey(std.StorageRef* a, GARTARO.ModelCore.AdjLayerKey* _Left, GARTARO.ModelCore.AdjLayerKey* _Right)
    {
        return ((((byte)((*((GARTARO.ModelCore.AdjLayerKey*)(_Left)) < *((GARTARO.ModelCore.AdjLayerKey*)(_Right)) ? 1 : 0)))) != 0);
    }

    internal static unsafe void FreeNx(std.NxIterator* a)
    {
        Deallocate((void*)(*((long*)a)), (64));
    }

    internal static unsafe std.EntryHandleAllocator* SelectNzAllocator(std.EntryHandleAllocator* a, std.EntryHandleAllocator* _Al)
    {
        return a;
    }

    internal static unsafe std.EntryHandleAllocator* CastOaToNz(std.EntryHandle* a)
    {
        return ((std.EntryHandleAllocator*)(a));
    }

    internal static unsafe void FreeOa(std.EntryHandle* a)
    {
        Deallocate((void*)(*((long*)a)), (56));
    }

    internal static unsafe std.ByteAllocator* SelectKpAllocator(std.ByteAllocator* a, std.ByteAllocator* _Al)
    {
        return a;
    }

    internal static unsafe byte** CastOdToBytePtrs(std.ByteBlock* a)
    {
        return ((byte**)(a));
    }

    internal static unsafe byte** ViewOdAsBytePtrs(std.ByteBlock* a)
    {
        return ((byte**)(a));
    }

    internal static unsafe std.ByteAllocator* CastOdToKp(std.ByteBlock* a)
    {
        return ((std.ByteAllocator*)(a));
    }

    internal static unsafe std.ByteAllocator* ViewOdAsKp(std.ByteBlock* a)
    {
        return ((std.ByteAllocator*)(a));
    }

    internal static unsafe std.ValueTarget* CopyCvValue(std.ValueSource* a, std.ValueTarget* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    internal static unsafe ulong HashUlongKey(ulong* _Keyval)
    {
        return HashUlong(_Keyval);
    }

    internal static unsafe std.RawBuffer* SelectOgAllocator(std.RawBuffer* a, std.RawBuffer* _Al)
    {
        return a;
    }

    internal static unsafe GARTARO.ModelCore.Object** CastOhToObjectPtrs(std.ObjectBlock* a)
    {
        return ((GARTARO.ModelCore.Object**)(a));
    }

    internal static unsafe GARTARO.ModelCore.Object** ViewOhAsObjectPtrs(std.ObjectBlock* a)
    {
        return ((GARTARO.ModelCore.Object**)(a));
    }

    internal static unsafe std.RawBuffer* CastOhToOg(std.ObjectBlock* a)
    {
        return ((std.RawBuffer*)(a));
    }

    internal static unsafe std.RawBuffer* ViewOhAsOg(std.ObjectBlock* a)
    {
        return ((std.RawBuffer*)(a));
    }

    internal static unsafe void ResetOh(std.ObjectBlock* a, std.RawBuffer* _Al)
    {
    }

    internal static unsafe void ResetMuBxty(std.CharBuffer.BxtyMu* a)
    {
    }

    internal static unsafe std.CharBuffer* CastMmToMu(std.CharBufferHolder* a)
    {
        return ((std.CharBuffer*)(a));
    }

    internal static unsafe ulong HashIntKey(int* _Keyval)
    {
        return HashInt(_Keyval);
    }

    internal static unsafe void ResetMvBxty(std.BlockPointer.BxtyMv* a)
    {
    }

    internal static unsafe std.SByteAllocator* SelectMbAllocator(std.SByteAllocator* a, std.SByteAllocator* _Al)
    {
        return a;
    }

    internal static unsafe std.BlockPointer* CastMnToMv(std.MnAllocator* a)
    {
        return ((std.BlockPointer*)(a));
    }

    internal static unsafe std.BlockPointer* ViewMnAsMv(std.MnAllocator* a)
    {
        return ((std.BlockPointer*)(a));
    }

    internal static unsafe std.SByteAllocator* CastMnToMb(std.MnAllocator* a)
    {
        return ((std.SByteAllocator*)(a));
    }

    internal static unsafe std.SByteAllocator* ViewMnAsMb(std.MnAllocator* a)
    {
        return ((std.SByteAllocator*)(a));
    }

    internal static unsafe void ResetMnBase(std.MnAllocator* a)
    {
    }

    /// <summary>
    /// Returns long.MaxValue as a ulong, not ulong.MaxValue, whatever a holds.
    /// </summary>
    internal static unsafe ulong MaxCnSize(std.ConfigPointer* a)
    {
        return 9223372036854775807;
    }

    /// <summary>
    /// Returns the pointer to the larger value, not the value itself. A tie returns _Left: for 5
    /// and 5 the left pointer comes back, for 3 and 9 the right one.
    /// </summary>
    internal static unsafe ulong* MaxUlongPtr(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if ((*(_Left) >= *(_Right)))
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }

        return result;
    }

    internal static unsafe sbyte* AllocateMb(std.SByteAllocator* a, ulong _Count)
    {
        void* result;
        if (_Count >= 4096)
        {
            result = AllocateAligned(_Count);
        }
        else if (_Count != 0)
        {
            result = @new(_Count);
        }
        else
        {
            result = null;
        }

        return (sbyte*)(result);
    }

    internal static unsafe void DeallocateMb(std.SByteAllocator* a, sbyte* _Ptr, ulong _Count)
    {
        // The byte count goes straight to Deallocate; a is not read.
        Deallocate((void*)(_Ptr), _Count);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CompareFg(std.FgIterator* a, std.FgIterator* _Right)
    {
        return ((((byte)(*((long*)a) == *((long*)_Right) ? 1 : 0))) != 0);
    }

    internal static unsafe std.ObjectAllocator* SelectOqAllocator(std.ObjectAllocator* a, std.ObjectAllocator* _Al)
    {
        return a;
    }

    internal static unsafe std.ObjectView* CastMwToOt(std.MwIterator* a)
    {
        return ((std.ObjectView*)(a));
    }

    internal static unsafe std.ObjectAllocator* CastMwToOq(std.MwIterator* a)
    {
        return ((std.ObjectAllocator*)(a));
    }

    internal static unsafe std.ObjectAllocator* ViewMwAsOq(std.MwIterator* a)
    {
        return ((std.ObjectAllocator*)(a));
    }

    internal static unsafe std.ObjectIterator* CastMwToOu(std.MwIterator* a)
    {
        return ((std.ObjectIterator*)(a));
    }

    /// <summary>
    /// Frees the node passed in, not the address stored in a, with the same 64-byte size FreeMw
    /// uses.
    /// </summary>
    internal static unsafe void FreeMwNode(std.MwIterator* a, std.ObjectPointer* _Pnode)
    {
        Deallocate(((void*)(_Pnode)), (64));
    }

    internal static unsafe void ResetMw(std.MwIterator* a, std.ObjectAllocator* _Al)
    {
    }

    /// <summary>
    /// Copies the map's first eight bytes into the iterator; CopyFiToGf, CopyGlToGi and CopyGnToHa
    /// do the same for their types.
    /// </summary>
    internal static unsafe std.GhIterator* CopyGmToGh(std.LayerMap* a, std.GhIterator* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    internal static unsafe std.CompressedPairBase* CastOxToOy(std.CompressedPair* a)
    {
        return ((std.CompressedPairBase*)(a));
    }

    internal static unsafe std.AllocatorA* CastOyToNa(std.CompressedPairBase* a)
    {
        return ((std.AllocatorA*)(a));
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EqualFh(std.FhIterator* a, std.FhIterator* _Right)
    {
        return ((((byte)(*((long*)a) == *((long*)_Right) ? 1 : 0))) != 0);
    }

    internal static unsafe std.ObjectStorage* CastNbToOz(std.NbHandle* a)
    {
        return ((std.ObjectStorage*)(a));
    }

    internal static unsafe std.AllocatorA* ViewNbAsNa(std.NbHandle* a)
    {
        return ((std.AllocatorA*)(a));
    }

    internal static unsafe std.StorageRef* CastNbToNw(std.NbHandle* a)
    {
        return ((std.StorageRef*)(a));
    }

    internal static unsafe std.StorageRef* ViewNbAsNw(std.NbHandle* a)
    {
        return ((std.StorageRef*)(a));
    }

    /// <summary>
    /// Frees the given node with 64 bytes; FreeNeNode and FreeNxNode use the same size.
    /// </summary>
    internal static unsafe void FreeNbNode(std.NbHandle* a, std.AllocatorPointer* _Pnode)
    {
        Deallocate(((void*)(_Pnode)), (64));
    }

    internal static unsafe void ResetNb(std.NbHandle* a, std.AllocatorA* _Al)
    {
    }

    /// <summary>
    /// Returns b, the second argument, and ignores a, unlike the Select helpers that return their
    /// first argument.
    /// </summary>
    internal static unsafe std.StorageRef* SelectNwAllocator(std.FiMap* a, std.StorageRef* b)
    {
        return b;
    }

    internal static unsafe std.GfIterator* CopyFiToGf(std.FiMap* a, std.GfIterator* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    internal static unsafe std.PcIterator* CastPbToPc(std.NodeCompressedPair* a)
    {
        return ((std.PcIterator*)(a));
    }

    internal static unsafe std.AllocatorC* CastPcToNd(std.PcIterator* a)
    {
        return ((std.AllocatorC*)(a));
    }

    internal static unsafe std.PointerList* CastNeToPd(std.NeHead* a)
    {
        return ((std.PointerList*)(a));
    }

    internal static unsafe std.AllocatorC* ViewNeAsNd(std.NeHead* a)
    {
        return ((std.AllocatorC*)(a));
    }

    internal static unsafe std.ListIterator* CastNeToPe(std.NeHead* a)
    {
        return ((std.ListIterator*)(a));
    }

    internal static unsafe void FreeNeNode(std.NeHead* a, std.ListPointer* _Pnode)
    {
        Deallocate(((void*)(_Pnode)), (64));
    }

    internal static unsafe void ResetNe(std.NeHead* a, std.AllocatorC* _Al)
    {
    }

    /// <summary>
    /// Like SelectNwAllocator, returns b and ignores a.
    /// </summary>
    internal static unsafe std.ListIterator* SelectPeAllocator(std.NativeGl* a, std.ListIterator* b)
    {
        return b;
    }

    internal static unsafe std.GiIterator* CopyGlToGi(std.NativeGl* a, std.GiIterator* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    internal static unsafe std.PjIterator* CastPiToPj(std.PiIterator* a)
    {
        return ((std.PjIterator*)(a));
    }

    internal static unsafe std.NkIterator* CastPjToNk(std.PjIterator* a)
    {
        return ((std.NkIterator*)(a));
    }

    internal static unsafe std.NativeFk* InitFkFromNode(std.NativeFk* a, std.NodePointer* _Pnode, std.NkIterator* _Plist)
    {
        *((long*)a) = ((long)(_Pnode));
        return a;
    }

    internal static unsafe std.NodeAllocator* CastNlToPk(std.NlIterator* a)
    {
        return ((std.NodeAllocator*)(a));
    }

    /// <summary>
    /// Frees the given node with 72 bytes, the same size FreeNl passes for its stored block.
    /// </summary>
    internal static unsafe void FreeNlNode(std.NlIterator* a, std.NodePointer* _Pnode)
    {
        Deallocate(((void*)(_Pnode)), (72));
    }

    /// <summary>
    /// Returns b and ignores a.
    /// </summary>
    internal static unsafe std.NodeNm* SelectNmAllocator(std.NativeGx* a, std.NodeNm* b)
    {
        return ((std.NodeNm*)(b));
    }

    /// <summary>
    /// a holds a pointer to the key; the stored pointer is returned, not a's own address.
    /// </summary>
    internal static unsafe GARTARO.ModelCore.AdjLayerKey* GetEyKey(std.KeyEntry* a)
    {
        return *((GARTARO.ModelCore.AdjLayerKey**)(a));
    }

    internal static unsafe std.ListCompressedPairBase* CastPuToPv(std.ListCompressedPair* a)
    {
        return ((std.ListCompressedPairBase*)(a));
    }

    internal static unsafe std.ListCompressedPairBase* ViewPuAsPv(std.ListCompressedPair* a)
    {
        return ((std.ListCompressedPairBase*)(a));
    }

    internal static unsafe std.NodeList* CastPvToNu(std.ListCompressedPairBase* a)
    {
        return ((std.NodeList*)(a));
    }

    internal static unsafe std.NodeList* ViewPvAsNu(std.ListCompressedPairBase* a)
    {
        return ((std.NodeList*)(a));
    }

    internal static unsafe std.NodeListIterator* InitGuFromNode(std.NodeListIterator* a, std.NodeHandle* _Pnode, std.NodeList* _Plist)
    {
        *((long*)a) = ((long)(_Pnode));
        return a;
    }

    /// <summary>
    /// Frees the given node with 32 bytes, the same size FreeNv uses.
    /// </summary>
    internal static unsafe void FreeNvNode(std.NodeListHolder* a, std.NodeHandle* _Pnode)
    {
        Deallocate(((void*)(_Pnode)), (32));
    }

    /// <summary>
    /// Returns _Val unchanged; a is not read.
    /// </summary>
    internal static unsafe GARTARO.ModelCore.AdjLayerKey* IdentityAdjLayerKey(std.KeyTree* a, GARTARO.ModelCore.AdjLayerKey* _Val)
    {
        return _Val;
    }

    internal static unsafe std.EntryAllocator* SelectPxAllocator(std.EntryAllocator* a, std.EntryAllocator* _Al)
    {
        return a;
    }

    internal static unsafe std.PointerHolder* CastNxToPy(std.NxIterator* a)
    {
        return ((std.PointerHolder*)(a));
    }

    internal static unsafe std.EntryAllocator* CastNxToPx(std.NxIterator* a)
    {
        return ((std.EntryAllocator*)(a));
    }

    internal static unsafe std.EntryAllocator* ViewNxAsPx(std.NxIterator* a)
    {
        return ((std.EntryAllocator*)(a));
    }

    internal static unsafe std.EntryIterator* CastNxToPz(std.NxIterator* a)
    {
        return ((std.EntryIterator*)(a));
    }

    internal static unsafe void FreeNxNode(std.NxIterator* a, std.EntryPointer* _Pnode)
    {
        Deallocate(((void*)(_Pnode)), (64));
    }

    internal static unsafe void ResetNx(std.NxIterator* a, std.EntryAllocator* _Al)
    {
    }

    internal static unsafe std.ObjectCursor* CopyGnToHa(std.NativeObject* a, std.ObjectCursor* b)
    {
        *((long*)b) = *((long*)a);
        return b;
    }

    /// <summary>
    /// Returns the pair's address reinterpreted as the target type; no fields are copied.
    /// </summary>
    internal static unsafe std.PairTarget* CastQcToQd(std.PairSource* a)
    {
        return ((std.PairTarget*)(a));
    }
} // Module1
