internal partial class Module1
{
    internal static unsafe std.PointerSlot* ReturnSlotPointer(std.PointerSlot* _Val)
    {
        // Hands back the same slot pointer it was given; nothing is read or written through it, so
        // a null argument comes back as null.
        return _Val;
    }

    internal static unsafe void ExchangeRawBuffers(std.RawBuffer* _Left, std.RawBuffer* _Right)
    {
        return;
    }

    internal static unsafe char* PassCharPointer(char* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe char** PassCharPointerRef(char** _Val)
    {
        // Returns the address of the pointer slot itself, not the char pointer stored in it, so a
        // caller can write through the result to change what that slot holds.
        return _Val;
    }

    internal static unsafe void ReleaseCharBlock(std.CharAllocator* allocator, char** _Ptr)
    {
        return;
    }

    internal static unsafe sbyte** PassSByteRef(sbyte** _Val)
    {
        return _Val;
    }

    internal static unsafe void ReleaseSByteBlock(std.SByteAllocator* allocator, sbyte** _Ptr)
    {
        return;
    }

    internal static unsafe std.BlockPointer* PassBlockPointer(std.BlockPointer* _Val)
    {
        return _Val;
    }

    internal static unsafe sbyte* PassSBytePointer(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void CopySBytePointerRef(std.SByteAllocator* allocator, sbyte** _Ptr, sbyte** _Args)
    {
        *_Ptr = *_Args;
        // By here *_Ptr holds the same address that *_Args held; only the pointer value was
        // copied, not the bytes it addresses, so both slots now refer to one buffer and only one
        // of them should be released.
        return;
    }

    internal static unsafe void* AllocateBytes2(ulong _Bytes)
    {
        // This test comes first, so every request of 4096 bytes or more goes to the first @new call
        // before the zero and small cases are considered.
        if (4096UL <= _Bytes)
        {
            // Requests of 4096 bytes and up, for example 8192, are passed to @new with the size
            // unchanged.
            return @new(_Bytes);
        }

        if (0UL == _Bytes)
        {
            // A zero-byte request returns null without calling @new, so callers must accept null
            // as the result for an empty allocation.
            return null;
        }

        // Sizes from 1 to 4095 reach the same @new call as large requests; the two paths differ
        // only in the order the tests run.
        return @new(_Bytes);
    }

    internal static unsafe std.NodeNi* PassRefPointer(std.NodeNi* _Val)
    {
        return _Val;
    }

    internal static unsafe void ReleaseObjectBlock(std.ObjectAllocator* _Al, std.ObjectPointer* _Ptr)
    {
        // Releases exactly one 64-byte element. The size given to delete has to match the
        // allocation, and ReleaseObjectBlockCounted handles blocks of several elements.
        delete((void*)_Ptr, 64UL);
        return;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ObjectAllocatorsEqual(std.ObjectAllocator* first, std.ObjectAllocator* second)
    {
        return false;
    }

    internal static unsafe void ExchangeObjectAllocators(std.ObjectAllocator* _Left, std.ObjectAllocator* _Right)
    {
        return;
    }

    internal static unsafe std.ObjectView* PassObjectView(std.ObjectView* _Val)
    {
        return _Val;
    }

    internal static unsafe void ExchangeObjectIterators(std.ObjectIterator* _Left, std.ObjectIterator* _Right)
    {
        return;
    }

    internal static unsafe void SwapObjectPointers(std.ObjectPointer** _Left, std.ObjectPointer** _Right)
    {
        // Swaps the two stored pointers through a temporary; only the pointer values move, and if
        // _Left and _Right address the same slot the value ends up unchanged.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe void SwapUInt64s(ulong* _Left, ulong* _Right)
    {
        // The same three-step swap for 64-bit integers; for example 5 and 9 become 9 and 5.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe void ReleaseAllocatorBlock(std.AllocatorA* _Al, std.AllocatorPointer* _Ptr)
    {
        // Single 64-byte release, the same size ReleaseObjectBlock uses;
        // ReleaseAllocatorBlockCounted multiplies this size by a count.
        delete((void*)_Ptr, 64UL);
        return;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AllocatorsEqual(std.AllocatorA* first, std.AllocatorA* second)
    {
        return false;
    }

    internal static unsafe void ExchangeAllocators(std.AllocatorA* _Left, std.AllocatorA* _Right)
    {
        return;
    }

    internal static unsafe std.ObjectStorage* PassObjectStorage(std.ObjectStorage* _Val)
    {
        return _Val;
    }

    internal static unsafe void ExchangeStorageRefs(std.StorageRef* _Left, std.StorageRef* _Right)
    {
        return;
    }

    internal static unsafe void SwapAllocatorPointers(std.AllocatorPointer** _Left, std.AllocatorPointer** _Right)
    {
        // Exchanges the stored AllocatorPointer values only; the objects they point at are not
        // touched.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe void ReleaseListBlock(std.AllocatorC* _Al, std.ListPointer* _Ptr)
    {
        // One-element release sized 64 bytes. The object, allocator, list and entry blocks in this
        // class all use this element size.
        delete((void*)_Ptr, 64UL);
        return;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AllocatorCsEqual(std.AllocatorC* first, std.AllocatorC* second)
    {
        return false;
    }

    internal static unsafe void ExchangeAllocatorCs(std.AllocatorC* _Left, std.AllocatorC* _Right)
    {
        return;
    }

    internal static unsafe std.PointerList* PassPointerList(std.PointerList* _Val)
    {
        return _Val;
    }

    internal static unsafe void ExchangeListIterators(std.ListIterator* _Left, std.ListIterator* _Right)
    {
        return;
    }

    internal static unsafe void SwapListPointers(std.ListPointer** _Left, std.ListPointer** _Right)
    {
        // Pointer swap through a temporary; same pattern as SwapObjectPointers.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe void ReleaseNodeBlock(std.NodeAllocator* _Al, std.NodePointer* _Ptr)
    {
        // Node blocks are 72 bytes each. That is the factor ScaleCountBy72 applies and the one
        // ReleaseNodeBlockCounted multiplies by.
        delete((void*)_Ptr, 72UL);
        return;
    }

    internal static unsafe void ReleaseNodeHandleBlock(std.NodeHandleAllocator* _Al, std.NodeHandle* _Ptr)
    {
        // Node handles take 32 bytes, matching ScaleCountBy32 and ReleaseNodeHandleBlockCounted.
        delete((void*)_Ptr, 32UL);
        return;
    }

    internal static unsafe void ReleaseEntryBlock(std.EntryAllocator* _Al, std.EntryPointer* _Ptr)
    {
        // Entry blocks use the 64-byte size shared with the object, allocator and list blocks.
        delete((void*)_Ptr, 64UL);
        return;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EntryAllocatorsEqual(std.EntryAllocator* first, std.EntryAllocator* second)
    {
        return false;
    }

    internal static unsafe void ExchangeEntryAllocators(std.EntryAllocator* _Left, std.EntryAllocator* _Right)
    {
        return;
    }

    internal static unsafe std.PointerHolder* PassPointerHolder(std.PointerHolder* _Val)
    {
        return _Val;
    }

    internal static unsafe void ExchangeEntryIterators(std.EntryIterator* _Left, std.EntryIterator* _Right)
    {
        return;
    }

    internal static unsafe void SwapEntryPointers(std.EntryPointer** _Left, std.EntryPointer** _Right)
    {
        // Exchanges the two EntryPointer values; if both arguments address the same slot, nothing
        // changes.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe void ReleaseEntryHandleBlock(std.EntryHandleAllocator* _Al, std.EntryHandle* _Ptr)
    {
        // Entry handles are 56 bytes, the factor used by ScaleCountBy56 and
        // ReleaseEntryHandleBlockCounted.
        delete((void*)_Ptr, 56UL);
        return;
    }

    internal static unsafe std.BlockHandle* PassBlockHandle(std.BlockHandle* _Val)
    {
        return _Val;
    }

    internal static unsafe std.BlockView* PassBlockView(std.BlockView* _Val)
    {
        return _Val;
    }

    internal static unsafe void FillByteRange(byte* _First, byte* _Last, std.ByteAllocator* _Al)
    {
        return;
    }

    internal static ulong ScaleCountBy32(ulong _Count)
    {
        // The product is formed before the range test, but it is only returned when the count is
        // within the bound; for example a count of 3 gives 96.
        ulong _Ans = _Count * 32UL;
        // 576460752303423487 is 2^59 - 1, the largest count whose 32-fold product fits in 64 bits;
        // that count gives 18446744073709551584.
        if (_Count <= 576460752303423487UL)
        {
            return _Ans;
        }
        else
        {
            // Counts above the bound return ulong.MaxValue instead of a wrapped size; for example
            // 2^59 times 32 would come out as 0, but this branch yields 18446744073709551615.
            return 18446744073709551615;
        }
    }

    internal static ulong ScaleCountBy40(ulong _Count)
    {
        ulong _Ans = _Count * 40UL;
        // 461168601842738790 is ulong.MaxValue divided by 40 and rounded down. That count times 40
        // is 18446744073709551600, and one more would pass 64 bits.
        if (_Count <= 461168601842738790UL)
        {
            return _Ans;
        }
        else
        {
            // Oversized counts saturate to ulong.MaxValue, as in ScaleCountBy32.
            return 18446744073709551615;
        }
    }

    internal static unsafe void ReleasePointBlock(GARTARO.ModelCore.Point* _First, GARTARO.ModelCore.Point* _Last, std.PointAllocator* _Al)
    {
        return;
    }

    internal static unsafe void CopyCharPointerRef(std.CharAllocator* allocator, char** _Ptr, char** _Args)
    {
        *_Ptr = *_Args;
        // Copies the char pointer value only; afterwards both slots address the same characters.
        return;
    }

    internal static unsafe std.ConfigPointer* PassConfigPointer(std.ConfigPointer* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ObjectPointer** PassObjectPointerRef(std.ObjectPointer** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyObjectPointerRef(std.ObjectAllocator* allocator, std.ObjectPointer** _Ptr, std.ObjectPointer** _Args)
    {
        *_Ptr = *_Args;
        // Slot copy as in CopySBytePointerRef: *_Ptr now holds the address from *_Args, and
        // nothing beyond that pointer is copied.
        return;
    }

    internal static unsafe std.IteratorPointer* PassIteratorPointer(std.IteratorPointer* _Val)
    {
        return _Val;
    }

    internal static unsafe std.AllocatorPointer** PassAllocatorPointerRef(std.AllocatorPointer** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyAllocatorPointerRef(std.AllocatorA* allocator, std.AllocatorPointer** _Ptr, std.AllocatorPointer** _Args)
    {
        *_Ptr = *_Args;
        // Only the AllocatorPointer stored in the slot is copied.
        return;
    }

    internal static unsafe std.HandlePointer* PassHandlePointer(std.HandlePointer* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ListPointer** PassListPointerRef(std.ListPointer** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyListPointerRef(std.AllocatorC* allocator, std.ListPointer** _Ptr, std.ListPointer** _Args)
    {
        *_Ptr = *_Args;
        // Copies the ListPointer value; the list data it refers to is now reachable from both
        // slots.
        return;
    }

    internal static unsafe std.NodeValueRef* PassRecordPointerValue(std.NodeValueRef* _Val)
    {
        return _Val;
    }

    internal static unsafe GARTARO.ModelCore.AdjLayerKey* PassAdjLayerKeyPointer(GARTARO.ModelCore.AdjLayerKey* _Val)
    {
        return _Val;
    }

    internal static unsafe void ReleaseAdjLayerKeyBlock(std.NodeHandleAllocator* allocator, GARTARO.ModelCore.AdjLayerKey* _Ptr)
    {
        return;
    }

    internal static unsafe std.EntryPointer** PassEntryPointerRef(std.EntryPointer** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyEntryPointerRef(std.EntryAllocator* allocator, std.EntryPointer** _Ptr, std.EntryPointer** _Args)
    {
        *_Ptr = *_Args;
        // Pointer-only copy of the entry slot.
        return;
    }

    internal static unsafe std.sd* PassSessionPointer(std.sd* _Val)
    {
        return _Val;
    }

    internal static unsafe std.EntryHandle** PassEntryHandleRef(std.EntryHandle** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyEntryHandleRef(std.EntryHandleAllocator* allocator, std.EntryHandle** _Ptr, std.EntryHandle** _Args)
    {
        *_Ptr = *_Args;
        // Pointer-only copy; the 56-byte handle it refers to is not duplicated.
        return;
    }

    internal static unsafe void ExchangeSByteAllocators(std.SByteAllocator* _Left, std.SByteAllocator* _Right)
    {
        return;
    }

    internal static ulong ScaleCountBy2(ulong _Count)
    {
        ulong _Ans = _Count * 2UL;
        // 9223372036854775807 is 2^63 - 1, so the largest doubled result is 18446744073709551614.
        // For example 7 gives 14, while 2^63 returns ulong.MaxValue.
        if (_Count <= 9223372036854775807UL)
        {
            return _Ans;
        }
        else
        {
            return 18446744073709551615;
        }
    }

    internal static unsafe void SwapSBytes(sbyte* _Left, sbyte* _Right)
    {
        // Single-byte swap; for example -1 and 3 become 3 and -1.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static ulong ScaleCountBy64(ulong _Count)
    {
        ulong _Ans = _Count * 64UL;
        // 288230376151711743 is 2^58 - 1, the largest count whose 64-fold product fits in 64 bits;
        // for example 10 gives 640.
        if (_Count <= 288230376151711743UL)
        {
            return _Ans;
        }
        else
        {
            return 18446744073709551615;
        }
    }

    internal static unsafe std.NodePointer** PassNodePointerRef(std.NodePointer** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyNodePointerRef(std.NodeAllocator* allocator, std.NodePointer** _Ptr, std.NodePointer** _Args)
    {
        *_Ptr = *_Args;
        // Copies the node pointer only; the 72-byte node itself stays where it is.
        return;
    }

    internal static unsafe std.NodeHandle** PassNodeHandleRef(std.NodeHandle** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyNodeHandleRef(std.NodeHandleAllocator* allocator, std.NodeHandle** _Ptr, std.NodeHandle** _Args)
    {
        *_Ptr = *_Args;
        // Copies the handle pointer only; the 32-byte handle is not duplicated.
        return;
    }

    internal static ulong ScaleCountBy56(ulong _Count)
    {
        ulong _Ans = _Count * 56UL;
        // 329406144173384850 is ulong.MaxValue divided by 56 and rounded down. Times 56 it gives
        // 18446744073709551600, the last product that fits.
        if (_Count <= 329406144173384850UL)
        {
            return _Ans;
        }
        else
        {
            return 18446744073709551615;
        }
    }

    internal static ulong ScaleCountBy72(ulong _Count)
    {
        ulong _Ans = _Count * 72UL;
        // 256204778801521550 is ulong.MaxValue divided by 72 and rounded down. For example a count
        // of 4 gives 288, and any count above the bound yields ulong.MaxValue.
        if (_Count <= 256204778801521550UL)
        {
            return _Ans;
        }
        else
        {
            return 18446744073709551615;
        }
    }

    /// <summary>
    /// Copy-assigns through CopyAssignSettingsRecord with both sides viewed as NativeRecord39, so NativeColorList must
    /// share that record's layout. Returns target so assignments can chain.
    /// </summary>
    internal static unsafe GARTARO.ModelCore.NativeColorList* CopyAssignToneCurve(GARTARO.ModelCore.NativeColorList* target, GARTARO.ModelCore.NativeColorList* source)
    {
        CopyAssignSettingsRecord((std.NativeRecord39*)target, (std.NativeRecord39*)source);
        return target;
    }

    /// <summary>
    /// Sharpening goes through MoveRecord rather than CopyAssignSettingsRecord, unlike the neighbouring settings types. Keep
    /// that pairing when editing these methods.
    /// </summary>
    internal static unsafe GARTARO.ModelCore.Sharpening* CopyAssignSharpening(GARTARO.ModelCore.Sharpening* target, GARTARO.ModelCore.Sharpening* source)
    {
        MoveRecord((std.NativeRecord39*)target, (std.NativeRecord39*)source);
        return target;
    }

    internal static unsafe GARTARO.ModelCore.Vignetting* CopyAssignVignetting(GARTARO.ModelCore.Vignetting* target, GARTARO.ModelCore.Vignetting* source)
    {
        // Same NativeRecord39 reinterpretation as CopyAssignToneCurve, so Vignetting must share
        // that layout for the copy to land on the right fields.
        CopyAssignSettingsRecord((std.NativeRecord39*)target, (std.NativeRecord39*)source);
        return target;
    }

    internal static unsafe GARTARO.ModelCore.CropSettings* CopyAssignCropSettings(GARTARO.ModelCore.CropSettings* target, GARTARO.ModelCore.CropSettings* source)
    {
        // CropSettings is likewise copied as a NativeRecord39 through CopyAssignSettingsRecord.
        CopyAssignSettingsRecord((std.NativeRecord39*)target, (std.NativeRecord39*)source);
        return target;
    }

    internal static unsafe GARTARO.ModelCore.NativeElementChannel* CopyAssignClaritySettings(GARTARO.ModelCore.NativeElementChannel* target, GARTARO.ModelCore.NativeElementChannel* source)
    {
        // Copied through CopyAssignSettingsRecord like the other settings records, not through
        // MoveRecord as Sharpening is.
        CopyAssignSettingsRecord((std.NativeRecord39*)target, (std.NativeRecord39*)source);
        return target;
    }

    internal static unsafe GARTARO.ModelCore.CoreEk* CopyAssignExposureSettings(GARTARO.ModelCore.CoreEk* target, GARTARO.ModelCore.CoreEk* source)
    {
        // Same record copy path; target is returned so the assignment can chain.
        CopyAssignSettingsRecord((std.NativeRecord39*)target, (std.NativeRecord39*)source);
        return target;
    }

    /// <summary>
    /// LayerSettings is copied as a LayerMap via CopyLayerMap, the same routine CopyAssignKeyAccessor uses.
    /// </summary>
    internal static unsafe GARTARO.ModelCore.LayerSettings* CopyAssignLayerSettings(GARTARO.ModelCore.LayerSettings* target, GARTARO.ModelCore.LayerSettings* source)
    {
        CopyLayerMap((std.LayerMap*)target, (std.LayerMap*)source);
        return target;
    }

    internal static unsafe void ReleaseStringIconPair(GARTARO.Universal.StringIconPair* pair)
    {
        // Only the pointer's static type changes before the ngt call; the pair's memory is passed
        // as it is.
        ngt((GARTARO.Universal.km*)pair);
        return;
    }

    internal static unsafe std.IteratorPointer* ReturnFgEndPointer(std.FgIterator* iterator)
    {
        // Reads the node address stored as the iterator's first word and returns the address 28
        // bytes into that node; a node at 0x1000, for example, gives 0x101C. Nothing is read at
        // the result, so the iterator's first word must hold a valid node address.
        return (std.IteratorPointer*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe void ReleaseObjectBlockCounted(std.ObjectAllocator* allocator, std.ObjectPointer* _Ptr, ulong _Count)
    {
        // The byte size is _Count times the 64-byte element, so 3 elements free 192 bytes. This
        // has to equal the size the block was allocated with.
        delete((void*)_Ptr, _Count * 64UL);
        return;
    }

    internal static unsafe std.ObjectIterator* ReturnObjectIterator(std.LayerMap* map, std.ObjectIterator* result)
    {
        // Returns result as passed; nothing is written into it, so the caller's iterator keeps
        // whatever it already held.
        return result;
    }

    internal static unsafe std.FgIterator* CopyFgIterator(std.LayerMap* map, std.FgIterator* result)
    {
        *(void**)result = *(void**)map;
        // The iterator takes the map's first word, so it starts at whatever node pointer the map
        // stores there.
        return result;
    }

    internal static unsafe std.KeyAccessor* CopyAssignKeyAccessor(std.KeyAccessor* target, std.KeyAccessor* source)
    {
        // Uses CopyLayerMap, as CopyAssignLayerSettings does, so KeyAccessor is copied with the
        // LayerMap layout.
        CopyLayerMap((std.LayerMap*)target, (std.LayerMap*)source);
        return target;
    }

    internal static unsafe std.HandlePointer* ReturnFhEndPointer(std.FhIterator* iterator)
    {
        // Same node-plus-28 address computation as ReturnFgEndPointer, typed as a HandlePointer.
        return (std.HandlePointer*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe void ReleaseAllocatorBlockCounted(std.AllocatorA* allocator, std.AllocatorPointer* _Ptr, ulong _Count)
    {
        // Counted 64-byte release; 2 elements free 128 bytes.
        delete((void*)_Ptr, _Count * 64UL);
        return;
    }

    internal static unsafe std.ObjectStorage* CastNbToObjectStorage(std.NbHandle* handle)
    {
        // Reinterpretation only; the handle's address comes back unchanged under the storage type.
        return (std.ObjectStorage*)handle;
    }

    internal static unsafe void ReseatNbPointer(std.NbHandle* handle)
    {
        *(void**)handle = npo(handle);
        // The handle's first word is replaced by npo's result. npo receives the handle while the
        // old value is still in place, because the store happens after the call returns.
        return;
    }

    internal static unsafe std.FhIterator* CopyFhIterator(std.FiMap* map, std.FhIterator* result)
    {
        *(void**)result = *(void**)map;
        // Copies the map's first word into the iterator; this is the FiMap counterpart of
        // CopyFgIterator.
        return result;
    }

    internal static unsafe std.NodeValueRef* ReturnFjEndPointer(std.FjIterator* iterator)
    {
        // Node-plus-28 address as in ReturnFgEndPointer, typed as NodeValueRef.
        return (std.NodeValueRef*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe void ReleaseListBlockCounted(std.AllocatorC* allocator, std.ListPointer* _Ptr, ulong _Count)
    {
        // Counted release using the 64-byte list element size; 4 elements free 256 bytes.
        delete((void*)_Ptr, _Count * 64UL);
        return;
    }

    internal static unsafe void ReseatNeHead(std.NeHead* head)
    {
        *(void**)head = nqc(head);
        // As with ReseatNbPointer, the head's first word is overwritten with what nqc returns for
        // that same head.
        return;
    }

    internal static unsafe std.FjIterator* CopyFjIterator(std.NativeGl* map, std.FjIterator* result)
    {
        *(void**)result = *(void**)map;
        // The iterator starts from the NativeGl map's first word, in the same way as
        // CopyFgIterator.
        return result;
    }

    internal static unsafe void ReleaseNodeBlockCounted(std.NodeAllocator* allocator, std.NodePointer* _Ptr, ulong _Count)
    {
        delete((void*)_Ptr, _Count * 72UL);
        // Counted release with the 72-byte node size; 5 nodes free 360 bytes.
        return;
    }

    internal static unsafe std.NkIterator* CastNlToNk2(std.NlIterator* iterator)
    {
        return (std.NkIterator*)iterator;
    }

    internal static unsafe void ReleaseNodeHandleBlockCounted(std.NodeHandleAllocator* allocator, std.NodeHandle* _Ptr, ulong _Count)
    {
        delete((void*)_Ptr, _Count * 32UL);
        // Count times 32 bytes; 4 handles free 128 bytes.
        return;
    }

    internal static unsafe void ReleaseEntryBlockCounted(std.EntryAllocator* allocator, std.EntryPointer* _Ptr, ulong _Count)
    {
        delete((void*)_Ptr, _Count * 64UL);
        // Counted 64-byte entry release; the size matches ReleaseEntryBlock times _Count.
        return;
    }

    internal static unsafe std.EntryIterator* ReturnEntryIterator(std.NativeObject* owner, std.EntryIterator* result)
    {
        // Returns result unchanged, with nothing stored in it.
        return result;
    }

    internal static unsafe void ReleaseEntryHandleBlockCounted(std.EntryHandleAllocator* allocator, std.EntryHandle* _Ptr, ulong _Count)
    {
        delete((void*)_Ptr, _Count * 56UL);
        // 56 bytes per entry handle; 2 handles free 112 bytes.
        return;
    }

    internal static unsafe std.BlockView* CastOaToBlockView(std.oa* block)
    {
        return (std.BlockView*)block;
    }

    internal static unsafe std.ObIterator* ReturnObIterator(std.FnIterator* owner, std.ObIterator* result)
    {
        // result is returned as given and its contents are left as they were.
        return result;
    }

    internal static unsafe GARTARO.ModelCore.Object* ObjectAtPosition(std.NativeRecord39* record, ulong _Pos)
    {
        // Returns element _Pos of an array of 32-byte objects whose base address is the record's
        // first word; _Pos 3, for example, gives base + 96. No bounds check is made, so _Pos must
        // lie inside the array.
        return (GARTARO.ModelCore.Object*)((byte*)*(void**)record + 32UL * _Pos);
    }

    internal static unsafe GARTARO.ModelCore.Object* ObjectAtIndex(std.NativeRecord39* record, ulong _Pos)
    {
        // Computes exactly what ObjectAtPosition does.
        return (GARTARO.ModelCore.Object*)((byte*)*(void**)record + 32UL * _Pos);
    }

    internal static unsafe std.CharAllocator* PassCharAllocator(std.CharAllocator* allocator)
    {
        return allocator;
    }

    internal static unsafe std.NodeValueRef* PassRecordRef(std.NodeValueRef* _Val)
    {
        return _Val;
    }

    internal static unsafe std.HandlePointer* PassHandleRef(std.HandlePointer* _Val)
    {
        return _Val;
    }

    internal static unsafe std.IteratorPointer* PassIteratorRef(std.IteratorPointer* _Val)
    {
        return _Val;
    }

    internal static unsafe sbyte* PassSByteValue(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe std.IteratorPointer* ReturnGhEndPointer(std.GhIterator* iterator)
    {
        // Node address from the iterator's first word plus 28 bytes, as in the other End helpers.
        return (std.IteratorPointer*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe std.ObjectView* CastMwToObjectView(std.MwIterator* iterator)
    {
        // Returns the iterator's own address as an ObjectView; CastMwToObjectIterator below
        // returns the same address under another type.
        return (std.ObjectView*)iterator;
    }

    internal static unsafe std.ObjectIterator* CastMwToObjectIterator(std.MwIterator* iterator)
    {
        return (std.ObjectIterator*)iterator;
    }

    /// <summary>
    /// Stores FindLayerMapNode's result directly as the iterator's only word. FindGhByLocalAdjLayerKey uses the
    /// same lookup.
    /// </summary>
    internal static unsafe std.FgIterator* FindFgByLocalAdjLayerKey(std.LayerMap* map, std.FgIterator* result, GARTARO.ModelCore.LocalAdjLayerKey* key)
    {
        *(void**)result = FindLayerMapNode(map, key);
        return result;
    }

    internal static unsafe std.GhIterator* FindGhByLocalAdjLayerKey(std.LayerMap* map, std.GhIterator* result, GARTARO.ModelCore.LocalAdjLayerKey* key)
    {
        *(void**)result = FindLayerMapNode(map, key);
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LessLocalAdjLayerKeys(std.ObjectIterator* comparer, GARTARO.ModelCore.LocalAdjLayerKey* left, GARTARO.ModelCore.LocalAdjLayerKey* right)
    {
        // Only each key's leading 32-bit int decides the order, compared as a signed value, so -2
        // sorts before 1. Keys with equal leading ints are not less in either direction and count
        // as equivalent.
        if (*(int*)left < *(int*)right)
        {
            return true;
        }

        return false;
    }

    internal static unsafe std.ObjectStorage* CastOyToObjectStorage(std.oy* storage)
    {
        return (std.ObjectStorage*)storage;
    }

    internal static unsafe std.HandlePointer* ReturnGfEndPointer(std.GfIterator* iterator)
    {
        // Gf iterators use the same 28-byte offset into the node as the Fh iterators.
        return (std.HandlePointer*)((byte*)*(void**)iterator + 28L);
    }

    /// <summary>
    /// Stores FindFiMapNode's result as the iterator's first word. The Gf variant below performs the same
    /// lookup.
    /// </summary>
    internal static unsafe std.FhIterator* FindFhByAdjLayerKey(std.FiMap* map, std.FhIterator* result, GARTARO.ModelCore.AdjLayerKey* key)
    {
        *(void**)result = FindFiMapNode(map, key);
        return result;
    }

    internal static unsafe std.GfIterator* FindGfByAdjLayerKey(std.FiMap* map, std.GfIterator* result, GARTARO.ModelCore.AdjLayerKey* key)
    {
        *(void**)result = FindFiMapNode(map, key);
        return result;
    }

    internal static unsafe std.NodeValueRef* ReturnFjLastPointer(std.FjIterator* iterator)
    {
        // Gives exactly what ReturnFjEndPointer gives: the node at the iterator's first word plus
        // 28 bytes.
        return (std.NodeValueRef*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe std.NodeValueRef* ReturnGiEndPointer(std.GiIterator* iterator)
    {
        // Same offset rule for Gi iterators, typed as NodeValueRef.
        return (std.NodeValueRef*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe std.PointerList* CastNeToPointerList(std.NeHead* head)
    {
        return (std.PointerList*)head;
    }

    /// <summary>
    /// Stores FindGlNode's result as the iterator's first word. The Gi variant below performs the same
    /// lookup.
    /// </summary>
    internal static unsafe std.FjIterator* FindFjByVariantKey(std.NativeGl* map, std.FjIterator* result, GARTARO.ModelCore.VariantKey* key)
    {
        *(void**)result = FindGlNode(map, key);
        return result;
    }

    internal static unsafe std.GiIterator* FindGiByVariantKey(std.NativeGl* map, std.GiIterator* result, GARTARO.ModelCore.VariantKey* key)
    {
        *(void**)result = FindGlNode(map, key);
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LessVariantKeys(std.ListIterator* comparer, GARTARO.ModelCore.VariantKey* left, GARTARO.ModelCore.VariantKey* right)
    {
        // Same rule as LessLocalAdjLayerKeys: only the leading signed int of each VariantKey
        // decides the order.
        if (*(int*)left < *(int*)right)
        {
            return true;
        }

        return false;
    }

    internal static unsafe std.PjIterator* CastPiToPjIterator(std.PiIterator* iterator)
    {
        return (std.PjIterator*)iterator;
    }

    internal static unsafe std.NkIterator* CastPjToNk2(std.PjIterator* iterator)
    {
        return (std.NkIterator*)iterator;
    }

    internal static unsafe std.NodeAllocator* ReturnNodeAllocator(std.NodeAllocator* allocator, std.NodeAllocator* source)
    {
        // The result is always the first argument; source has no effect on it.
        return allocator;
    }

    internal static unsafe std.NodeAllocator* CastNlToNodeAllocator(std.NlIterator* iterator)
    {
        return (std.NodeAllocator*)iterator;
    }

    internal static unsafe std.EntryIterator* CastNxToEntryPointer(std.NxIterator* iterator)
    {
        return (std.EntryIterator*)iterator;
    }

    internal static unsafe std.BlockView* CastQdToBlockView(std.qd* block)
    {
        return (std.BlockView*)block;
    }

    internal static unsafe std.mu.BxtyMu* PassBxtyMuPointer(std.mu.BxtyMu* _Val)
    {
        return _Val;
    }

    internal static unsafe std.BlockPointer.BxtyMv* PassBxtyMvPointer(std.BlockPointer.BxtyMv* _Val)
    {
        return _Val;
    }

    internal static unsafe void ReleaseMnBlock(std.MnAllocator* owner, std.SByteAllocator* allocator)
    {
        return;
    }

    internal static unsafe std.NodeValueRef* PassRecordRefAlt(std.NodeValueRef* _Val)
    {
        return _Val;
    }

    internal static unsafe std.HandlePointer* PassHandleRefAlt(std.HandlePointer* _Val)
    {
        return _Val;
    }

    internal static unsafe std.IteratorPointer* PassIteratorRefAlt(std.IteratorPointer* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ObjectIterator* CastQxToObjectIterator(std.qx* iterator)
    {
        return (std.ObjectIterator*)iterator;
    }

    internal static unsafe std.ObjectView* CastQyToObjectView(std.qy* iterator)
    {
        return (std.ObjectView*)iterator;
    }

    internal static unsafe std.IteratorPointer* ReturnGhLastPointer(std.GhIterator* iterator)
    {
        // Same computation as ReturnGhEndPointer: the node address from the iterator's first word
        // plus 28.
        return (std.IteratorPointer*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe GARTARO.ModelCore.LocalAdjLayerKey* CastToLocalAdjLayerKey(std.LayerMap* map, std.IteratorPointer* _Val)
    {
        // The result depends only on _Val, which is returned under the key type; the map pointer
        // plays no part.
        return (GARTARO.ModelCore.LocalAdjLayerKey*)_Val;
    }

    internal static unsafe std.HandlePointer* ReturnGfLastPointer(std.GfIterator* iterator)
    {
        // Identical to ReturnGfEndPointer.
        return (std.HandlePointer*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe GARTARO.ModelCore.AdjLayerKey* CastToAdjLayerKey(std.FiMap* map, std.HandlePointer* _Val)
    {
        // Same kind of cast as CastToLocalAdjLayerKey, here producing an AdjLayerKey view of _Val.
        return (GARTARO.ModelCore.AdjLayerKey*)_Val;
    }

    internal static unsafe std.PointerList* CastPcToPointerList(std.PcIterator* iterator)
    {
        return (std.PointerList*)iterator;
    }

    internal static unsafe std.NodeValueRef* ReturnGiLastPointer(std.GiIterator* iterator)
    {
        // Identical to ReturnGiEndPointer.
        return (std.NodeValueRef*)((byte*)*(void**)iterator + 28L);
    }

    internal static unsafe GARTARO.ModelCore.VariantKey* CastToVariantKey(std.NativeGl* map, std.NodeValueRef* _Val)
    {
        // Returns _Val viewed as a VariantKey; no bytes move.
        return (GARTARO.ModelCore.VariantKey*)_Val;
    }

    internal static unsafe std.NodeAllocator* CastPjToNodeAllocator(std.PjIterator* iterator)
    {
        return (std.NodeAllocator*)iterator;
    }

    internal static unsafe std.EntryIterator* CastRfToEntryPointer(std.rf* iterator)
    {
        return (std.EntryIterator*)iterator;
    }

    /// <summary>
    /// Forwards to MoveObjectsTo with the record viewed as RawBuffer. The range and destination come first
    /// and the record last.
    /// </summary>
    internal static unsafe void MoveObjectRange2(std.NativeRecord39* record, GARTARO.ModelCore.Object* _First, GARTARO.ModelCore.Object* _Last, GARTARO.ModelCore.Object* _Dest)
    {
        MoveObjectsTo(_First, _Last, _Dest, (std.RawBuffer*)record);
        return;
    }

    internal static unsafe int ComputeModeFlags(std.ModeFlags* modeFlags, int _Mode)
    {
        // Starts at 0, so the first test can assign instead of OR.
        var _Flags = 0;
        // Mode bit 1 clear sets flag 4; mode 0, for example, ends as 4 | 2 = 6.
        if ((_Mode & 1) == 0)
        {
            _Flags = 4;
        }

        // Mode bit 2 clear adds flag 2, so mode 1 gives 2 and mode 3 gives 0.
        if ((_Mode & 2) == 0)
        {
            _Flags = _Flags | 2;
        }

        // Mode bit 8 passes through unchanged as flag 8.
        if ((_Mode & 8) != 0)
        {
            _Flags = _Flags | 8;
        }

        // Mode bit 4 maps to flag 16, so mode 12 yields 4 | 2 | 8 | 16 = 30. Mode bits other than
        // 1, 2, 4 and 8 do not affect the result.
        if ((_Mode & 4) != 0)
        {
            _Flags = _Flags | 16;
        }

        return _Flags;
    }

    internal static unsafe void ReseatMwPointer(std.MwIterator* iterator)
    {
        *(void**)iterator = npc(iterator);
        // The iterator's first word is replaced by what npc returns for the same iterator, read
        // before the store.
        return;
    }

    internal static unsafe void ReseatNxPointer(std.NxIterator* iterator)
    {
        *(void**)iterator = nre(iterator);
        // Same reseat pattern, using nre.
        return;
    }

    internal static unsafe void MoveObjectRangeTagged(std.NativeRecord39* record, GARTARO.ModelCore.Object* _First, GARTARO.ModelCore.Object* _Last, GARTARO.ModelCore.Object* _Dest, std.ObjectTag tag)
    {
        // Makes the same MoveObjectsTo call as MoveObjectRange2, so both overloads move objects
        // the same way.
        MoveObjectsTo(_First, _Last, _Dest, (std.RawBuffer*)record);
        return;
    }

    internal static unsafe type_info* GetAdjLayerKeyTypeInfo(GARTARO.ModelCore.AdjLayerKey key)
    {
        // Passes key to AdjLayerKeyTypeInfo and returns its result unchanged.
        return AdjLayerKeyTypeInfo(key);
    }

    internal static unsafe GARTARO.ModelCore.Object* ApplyColorCorrection(GARTARO.ModelCore.Object* target, GARTARO.ModelCore.ColorCorrection correction, void* context)
    {
        // correction is passed by value to puv, with target viewed as Object.ef; target is then
        // returned so calls can chain.
        puv((GARTARO.ModelCore.Object.ef*)target, correction);
        return target;
    }

    internal static unsafe std.GhIterator* InsertGhAtPosition(std.LayerMap* map, std.GhIterator* result, std.GhIterator _Where)
    {
        // The Gh position becomes an FgIterator through the conversion between the two iterator
        // types before njl is called.
        std.FgIterator _Keyval = _Where;
        // result is passed to njl and then returned, so the caller sees whatever njl stored there.
        njl(map, result, _Keyval);
        return result;
    }

    internal static unsafe void ExchangeObjectIteratorsAlt(std.ObjectIterator* _Left, std.ObjectIterator* _Right)
    {
        return;
    }

    internal static unsafe void SwapObjectPointerRefs(std.ObjectPointer** _Left, std.ObjectPointer** _Right)
    {
        // Same three-step pointer swap as SwapObjectPointers.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe std.GfIterator* InsertGfAtPosition(std.FiMap* map, std.GfIterator* result, std.GfIterator _Where)
    {
        // As in InsertGhAtPosition, the Gf position is converted to the Fh iterator type before
        // the njy call.
        std.FhIterator _Keyval = _Where;
        njy(map, result, _Keyval);
        return result;
    }

    internal static unsafe void ExchangeStorageRefsAlt(std.StorageRef* _Left, std.StorageRef* _Right)
    {
        return;
    }

    internal static unsafe void SwapAllocatorPointerRefs(std.AllocatorPointer** _Left, std.AllocatorPointer** _Right)
    {
        // Exchanges the two AllocatorPointer values through a temporary.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe void ExchangeListIteratorsAlt(std.ListIterator* _Left, std.ListIterator* _Right)
    {
        return;
    }

    internal static unsafe void SwapListPointerRefs(std.ListPointer** _Left, std.ListPointer** _Right)
    {
        // Exchanges the two ListPointer values; aliased arguments leave the slot unchanged.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe void ExchangeEntryIteratorsAlt(std.EntryIterator* _Left, std.EntryIterator* _Right)
    {
        return;
    }

    internal static unsafe void SwapEntryPointerRefs(std.EntryPointer** _Left, std.EntryPointer** _Right)
    {
        // Exchanges the two EntryPointer values through a temporary.
        var _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
        return;
    }

    internal static unsafe int* PassIntPointer(int* _Arg)
    {
        return _Arg;
    }

    internal static unsafe long* PassLongPointer(long* _Arg)
    {
        return _Arg;
    }

    internal static unsafe byte* PassBytePointer(byte* _Src)
    {
        return _Src;
    }

    internal static unsafe GARTARO.ModelCore.Object* PassObjectPointer(GARTARO.ModelCore.Object* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Folds HashUlong(v) into *hash. Because + binds tighter than ^, this computes (main + old*128 +
    /// (0x9E3779B97F4A7C13 + (old &gt;&gt; 5))) ^ old, all modulo 2^64. With old 0, the result is
    /// main + 0x9E3779B97F4A7C13, wrapping if it overflows.
    /// </summary>
    internal static unsafe void MixHashWithValue(ulong* hash, ulong* v)
    {
        // HashUlong's result is the main term of the mix and is computed before the stored hash is
        // read.
        ulong _Main_val = HashUlong(v);
        ulong _Old_hash;
        // The old hash is captured before the overwrite below and used three times. With old 1,
        // old >> 5 is 0, so the new value is (main + 128 + 0x9E3779B97F4A7C13) ^ 1.
        _Old_hash = *hash;
        *hash = unchecked(_Main_val + _Old_hash * 128UL + (0x9E3779B97F4A7C13UL + (_Old_hash >> 5)) ^ _Old_hash);
        return;
    }

    internal static unsafe GARTARO.ModelCore.Object* PassObjectRef(GARTARO.ModelCore.Object* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDaCleanup(GARTARO.ModelCore.Object.da* target, void* context)
    {
        // The argument order flips: context is cast and passed first, and target is passed second.
        okn((GARTARO.ModelCore.Object.da*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.NativeColorList* PassToneCurvePointer(GARTARO.ModelCore.NativeColorList* _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte* DereferenceCxIterator(std.cx* _Iter)
    {
        // Reads the pointer stored in the iterator's first word and returns it as sbyte*, so _Iter
        // must point at readable memory.
        return *(sbyte**)_Iter;
    }

    internal static unsafe byte* DereferenceCyIterator(std.cy* _Iter)
    {
        // Same first-word read as DereferenceCxIterator, typed as byte*.
        return *(byte**)_Iter;
    }

    internal static unsafe void DispatchDbCleanup(GARTARO.ModelCore.Object.db* target, void* context)
    {
        // context is passed first and target second, the same swapped order as DispatchDaCleanup.
        ola((GARTARO.ModelCore.Object.db*)context, target);
        return;
    }

    internal static unsafe void DispatchDcCleanup(GARTARO.ModelCore.Object.dc* target, void* context)
    {
        omx((GARTARO.ModelCore.Object.dc*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.Object.dc* CastToDc(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        // This is a plain pointer reinterpretation with no kind check, so the caller must already
        // know that baseObject is a dc.
        return (GARTARO.ModelCore.Object.dc*)p;
    }

    internal static unsafe std.sx* DereferenceSwHandle(std.sw* handle)
    {
        // Returns the pointer stored in the handle's first word.
        return *(std.sx**)handle;
    }

    internal static unsafe void DispatchDdCleanup(GARTARO.ModelCore.Object.dd* target, void* context)
    {
        // Passes context first and target second to onf.
        onf((GARTARO.ModelCore.Object.dd*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.Object.dd* CastToDd(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        return (GARTARO.ModelCore.Object.dd*)p;
    }

    internal static unsafe std.sz* DereferenceSyHandle(std.NativeRecord03* handle)
    {
        // Returns the first word of the record as an sz pointer.
        return *(std.sz**)handle;
    }

    internal static unsafe bool* PassBoolPointer(bool* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.UniqueId* PassUuidPointer(GARTARO.ModelCore.UniqueId* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDeCleanup(GARTARO.ModelCore.Object.de* target, void* context)
    {
        // Same swapped-argument dispatch, to onq.
        onq((GARTARO.ModelCore.Object.de*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.Sharpening* PassSharpeningPointer(GARTARO.ModelCore.Sharpening* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.VariantSideCarMap* CastToSideCarPointer(GARTARO.ModelCore.VariantSideCarTrackers* trackers)
    {
        // Only the pointer type changes; CastVariantTrackersToSideCar below performs the identical
        // cast.
        return (GARTARO.ModelCore.VariantSideCarMap*)trackers;
    }

    internal static unsafe GARTARO.ModelCore.VariantSideCarMap* CastVariantTrackersToSideCar(GARTARO.ModelCore.VariantSideCarTrackers* trackers)
    {
        return (GARTARO.ModelCore.VariantSideCarMap*)trackers;
    }

    internal static unsafe std.AllocatorA* PassAllocatorARef(std.AllocatorA* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.AllocatorC* PassAllocatorCRef(std.AllocatorC* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDfCleanup(GARTARO.ModelCore.Object.df* target, void* context)
    {
        // context goes first and target second in the call to ool.
        ool((GARTARO.ModelCore.Object.df*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.ChromAberOrigin* PassChromAberOrigin(GARTARO.ModelCore.ChromAberOrigin* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.RGB* PassRgbPointer(GARTARO.ModelCore.RGB* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDjCleanup(GARTARO.ModelCore.Object.ObjectKindDj* target, void* context)
    {
        // Same swapped order for opp.
        opp((GARTARO.ModelCore.Object.ObjectKindDj*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.Vignetting* PassVignettingPointer(GARTARO.ModelCore.Vignetting* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDkCleanup(GARTARO.ModelCore.Object.ObjectKindDk* target, void* context)
    {
        // Same swapped order for opx.
        opx((GARTARO.ModelCore.Object.ObjectKindDk*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.CropSettings* PassCropSettingsPointer(GARTARO.ModelCore.CropSettings* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDlCleanup(GARTARO.ModelCore.Object.dl* target, void* context)
    {
        // Same swapped order for oqf.
        oqf((GARTARO.ModelCore.Object.dl*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.NativeElementChannel* PassClaritySettingsPointer(GARTARO.ModelCore.NativeElementChannel* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDmCleanup(GARTARO.ModelCore.Object.dm* target, void* context)
    {
        // Same swapped order for oqm.
        oqm((GARTARO.ModelCore.Object.dm*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.Point* PassPointPointer(GARTARO.ModelCore.Point* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DispatchDnCleanup(GARTARO.ModelCore.Object.ObjectKindDn* target, void* context)
    {
        // Same swapped order for oqt.
        oqt((GARTARO.ModelCore.Object.ObjectKindDn*)context, target);
        return;
    }

    internal static unsafe GARTARO.ModelCore.Size* PassSizePointer(GARTARO.ModelCore.Size* _Arg)
    {
        return _Arg;
    }

    internal static unsafe float* PassFloatPointer(float* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.UsmMethod* PassUsmMethodPointer(GARTARO.ModelCore.UsmMethod* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.ds* CastToDs(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        // As with CastToDc, the cast does not check the object's kind.
        return (GARTARO.ModelCore.Object.ds*)p;
    }

    internal static unsafe GARTARO.ModelCore.ProcessingEngine* PassProcessingEnginePointer(GARTARO.ModelCore.ProcessingEngine* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.dt* CastToDt(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        return (GARTARO.ModelCore.Object.dt*)p;
    }

    internal static unsafe GARTARO.ModelCore.VignettingShape* PassVignettingShapePointer(GARTARO.ModelCore.VignettingShape* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.du* CastToDu(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        // Reinterpretation only; the address comes back unchanged.
        return (GARTARO.ModelCore.Object.du*)p;
    }

    internal static unsafe GARTARO.ModelCore.VignettingCenter* PassVignettingCenterPointer(GARTARO.ModelCore.VignettingCenter* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.dv* CastToDv(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        return (GARTARO.ModelCore.Object.dv*)p;
    }

    internal static unsafe GARTARO.ModelCore.TechnicalProcessingMethod* PassTechnicalProcessingPointer(GARTARO.ModelCore.TechnicalProcessingMethod* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.dw* CastToDw(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        return (GARTARO.ModelCore.Object.dw*)p;
    }

    internal static unsafe GARTARO.ModelCore.FilmGrainType* PassFilmGrainTypePointer(GARTARO.ModelCore.FilmGrainType* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.dx* CastToDx(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        // No runtime check is made on this cast either.
        return (GARTARO.ModelCore.Object.dx*)p;
    }

    internal static unsafe GARTARO.ModelCore.CropType* PassCropTypePointer(GARTARO.ModelCore.CropType* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.dy* CastToDy(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        return (GARTARO.ModelCore.Object.dy*)p;
    }

    internal static unsafe GARTARO.ModelCore.ClarityMethod* PassClarityMethodPointer(GARTARO.ModelCore.ClarityMethod* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.dz* CastToDz(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        return (GARTARO.ModelCore.Object.dz*)p;
    }

    internal static unsafe GARTARO.ModelCore.CanvasFlip* PassCanvasFlipPointer(GARTARO.ModelCore.CanvasFlip* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GARTARO.ModelCore.Object.ea* CastToEa(GARTARO.ModelCore.Object.ObjectBase* baseObject)
    {
        var p = baseObject;
        return (GARTARO.ModelCore.Object.ea*)p;
    }

    internal static unsafe GARTARO.ModelCore.CanvasClip* PassCanvasClipPointer(GARTARO.ModelCore.CanvasClip* _Arg)
    {
        // Returns the CanvasClip pointer untouched, null included.
        return _Arg;
    }
}
