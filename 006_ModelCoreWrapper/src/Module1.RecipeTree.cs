/*
 * Node, iterator, key and holder helpers for a native ordered tree keyed by RecipeKey, plus enum
 * conversions between the core model and the wrapper and small object casts and assignments. Every
 * iterator type here is one 64-bit node pointer, so copying, zeroing or comparing an iterator only
 * moves or compares that pointer, and a node's value is reached at node address + 28. Nodes are 64
 * bytes each, and every allocation and free here sizes blocks as count × 64, so the allocate and
 * free helpers must agree on that size. Keys order by their first 32-bit integer. The lookup,
 * insert and buffer-assignment paths only forward to routines that do the tree work.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ModelCoreWrapper;
using GARTARO.ModelCore;
using std;
using static GARTARO.ModelCore.Object;
using ModelCore = GARTARO.ModelCore;
using ScalingUnit = ModelCoreWrapper.ScalingUnit;

#pragma warning disable 1591, 1574

static unsafe partial class Module1
{
	/// <summary>
	/// Frees one tree node as a 64-byte block, the same size AllocateNodeArray uses per node; the
	/// allocator argument is not used.
	/// </summary>
	static void FreeSingleNode(NodeAllocator* _Al, TreeNode* _Ptr) =>
		FreeSized(_Ptr, 64ul);

	/// <summary>
	/// Identity helper: returns the pointer it gets, so callers can pass a node base through
	/// unchanged.
	/// </summary>
	static TreeNodeBase* PassThroughAsr(TreeNodeBase* _Val) =>
		_Val;

	static TreeValue* PassThroughAsw(TreeValue* _Val) =>
		_Val;

	/// <summary>
	/// Assignment for CoreUnit: the unit is handled as a NativeRecord39 and copied field by field
	/// by AssignRecord39, and self is returned so assignments can be chained.
	/// </summary>
	[SpecialName]
	static ModelCore.CoreUnit* AssignCu2(ModelCore.CoreUnit* self, ModelCore.CoreUnit* other)
	{
		AssignRecord39((NativeRecord39*)self, (NativeRecord39*)other);
		return self;
	}

	/// <summary>
	/// Two const iterators differ when their stored node pointers differ; nothing past the first 8
	/// bytes is compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	static bool AreAsvDifferent(TreeConstIterator* self, TreeConstIterator* _Right) =>
		*(long*)self != *(long*)_Right;

	/// <summary>
	/// Gives the value held in the iterator's current node by adding 28 bytes to the node pointer,
	/// e.g. a node at 0x1000 gives its value at 0x101C. A zeroed iterator gives 28, not null, so
	/// callers must not dereference an end or reset iterator.
	/// </summary>
	static TreeValue* OffsetAsvPointer(TreeConstIterator* self) =>
		(TreeValue*)(*(long*)self + 28L);

	static TreeValue* OffsetArvPointer(TreeIterator* self) =>
		(TreeValue*)(*(long*)self + 28L);

	/// <summary>
	/// Frees _Count nodes as one block of _Count × 64 bytes, matching the size AllocateNodeArray
	/// requested; passing a different count than at allocation gives the wrong size.
	/// </summary>
	static void FreeNodeArray(NodeAllocator* allocator, TreeNode* _Ptr, ulong _Count) =>
		FreeSized(_Ptr, _Count * 64ul);

	/// <summary>
	/// Ignores the buffer and returns the comparer pointer the caller supplied.
	/// </summary>
	static KeyComparer* ReturnAsx(NativeBuffer* self, KeyComparer* result) {
		return result;
	}

	/// <summary>
	/// Makes a const iterator from the buffer by copying its first 8 bytes, the node pointer stored
	/// at the buffer's start, into result.
	/// </summary>
	static TreeConstIterator* CopyArwToAsv(NativeBuffer* self, TreeConstIterator* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

	/// <summary>
	/// Equality is the inverse of AreAsvDifferent: equal exactly when both iterators hold the same
	/// node pointer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	static bool AreAsvEqual(TreeConstIterator* self, TreeConstIterator* _Right) =>
		*(long*)self == *(long*)_Right;

	/// <summary>
	/// Same 28-byte value offset as OffsetAsvPointer, applied to a mutable iterator.
	/// </summary>
	static TreeValue* OffsetArxPointer(TreeMutableIterator* self) =>
		(TreeValue*)(*(long*)self + 28L);

	/// <summary>
	/// A value holder is reinterpreted as a node base in place; no data moves.
	/// </summary>
	static TreeNodeBase* CastAsoToAsr2(TreeValueHolder* self) =>
		(TreeNodeBase*)self;

	static KeyComparer* CastAsoToAsx(TreeValueHolder* self) =>
		(KeyComparer*)self;

	static TreeValue* PassThroughAswValue(TreeValue* _Val) =>
		_Val;

	static KeyComparer* CastAstToAsx(ComparerPair* self) =>
		(KeyComparer*)self;

	static TreeNodeBase* CastAsuToAsr2(AllocatorPair* self) =>
		(TreeNodeBase*)self;

	static TreeValue* OffsetArxNode(TreeMutableIterator* self) =>
		(TreeValue*)(*(long*)self + 28L);

	/// <summary>
	/// Stores the address returned by BuyHeadNode in the holder's first 8 bytes, which is where the
	/// iterator copies above read the node pointer from.
	/// </summary>
	static void AssignAsoHead(TreeValueHolder* self)
	{
		*(long*)self = (long)BuyHeadNode(self);
	}

	/// <summary>
	/// Allocates room for _Count 64-byte nodes and picks the allocator by size.
	/// </summary>
	static TreeNode* AllocateNodeArray(NodeAllocator* self, ulong _Count)
	{
		// The multiplication may wrap; the next check catches the counts for which it would.
		var num = _Count * 64ul;
		void* result;
		// 288230376151711743 is ulong.MaxValue / 64, the largest count whose byte size still fits
		// in a ulong (288230376151711743 × 64 = 18446744073709551552); one more would wrap.
		if (288230376151711743ul < _Count) {
			// On overflow the request becomes ulong.MaxValue bytes instead of the wrapped,
			// too-small product, so the allocation fails rather than returning a short block.
			num = ulong.MaxValue;
			result = AllocateAligned(num);
		}
		else if (num >= 4096ul)
		{
			// Requests of 4096 bytes or more, i.e. 64 nodes or more, go to AllocateAligned.
			result = AllocateAligned(num);
		}
		else
		{
			// Smaller requests use @new; a count of zero allocates nothing and returns null. For
			// example 3 nodes ask @new for 192 bytes.
			result = num != 0ul ? @new(num) : null;
		}
		return (TreeNode*)result;
	}

	/// <summary>
	/// Same count × 64 sizing as FreeNodeArray; the two exist side by side and give identical
	/// results.
	/// </summary>
	static void FreeNodeBlock(NodeAllocator* self, TreeNode* _Ptr, ulong _Count) =>
		FreeSized(_Ptr, _Count * 64ul);

	/// <summary>
	/// Copies the dictionary's leading node pointer into result to form a mutable tree iterator.
	/// </summary>
	static TreeIterator* CopyAruToArv(NativeDictionary* self, TreeIterator* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

	static NodeAllocator* PassThroughAsq(NodeAllocator* _Arg) =>
		_Arg;

	static TreeNode** PassThroughAssPointer(TreeNode** _Val) =>
		_Val;

	/// <summary>
	/// Nothing is released for a single node slot here; the node memory is freed by the Free
	/// helpers.
	/// </summary>
	static void DiscardNodeSlot(NodeAllocator* allocator, TreeNode** _Ptr)
	{ }

	/// <summary>
	/// Forwards to LookupKey, which fills result from _Keyval, and returns the same result pointer
	/// for chaining.
	/// </summary>
	static LookupResult* ConstructAszFromKey(RecipeTree* self, LookupResult* result, RecipeKey* _Keyval)
	{
		LookupKey(self, result, _Keyval);
		return result;
	}

	/// <summary>
	/// Copies one node pointer from source into *_Ptr; the pointed-to node is shared, not
	/// duplicated.
	/// </summary>
	static void CopyNodeSlot(NodeAllocator* allocator, TreeNode** _Ptr, TreeNode** source) =>
		*_Ptr = *source;

	/// <summary>
	/// Move form of AssignCu2: MoveAssignRecord39 does the work on the NativeRecord39 view and self
	/// is returned.
	/// </summary>
	static ModelCore.CoreUnit* MoveAssignCu(ModelCore.CoreUnit* self, ModelCore.CoreUnit* other)
	{
		MoveAssignRecord39((NativeRecord39*)self, (NativeRecord39*)other);
		return self;
	}

	/// <summary>
	/// Same copy as CopyArwToAsv, giving a mutable TreeIterator instead of a const one.
	/// </summary>
	static TreeIterator* CopyArwHandle(NativeBuffer* self, TreeIterator* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

	static KeyComparer* PassThroughAsx(KeyComparer* _Arg) =>
		_Arg;

	static TreeNode** PassThroughAssSlot(TreeNode** _Arg) =>
		_Arg;

	static TreeNodeBase* PassThroughAsr2(TreeNodeBase* _Val) =>
		_Val;

	static TreeValue* OffsetArvPayload(TreeIterator* self) =>
		(TreeValue*)(*(long*)self + 28L);

	static NodeAllocator* PassThroughNodeAllocator(NodeAllocator* self) =>
		self;

	static KeyComparer* CastAsoToAsxView(TreeValueHolder* self) =>
		(KeyComparer*)self;

	/// <summary>
	/// The iterator holds whatever node FindNodeByKey returns for _Keyval; the result is the only
	/// thing written.
	/// </summary>
	static TreeMutableIterator* BuildArxFromKey(NativeBuffer* self, TreeMutableIterator* result, RecipeKey* _Keyval)
	{
		*(long*)result = (long)FindNodeByKey(self, _Keyval);
		return result;
	}

	/// <summary>
	/// Ordering rule for the tree: keys compare by their first int only, so two keys with equal
	/// first ints are equivalent for lookup. For example 3 &lt; 7 is true, while 5 and 5 compare
	/// equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	static bool IsKeyLess(KeyComparer* self, RecipeKey* _Left, RecipeKey* _Right) =>
		*(int*)_Left < *(int*)_Right;

	static TreeValue* PassThroughAswHandle(TreeValue* _Val) =>
		_Val;

	static KeyComparer* CastAstToAsxView(ComparerPair* self) =>
		(KeyComparer*)self;

	/// <summary>
	/// A node value begins with its key, so the value pointer is reused as the key pointer without
	/// an offset.
	/// </summary>
	static RecipeKey* CastToRecipeKey(NativeBuffer* self, TreeValue* _Val) =>
		(RecipeKey*)_Val;

	/// <summary>
	/// Same search as BuildArxFromKey, storing the found node into a TreeIterator.
	/// </summary>
	static TreeIterator* BuildArvFromKey(NativeBuffer* self, TreeIterator* result, RecipeKey* _Keyval)
	{
		*(long*)result = (long)FindNodeByKey(self, _Keyval);
		return result;
	}

	/// <summary>
	/// Repacks the mutable iterator as a TreeIterator, which has the same 8-byte layout, before
	/// handing it to StoreAtIterator.
	/// </summary>
	static TreeMutableIterator* StoreArxValue(NativeBuffer* self, TreeMutableIterator* result, TreeMutableIterator _Where)
	{
		// Reinterpreting the address of the by-value copy keeps the caller's iterator untouched.
		var position = *(TreeIterator*)&_Where;
		StoreAtIterator(self, result, position);
		return result;
	}

	/// <summary>
	/// Forwards to InitLookupFromKey and returns the result pointer, like ConstructAszFromKey.
	/// </summary>
	static LookupResult* InitAszFromKey(RecipeTree* self, LookupResult* result, RecipeKey* _Keyval)
	{
		InitLookupFromKey(self, result, _Keyval);
		return result;
	}

	static ModelCore.ScalingParameter1* PassThroughScaling1(ModelCore.ScalingParameter1* _Arg) =>
		_Arg;

	/// <summary>
	/// Sets the object's first scaling parameter through AssignScalingTarget1 on its
	/// ScalingTarget1Object view; the third argument is not read.
	/// </summary>
	static Object* SetObjectScaling1(Object* self, ModelCore.ScalingParameter1 value, void* unused)
	{
		AssignScalingTarget1((Object.ScalingTarget1Object*)self, value);
		return self;
	}

	static ModelCore.ScalingParameter2* PassThroughScaling2(ModelCore.ScalingParameter2* _Arg) =>
		_Arg;

	/// <summary>
	/// Second-parameter counterpart of SetObjectScaling1, going through AssignScalingTarget2.
	/// </summary>
	static Object* SetObjectScaling2(Object* self, ModelCore.ScalingParameter2 value, void* unused)
	{
		AssignScalingTarget2((Object.ScalingTarget2Object*)self, value);
		return self;
	}

	static ModelCore.DestinationRootFolder* PassThroughDestinationRoot(ModelCore.DestinationRootFolder* _Arg) =>
		_Arg;

	static ModelCore.FileFormat* PassThroughFileFormat(ModelCore.FileFormat* _Arg) =>
		_Arg;

	static ModelCore.MetadataIncludeKeywordsMode* PassThroughKeywordsMode(ModelCore.MetadataIncludeKeywordsMode* _Arg) =>
		_Arg;

	static ModelCore.ProcessQuality* PassThroughProcessQuality(ModelCore.ProcessQuality* _Arg) =>
		_Arg;

	static ModelCore.ResolutionUnit* PassThroughResolutionUnit(ModelCore.ResolutionUnit* _Arg) =>
		_Arg;

	static ModelCore.ScalingMethod* PassThroughScalingMethod(ModelCore.ScalingMethod* _Arg) =>
		_Arg;

	static ModelCore.SharpeningOutputControl* PassThroughSharpenControl(ModelCore.SharpeningOutputControl* _Arg) =>
		_Arg;

	static ModelCore.SharpeningOutputMethod* PassThroughSharpenMethod(ModelCore.SharpeningOutputMethod* _Arg) =>
		_Arg;

	static ModelCore.TiffCompressionMethod* PassThroughTiffCompression(ModelCore.TiffCompressionMethod* _Arg) =>
		_Arg;

	static ModelCore.WatermarkType* PassThroughWatermarkType(ModelCore.WatermarkType* _Arg) =>
		_Arg;

	static ModelCore.SharpeningOutputViewingDistanceUnit* PassThroughViewingDistanceUnit(ModelCore.SharpeningOutputViewingDistanceUnit* _Arg) =>
		_Arg;

	static ModelCore.CropExportMethod* PassThroughCropExport(ModelCore.CropExportMethod* _Arg) =>
		_Arg;

	/// <summary>
	/// Creates a node holding a copy of the value at _Val by calling BuyNode on the buffer viewed
	/// as a value holder; both tag arguments only select this overload.
	/// </summary>
	static TreeNode* BuildAssFromHandle(NativeBuffer* self, TreeValue* _Val, NativeBuffer._Copy_tag copyTag, DispatchTag tag) =>
		BuyNode((TreeValueHolder*)self, _Val);

	static RecipeKey* PassThroughRecipeKey(RecipeKey* _Arg) =>
		_Arg;

	/// <summary>
	/// The record's first 8 bytes are set to the key pointer; ReadKeyFromAtb reads the same slot
	/// back.
	/// </summary>
	static NativeRecord30* StoreKeyIntoAtb(NativeRecord30* self, RecipeKey* key)
	{
		*(RecipeKey**)self = key;
		return self;
	}

	static RecipeKey* PassThroughKeyHandle(RecipeKey* _Arg) =>
		_Arg;

	static TreeValue* PassThroughAswView(TreeValue* _Val) =>
		_Val;

	static RecipeKey* CastAswToRecipeKey(TreeValue* _Val) =>
		(RecipeKey*)_Val;

	/// <summary>
	/// Same first-int ordering as IsKeyLess, reached through the buffer instead of a comparer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	static bool IsKeyLessThan(NativeBuffer* self, RecipeKey* _Left, RecipeKey* _Right) =>
		*(int*)_Left < *(int*)_Right;

	/// <summary>
	/// Arguments are applied in reverse: other is the target and self the source, so self's content
	/// is written into other.
	/// </summary>
	static void ForwardAskAssign(Object.ScalingTarget1Object* self, void* other) =>
		AssignScalingTarget1((Object.ScalingTarget1Object*)other, self);

	static Object.ScalingTarget1Object* CastToObjectAsk(ObjectBase* objectBase) =>
		(Object.ScalingTarget1Object*)objectBase;

	static NativeRecord14Target* ReadAtdTarget(NativeRecord14* self) =>
		*(NativeRecord14Target**)self;

	/// <summary>
	/// Mirrors ForwardAskAssign for the second scaling target: self's content is written into
	/// other.
	/// </summary>
	static void ForwardAslAssign(Object.ScalingTarget2Object* self, void* other) =>
		AssignScalingTarget2((Object.ScalingTarget2Object*)other, self);

	static Object.ScalingTarget2Object* CastToObjectAsl(ObjectBase* objectBase) =>
		(Object.ScalingTarget2Object*)objectBase;

	static NativeRecord15Target* ReadAtfTarget(NativeRecord15* self) =>
		*(NativeRecord15Target**)self;

	/// <summary>
	/// Same reversed direction for correction objects: AssignCorrectionObject copies self into
	/// other.
	/// </summary>
	static void ForwardAsmAssign(Object.CorrectionObject* self, void* other) =>
		AssignCorrectionObject((Object.CorrectionObject*)other, self);

	static Object.CorrectionObject* CastToObjectAsm(ObjectBase* objectBase) =>
		(Object.CorrectionObject*)objectBase;

	static NativeRecord06Target* ReadAthTarget(NativeRecord06* self) =>
		*(NativeRecord06Target**)self;

	/// <summary>
	/// The cast helpers below reinterpret an ObjectBase pointer as a specific releasable object
	/// type; no type check is made, so the caller must know the object's real type.
	/// </summary>
	static Object.ReleasableObjectArz* CastToObjectArz(ObjectBase* objectBase) =>
		(Object.ReleasableObjectArz*)objectBase;

	static Object.ReleasableObjectAsa* CastToObjectAsa(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsa*)objectBase;

	static Object.ReleasableObjectAry* CastToObjectAry(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAry*)objectBase;

	static Object.ReleasableObjectAsb* CastToObjectAsb(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsb*)objectBase;

	static Object.ReleasableObjectAsc* CastToObjectAsc(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsc*)objectBase;

	static Object.ReleasableObjectAsd* CastToObjectAsd(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsd*)objectBase;

	static Object.ReleasableObjectAsf* CastToObjectAsf(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsf*)objectBase;

	static Object.ReleasableObjectAse* CastToObjectAse(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAse*)objectBase;

	static Object.ReleasableObjectAsg* CastToObjectAsg(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsg*)objectBase;

	static Object.ReleasableObjectAsh* CastToObjectAsh(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsh*)objectBase;

	static Object.ReleasableObjectAsi* CastToObjectAsi(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsi*)objectBase;

	static Object.ReleasableObjectAsj* CastToObjectAsj(ObjectBase* objectBase) =>
		(Object.ReleasableObjectAsj*)objectBase;

	/// <summary>
	/// Same one-slot store as StoreKeyIntoAtb.
	/// </summary>
	static NativeRecord30* AssignAtbKey(NativeRecord30* self, RecipeKey* _This_arg)
	{
		*(RecipeKey**)self = _This_arg;
		return self;
	}

	static NativeRecord30* PassThroughAtb(NativeRecord30* _Arg) =>
		_Arg;

	static TreeMutableIterator* PassThroughArx(TreeMutableIterator* _Arg) =>
		_Arg;

	static TreeMutableIterator* PassThroughArxHandle(TreeMutableIterator* _Arg) =>
		_Arg;

	/// <summary>
	/// Each releasable object type below is released through the common DisposeObjectBase on its
	/// base view.
	/// </summary>
	static void ReleaseObjectAry(Object.ReleasableObjectAry* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectArz(Object.ReleasableObjectArz* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsa(Object.ReleasableObjectAsa* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsb(Object.ReleasableObjectAsb* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsc(Object.ReleasableObjectAsc* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsd(Object.ReleasableObjectAsd* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAse(Object.ReleasableObjectAse* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsf(Object.ReleasableObjectAsf* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsg(Object.ReleasableObjectAsg* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsh(Object.ReleasableObjectAsh* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsi(Object.ReleasableObjectAsi* self) =>
		DisposeObjectBase((ObjectBase*)self);

	static void ReleaseObjectAsj(Object.ReleasableObjectAsj* self) =>
		DisposeObjectBase((ObjectBase*)self);

	/// <summary>
	/// Hashing ignores the hasher instance and depends only on the unit, through HashCoreUnit.
	/// </summary>
	static ulong ComputeCuHash(CoreUnitHasher* self, CoreUnit* unit) =>
		HashCoreUnit(unit);

	static NativeRecord06Target* ReadAtkTarget(NativeRecord06Holder* self) =>
		*(NativeRecord06Target**)self;

	static NativeRecord15Target* ReadAtlTarget(NativeRecord15Holder* self) =>
		*(NativeRecord15Target**)self;

	static NativeRecord14Target* ReadAtmTarget(NativeRecord14Holder* self) =>
		*(NativeRecord14Target**)self;

	/// <summary>
	/// Resets the iterator through the const-iterator routine; the layouts match, so the cast is in
	/// place.
	/// </summary>
	static TreeIterator* ResetArv(TreeIterator* self)
	{
		ResetIterator((TreeConstIterator*)self);
		return self;
	}

	/// <summary>
	/// A zero node pointer marks an empty iterator; comparing it with another zeroed iterator gives
	/// equal.
	/// </summary>
	static TreeIterator* ZeroArv(TreeIterator* self)
	{
		*(long*)self = 0L;
		return self;
	}

	static void FreeAsoNode2(TreeValueHolder* self, TreeNode* _Pnode) =>
		FreeSized(_Pnode, 64ul);

	static TreeConstIterator* ZeroAsv(TreeConstIterator* self)
	{
		*(long*)self = 0L;
		return self;
	}

	static RecipeKey* PassThroughKeyValue(RecipeKey* _Arg) =>
		_Arg;

	/// <summary>
	/// Stores the key pointer in the tuple's first slot, read back by ReadKeyFromAtn.
	/// </summary>
	static KeyTuple* AssignAtnKey(KeyTuple* self, RecipeKey* key)
	{
		*(RecipeKey**)self = key;
		return self;
	}

	/// <summary>
	/// These three equality helpers compare only the stored 64-bit target pointer, so two holders
	/// are equal exactly when they point at the same target.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	static bool AreAtdEqual(NativeRecord14* _Left, NativeRecord14* _Right) =>
		*(long*)_Left == *(long*)_Right;

	[return: MarshalAs(UnmanagedType.U1)]
	static bool AreAtfEqual(NativeRecord15* _Left, NativeRecord15* _Right) =>
		*(long*)_Left == *(long*)_Right;

	[return: MarshalAs(UnmanagedType.U1)]
	static bool AreAthEqual(NativeRecord06* _Left, NativeRecord06* _Right) =>
		*(long*)_Left == *(long*)_Right;

	static TreeValue* PassThroughAswLink(TreeValue* _Arg) =>
		_Arg;

	/// <summary>
	/// The _Exact_args_t parameter only picks this overload; the key pointer is stored as in
	/// AssignAtbKey.
	/// </summary>
	static NativeRecord30* StoreKeyExactArgs(NativeRecord30* self, _Exact_args_t unused, RecipeKey* _This_arg)
	{
		*(RecipeKey**)self = _This_arg;
		return self;
	}

	static NativeRecord06* PassThroughAth(NativeRecord06* _Arg) =>
		_Arg;

	static NativeRecord15* PassThroughAtf(NativeRecord15* _Arg) =>
		_Arg;

	static NativeRecord14* PassThroughAtd(NativeRecord14* _Arg) =>
		_Arg;

	/// <summary>
	/// Exchanges the two target pointers held in the slots; the targets themselves are not touched.
	/// </summary>
	static void SwapAtiPointers(NativeRecord06Target** _Left, NativeRecord06Target** _Right)
	{
		var temp = *_Left;
		*_Left = *_Right;
		*_Right = temp;
	}

	static void SwapAtgPointers(NativeRecord15Target** _Left, NativeRecord15Target** _Right)
	{
		var temp = *_Left;
		*_Left = *_Right;
		*_Right = temp;
	}

	static void SwapAtePointers(NativeRecord14Target** _Left, NativeRecord14Target** _Right)
	{
		var temp = *_Left;
		*_Left = *_Right;
		*_Right = temp;
	}

	/// <summary>
	/// Empty bodies: these policy and tag types have no state to release.
	/// </summary>
	static void NoOpAtp(NoOpPolicy* self)
	{ }

	static void NoOpAtq(NoOpDeleter* self)
	{ }

	static TreeMutableIterator* ResetArxAndReturn(TreeMutableIterator* self)
	{
		ResetIterator((TreeConstIterator*)self);
		return self;
	}

	/// <summary>
	/// Largest node count that fits in memory as count × 64 bytes, the same limit AllocateNodeArray
	/// checks; GetAsqMaxSize returns the same value.
	/// </summary>
	static ulong GetArwMaxSize(NativeBuffer* self) =>
		288230376151711743ul;

	/// <summary>
	/// Destructor-style entry for a target object.
	/// </summary>
	static void* DestroyAtiNode(NativeRecord06Target* self, uint flags)
	{
		// The contents are torn down first, always, whatever the flags.
		DestroyRecord39((NativeRecord39*)self);
		// Only when bit 0 of flags is set is the 32-byte block itself freed; otherwise the memory
		// stays with the caller. Either way the original pointer is returned.
		if ((flags & 0x01) != 0)
			delete(self, 32ul);
		return self;
	}

	/// <summary>
	/// Teardown only: runs DestroyRecord39 without freeing the block, like DestroyAtiNode with
	/// flags 0.
	/// </summary>
	static void FinalizeAti(NativeRecord06Target* self) =>
		DestroyRecord39((NativeRecord39*)self);

	static ulong GetAsqMaxSize(NodeAllocator* allocator) =>
		288230376151711743ul;

	static KeyTuple* InitAtnFromKey(KeyTuple* self, RecipeKey* _This_arg)
	{
		*(RecipeKey**)self = _This_arg;
		return self;
	}

	static KeyTuple* PassThroughAtn(KeyTuple* _Arg) =>
		_Arg;

	static ModelCore.ScalingParameter1* PassThroughScaling1Value(ModelCore.ScalingParameter1* _Arg) =>
		_Arg;

	static ModelCore.ScalingParameter2* PassThroughScaling2Value(ModelCore.ScalingParameter2* _Arg) =>
		_Arg;

	static CoreUnit* PassThroughCuValue(CoreUnit* _Arg) =>
		_Arg;

	/// <summary>
	/// Keeps only the key pointer in the holder's first slot; the key is not copied.
	/// </summary>
	static KeyHolder* StoreKeyIntoAtr(KeyHolder* self, RecipeKey* _Arg)
	{
		*(RecipeKey**)self = _Arg;
		return self;
	}

	/// <summary>
	/// Returns the node as given; the value argument is ignored.
	/// </summary>
	static TreeNode* PassThroughNodeWithHandle(NativeBuffer* self, TreeNode* _Node, TreeValue* unused) =>
		_Node;

	static NativeRecord06Target** PassThroughAtiSlot(NativeRecord06Target** _Arg) =>
		_Arg;

	static NativeRecord15Target** PassThroughAtgSlot(NativeRecord15Target** _Arg) =>
		_Arg;

	static NativeRecord14Target** PassThroughAteSlot(NativeRecord14Target** _Arg) =>
		_Arg;

	static void NoOpAtqRelease(NoOpDeleter* self)
	{ }

	static void NoOpAtpRelease(NoOpPolicy* self)
	{ }

	static void NoOpAto(NoOpTag* self)
	{ }

	static KeyTuple* StoreKeyExactArgsAtn(KeyTuple* self, _Exact_args_t unused, RecipeKey* _This_arg)
	{
		*(RecipeKey**)self = _This_arg;
		return self;
	}

	/// <summary>
	/// The Bind helpers have empty bodies, so holder and target are left unchanged.
	/// </summary>
	static void BindAtdToAte(NativeRecord14* _This, NativeRecord14Target* _Ptr)
	{
	}

	static void BindAtfToAtg(NativeRecord15* _This, NativeRecord15Target* _Ptr)
	{
	}

	static void BindAthToAti(NativeRecord06* _This, NativeRecord06Target* _Ptr)
	{
	}

	static KeyPair* StoreKeyIntoAts(KeyPair* self, RecipeKey* _Arg)
	{
		*(RecipeKey**)self = _Arg;
		return self;
	}

	static void BindAtdToAteWithGo(NativeRecord14* holder, NativeRecord14Target* target, DispatchTag tag)
	{
	}

	static void BindAtfToAtgWithGo(NativeRecord15* holder, NativeRecord15Target* target, DispatchTag tag)
	{
	}

	static void BindAthToAtiWithGo(NativeRecord06* holder, NativeRecord06Target* target, DispatchTag tag)
	{
	}

	static NativeRecord30* PassThroughAtbValue(NativeRecord30* _Arg) =>
		_Arg;

	/// <summary>
	/// Reads back the key pointer stored by StoreKeyIntoAtb, AssignAtbKey or StoreKeyExactArgs.
	/// </summary>
	static RecipeKey* ReadKeyFromAtb(NativeRecord30* _Tuple) =>
		*(RecipeKey**)_Tuple;

	static KeyTuple* PassThroughAtnValue(KeyTuple* _Arg) =>
		_Arg;

	static RecipeKey* ReadKeyFromAtn(KeyTuple* _Tuple) =>
		*(RecipeKey**)_Tuple;

	static RecipeKey* PassThroughKeyRef(RecipeKey* _Arg) =>
		_Arg;

	/// <summary>
	/// Hands each handler to _atexit_m so it runs when the process exits; calling a Register method
	/// twice registers its handler twice.
	/// </summary>
	static void RegisterExitHandlerOne2() =>
		_atexit_m(&ExitHandlerOne);

	static void RegisterExitHandlerTwo2() =>
		_atexit_m(&ExitHandlerTwo);

	static void RegisterExitHandlerThree2() =>
		_atexit_m(&ExitHandlerThree);

	/// <summary>
	/// Maps the core pie type to the wrapper's CorrectionType, one case per value.
	/// </summary>
	static CorrectionType ToCorrectionType5(ColorCorrectionPieType argType)
	{
		switch (argType)
		{
			case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
				return CorrectionType.Basic;
			case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
				return CorrectionType.Adv;
			case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
				return CorrectionType.Skin;
		}

		// Values outside the three cases are reported through DebugEx.Fail, then fall back to Adv.
		DebugEx.Fail("Unknown color correction type");
		return CorrectionType.Adv;
	}

	/// <summary>
	/// Inverse of ToCorrectionType5, with the same Adv fallback for unknown values.
	/// </summary>
	static ModelCore.ColorCorrectionPieType ToColorCorrectionPieType3(CorrectionType argType)
	{
		switch (argType)
		{
			case CorrectionType.Basic:
				return ModelCore.ColorCorrectionPieType.Basic;
			case CorrectionType.Adv:
				return ModelCore.ColorCorrectionPieType.Adv;
			case CorrectionType.Skin:
				return ModelCore.ColorCorrectionPieType.Skin;
		}

		DebugEx.Fail("Unknown color correction type");
		return ModelCore.ColorCorrectionPieType.Adv;
	}

	/// <summary>
	/// Converts the core scaling unit to the wrapper unit. An unknown unit reaches Debug.Fail,
	/// which only reports in DEBUG builds; in other builds Pixel is returned silently.
	/// </summary>
	static ScalingUnit ToScalingUnitWrapper3(ModelCore.ScalingUnit argUnit)
	{
		switch (argUnit)
		{
			case ModelCore.ScalingUnit.suPixel:
				return ScalingUnit.Pixel;
			case ModelCore.ScalingUnit.suInch:
				return ScalingUnit.Inch;
			case ModelCore.ScalingUnit.suMillimeter:
				return ScalingUnit.Millimeter;
			case ModelCore.ScalingUnit.suCentimeter:
				return ScalingUnit.Centimeter;
		}

		// Debug.Fail is compiled out without DEBUG, so the Pixel fallback is the only effect
		// there.
		Debug.Fail("Unknown scaling unit");
		return ScalingUnit.Pixel;
	}

	/// <summary>
	/// Inverse of ToScalingUnitWrapper3, falling back to suPixel for unknown values.
	/// </summary>
	static ModelCore.ScalingUnit ToScalingUnitCore2(ScalingUnit argUnit)
	{
		switch (argUnit)
		{
			case ScalingUnit.Pixel:
				return ModelCore.ScalingUnit.suPixel;
			case ScalingUnit.Inch:
				return ModelCore.ScalingUnit.suInch;
			case ScalingUnit.Millimeter:
				return ModelCore.ScalingUnit.suMillimeter;
			case ScalingUnit.Centimeter:
				return ModelCore.ScalingUnit.suCentimeter;
		}

		Debug.Fail("Unknown scaling unit");
		return ModelCore.ScalingUnit.suPixel;
	}

	/// <summary>
	/// Dictionary assignment reuses AssignBuffer on the buffer view of both sides.
	/// </summary>
	static NativeDictionary* AssignAru(NativeDictionary* self, NativeDictionary* other)
	{
		AssignBuffer((NativeBuffer*)self, (NativeBuffer*)other);
		return self;
	}

	/// <summary>
	/// Tree assignment also goes through AssignBuffer, so any copying of nodes happens there.
	/// </summary>
	static RecipeTree* AssignAsn(RecipeTree* self, RecipeTree* _Right)
	{
		AssignBuffer((NativeBuffer*)self, (NativeBuffer*)_Right);
		return self;
	}

	/// <summary>
	/// Assigning value holders changes nothing.
	/// </summary>
	static void NoOpAsoAssign(TreeValueHolder* self, TreeValueHolder* _Right)
	{ }

	static NativeDictionary* PassThroughAruValue(NativeDictionary* _Arg) =>
		_Arg;

	static NativeDictionary* PassThroughAruRef(NativeDictionary* _Arg) =>
		_Arg;

	static RecipeTree* PassThroughAsn(RecipeTree* _Arg) =>
		_Arg;

	static NodeAllocator* PassThroughAsqValue(NodeAllocator* _Arg) =>
		_Arg;

	static NativeBuffer* PassThroughArw(NativeBuffer* _Arg) =>
		_Arg;

	static void NoOpAsxAssign(KeyComparer* _Left, KeyComparer* _Right)
	{ }

	/// <summary>
	/// Exchanges two node pointers in place; SwapNodeSlots below does the same.
	/// </summary>
	static void SwapNodePointers(TreeNode** _Left, TreeNode** _Right)
	{
		var temp = *_Left;
		*_Left = *_Right;
		*_Right = temp;
	}

	static void NoOpAsxCompare(KeyComparer* _Left, KeyComparer* _Right)
	{ }

	static void SwapNodeSlots(TreeNode** _Left, TreeNode** _Right)
	{
		var temp = *_Left;
		*_Left = *_Right;
		*_Right = temp;
	}

	static KeyComparer* PassThroughAsxValue(KeyComparer* _Arg) =>
		_Arg;

	static TreeNode** PassThroughNodeSlot(TreeNode** _Arg) =>
		_Arg;

	/// <summary>
	/// Same registration pattern as RegisterExitHandlerOne2.
	/// </summary>
	static void RegisterExitHandlerFour() =>
		_atexit_m(&ExitHandlerFour);

	static void RegisterExitHandlerFive() =>
		_atexit_m(&ExitHandlerFive);

	static void RegisterExitHandlerSix() =>
		_atexit_m(&ExitHandlerSix);

	/// <summary>
	/// Same mapping and Adv fallback as ToCorrectionType5.
	/// </summary>
	static CorrectionType ToCorrectionTypeChecked2(ColorCorrectionPieType argType)
	{
		switch (argType)
		{
			case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
				return CorrectionType.Basic;
			case GARTARO.ModelCore.ColorCorrectionPieType.Adv:
				return CorrectionType.Adv;
			case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
				return CorrectionType.Skin;
		}

		DebugEx.Fail("Unknown color correction type");
		return CorrectionType.Adv;
	}

	/// <summary>
	/// Same mapping and Adv fallback as ToColorCorrectionPieType3.
	/// </summary>
	static ModelCore.ColorCorrectionPieType ToColorCorrectionPieTypeChecked2(CorrectionType argType)
	{
		switch (argType)
		{
			case CorrectionType.Basic:
				return ModelCore.ColorCorrectionPieType.Basic;
			case CorrectionType.Adv:
				return ModelCore.ColorCorrectionPieType.Adv;
			case CorrectionType.Skin:
				return ModelCore.ColorCorrectionPieType.Skin;
		}

		DebugEx.Fail("Unknown color correction type");
		return ModelCore.ColorCorrectionPieType.Adv;
	}

	/// <summary>
	/// Same mapping and Pixel fallback as ToScalingUnitWrapper3.
	/// </summary>
	static ScalingUnit ToScalingUnitChecked(ModelCore.ScalingUnit argUnit)
	{
		switch (argUnit)
		{
			case ModelCore.ScalingUnit.suPixel:
				return ScalingUnit.Pixel;
			case ModelCore.ScalingUnit.suInch:
				return ScalingUnit.Inch;
			case ModelCore.ScalingUnit.suMillimeter:
				return ScalingUnit.Millimeter;
			case ModelCore.ScalingUnit.suCentimeter:
				return ScalingUnit.Centimeter;
		}

		Debug.Fail("Unknown scaling unit");
		return ScalingUnit.Pixel;
	}

	/// <summary>
	/// Same mapping and suPixel fallback as ToScalingUnitCore2.
	/// </summary>
	static ModelCore.ScalingUnit ToScalingUnitCoreChecked(ScalingUnit argUnit)
	{
		switch (argUnit)
		{
			case ScalingUnit.Pixel:
				return ModelCore.ScalingUnit.suPixel;
			case ScalingUnit.Inch:
				return ModelCore.ScalingUnit.suInch;
			case ScalingUnit.Millimeter:
				return ModelCore.ScalingUnit.suMillimeter;
			case ScalingUnit.Centimeter:
				return ModelCore.ScalingUnit.suCentimeter;
		}

		Debug.Fail("Unknown scaling unit");
		return ModelCore.ScalingUnit.suPixel;
	}

	/// <summary>
	/// Releases the contents through DestroyRecord39 without freeing the object itself.
	/// </summary>
	static void ReleaseAub(CoreAub* self) =>
		DestroyRecord39((NativeRecord39*)self);

	/// <summary>
	/// Copies other into self through CopyRecord39 and returns self for chaining.
	/// </summary>
	static CoreAub* AssignAub(CoreAub* self, CoreAub* other)
	{
		CopyRecord39((NativeRecord39*)self, (NativeRecord39*)other);
		return self;
	}
}
