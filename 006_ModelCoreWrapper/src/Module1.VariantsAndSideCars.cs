/*
 * Links the managed wrapper to native model-core structures through raw pointer helpers. These are
 * thin assign, cast and accessor functions over native maps, trees, lists and element sets,
 * destroy helpers that can also free their block, and two-way conversions of the color correction
 * and scaling unit enums. A side-car handler lives in a native slot as a GCHandle IntPtr:
 * AllocateSideCarHandle creates it, GetSideCarHandlerTarget and HasSideCarHandler read it,
 * ReplaceSideCarHandler disposes the old target and retargets the same handle, and
 * FreeSideCarHandle releases it and zeroes the slot. The TryGet methods read a typed value from a
 * variant only after HasVariantKey confirms the key.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    internal static unsafe CoreAub* CopyAubAssign(CoreAub* target, CoreAub* source)
    {
        // Both records are reinterpreted as NativeRecord39, so CoreAub must share that layout.
        // Returning target lets callers chain assignments the way an assignment operator does.
        AssignRecord39((NativeRecord39*)target, (NativeRecord39*)source);
        return target;
    }

    internal static unsafe NativeDictionary2* ReturnCz2(NativeDictionary2* value)
    {
        return value;
    }

    internal static unsafe GARTARO.ModelCore.Persistency.ImageAndVariants* ReturnImageAndVariants(GARTARO.ModelCore.Persistency.ImageAndVariants* value)
    {
        return value;
    }

    internal static unsafe void AssignObjectAua(ObjectAua* source, void* target)
    {
        // The parameters come in source, target order here, but CopyObjectAua takes target first;
        // keep this swap in step if either signature changes.
        CopyObjectAua((ObjectAua*)target, source);
    }

    internal static unsafe ObjectAua* CastToObjectAua(GARTARO.ModelCore.Object.ObjectBase* obj)
    {
        return (ObjectAua*)obj;
    }

    internal static unsafe NativePointerAud* ReadPointerAud(NativePointerAuc* holder)
    {
        // The holder's first pointer-sized word is the stored NativePointerAud; this reads that
        // word and leaves the holder unchanged.
        return *(NativePointerAud**)holder;
    }

    internal static unsafe ulong GetVariantHash(std.VariantHasher* hasher, NativeElementSet* variant)
    {
        return HashVariant(variant);
    }

    internal static unsafe NativePointerAud* ReadPointerAudFromAuf(std.PointerOwner* owner)
    {
        // Reads the stored pointer from the owner's first word, the same way ReadPointerAud reads
        // it from a holder.
        return *(NativePointerAud**)owner;
    }

    internal static unsafe bool PointerEquals(NativePointerAuc* left, NativePointerAuc* right)
    {
        // Equality here is identity of the stored pointer: two holders are equal only when their
        // first words hold the same address, whatever the pointed-to objects contain.
        return *(void**)left == *(void**)right;
    }

    internal static unsafe bool VariantsEqual(NativeElementSet* left, NativeElementSet* right)
    {
        // Both element sets are reinterpreted as NativeGl before GlEquals runs, so a
        // NativeElementSet must have the NativeGl layout for this comparison to hold.
        return GlEquals((NativeGl*)left, (NativeGl*)right);
    }

    internal static unsafe NativePointerAuc* ReturnAuc(NativePointerAuc* value)
    {
        return value;
    }

    internal static unsafe void SwapPointers(NativePointerAud** left, NativePointerAud** right)
    {
        // Exchanges the two stored pointers through a temporary; passing the same address for both
        // leaves the value unchanged.
        NativePointerAud* temp = *left;
        *left = *right;
        *right = temp;
    }

    internal static unsafe bool NotEqualNode(NodeValue* left, NodeValue* right)
    {
        // This is the negation of NodeEquals: only the first pointer-sized word of each node value
        // is compared.
        return *(void**)left != *(void**)right;
    }

    internal static unsafe NodeValueRef* GetNodeValueAddress(NodeValue* node)
    {
        // Follows the node's first word to its block and steps 28 bytes in; a block at address
        // 0x1000 yields 0x101C. The offset must match the native node layout.
        return (NodeValueRef*)(*(byte**)node + 28);
    }

    internal static unsafe NodeValue* CopyGlToNode(NativeGl* source, NodeValue* target)
    {
        *(void**)target = *(void**)source;
        return target;
    }

    internal static unsafe void* DestroyAud(NativePointerAud* pointer, uint flags)
    {
        // The contents are torn down first, then bit 0 of flags decides whether the 24-byte block
        // itself is freed. With flags 0 the memory stays with the caller; with flags 1 it is
        // released, and the returned pointer must not be dereferenced afterwards.
        DestroyGl((NativeGl*)pointer);
        if ((flags & 1u) != 0u)
        {
            delete(pointer, 24ul);
        }
        return pointer;
    }

    internal static unsafe void ReleaseAud(NativePointerAud* pointer)
    {
        // Same teardown as DestroyAud with flags 0: the contents are destroyed, but the block is
        // not freed.
        DestroyGl((NativeGl*)pointer);
    }

    internal static unsafe bool NodeEquals(NodeValue* left, NodeValue* right)
    {
        return *(void**)left == *(void**)right;
    }

    internal static unsafe NativeElementSet* ReturnVariant(NativeElementSet* value)
    {
        return value;
    }

    internal static unsafe NativePointerAud** ReturnAudPointer(NativePointerAud** value)
    {
        return value;
    }

    internal static unsafe void NoOpAug(std.DefaultDeleter* deleter)
    {
    }

    internal static unsafe void NoOpAuc(NativePointerAuc* holder, NativePointerAud* pointer)
    {
    }

    internal static bool RangesEqual(FjIterator first1, FjIterator last1, FjIterator first2)
    {
        // The default-constructed compare tag only selects which RangesEqualImpl overload runs; it
        // carries no data.
        std.CompareTag tag = default(std.CompareTag);
        return RangesEqualImpl(first1, last1, first2, tag);
    }

    internal static unsafe void NoOpAucMove(NativePointerAuc* holder, NativePointerAud* pointer, std.MoveTag tag)
    {
    }

    internal static void NoOpEz4(ObjectTag tag)
    {
    }

    internal static unsafe NodeValue* AssignIterToNode(NodeValue* target, FjIterator* iterator)
    {
        *(void**)target = *(void**)iterator;
        return target;
    }

    internal static unsafe void NoOpSideCarHandler(GARTARO.ModelCore.SideCarHandler* handler)
    {
    }

    internal static ModelCoreWrapper.CorrectionType ToWrapperCorrectionType2(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        // Maps each core correction type to the wrapper member of the same name. Any other value
        // is reported through DebugEx.Fail and falls back to Adv.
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

    internal static GARTARO.ModelCore.ColorCorrectionPieType ToCoreCorrectionType(ModelCoreWrapper.CorrectionType argType)
    {
        // Reverse of ToWrapperCorrectionType2. An unlisted wrapper value is reported and mapped to
        // Adv, so a newly added enum member would silently become Adv until a case is added here.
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

    internal static ModelCoreWrapper.ScalingUnit ToWrapperScalingUnit3(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        // Debug.Fail only acts in builds with DEBUG defined, so in a release build an unknown unit
        // becomes Pixel without any report.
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

    internal static GARTARO.ModelCore.ScalingUnit ToCoreScalingUnit2(ModelCoreWrapper.ScalingUnit argUnit)
    {
        // Reverse of ToWrapperScalingUnit3, with the same Pixel fallback for an unlisted unit.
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

    internal static unsafe void* DestroySideCarInterop(ModelCoreWrapper.SideCarHanderInterop* interop, uint flags)
    {
        // Same destroy-then-maybe-free pattern as DestroyAud, here for an 8-byte interop block:
        // bit 0 of flags chooses whether the block is also deleted.
        DestroyManagedHandleWrapper((ManagedHandleWrapper*)interop);
        if ((flags & 1u) != 0u)
        {
            delete(interop, 8ul);
        }
        return interop;
    }

    internal static unsafe void ReleaseSideCarInterop(ModelCoreWrapper.SideCarHanderInterop* interop)
    {
        // Destroys the wrapped handle without freeing the 8-byte interop block, matching
        // DestroySideCarInterop with flags 0.
        DestroyManagedHandleWrapper((ManagedHandleWrapper*)interop);
    }

    internal static unsafe ModelCoreWrapper.IMcSideCarHandler GetSideCarHandler(ManagedHandleWrapper* wrapper)
    {
        return GetSideCarHandlerTarget((NativeHandle*)wrapper);
    }

    [SecuritySafeCritical]
    internal static unsafe ModelCoreWrapper.IMcSideCarHandler GetSideCarHandlerTarget(NativeHandle* handle)
    {
        // GCHandle.FromIntPtr throws if the slot holds IntPtr.Zero, so the handle must be
        // allocated and not yet freed. The cast throws for a target that is not an
        // IMcSideCarHandler; a null target comes back as null.
        GCHandle gcHandle = GCHandle.FromIntPtr(*(IntPtr*)handle);
        return (ModelCoreWrapper.IMcSideCarHandler)gcHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeSideCarHandle(NativeHandle* handle)
    {
        // Freeing the GCHandle lets the handler be collected. Zeroing the slot afterwards means
        // any later GetSideCarHandlerTarget on this slot throws rather than reading a stale
        // handle.
        GCHandle gcHandle = GCHandle.FromIntPtr(*(IntPtr*)handle);
        gcHandle.Free();
        *(IntPtr*)handle = IntPtr.Zero;
    }

    internal static unsafe bool HasSideCarHandler(ManagedHandleWrapper* wrapper)
    {
        // True when the slot's handle has a non-null target. A freed or zeroed slot makes
        // GetSideCarHandlerTarget throw instead of returning false.
        return GetSideCarHandlerTarget((NativeHandle*)wrapper) != null;
    }

    internal static ModelCoreWrapper.CorrectionType ToWrapperCorrectionTypeAlt(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        // Same mapping and Adv fallback as ToWrapperCorrectionType2; the three copies must stay in
        // step when the enum changes.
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

    internal static GARTARO.ModelCore.ColorCorrectionPieType ToCoreCorrectionTypeAlt(ModelCoreWrapper.CorrectionType argType)
    {
        // Same mapping and Adv fallback as ToCoreCorrectionType.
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

    internal static ModelCoreWrapper.ScalingUnit ToWrapperScalingUnitAlt(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        // Same mapping and Pixel fallback as ToWrapperScalingUnit3.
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

    internal static GARTARO.ModelCore.ScalingUnit ToCoreScalingUnitAlt(ModelCoreWrapper.ScalingUnit argUnit)
    {
        // Same mapping and Pixel fallback as ToCoreScalingUnit2.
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

    internal static unsafe ulong GetAnnotationsHash(std.AnnotationsHasher* hasher, GARTARO.ModelCore.Annotations* annotations)
    {
        // The hash comes from ComputeHashRange, called with the annotations pointer and the
        // constants 56 and 0.
        return ComputeHashRange(annotations, 56ul, 0ul);
    }

    internal static ModelCoreWrapper.CorrectionType ToWrapperCorrectionTypeB(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        // Third copy of the correction type mapping; unknown values fall back to Adv.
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

    internal static GARTARO.ModelCore.ColorCorrectionPieType ToCoreCorrectionTypeB(ModelCoreWrapper.CorrectionType argType)
    {
        // Third copy of the reverse correction mapping; unknown values fall back to Adv.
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

    internal static ModelCoreWrapper.ScalingUnit ToWrapperScalingUnitB(GARTARO.ModelCore.ScalingUnit argUnit)
    {
        // Third copy of the scaling unit mapping; unknown values fall back to Pixel, with a report
        // only in debug builds.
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

    internal static GARTARO.ModelCore.ScalingUnit ToCoreScalingUnitB(ModelCoreWrapper.ScalingUnit argUnit)
    {
        // Third copy of the reverse scaling unit mapping; unknown values fall back to Pixel.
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

    internal static unsafe void ClearJv(NativeJv* map)
    {
        // Clears the map through its NativeKc tree view, so NativeJv must share that layout.
        ClearKc((NativeKc*)map);
    }

    internal static unsafe CoreEl* AssignElFromEl(CoreEl* target, CoreEl* source)
    {
        AssignFi((FiMap*)target, (FiMap*)source);
        return target;
    }

    internal static unsafe ModelCoreWrapper.SideCarHanderInterop* ResetSideCarInterop(ModelCoreWrapper.SideCarHanderInterop* interop)
    {
        // SetSideCarHandler allocates a new GCHandle with a null target and writes it over the
        // slot, so afterwards HasSideCarHandler returns false while the slot still holds a valid
        // handle.
        SetSideCarHandler((ManagedHandleWrapper*)interop, null);
        return interop;
    }

    internal static unsafe void* DestroyVariant(NativeElementSet* variant, uint flags)
    {
        // Same destroy-then-maybe-free pattern as DestroyAud, but for a 16-byte element set.
        DestroyGl((NativeGl*)variant);
        if ((flags & 1u) != 0u)
        {
            delete(variant, 16ul);
        }
        return variant;
    }

    internal static unsafe NativeElementSet* AssignVariant(NativeElementSet* target, NativeElementSet* source)
    {
        // Assigns through the NativeGl view, which also provides the self-assignment guard.
        AssignGl((NativeGl*)target, (NativeGl*)source);
        return target;
    }

    internal static unsafe CoreEk* AssignEk2(CoreEk* target, CoreEk* source)
    {
        CopyRecord39((NativeRecord39*)target, (NativeRecord39*)source);
        return target;
    }

    internal static unsafe ManagedHandleWrapper* AssignSideCarHandler(ManagedHandleWrapper* wrapper, ModelCoreWrapper.IMcSideCarHandler handler)
    {
        // Routes through AssignSideCarHandleRef to ReplaceSideCarHandler. The slot must therefore
        // already hold a live handle, because the old target is read before the new one is set.
        return AssignSideCarHandleRef(wrapper, handler);
    }

    internal static unsafe ManagedHandleWrapper* SetSideCarHandler(ManagedHandleWrapper* wrapper, ModelCoreWrapper.IMcSideCarHandler handler)
    {
        // Unlike AssignSideCarHandler, this allocates a new handle and writes it into the slot
        // without reading the old value. That makes it the path for a slot that holds no handle
        // yet.
        AllocateSideCarHandle((NativeHandle*)wrapper, handler);
        return wrapper;
    }

    internal static unsafe NativeJz* AssignJz(NativeJz* target, NativeJz* source)
    {
        AssignFi((FiMap*)target, (FiMap*)source);
        return target;
    }

    internal static unsafe NativeJx* AssignJx(NativeJx* target, NativeJx* source)
    {
        AssignGl((NativeGl*)target, (NativeGl*)source);
        return target;
    }

    internal static unsafe bool IteratorNotEqual(NodeIterator* left, NodeIterator* right)
    {
        // Two iterators differ exactly when their first words hold different node addresses.
        return *(void**)left != *(void**)right;
    }

    internal static unsafe NodeIterator* GetKcIterator(NativeKc* tree, NodeIterator* result)
    {
        *(void**)result = *(void**)tree;
        return result;
    }

    internal static unsafe NodeIterator* GetKcIteratorAlt(NativeKc* tree, NodeIterator* result)
    {
        *(void**)result = *(void**)tree;
        return result;
    }

    internal static unsafe GARTARO.ModelCore.SideCarID* GetSideCarIdPointer(NativeRecord41* record)
    {
        // Returns the SideCarID pointer stored in the record's first word, not the address of the
        // record.
        return *(GARTARO.ModelCore.SideCarID**)record;
    }

    internal static unsafe NativeJw* AssignJw(NativeJw* target, NativeJw* source)
    {
        AssignGx((NativeGx*)target, (NativeGx*)source);
        return target;
    }

    internal static unsafe NativeJv* AssignJv(NativeJv* target, NativeJv* source)
    {
        AssignKc((NativeKc*)target, (NativeKc*)source);
        return target;
    }

    internal static unsafe ConfigPointer* OffsetCwNode(NativeCw* vector, ulong position)
    {
        // Each element is 32 bytes, so element i starts i*32 bytes past the data pointer; position
        // 3 gives base plus 96. The position must lie within the vector.
        return (ConfigPointer*)(*(byte**)vector + position * 32ul);
    }

    internal static unsafe NodeEs* CopyCwToEs(NativeCw* vector, NodeEs* result)
    {
        *(void**)result = *(void**)vector;
        return result;
    }

    internal static unsafe NativeHandle* AllocateSideCarHandle(NativeHandle* handle, ModelCoreWrapper.IMcSideCarHandler handler)
    {
        // GCHandle.Alloc with the default Normal type keeps the handler reachable until the handle
        // is freed, and its IntPtr form is what fits the native slot. Any handle already in the
        // slot is overwritten.
        IntPtr pointer = GCHandle.ToIntPtr(GCHandle.Alloc(handler));
        *(IntPtr*)handle = pointer;
        return handle;
    }

    internal static unsafe ManagedHandleWrapper* AssignSideCarHandleRef(ManagedHandleWrapper* wrapper, ModelCoreWrapper.IMcSideCarHandler handler)
    {
        ReplaceSideCarHandler(wrapper, handler);
        return wrapper;
    }

    internal static unsafe FiMap* AssignFi(FiMap* target, FiMap* source)
    {
        // The guard matters: if both pointers name the same map, clearing target first would also
        // empty source, and the copy would then produce an empty map.
        if (target != source)
        {
            ClearFi(target);
            CopyFiNodes(target, source, default(FiMap._Copy_tag));
        }
        return target;
    }

    internal static unsafe NativeGl* AssignGl(NativeGl* target, NativeGl* source)
    {
        // Same self-assignment guard as AssignFi, for the same reason: clearing target must not
        // empty the source it is about to copy from.
        if (target != source)
        {
            ClearGl(target);
            CopyGlNodes(target, source, default(NativeGl._Copy_tag));
        }
        return target;
    }

    internal static unsafe NodeEs* InitEsFromNode(NodeEs* iterator, ConfigPointer* node, std._Container_base0* container)
    {
        *(ConfigPointer**)iterator = node;
        return iterator;
    }

    internal static unsafe NodeNi* GetKbValuePointer(std.MapIterator* iterator)
    {
        // The value part begins 32 bytes into the node that the iterator's first word points at.
        return (NodeNi*)(*(byte**)iterator + 32);
    }

    internal static unsafe NodeNm* CastToNm(NlIterator* iterator)
    {
        return (NodeNm*)iterator;
    }

    internal static unsafe std.MapIterator* FindKbByKey(NativeGx* map, std.MapIterator* result, ConfigPointer* key)
    {
        *(void**)result = FindGxNode(map, key);
        return result;
    }

    internal static unsafe bool IteratorEquals(NodeIterator* left, NodeIterator* right)
    {
        // Iterators are equal exactly when they hold the same node address.
        return *(void**)left == *(void**)right;
    }

    internal static unsafe NodeIterator* InitEpFromNode(NodeIterator* iterator, NodeLink* node, NodeNo* list)
    {
        *(NodeLink**)iterator = node;
        return iterator;
    }

    internal static unsafe NodeLink** GetNodeLinkPointer(NodeNo* list)
    {
        // Returns the link pointer stored in the list's first word.
        return *(NodeLink***)list;
    }

    internal static unsafe NodeNo* CastToNo(NodePn* list)
    {
        return (NodeNo*)list;
    }

    internal static unsafe NodeNo* CastToNoAlt(NodePn* list)
    {
        return (NodeNo*)list;
    }

    internal static unsafe NodeNm* CastToNmFromNp(NodePn* list)
    {
        return (NodeNm*)list;
    }

    internal static unsafe void FreeNodeTree(NodePn* list)
    {
        // Frees the 64-byte block at the list's first word, which InitNpHead set from
        // BuildHeadNode.
        DeallocateBytes(*(void**)list, 64ul);
    }

    internal static unsafe NodeIterator* FindEpByKey(NativeKc* tree, NodeIterator* result, ConfigPointer* key)
    {
        *(void**)result = FindKcNode(tree, key);
        return result;
    }

    internal static unsafe bool KeyLessThan(NodeNm* comparer, ConfigPointer* left, ConfigPointer* right)
    {
        // A strict less-than: for equal keys it is false in both directions, which ordered trees
        // rely on to treat the keys as the same.
        return CompareConfig(left, right) < 0;
    }

    internal static unsafe std.StringIterator* InitEqFromString(std.StringIterator* iterator, sbyte* text, std._Container_base0* container)
    {
        *(sbyte**)iterator = text;
        return iterator;
    }

    internal static unsafe NodeNi* ReturnNi(NodeNi* value)
    {
        return value;
    }

    internal static unsafe void ReplaceSideCarHandler(ManagedHandleWrapper* wrapper, ModelCoreWrapper.IMcSideCarHandler newHandler)
    {
        // References are compared, so assigning the handler that is already held does nothing; in
        // particular it is not disposed while still in use.
        if ((object)GetSideCarHandlerTarget((NativeHandle*)wrapper) != (object)newHandler)
        {
            if (HasSideCarHandler(wrapper))
            {
                // The outgoing handler is disposed only when it implements IDisposable, and this
                // happens before the handle is retargeted.
                IDisposable disposable = GetSideCarHandlerTarget((NativeHandle*)wrapper) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The existing GCHandle is retargeted rather than reallocated, so the IntPtr in the
            // native slot stays the same.
            SetSideCarHandlerTarget((NativeHandle*)wrapper, newHandler);
        }
    }

    internal static unsafe void NoOpNb(NbHandle* handle, AllocatorA* allocator)
    {
    }

    internal static unsafe void NoOpNe(NeHead* head, AllocatorC* allocator)
    {
    }

    internal static unsafe std.ConfigIterator* InitEtFromNode(std.ConfigIterator* iterator, ConfigPointer* node, std._Container_base0* container)
    {
        *(ConfigPointer**)iterator = node;
        return iterator;
    }

    internal static unsafe NodeNm* CastToNmFromPi(PiIterator* iterator)
    {
        return (NodeNm*)iterator;
    }

    internal static unsafe NodeNi* GetKbValuePointerAlt(std.MapIterator* iterator)
    {
        // Same 32-byte value offset as GetKbValuePointer.
        return (NodeNi*)(*(byte**)iterator + 32);
    }

    internal static unsafe ConfigPointer* CastNiToCn(NativeGx* map, NodeNi* value)
    {
        return (ConfigPointer*)value;
    }

    internal static unsafe NodePnRef* CastToPn(NodePm* list)
    {
        return (NodePnRef*)list;
    }

    internal static unsafe NodePnRef* CastToPnAlt(NodePm* list)
    {
        return (NodePnRef*)list;
    }

    internal static unsafe NodeNm* CastToNmFromPm(NodePm* list)
    {
        return (NodeNm*)list;
    }

    internal static unsafe NodeNo* CastToNoFromPn(NodePnRef* list)
    {
        return (NodeNo*)list;
    }

    internal static unsafe NodeNo* CastToNoFromPnAlt(NodePnRef* list)
    {
        return (NodeNo*)list;
    }

    internal static unsafe NodeGt* InitGtFromNode(NodeGt* iterator, NodeLink* node, NodeNo* list)
    {
        *(NodeLink**)iterator = node;
        return iterator;
    }

    internal static unsafe NodePp* CastToPp(NodePn* list)
    {
        return (NodePp*)list;
    }

    internal static unsafe void FreeNode(NodePn* list, NodeLink* node)
    {
        // Every node block is 64 bytes, matching AllocateNodes; the list argument does not affect
        // the freed size.
        DeallocateBytes(node, 64ul);
    }

    internal static unsafe ConfigPointer* ReturnCn(NativeKc* tree, ConfigPointer* value)
    {
        return value;
    }

    internal static unsafe NodeNm* ReturnNm(NativeKc* tree, NodeNm* value)
    {
        return value;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeHandle* SetSideCarHandlerTarget(NativeHandle* handle, ModelCoreWrapper.IMcSideCarHandler handler)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(*(IntPtr*)handle);
        // Setting Target changes the object the existing handle refers to, so the IntPtr stored in
        // the native slot remains valid.
        gcHandle.Target = handler;
        return handle;
    }

    internal static unsafe NodeNi* GetFkValuePointer(NativeFk* iterator)
    {
        // The value lies 32 bytes into the node at the iterator's first word, the same offset the
        // map iterators use.
        return (NodeNi*)(*(byte**)iterator + 32);
    }

    internal static unsafe void NoOpNl(NlIterator* target, NlIterator* source)
    {
    }

    internal static unsafe NodePp* CastToPpFromPn(NodePnRef* list)
    {
        return (NodePp*)list;
    }

    internal static unsafe NodeNm* CastToNmFromNpAlt(NodePn* list)
    {
        return (NodeNm*)list;
    }

    internal static unsafe void NoOpNp(NodePn* target, NodePn* source)
    {
    }

    internal static unsafe void InitNpHead(NodePn* list)
    {
        *(void**)list = BuildHeadNode(list);
    }

    internal static unsafe ConfigPointer* ReturnCnAlt2(ConfigPointer* value)
    {
        return value;
    }

    internal static unsafe NodeNm* CastToNmFromPmAlt(NodePm* list)
    {
        return (NodeNm*)list;
    }

    internal static unsafe NodeIterator* ClearEp(NodeIterator* iterator)
    {
        // Clears through the NodeGt view of the same iterator.
        ClearGt((NodeGt*)iterator);
        return iterator;
    }

    internal static unsafe NodeLink** GetNodeLeftLink(NodeNo* list)
    {
        // Returns the address of the word 16 bytes into the block at the list's first word.
        return (NodeLink**)(*(byte**)list + 16);
    }

    internal static unsafe NodeLink** GetNodeRightLink(NodeNo* list)
    {
        // Returns the address of the word 8 bytes into the block at the list's first word.
        return (NodeLink**)(*(byte**)list + 8);
    }

    internal static unsafe NodeLink* AllocateNodes(NodePp* allocator, ulong count)
    {
        // Each node takes 64 bytes. 288230376151711743 is 2^58-1, the largest count whose byte
        // size fits in a ulong, so any larger count would wrap the product. Forcing bytes to
        // ulong.MaxValue makes the request an impossible size rather than a small wrapped one; for
        // example, count 2 asks for 128 bytes.
        ulong bytes = count * 64ul;
        if (288230376151711743ul < count)
        {
            bytes = ulong.MaxValue;
        }

        void* memory;
        // Requests of 4096 bytes or more go through AllocateAligned and smaller ones through @new.
        // For example, 64 nodes need exactly 4096 bytes and take the aligned path.
        if (bytes >= 4096ul)
        {
            memory = AllocateAligned(bytes);
        }
        else if (bytes != 0ul)
        {
            memory = @new(bytes);
        }
        else
        {
            // A zero count returns null without allocating, so callers must not treat null as
            // failure in that case.
            memory = null;
        }
        return (NodeLink*)memory;
    }

    internal static unsafe void DeallocateNodes(NodePp* allocator, NodeLink* nodes, ulong count)
    {
        // The count must equal the count passed to AllocateNodes so that the freed size matches
        // the allocated size.
        DeallocateBytes(nodes, count * 64ul);
    }

    internal static unsafe std.InsertResult* InsertUniqueKey(NativeKc* tree, std.InsertResult* result, ConfigPointer* value)
    {
        // Passes false and a not-a-node tag to InsertKc; the position and outcome are written into
        // result.
        InsertKc(tree, result, false, value, default(std._Not_a_node_tag));
        return result;
    }

    internal static unsafe NativeEo* CopyRangeTo(NativeEo* result, NodeIterator first1, NodeIterator last1, NodeIterator first2, NodeIterator last2, NativeEo destination)
    {
        // A default copy tag only selects the CopyRangeImpl overload; the outcome is written into
        // result.
        CopyRangeImpl(result, first1, last1, first2, last2, destination, default(std.CopyTag));
        return result;
    }

    internal static unsafe bool TryGetSideCarProfile(NativeElementSet* variant, GARTARO.ModelCore.VariantSideCarTrackers* argContainer, GARTARO.ModelCore.SideCarID* argId, GARTARO.ModelCore.LCCProfile* sideCar)
    {
        // Looks up the profile for argId in the side-car tracker map. Whether sideCar is written
        // on a miss is decided by TryGetProfile.
        return TryGetProfile((VariantSideCarMap*)argContainer, argId, sideCar);
    }

    internal static unsafe NativeElementSet* ReturnVariantAlt(NativeElementSet* value)
    {
        return value;
    }

    internal static unsafe void RemoveSideCarTracker(GARTARO.ModelCore.SideCarID* sid, GARTARO.ModelCore.VariantSideCarTrackers* variantSideCarsContainer)
    {
        // Removes the tracker for sid from the container, viewed as a VariantSideCarMap.
        RemoveTracker((VariantSideCarMap*)variantSideCarsContainer, sid);
    }

    internal static unsafe bool TryGetProcessingEngine(NativeElementSet* variant, GARTARO.ModelCore.ProcessingEngine* result)
    {
        // The key is checked before reading, so GetProcessingEngineValue runs only when the value
        // exists. On a miss, result is set to the default value and false is returned.
        if (!HasVariantKey(variant, GARTARO.ModelCore.VariantKey.ProcessingEngine))
        {
            *result = default(GARTARO.ModelCore.ProcessingEngine);
            return false;
        }
        *result = GetProcessingEngineValue(variant);
        return true;
    }

    internal static unsafe bool TryGetLongVariantA(NativeElementSet* variant, long* result)
    {
        if (!HasVariantKey(variant, GARTARO.ModelCore.VariantKey.LongValueA))
        {
            *result = 0L;
            return false;
        }
        *result = GetLongValueA(variant);
        return true;
    }

    internal static unsafe bool TryGetLongVariantB(NativeElementSet* variant, long* result)
    {
        if (!HasVariantKey(variant, GARTARO.ModelCore.VariantKey.LongValueB))
        {
            *result = 0L;
            return false;
        }
        *result = GetLongValueB(variant);
        return true;
    }

    internal static unsafe bool TryGetLongVariantC(NativeElementSet* variant, long* result)
    {
        if (!HasVariantKey(variant, GARTARO.ModelCore.VariantKey.LongValueC))
        {
            *result = 0L;
            return false;
        }
        *result = GetLongValueC(variant);
        return true;
    }

    internal static unsafe bool TryGetDoubleVariantA(NativeElementSet* variant, double* result)
    {
        if (!HasVariantKey(variant, GARTARO.ModelCore.VariantKey.DoubleValueA))
        {
            *result = 0d;
            return false;
        }
        *result = GetDoubleValueA(variant);
        return true;
    }

    internal static unsafe bool TryGetDoubleVariantB(NativeElementSet* variant, double* result)
    {
        if (!HasVariantKey(variant, GARTARO.ModelCore.VariantKey.DoubleValueB))
        {
            *result = 0d;
            return false;
        }
        *result = GetDoubleValueB(variant);
        return true;
    }

    internal static unsafe bool TryGetDoubleVariantC(NativeElementSet* variant, double* result)
    {
        if (!HasVariantKey(variant, GARTARO.ModelCore.VariantKey.DoubleValueC))
        {
            *result = 0d;
            return false;
        }
        *result = GetDoubleValueC(variant);
        return true;
    }

    internal static unsafe NodeNo* ReturnNo(NodeNo* value)
    {
        return value;
    }

    internal static unsafe NodeNo* ReturnNoAlt(NodeNo* value)
    {
        return value;
    }

    internal static unsafe std.LookupResult* FindRvByKey(NativeJw* map, std.LookupResult* result, ConfigPointer* key)
    {
        // FindJwNode fills result directly, and the same pointer is returned so the call can be
        // used inline.
        FindJwNode(map, result, key);
        return result;
    }

    internal static unsafe NativeJw* ReturnJw(NativeJw* value)
    {
        return value;
    }

    internal static unsafe NativeJv* ReturnJv(NativeJv* value)
    {
        return value;
    }

    internal static unsafe std.ListNode* ReturnNg(std.ListNode* value)
    {
        return value;
    }

    internal static unsafe sbyte* ReturnSbytePointer(sbyte* value)
    {
        return value;
    }

    internal static unsafe FiMap* ReturnFi(FiMap* value)
    {
        return value;
    }

    internal static unsafe NativeGl* ReturnGl(NativeGl* value)
    {
        return value;
    }

    internal static unsafe NodeAllocator* ReturnPk(NodeAllocator* value)
    {
        return value;
    }

    internal static unsafe NativeGx* ReturnGx(NativeGx* value)
    {
        return value;
    }

    internal static unsafe NodePp* ReturnPp(NodePp* value)
    {
        return value;
    }

    internal static unsafe NativeKc* ReturnKc(NativeKc* value)
    {
        return value;
    }
}
