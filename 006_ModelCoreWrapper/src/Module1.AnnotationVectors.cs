/*
 * Converts between the wrapper and core enums for color-correction types and scaling units, and
 * works on native data held in raw memory. Note arrays use 88-byte elements, line arrays 32-byte
 * elements and point arrays 8-byte elements; element access reads the base address from the first
 * 8 bytes of a container record and adds index times element size. Allocation turns a count into a
 * byte size, caps it at ulong.MaxValue once the product would overflow, and hands it to @new.
 * Iterators and key tuples are handled as one 8-byte pointer at offset 0 that is copied, compared,
 * advanced or rewritten. The Unwrap, As and Forward helpers return their argument unchanged, so
 * wrapper and base pointers can be passed around interchangeably. Debug.Fail is marked
 * Conditional("DEBUG"), so defining DEBUG here keeps every Debug.Fail call in the scaling-unit
 * converters below, whatever the build configuration.
 */
#define DEBUG

using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal unsafe static void ResetIteratorState(std.NativeRecord11* _This, std.aqe* _Ptr)
    {
    }

    internal unsafe static void ResetMapState(std.NativeRecord18* _This, std.aqg* _Ptr)
    {
    }

    internal unsafe static void ResetSetState(std.aqh* _This, std.aqi* _Ptr)
    {
    }

    internal unsafe static void ResetListState(std.NativeRecord13* _This, std.aqk* _Ptr)
    {
    }

    internal unsafe static void DeallocateNodes(std.NativeRecord10* container, std.afn* items, std.go tag)
    {
    }

    internal unsafe static void DeallocateEntries(std.NativeRecord11* container, std.aqe* items, std.go tag)
    {
    }

    internal unsafe static void DeallocateSetEntries(std.NativeRecord18* container, std.aqg* items, std.go tag)
    {
    }

    internal unsafe static void DeallocateRecords(std.aqh* container, std.aqi* items, std.go tag)
    {
    }

    internal unsafe static void DeallocateLinks(std.NativeRecord13* container, std.aqk* items, std.go tag)
    {
    }

    /// <summary>
    /// Passes the address of saq to _atexit_m. The other RegisterAtExitCleanup methods follow the
    /// same one-line pattern, each with its own function address.
    /// </summary>
    internal unsafe static void RegisterAtExitCleanupA()
    {
        _atexit_m(&saq);
    }

    internal unsafe static void RegisterAtExitCleanupB()
    {
        _atexit_m(&say);
    }

    internal unsafe static void RegisterAtExitCleanupC()
    {
        _atexit_m(&sba);
    }

    /// <summary>
    /// Maps each of the three core color-correction values to the wrapper value of the same name.
    /// Any other value, such as an integer cast to the enum that matches no member, falls out of
    /// the switch and reaches the failure report below.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionType2(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
                return ModelCoreWrapper.CorrectionType.Adv;
            case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
                return ModelCoreWrapper.CorrectionType.Skin;
        }

        // Reached only for a value outside Basic, Skin and Adv. The failure is reported, and if
        // execution goes on, Adv is returned as the fallback.
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    /// <summary>
    /// Converts in the opposite direction to ToCorrectionType2, with the same three-way mapping and
    /// the same Adv fallback for unmatched input.
    /// </summary>
    internal static GARTARO.ModelCore.ColorCorrectionPieType ToPieType(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
            case ModelCoreWrapper.CorrectionType.Skin:
                return GARTARO.ModelCore.ColorCorrectionPieType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
    }

    /// <summary>
    /// Maps the four core scaling units (Pixel, Inch, Millimeter, Centimeter) to the wrapper values
    /// of the same name.
    /// </summary>
    internal static ModelCoreWrapper.ScalingUnit ToScalingUnitWrapper2(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case GARTARO.ModelCore.ScalingUnit.Pixel:
                return ModelCoreWrapper.ScalingUnit.Pixel;
            case GARTARO.ModelCore.ScalingUnit.Inch:
                return ModelCoreWrapper.ScalingUnit.Inch;
            case GARTARO.ModelCore.ScalingUnit.Millimeter:
                return ModelCoreWrapper.ScalingUnit.Millimeter;
            case GARTARO.ModelCore.ScalingUnit.Centimeter:
                return ModelCoreWrapper.ScalingUnit.Centimeter;
        }

        // Debug.Fail is kept because DEBUG is defined at the top of the file. If execution
        // continues after the report, Pixel is returned as the fallback.
        Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    /// <summary>
    /// Converts wrapper scaling units back to core units. It mirrors ToScalingUnitWrapper2,
    /// including the Pixel fallback for any unmatched value.
    /// </summary>
    internal static GARTARO.ModelCore.ScalingUnit ToScalingUnitCore(ModelCoreWrapper.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ModelCoreWrapper.ScalingUnit.Pixel:
                return GARTARO.ModelCore.ScalingUnit.Pixel;
            case ModelCoreWrapper.ScalingUnit.Inch:
                return GARTARO.ModelCore.ScalingUnit.Inch;
            case ModelCoreWrapper.ScalingUnit.Millimeter:
                return GARTARO.ModelCore.ScalingUnit.Millimeter;
            case ModelCoreWrapper.ScalingUnit.Centimeter:
                return GARTARO.ModelCore.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }

    /// <summary>
    /// Returns the address of the note at _Pos without any bounds check, so the caller must keep
    /// _Pos below the number of notes actually stored.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.Annotations.Note* GetNoteAt(std.NativeRecord37* notes, ulong _Pos)
    {
        // The first 8 bytes of the record are read as the array's base address, and _Pos times 88
        // bytes is added to it. For example, _Pos 2 gives base plus 176.
        return (GARTARO.ModelCore.Annotations.Note*)((long)(_Pos * 88) + *(long*)notes);
    }

    /// <summary>
    /// Hands the record and the note pointer to sbm and adds no logic of its own.
    /// </summary>
    internal unsafe static void SetNoteAt(std.NativeRecord37* notes, GARTARO.ModelCore.Annotations.Note* _Val)
    {
        sbm(notes, _Val);
    }

    /// <summary>
    /// Works the same way as GetNoteAt but with 32-byte elements, so index 3 resolves to base plus
    /// 96. There is no bounds check.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.Annotations.Line* GetLineAt(std.NativeRecord36* lines, ulong _Pos)
    {
        return (GARTARO.ModelCore.Annotations.Line*)((long)(_Pos * 32) + *(long*)lines);
    }

    /// <summary>
    /// Passes the record and line pointer straight through to sbt.
    /// </summary>
    internal unsafe static void SetLineAt(std.NativeRecord36* lines, GARTARO.ModelCore.Annotations.Line* _Val)
    {
        sbt(lines, _Val);
    }

    /// <summary>
    /// Works the same way as GetNoteAt but with 8-byte points, so index 5 resolves to base plus 40.
    /// There is no bounds check.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.Point* GetPointAt(std.NativeRecord40* points, ulong _Pos)
    {
        return (GARTARO.ModelCore.Point*)((long)(_Pos * 8) + *(long*)points);
    }

    /// <summary>
    /// Passes the record and point pointer straight through to sca.
    /// </summary>
    internal unsafe static void SetPointAt(std.NativeRecord40* points, GARTARO.ModelCore.Point* _Val)
    {
        sca(points, _Val);
    }

    internal unsafe static void ValidateNoteRange(std.NativeRecord37* notes, GARTARO.ModelCore.Annotations.Note* first, GARTARO.ModelCore.Annotations.Note* last)
    {
    }

    /// <summary>
    /// Returns the largest count whose size at 88 bytes per note still fits in a ulong, that is,
    /// ulong.MaxValue divided by 88 and rounded down. AllocateNotes and GetNoteAllocationBytes use
    /// the same limit.
    /// </summary>
    internal unsafe static ulong GetNoteMaxSize(std.NativeRecord37* notes)
    {
        return 209622091746699450;
    }

    internal unsafe static void ValidateLineRange(std.NativeRecord36* lines, GARTARO.ModelCore.Annotations.Line* first, GARTARO.ModelCore.Annotations.Line* last)
    {
    }

    /// <summary>
    /// Returns ulong.MaxValue divided by 32 and rounded down, the largest line count whose byte
    /// size does not overflow. AllocateLines uses the same limit.
    /// </summary>
    internal unsafe static ulong GetLineMaxSize(std.NativeRecord36* lines)
    {
        return 576460752303423487;
    }

    internal unsafe static void ValidatePointRange(std.NativeRecord40* points, GARTARO.ModelCore.Point* first, GARTARO.ModelCore.Point* last)
    {
    }

    /// <summary>
    /// Returns ulong.MaxValue divided by 8 and rounded down, the largest point count whose byte
    /// size does not overflow. AllocatePoints uses the same limit.
    /// </summary>
    internal unsafe static ulong GetPointMaxSize(std.NativeRecord40* points)
    {
        return 2305843009213693951;
    }

    /// <summary>
    /// Returns the same limit as GetNoteMaxSize. The allocator argument is not read.
    /// </summary>
    internal unsafe static ulong GetNoteVectorMaxSize(std.qk* allocator)
    {
        return 209622091746699450;
    }

    /// <summary>
    /// Reinterprets the vector pointer as its base type. No adjustment is applied, so the two types
    /// must share the same starting address.
    /// </summary>
    internal unsafe static std.qk* AsNoteVectorBase(std.qj* vector)
    {
        return (std.qk*)vector;
    }

    internal unsafe static void AssignNoteVector(std.qj* vector, std.qj* _Right)
    {
    }

    internal unsafe static void CopyNotesForward(std.NativeRecord37* notes, GARTARO.ModelCore.Annotations.Note* _First, GARTARO.ModelCore.Annotations.Note* _Last, GARTARO.ModelCore.Annotations.Note* _Dest)
    {
        // Casts the note record to the base type that CopyNotesTo expects. The pointer CopyNotesTo
        // returns is discarded here.
        CopyNotesTo(_First, _Last, _Dest, (std.qk*)notes);
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Note* AllocateNotes(std.qk* allocator, ulong _Count)
    {
        ulong _Bytes;
        // Any count above the limit would overflow when multiplied by 88. Such counts are mapped
        // to ulong.MaxValue instead, so the request never wraps around to a small size.
        if (209622091746699450 < _Count)
        {
            _Bytes = ulong.MaxValue;
        }
        else
        {
            // Each note takes 88 bytes, so 3 notes need 264 bytes, which takes the small-request
            // @new call because it is under 4096.
            _Bytes = _Count * 88;
        }

        void* _Ptr;
        // Requests of 4096 bytes or more take the first @new call and smaller ones the second. The
        // block must later be released by the routine that matches whichever path was taken here.
        if (_Bytes >= 4096)
        {
            _Ptr = @new(_Bytes);
        }
        else if (_Bytes != 0)
        {
            _Ptr = @new(_Bytes);
        }
        else
        {
            _Ptr = null;
        }

        return (GARTARO.ModelCore.Annotations.Note*)_Ptr;
    }

    internal unsafe static ulong GetLineVectorMaxSize(std.qm* allocator)
    {
        return 576460752303423487;
    }

    internal unsafe static std.qm* AsLineVectorBase(std.ql* vector)
    {
        return (std.qm*)vector;
    }

    internal unsafe static void AssignLineVector(std.ql* vector, std.ql* _Right)
    {
    }

    internal unsafe static void CopyLinesForward(std.NativeRecord36* lines, GARTARO.ModelCore.Annotations.Line* _First, GARTARO.ModelCore.Annotations.Line* _Last, GARTARO.ModelCore.Annotations.Line* _Dest)
    {
        CopyLinesTo(_First, _Last, _Dest, (std.qm*)lines);
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Line* AllocateLines(std.qm* allocator, ulong _Count)
    {
        ulong _Bytes;
        // Mapping oversized counts to ulong.MaxValue stops the multiplication by 32 from wrapping
        // around to a small byte count.
        if (576460752303423487 < _Count)
        {
            _Bytes = ulong.MaxValue;
        }
        else
        {
            // Each line takes 32 bytes, so 128 lines need exactly 4096 bytes and take the
            // 4096-or-more path.
            _Bytes = _Count * 32;
        }

        void* _Ptr;
        // A request exactly at the 4096-byte boundary, such as 128 lines, falls into this first
        // branch.
        if (_Bytes >= 4096)
        {
            _Ptr = @new(_Bytes);
        }
        else if (_Bytes != 0)
        {
            _Ptr = @new(_Bytes);
        }
        else
        {
            _Ptr = null;
        }

        return (GARTARO.ModelCore.Annotations.Line*)_Ptr;
    }

    internal unsafe static ulong GetPointVectorMaxSize(std.qo* allocator)
    {
        return 2305843009213693951;
    }

    internal unsafe static std.qo* AsPointVectorBase(std.qn* vector)
    {
        return (std.qo*)vector;
    }

    internal unsafe static void AssignPointVector(std.qn* vector, std.qn* _Right)
    {
    }

    internal unsafe static void CopyPointsForward(std.NativeRecord40* points, GARTARO.ModelCore.Point* _First, GARTARO.ModelCore.Point* _Last, GARTARO.ModelCore.Point* _Dest)
    {
        CopyPointsTo(_First, _Last, _Dest, (std.qo*)points);
    }

    internal unsafe static GARTARO.ModelCore.Point* AllocatePoints(std.qo* allocator, ulong _Count)
    {
        ulong _Bytes;
        // Any count above the limit would overflow when multiplied by 8, so it is turned into
        // ulong.MaxValue instead.
        if (2305843009213693951 < _Count)
        {
            _Bytes = ulong.MaxValue;
        }
        else
        {
            // Each point takes 8 bytes, so 512 points need 4096 bytes and take the 4096-or-more
            // path, while 511 points (4088 bytes) take the small-request path.
            _Bytes = _Count * 8;
        }

        void* _Ptr;
        if (_Bytes >= 4096)
        {
            _Ptr = @new(_Bytes);
        }
        else if (_Bytes != 0)
        {
            _Ptr = @new(_Bytes);
        }
        else
        {
            // Only a byte size of 0, which comes from a count of 0, reaches this branch, so no
            // memory is requested and the caller receives null.
            _Ptr = null;
        }

        return (GARTARO.ModelCore.Point*)_Ptr;
    }

    /// <summary>
    /// Reinterprets the note iterator as the note vector base type without changing the address.
    /// </summary>
    internal unsafe static std.qk* AsNoteVectorIteratorBase(std.rh* iterator)
    {
        return (std.qk*)iterator;
    }

    /// <summary>
    /// Does the same copy as CopyNotesForward. The tag argument is accepted but not read.
    /// </summary>
    internal unsafe static void CopyNotesForwardWithTag(std.NativeRecord37* notes, GARTARO.ModelCore.Annotations.Note* _First, GARTARO.ModelCore.Annotations.Note* _Last, GARTARO.ModelCore.Annotations.Note* _Dest, std.ez tag)
    {
        CopyNotesTo(_First, _Last, _Dest, (std.qk*)notes);
    }

    internal unsafe static std.qm* AsLineVectorIteratorBase(std.rj* iterator)
    {
        return (std.qm*)iterator;
    }

    /// <summary>
    /// Does the same copy as CopyLinesForward. The tag argument is ignored.
    /// </summary>
    internal unsafe static void CopyLinesForwardWithTag(std.NativeRecord36* lines, GARTARO.ModelCore.Annotations.Line* _First, GARTARO.ModelCore.Annotations.Line* _Last, GARTARO.ModelCore.Annotations.Line* _Dest, std.ez tag)
    {
        CopyLinesTo(_First, _Last, _Dest, (std.qm*)lines);
    }

    internal unsafe static std.qo* AsPointVectorIteratorBase(std.rl* iterator)
    {
        return (std.qo*)iterator;
    }

    /// <summary>
    /// Does the same copy as CopyPointsForward. The tag argument is ignored.
    /// </summary>
    internal unsafe static void CopyPointsForwardWithTag(std.NativeRecord40* points, GARTARO.ModelCore.Point* _First, GARTARO.ModelCore.Point* _Last, GARTARO.ModelCore.Point* _Dest, std.ez tag)
    {
        CopyPointsTo(_First, _Last, _Dest, (std.qo*)points);
    }

    /// <summary>
    /// This and the Unwrap methods that follow all return their argument unchanged, so they only
    /// pass pointer types through.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.Annotations.Note* UnwrapNotePointer(GARTARO.ModelCore.Annotations.Note* _Arg)
    {
        return _Arg;
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Note* UnwrapNoteArgument(GARTARO.ModelCore.Annotations.Note* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Builds a note at _Ptr from source by calling ConstructNote. The allocator argument is not
    /// read.
    /// </summary>
    internal unsafe static void ConstructNoteAt(std.qk* allocator, GARTARO.ModelCore.Annotations.Note* _Ptr, GARTARO.ModelCore.Annotations.Note* source)
    {
        ConstructNote(_Ptr, source);
    }

    internal unsafe static std.qk* UnwrapNoteVectorBase(std.qk* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.NativeRecord37* UnwrapNoteContainer(std.NativeRecord37* _Arg)
    {
        return _Arg;
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Line* UnwrapLinePointer(GARTARO.ModelCore.Annotations.Line* _Arg)
    {
        return _Arg;
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Line* UnwrapLineArgument(GARTARO.ModelCore.Annotations.Line* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.qm* UnwrapLineVectorBase(std.qm* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.NativeRecord36* UnwrapLineContainer(std.NativeRecord36* _Arg)
    {
        return _Arg;
    }

    internal unsafe static GARTARO.ModelCore.Point* UnwrapPointPointer(GARTARO.ModelCore.Point* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static std.qo* UnwrapPointVectorBase(std.qo* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.NativeRecord40* UnwrapPointContainer(std.NativeRecord40* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Computes the byte size for a note count using the same limit as AllocateNotes, but does not
    /// allocate. For example, 2 notes give 176 bytes.
    /// </summary>
    internal static ulong GetNoteAllocationBytes(ulong _Count)
    {
        ulong _Result;
        if (209622091746699450 >= _Count)
        {
            _Result = _Count * 88;
        }
        else
        {
            // Counts above the limit give ulong.MaxValue rather than a product that has wrapped
            // around. One more than the limit already lands here.
            _Result = ulong.MaxValue;
        }

        return _Result;
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Note* CopyNotesToDest(std.NativeRecord37* notes, GARTARO.ModelCore.Annotations.Note* _First, GARTARO.ModelCore.Annotations.Note* _Last, GARTARO.ModelCore.Annotations.Note* _Dest)
    {
        // This returns whatever CopyNotesTo returns, where CopyNotesForward drops that result.
        return CopyNotesTo(_First, _Last, _Dest, (std.qk*)notes);
    }

    internal unsafe static std.qk* AsNoteVectorBaseSelf(std.qk* allocator)
    {
        return allocator;
    }

    /// <summary>
    /// Casts the line record for CopyLinesTo and returns its result. CopyLinesForward uses the same
    /// call but drops the result.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.Annotations.Line* CopyLinesToDest(std.NativeRecord36* lines, GARTARO.ModelCore.Annotations.Line* _First, GARTARO.ModelCore.Annotations.Line* _Last, GARTARO.ModelCore.Annotations.Line* _Dest)
    {
        return CopyLinesTo(_First, _Last, _Dest, (std.qm*)lines);
    }

    internal unsafe static std.qm* AsLineVectorBaseSelf(std.qm* allocator)
    {
        return allocator;
    }

    /// <summary>
    /// Casts the point record for CopyPointsTo and returns its result. CopyPointsForward uses the
    /// same call but drops the result.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.Point* CopyPointsToDest(std.NativeRecord40* points, GARTARO.ModelCore.Point* _First, GARTARO.ModelCore.Point* _Last, GARTARO.ModelCore.Point* _Dest)
    {
        return CopyPointsTo(_First, _Last, _Dest, (std.qo*)points);
    }

    internal unsafe static std.qo* AsPointVectorBaseSelf(std.qo* allocator)
    {
        return allocator;
    }

    internal unsafe static std.qk* UnwrapNoteVectorArgument(std.qk* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.qm* UnwrapLineVectorArgument(std.qm* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.qo* UnwrapPointVectorArgument(std.qo* _Arg)
    {
        return _Arg;
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Note* ForwardNotePointer(GARTARO.ModelCore.Annotations.Note* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Writes the note pointer into *_Dest and returns _Dest, so calls can be chained.
    /// StoreLinePointer and StorePointPointer below do the same for their types.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.Annotations.Note** StoreNotePointer(GARTARO.ModelCore.Annotations.Note** _Dest, GARTARO.ModelCore.Annotations.Note* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Line* ForwardLinePointer(GARTARO.ModelCore.Annotations.Line* _Src)
    {
        return _Src;
    }

    internal unsafe static GARTARO.ModelCore.Annotations.Line** StoreLinePointer(GARTARO.ModelCore.Annotations.Line** _Dest, GARTARO.ModelCore.Annotations.Line* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    internal unsafe static GARTARO.ModelCore.Point* ForwardPointPointer(GARTARO.ModelCore.Point* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Returns the tag it was given. The two point-pointer arguments are not read.
    /// </summary>
    internal unsafe static std._Trivially_copyable_ptr_iterator_tag* GetPointIteratorTag(std._Trivially_copyable_ptr_iterator_tag* tag, GARTARO.ModelCore.Point** _Param_1, GARTARO.ModelCore.Point** _Param_2)
    {
        return tag;
    }

    internal unsafe static GARTARO.ModelCore.Point** StorePointPointer(GARTARO.ModelCore.Point** _Dest, GARTARO.ModelCore.Point* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    internal unsafe static void ReleaseBufferStub(std.ard* buffer)
    {
    }

    /// <summary>
    /// Hands the state pointer to sgo and adds nothing else.
    /// </summary>
    internal unsafe static void FlushUniversalState(GARTARO.Universal.kn* state)
    {
        sgo(state);
    }

    /// <summary>
    /// Delegates to AssignCn and returns whatever pointer it produces.
    /// </summary>
    internal unsafe static std.cn* AssignCnValue(std.cn* target, std.cn* _Right)
    {
        return AssignCn(target, _Right);
    }

    internal unsafe static void RegisterAtExitCleanupD()
    {
        _atexit_m(&sgu);
    }

    internal unsafe static void RegisterAtExitCleanupE()
    {
        _atexit_m(&sgw);
    }

    internal unsafe static void RegisterAtExitCleanupF()
    {
        _atexit_m(&sgy);
    }

    /// <summary>
    /// Gives the same mapping and the same Adv fallback as ToCorrectionType2. The Copy3, Copy4 and
    /// Copy5 variants further down repeat it again.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionTypeCopy2(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
                return ModelCoreWrapper.CorrectionType.Adv;
            case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
                return ModelCoreWrapper.CorrectionType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    /// <summary>
    /// Gives the same mapping as ToPieType, falling back to Adv for unmatched wrapper values.
    /// </summary>
    internal static GARTARO.ModelCore.ColorCorrectionPieType ToPieTypeCopy2(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
            case ModelCoreWrapper.CorrectionType.Skin:
                return GARTARO.ModelCore.ColorCorrectionPieType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
    }

    /// <summary>
    /// Gives the same mapping as ToScalingUnitWrapper2, with the Pixel fallback after Debug.Fail.
    /// </summary>
    internal static ModelCoreWrapper.ScalingUnit ToScalingUnitWrapperCopy2(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case GARTARO.ModelCore.ScalingUnit.Pixel:
                return ModelCoreWrapper.ScalingUnit.Pixel;
            case GARTARO.ModelCore.ScalingUnit.Inch:
                return ModelCoreWrapper.ScalingUnit.Inch;
            case GARTARO.ModelCore.ScalingUnit.Millimeter:
                return ModelCoreWrapper.ScalingUnit.Millimeter;
            case GARTARO.ModelCore.ScalingUnit.Centimeter:
                return ModelCoreWrapper.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    /// <summary>
    /// Gives the same mapping as ToScalingUnitCore, with the Pixel fallback after Debug.Fail.
    /// </summary>
    internal static GARTARO.ModelCore.ScalingUnit ToScalingUnitCoreCopy2(ModelCoreWrapper.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ModelCoreWrapper.ScalingUnit.Pixel:
                return GARTARO.ModelCore.ScalingUnit.Pixel;
            case ModelCoreWrapper.ScalingUnit.Inch:
                return GARTARO.ModelCore.ScalingUnit.Inch;
            case ModelCoreWrapper.ScalingUnit.Millimeter:
                return GARTARO.ModelCore.ScalingUnit.Millimeter;
            case ModelCoreWrapper.ScalingUnit.Centimeter:
                return GARTARO.ModelCore.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }

    /// <summary>
    /// The U1 marshaling makes the bool cross the native boundary as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsNotEqualIterator(std.ro* iterator, std.ro* _Right)
    {
        // Only the 8-byte pointer at offset 0 of each iterator is compared. The iterators differ
        // exactly when those pointers differ.
        return (*(long*)iterator == *(long*)_Right ? 1 : 0) == 0;
    }

    /// <summary>
    /// Reads the pointer held in the iterator and returns that address plus 28 bytes. The memory at
    /// that address is not read.
    /// </summary>
    internal unsafe static std.sd* GetIteratorEndOffset(std.ro* iterator)
    {
        return (std.sd*)(*(long*)iterator + 28);
    }

    /// <summary>
    /// Copies only the first 8 bytes of source into result and returns result for chaining.
    /// </summary>
    internal unsafe static std.ro* CopyIterator(std.NativeObject* source, std.ro* result)
    {
        *(long*)result = *(long*)source;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEqualIterator(std.ro* iterator, std.ro* _Right)
    {
        // Gives the exact opposite of IsNotEqualIterator: true when the two stored pointers are
        // the same.
        return *(long*)iterator == *(long*)_Right;
    }

    /// <summary>
    /// Copies the first 8 bytes of the dictionary into result, the same copy that CopyIterator
    /// makes.
    /// </summary>
    internal unsafe static std.fl* CopyModelCoreRef(GARTARO.ModelCore.NativeDictionary2* source, std.fl* result)
    {
        *(long*)result = *(long*)source;
        return result;
    }

    /// <summary>
    /// Hands the tree, result slot and key to sho, then returns result so the caller can use the
    /// pair in the same expression.
    /// </summary>
    internal unsafe static std.aho* ConstructPairFromKey(std.jt* tree, std.aho* result, GARTARO.ModelCore.ImageKey* _Keyval)
    {
        sho(tree, result, _Keyval);
        return result;
    }

    internal unsafe static GARTARO.ModelCore.ImageKey* UnwrapImageKeyPointer(GARTARO.ModelCore.ImageKey* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the key pointer in the first 8 bytes of the tuple. GetImageKeyFromTuple reads it back
    /// from the same spot.
    /// </summary>
    internal unsafe static std.NativeRecord28* StoreImageKeyPointer(std.NativeRecord28* tuple, GARTARO.ModelCore.ImageKey* key)
    {
        *(GARTARO.ModelCore.ImageKey**)tuple = key;
        return tuple;
    }

    internal unsafe static std.NativeRecord28* StoreImageKeyPointerB(std.NativeRecord28* tuple, GARTARO.ModelCore.ImageKey* _This_arg)
    {
        *(GARTARO.ModelCore.ImageKey**)tuple = _This_arg;
        return tuple;
    }

    internal unsafe static std.NativeRecord28* UnwrapIteratorArgument(std.NativeRecord28* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Makes the same store as StoreImageKeyPointer. The exactArgs argument is not read.
    /// </summary>
    internal unsafe static std.NativeRecord28* StoreImageKeyExact(std.NativeRecord28* tuple, std._Exact_args_t exactArgs, GARTARO.ModelCore.ImageKey* _This_arg)
    {
        *(GARTARO.ModelCore.ImageKey**)tuple = _This_arg;
        return tuple;
    }

    /// <summary>
    /// Makes the same 8-byte store as the other key-pointer setters, but into a tuple of a
    /// different type.
    /// </summary>
    internal unsafe static std.ari* StoreImageKeyPointerC(std.ari* tuple, GARTARO.ModelCore.ImageKey* _Arg)
    {
        *(GARTARO.ModelCore.ImageKey**)tuple = _Arg;
        return tuple;
    }

    internal unsafe static std.NativeRecord28* UnwrapIteratorArgumentAlt(std.NativeRecord28* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads back the key pointer written by the StoreImageKey methods.
    /// </summary>
    internal unsafe static GARTARO.ModelCore.ImageKey* GetImageKeyFromTuple(std.NativeRecord28* _Tuple)
    {
        return *(GARTARO.ModelCore.ImageKey**)_Tuple;
    }

    internal unsafe static void RegisterAtExitCleanupG()
    {
        _atexit_m(&sif);
    }

    internal unsafe static void RegisterAtExitCleanupH()
    {
        _atexit_m(&sih);
    }

    internal unsafe static void RegisterAtExitCleanupI()
    {
        _atexit_m(&sij);
    }

    /// <summary>
    /// This and the following three converters repeat the correction-type and scaling-unit mappings
    /// above, with the same fallbacks.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionTypeCopy3(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
                return ModelCoreWrapper.CorrectionType.Adv;
            case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
                return ModelCoreWrapper.CorrectionType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    internal static GARTARO.ModelCore.ColorCorrectionPieType ToPieTypeCopy3(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
            case ModelCoreWrapper.CorrectionType.Skin:
                return GARTARO.ModelCore.ColorCorrectionPieType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
    }

    internal static ModelCoreWrapper.ScalingUnit ToScalingUnitWrapperCopy3(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case GARTARO.ModelCore.ScalingUnit.Pixel:
                return ModelCoreWrapper.ScalingUnit.Pixel;
            case GARTARO.ModelCore.ScalingUnit.Inch:
                return ModelCoreWrapper.ScalingUnit.Inch;
            case GARTARO.ModelCore.ScalingUnit.Millimeter:
                return ModelCoreWrapper.ScalingUnit.Millimeter;
            case GARTARO.ModelCore.ScalingUnit.Centimeter:
                return ModelCoreWrapper.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    internal static GARTARO.ModelCore.ScalingUnit ToScalingUnitCoreCopy3(ModelCoreWrapper.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ModelCoreWrapper.ScalingUnit.Pixel:
                return GARTARO.ModelCore.ScalingUnit.Pixel;
            case ModelCoreWrapper.ScalingUnit.Inch:
                return GARTARO.ModelCore.ScalingUnit.Inch;
            case ModelCoreWrapper.ScalingUnit.Millimeter:
                return GARTARO.ModelCore.ScalingUnit.Millimeter;
            case ModelCoreWrapper.ScalingUnit.Centimeter:
                return GARTARO.ModelCore.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }

    internal unsafe static void RegisterAtExitCleanupJ()
    {
        _atexit_m(&sip);
    }

    internal unsafe static void RegisterAtExitCleanupK()
    {
        _atexit_m(&sir);
    }

    internal unsafe static void RegisterAtExitCleanupL()
    {
        _atexit_m(&sit);
    }

    /// <summary>
    /// This and the following three converters repeat the same enum mappings and fallbacks again.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionTypeCopy4(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
                return ModelCoreWrapper.CorrectionType.Adv;
            case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
                return ModelCoreWrapper.CorrectionType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    internal static GARTARO.ModelCore.ColorCorrectionPieType ToPieTypeCopy4(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
            case ModelCoreWrapper.CorrectionType.Skin:
                return GARTARO.ModelCore.ColorCorrectionPieType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
    }

    internal static ModelCoreWrapper.ScalingUnit ToScalingUnitWrapperCopy4(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case GARTARO.ModelCore.ScalingUnit.Pixel:
                return ModelCoreWrapper.ScalingUnit.Pixel;
            case GARTARO.ModelCore.ScalingUnit.Inch:
                return ModelCoreWrapper.ScalingUnit.Inch;
            case GARTARO.ModelCore.ScalingUnit.Millimeter:
                return ModelCoreWrapper.ScalingUnit.Millimeter;
            case GARTARO.ModelCore.ScalingUnit.Centimeter:
                return ModelCoreWrapper.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    internal static GARTARO.ModelCore.ScalingUnit ToScalingUnitCoreCopy4(ModelCoreWrapper.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ModelCoreWrapper.ScalingUnit.Pixel:
                return GARTARO.ModelCore.ScalingUnit.Pixel;
            case ModelCoreWrapper.ScalingUnit.Inch:
                return GARTARO.ModelCore.ScalingUnit.Inch;
            case ModelCoreWrapper.ScalingUnit.Millimeter:
                return GARTARO.ModelCore.ScalingUnit.Millimeter;
            case ModelCoreWrapper.ScalingUnit.Centimeter:
                return GARTARO.ModelCore.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }

    /// <summary>
    /// Copies the vector's first 8 bytes, its stored pointer, into the iterator slot and returns
    /// the slot.
    /// </summary>
    internal unsafe static std.arj* CopyVectorIterator(std.NativeRecord39* vector, std.arj* result)
    {
        *(long*)result = *(long*)vector;
        return result;
    }

    /// <summary>
    /// Returns result so the caller can chain calls after the insertion.
    /// </summary>
    internal unsafe static std.arj* CreateObjectIteratorAt(std.NativeRecord39* vector, std.arj* result, std.gs _Where, GARTARO.ModelCore.Object* _Val)
    {
        // InsertObjectAt writes the new position into result, which is then returned for chaining.
        InsertObjectAt(vector, result, _Where, _Val);
        return result;
    }

    /// <summary>
    /// Moves the stored pointer by _Off elements of 32 bytes each. For example, _Off of 3 adds 96
    /// bytes and -1 steps back 32. There is no range check.
    /// </summary>
    internal unsafe static std.arj* AdvanceObjectIterator(std.arj* iterator, long _Off)
    {
        *(long*)iterator = *(long*)iterator + _Off * 32;
        return iterator;
    }

    /// <summary>
    /// Stores _Parg as the iterator's position. _Pvector is not recorded, so the iterator keeps
    /// only the raw pointer.
    /// </summary>
    internal unsafe static std.arj* InitObjectIterator(std.arj* iterator, GARTARO.ModelCore.Object* _Parg, std._Container_base0* _Pvector)
    {
        *(GARTARO.ModelCore.Object**)iterator = _Parg;
        return iterator;
    }

    /// <summary>
    /// Makes the same 32-byte-per-step move as AdvanceObjectIterator, on a different iterator type.
    /// </summary>
    internal unsafe static std.gs* AdvanceIteratorOffset(std.gs* iterator, long _Off)
    {
        *(long*)iterator = *(long*)iterator + _Off * 32;
        return iterator;
    }

    internal unsafe static std.qq* UnwrapIteratorValue(std.qq* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Writes _Ptr into result and returns it. The allocator argument is not read.
    /// </summary>
    internal unsafe static std.arj* AssignObjectPointer(std.oh* allocator, std.arj* result, GARTARO.ModelCore.Object* _Ptr)
    {
        *(GARTARO.ModelCore.Object**)result = _Ptr;
        return result;
    }

    internal unsafe static void RegisterAtExitCleanupM()
    {
        _atexit_m(&sjm);
    }

    internal unsafe static void RegisterAtExitCleanupN()
    {
        _atexit_m(&sjo);
    }

    internal unsafe static void RegisterAtExitCleanupO()
    {
        _atexit_m(&sjq);
    }

    /// <summary>
    /// Has the same mapping and Adv fallback as ToCorrectionType2, and its three neighbours below
    /// repeat the other converters in the same way.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionTypeCopy5(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
                return ModelCoreWrapper.CorrectionType.Adv;
            case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
                return ModelCoreWrapper.CorrectionType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    internal static GARTARO.ModelCore.ColorCorrectionPieType ToPieTypeCopy5(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
            case ModelCoreWrapper.CorrectionType.Skin:
                return GARTARO.ModelCore.ColorCorrectionPieType.Skin;
        }

        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return GARTARO.ModelCore.ColorCorrectionPieType.Adv;
    }

    internal static ModelCoreWrapper.ScalingUnit ToScalingUnitWrapperCopy5(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case GARTARO.ModelCore.ScalingUnit.Pixel:
                return ModelCoreWrapper.ScalingUnit.Pixel;
            case GARTARO.ModelCore.ScalingUnit.Inch:
                return ModelCoreWrapper.ScalingUnit.Inch;
            case GARTARO.ModelCore.ScalingUnit.Millimeter:
                return ModelCoreWrapper.ScalingUnit.Millimeter;
            case GARTARO.ModelCore.ScalingUnit.Centimeter:
                return ModelCoreWrapper.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    internal static GARTARO.ModelCore.ScalingUnit ToScalingUnitCoreCopy5(ModelCoreWrapper.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ModelCoreWrapper.ScalingUnit.Pixel:
                return GARTARO.ModelCore.ScalingUnit.Pixel;
            case ModelCoreWrapper.ScalingUnit.Inch:
                return GARTARO.ModelCore.ScalingUnit.Inch;
            case ModelCoreWrapper.ScalingUnit.Millimeter:
                return GARTARO.ModelCore.ScalingUnit.Millimeter;
            case ModelCoreWrapper.ScalingUnit.Centimeter:
                return GARTARO.ModelCore.ScalingUnit.Centimeter;
        }

        Debug.Fail("Unknown scaling unit");
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }

    /// <summary>
    /// Passes the address of skd to _atexit_m, in the same way as the other RegisterAtExitCleanup
    /// methods.
    /// </summary>
    internal unsafe static void RegisterAtExitCleanupP()
    {
        _atexit_m(&skd);
    }

    internal unsafe static void RegisterAtExitCleanupQ()
    {
        _atexit_m(&skf);
    }
}
