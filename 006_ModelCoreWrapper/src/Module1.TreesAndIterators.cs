/*
 * Thin static helpers that let managed code drive native trees, lists and vectors and the model
 * records stored in them. Most methods fall into a few kinds: key ordering through CompareKeys,
 * pointer swaps, iterator work on the address held in an iterator's first 8 bytes, frees of
 * fixed-size blocks through delete, and copy or move assignment that hands off to CopyAssignRecord
 * and MoveRecord. Many methods are empty or return their argument unchanged. None of them share
 * state, so they can be called in any order. The file ends with a two-way translation between the
 * core ColorCorrectionPieType and the wrapper CorrectionType.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using std;

internal partial class Module1
{
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsKeyLess(cn* _Left, cn* _Right)
	{
		// The ordering is strict: only a negative CompareKeys result counts, so equal keys (result
		// 0) give false both ways. IsKeyLessGx, IsKeyLessKc and IsGjKeyLess apply the same test.
		return CompareKeys(_Left, _Right) < 0;
	}

	/// <summary>
	/// The body is empty, so calling it with any pair, null included, changes nothing.
	/// ResetDataPair and the tagged overloads further down behave the same way.
	/// </summary>
	internal unsafe static void ResetNodePair(na* _Left, na* _Right)
	{
	}

	internal unsafe static void ResetDataPair(nd* _Left, nd* _Right)
	{
	}

	internal unsafe static cn* AsKeyPointer(ni* _Val)
	{
		// This reinterprets the pointer only. The memory it points to is not converted or copied.
		return (cn*)_Val;
	}

	internal unsafe static void NoOpLinkPair(nm* _Left, nm* _Right)
	{
	}

	internal unsafe static void SwapNodeHeads(nj** _Left, nj** _Right)
	{
		// This is a three-step swap through a temporary. Both arguments must be addresses of
		// writable slots. Swapping a slot with itself leaves it unchanged.
		nj* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal unsafe static void FreeNodeBlock64(pp* _Al, nn* _Ptr)
	{
		// The allocator argument is ignored. The node is always released with a size of 64 bytes,
		// so only pass blocks allocated at that size.
		delete(_Ptr, 64uL);
	}

	internal unsafe static void SwapNodePointers(nn** _Left, nn** _Right)
	{
		nn* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal unsafe static nn** PassNodePointer(nn** _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Only the pointer value is copied, not the node, and the allocator is unused. Afterwards both
	/// slots refer to the same node, so only one of them may be freed.
	/// </summary>
	internal unsafe static void AssignNodePointer(pp* allocator, nn** _Ptr, nn** source)
	{
		*_Ptr = *source;
	}

	internal unsafe static void ReleaseHeader(NativeRecord35* header)
	{
		// The header is reinterpreted as up* and handed to uxd, which does all the work.
		uxd((up*)header);
	}

	/// <summary>
	/// Copy and move assignment for these model types all go through the same underlying record
	/// routines: CopyAssignRecord copies and MoveRecord moves. The target is returned so assignments can be chained.
	/// </summary>
	internal unsafe static GARTARO.ModelCore.cs* CopyAssignCs(GARTARO.ModelCore.cs* target, GARTARO.ModelCore.cs* source)
	{
		// The cast to NativeRecord39* means each model type handled here must begin with that
		// record's layout. Every CopyAssign* and MoveAssign* below relies on this.
		CopyAssignRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	[SpecialName]
	internal unsafe static GARTARO.ModelCore.ape* OperatorAssignApe(GARTARO.ModelCore.ape* target, GARTARO.ModelCore.ape* source)
	{
		// The operator form uses the same record routine as CopyAssignApe.
		CopyAssignRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.ape* CopyAssignApe(GARTARO.ModelCore.ape* target, GARTARO.ModelCore.ape* source)
	{
		CopyAssignRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.ape* MoveAssignApe(GARTARO.ModelCore.ape* target, GARTARO.ModelCore.ape* source)
	{
		// The move variant goes through MoveRecord rather than CopyAssignRecord. What is left in
		// the source afterwards is up to MoveRecord.
		MoveRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.co* MoveAssignCo(GARTARO.ModelCore.co* target, GARTARO.ModelCore.co* source)
	{
		MoveRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.co* CopyAssignCo(GARTARO.ModelCore.co* target, GARTARO.ModelCore.co* source)
	{
		CopyAssignRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.cq* MoveAssignCq(GARTARO.ModelCore.cq* target, GARTARO.ModelCore.cq* source)
	{
		MoveRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.cq* CopyAssignCq(GARTARO.ModelCore.cq* target, GARTARO.ModelCore.cq* source)
	{
		CopyAssignRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	/// <summary>
	/// Despite the Cp suffix, this pair works on NativeElementChannel, using the same
	/// NativeRecord39 routines as the other types.
	/// </summary>
	internal unsafe static GARTARO.ModelCore.NativeElementChannel* MoveAssignCp(GARTARO.ModelCore.NativeElementChannel* target, GARTARO.ModelCore.NativeElementChannel* source)
	{
		MoveRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.NativeElementChannel* CopyAssignCp(GARTARO.ModelCore.NativeElementChannel* target, GARTARO.ModelCore.NativeElementChannel* source)
	{
		CopyAssignRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.cr* MoveAssignCr(GARTARO.ModelCore.cr* target, GARTARO.ModelCore.cr* source)
	{
		MoveRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	internal unsafe static GARTARO.ModelCore.cr* CopyAssignCr(GARTARO.ModelCore.cr* target, GARTARO.ModelCore.cr* source)
	{
		CopyAssignRecord((NativeRecord39*)target, (NativeRecord39*)source);
		return target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsKeyLessGx(gx* tree, cn* _Left, cn* _Right)
	{
		// The tree argument is never read. The result depends only on the two keys.
		return CompareKeys(_Left, _Right) < 0;
	}

	internal unsafe static void FreeNodeArray(pp* allocator, nn* _Ptr, ulong _Count)
	{
		// The freed size grows with the count at 64 bytes per node: for example, _Count 3 releases
		// 192 bytes. _Count must match the count the block was allocated with.
		delete(_Ptr, _Count * 64uL);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsKeyLessKc(kc* tree, cn* _Left, cn* _Right)
	{
		return CompareKeys(_Left, _Right) < 0;
	}

	internal unsafe static GARTARO.ModelCore.AdjLayerKey* GetAdjLayerKeyAddress(ev* iter)
	{
		// This reads the node address stored at the start of the iterator and steps 28 bytes past
		// it. There is no null check, so the iterator must hold a live node.
		return (GARTARO.ModelCore.AdjLayerKey*)(*(byte**)iter + 28);
	}

	internal unsafe static void DestroyWb(NativeRecord43* record)
	{
		DestroyRecord43(record);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIterNotEqual(gs* iter, gs* _Right)
	{
		// Iterators are compared by the address in their first 8 bytes. Two iterators are equal
		// only when they refer to the same node.
		return *(long*)iter != *(long*)_Right;
	}

	internal unsafe static void FreeAikBlock(aik* block)
	{
		// Only the pointer stored in the block's first field is released, with a size of 80 bytes.
		// The block itself is neither freed nor cleared.
		delete(*(void**)block, 80uL);
	}

	internal unsafe static void NoOpNfNh(nf* self, nh* _Al)
	{
	}

	internal unsafe static void FreeVsBlock(vs* block)
	{
		delete(*(void**)block, 80uL);
	}

	internal unsafe static void DestroyVk(vk* self)
	{
		// This forwards straight to DestructVk and does nothing else.
		DestructVk(self);
	}

	internal unsafe static qk* PassQkAllocator(qk* self, qk* _Al)
	{
		// The allocator argument is ignored and self is returned. PassQmAllocator and PassQoAlloc
		// follow the same pattern.
		return self;
	}

	internal unsafe static void NoOpQjAlloc(qj* self, qk* _Al)
	{
	}

	internal unsafe static void NoOpQjAllocMove(qj* self, qk* _Al)
	{
	}

	internal unsafe static qm* PassQmAllocator(qm* self, qm* _Al)
	{
		return self;
	}

	internal unsafe static void NoOpQlAlloc(ql* self, qm* _Al)
	{
	}

	internal unsafe static void NoOpQlAllocMove(ql* self, qm* _Al)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIterEqual(gs* iter, gs* _Right)
	{
		// This is the exact negation of IsIterNotEqual, comparing the same 8-byte address.
		return *(long*)iter == *(long*)_Right;
	}

	internal unsafe static void NoOpOhAlloc(oh* self, og* _Al)
	{
	}

	internal unsafe static void FreeVsNode(vs* self, vq* _Pnode)
	{
		// The node is released with a fixed size of 80 bytes, and self is unused.
		delete(_Pnode, 80uL);
	}

	internal unsafe static void NoOpGsIter(gs* left, gs* right)
	{
	}

	internal unsafe static gi* InsertGi(gl* list, gi* result, gi _Where)
	{
		// _Where is copied into an fj local before the call, so nkk receives a value and not the
		// caller's iterator.
		fj val = _Where;
		nkk(list, result, val);
		// nkk fills result, and result is returned so the caller can use the same storage.
		return result;
	}

	internal unsafe static void NoOpNmPair(nm* _Left, nm* _Right)
	{
	}

	internal unsafe static void SwapNodeHeadsAlt(nj** _Left, nj** _Right)
	{
		nj* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal unsafe static void SwapNodePointersAlt(nn** _Left, nn** _Right)
	{
		nn* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal static void NoOpEz2(ez tag)
	{
	}

	internal unsafe static sbyte* DerefEqIter(eq* _Iter)
	{
		return *(sbyte**)_Iter;
	}

	internal unsafe static sbyte* PassSbytePointer(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static cn* DerefEsIter(es* _Iter)
	{
		return *(cn**)_Iter;
	}

	internal unsafe static n.__l2.er* AssignEr(n.__l2.er* self, n.__l2.er _Val)
	{
		// _Val is never stored, so the target keeps its old contents.
		return self;
	}

	internal unsafe static es* AssignEsIter(es* _Iter, cn* _Right)
	{
		*(cn**)_Iter = _Right;
		return _Iter;
	}

	internal unsafe static GARTARO.ModelCore.ek* PassEk(GARTARO.ModelCore.ek* _Arg)
	{
		return _Arg;
	}

	internal unsafe static pp* PassPpAllocator(pp* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ResetNodePairTagged(na* left, na* right, go tag)
	{
	}

	internal unsafe static void ResetDataPairTagged(nd* left, nd* right, go tag)
	{
	}

	internal unsafe static void NoOpDestroyNodePointer(pp* allocator, nn** _Ptr)
	{
	}

	internal unsafe static nn** PassNodePointerArg(nn** _Arg)
	{
		return _Arg;
	}

	internal unsafe static tg* LookupTgByKey(jx* table, tg* result, GARTARO.ModelCore.VariantKey* _Keyval)
	{
		// result is an out slot that LookupVariantKey fills. The same pointer is returned.
		LookupVariantKey(table, result, _Keyval);
		return result;
	}

	internal unsafe static jv* PassJv(jv* _Val)
	{
		return _Val;
	}

	internal unsafe static NativeRecord37* PassNoteVector(NativeRecord37* _Val)
	{
		return _Val;
	}

	internal unsafe static void AssignNoteRange(NativeRecord37* notes, GARTARO.ModelCore.Annotations.Note* _First, GARTARO.ModelCore.Annotations.Note* _Last)
	{
		// A default forward_iterator_tag picks the AssignNotes overload for that iterator
		// category. The tag carries no data. AssignLineRange and AssignPointRange2 do the same for
		// lines and points.
		AssignNotes(notes, _First, _Last, default(forward_iterator_tag));
	}

	internal unsafe static NativeRecord37* PassNoteVectorAlt(NativeRecord37* _Val)
	{
		return _Val;
	}

	internal unsafe static GARTARO.ModelCore.Annotations.Note* MoveNoteRange(NativeRecord37* notes, GARTARO.ModelCore.Annotations.Note* _First, GARTARO.ModelCore.Annotations.Note* _Last, GARTARO.ModelCore.Annotations.Note* _Dest)
	{
		// The note vector is reinterpreted as qk* and passed as the last argument to MoveNotesTo.
		// The returned pointer is whatever MoveNotesTo gives back.
		return MoveNotesTo(_First, _Last, _Dest, (qk*)notes);
	}

	internal unsafe static NativeRecord36* PassLineVector(NativeRecord36* _Val)
	{
		return _Val;
	}

	internal unsafe static void AssignLineRange(NativeRecord36* lines, GARTARO.ModelCore.Annotations.Line* _First, GARTARO.ModelCore.Annotations.Line* _Last)
	{
		AssignLines(lines, _First, _Last, default(forward_iterator_tag));
	}

	internal unsafe static NativeRecord36* PassLineVectorAlt(NativeRecord36* _Val)
	{
		return _Val;
	}

	internal unsafe static GARTARO.ModelCore.Annotations.Line* MoveLineRange(NativeRecord36* lines, GARTARO.ModelCore.Annotations.Line* _First, GARTARO.ModelCore.Annotations.Line* _Last, GARTARO.ModelCore.Annotations.Line* _Dest)
	{
		// This mirrors MoveNoteRange, with the line vector reinterpreted as qm*.
		return MoveLinesTo(_First, _Last, _Dest, (qm*)lines);
	}

	internal unsafe static cw* PassCw(cw* _Val)
	{
		return _Val;
	}

	internal unsafe static NativeRecord39* PassKv(NativeRecord39* _Val)
	{
		return _Val;
	}

	internal unsafe static void NoOpNhPair(nh* _Left, nh* _Right)
	{
	}

	internal unsafe static void NoOpQkPair(qk* _Left, qk* _Right)
	{
	}

	internal unsafe static void NoOpQkPairAlt(qk* _Left, qk* _Right)
	{
	}

	internal unsafe static void NoOpQmPair(qm* _Left, qm* _Right)
	{
	}

	internal unsafe static void NoOpQmPairAlt(qm* _Left, qm* _Right)
	{
	}

	internal unsafe static void NoOpOgPair(og* _Left, og* _Right)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEtNotEqual(et* iter, et* _Right)
	{
		// Like IsIterNotEqual, only the stored address is compared, never the pointed-to contents.
		return *(long*)iter != *(long*)_Right;
	}

	internal unsafe static es* AdvanceEsIter(es* iter)
	{
		*(long*)iter += 32;
		return iter;
	}

	internal unsafe static cn* DerefEsValue(es* iter)
	{
		return *(cn**)iter;
	}

	internal unsafe static pk* PassPk(pk* self)
	{
		return self;
	}

	internal unsafe static eo* PassEo(eo* self)
	{
		return self;
	}

	internal unsafe static eo* PassEoAlt(eo* self)
	{
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsGtNotEqual(gt* iter, gt* _Right)
	{
		return *(long*)iter != *(long*)_Right;
	}

	internal unsafe static cn* GetGtAddress(gt* iter)
	{
		// This steps 32 bytes past the node address held in the iterator. The iterator must not be
		// zeroed, because no null check is made.
		return (cn*)(*(byte**)iter + 32);
	}

	internal unsafe static ep* ResetEpIter(ep* iter)
	{
		// vqm receives the same storage reinterpreted as gt*. The ep pointer is returned for
		// chaining.
		vqm((gt*)iter);
		return iter;
	}

	internal unsafe static pp* PassPpAllocatorAlt(pp* self)
	{
		return self;
	}

	internal unsafe static void NoOpKcTag(kc* self, _Not_a_node_tag tag)
	{
	}

	internal unsafe static gt* CopyKcToGt(kc* tree, gt* result)
	{
		*(long*)result = *(long*)tree;
		return result;
	}

	internal unsafe static et* CopyCwToEt(cw* source, et* result)
	{
		*(long*)result = *(long*)source;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEtEqual(et* iter, et* _Right)
	{
		return *(long*)iter == *(long*)_Right;
	}

	internal unsafe static et* AdvanceEtIter(et* iter)
	{
		*(long*)iter += 32;
		return iter;
	}

	internal unsafe static cn* DerefEtIter(et* iter)
	{
		return *(cn**)iter;
	}

	internal unsafe static ni* GetFkAddress(fk* iter)
	{
		// This has the same 32-byte step as GetGtAddress, but the address is typed as ni*.
		return (ni*)(*(byte**)iter + 32);
	}

	internal unsafe static fk* FindFkByKey(gx* tree, fk* result, cn* _Keyval)
	{
		*(void**)result = FindKeyNode(tree, _Keyval);
		return result;
	}

	internal unsafe static fk* CopyGxToFk(gx* tree, fk* result)
	{
		*(long*)result = *(long*)tree;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsGtEqual(gt* iter, gt* _Right)
	{
		return *(long*)iter == *(long*)_Right;
	}

	internal unsafe static ep* InsertEpAt(kc* tree, ep* result, ep _Where, cn* _Val)
	{
		// A default _Not_a_node_tag picks the InsertAtHint overload that takes a value instead of
		// an existing node. result receives the outcome.
		InsertAtHint(tree, result, _Where, _Val, default(_Not_a_node_tag));
		return result;
	}

	internal unsafe static ni* PassNi(ni* _Val)
	{
		return _Val;
	}

	internal unsafe static void NoOpEtPair(et* left, et* right)
	{
	}

	internal unsafe static nm* PassNm(nm* _Arg)
	{
		return _Arg;
	}

	internal unsafe static nj** PassNjPointer(nj** _Arg)
	{
		return _Arg;
	}

	internal unsafe static nn** PassNodePointerAlt(nn** _Arg)
	{
		return _Arg;
	}

	internal unsafe static GARTARO.ModelCore.Object* CopyObjectsToHistory(GARTARO.ModelCore.Object* _First, GARTARO.ModelCore.Object* _Last, GARTARO.ModelCore.ProcessHistory* _Val)
	{
		// A default go value is passed as a tag argument to vtp. The method returns vtp's end
		// pointer.
		go val = default(go);
		return vtp(_First, _Last, _Val, val);
	}

	internal unsafe static gs* AssignGsToObject(gs* _Iter, GARTARO.ModelCore.Object* _Right)
	{
		*(GARTARO.ModelCore.Object**)_Iter = _Right;
		return _Iter;
	}

	internal unsafe static GARTARO.ModelCore.Object* PassObject(GARTARO.ModelCore.Object* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static gt* AssignGtFromEp(gt* iter, ep* _Iter)
	{
		*(long*)iter = *(long*)_Iter;
		return iter;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsGjKeyLess(gj* compare, cn* _Left, cn* _Right)
	{
		return CompareKeys(_Left, _Right) < 0;
	}

	internal unsafe static GARTARO.ModelCore.LCCProfile* PassLccProfile(GARTARO.ModelCore.LCCProfile* _Arg)
	{
		return _Arg;
	}

	internal unsafe static GARTARO.ModelCore.ICCProfile* PassIccProfile(GARTARO.ModelCore.ICCProfile* _Arg)
	{
		return _Arg;
	}

	internal unsafe static GARTARO.ModelCore.Annotations* PassAnnotations(GARTARO.ModelCore.Annotations* _Arg)
	{
		return _Arg;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EtRangeEqual(et _First1, et _Last1, et _First2)
	{
		// A default gk is used as the comparer, so element ordering comes from IsGkKeyLess.
		return EtRangesEqual(_First1, _Last1, _First2, default(gk));
	}

	internal unsafe static NativeRecord32* AssignAgbFromKey(NativeRecord32* record, cn* key)
	{
		*(cn**)record = key;
		return record;
	}

	internal unsafe static void NoOpNhPair(nh* _Left, nh* _Right, ez tag)
	{
	}

	internal unsafe static void NoOpQkPair(qk* _Left, qk* _Right, ez tag)
	{
	}

	internal unsafe static void NoOpQkPairAlt(qk* left, qk* right, go tag)
	{
	}

	internal unsafe static void NoOpQmPair(qm* _Left, qm* _Right, ez tag)
	{
	}

	internal unsafe static void NoOpQmPairAlt(qm* left, qm* right, go tag)
	{
	}

	internal unsafe static void NoOpOgPair(og* _Left, og* _Right, ez tag)
	{
	}

	internal unsafe static ng* PassNg(ng* _Val)
	{
		return _Val;
	}

	internal unsafe static nk* PassNk(nk* _Val)
	{
		return _Val;
	}

	internal unsafe static ni* PassNiAlt(ni* _Val)
	{
		return _Val;
	}

	internal unsafe static cn* GetEpAddress(ep* iter)
	{
		return (cn*)(*(byte**)iter + 32);
	}

	internal unsafe static ep* ZeroEp(ep* iter)
	{
		*(long*)iter = 0;
		return iter;
	}

	internal unsafe static ulong MaxKcSize(kc* tree)
	{
		// A fixed constant is returned whatever the tree or allocator argument is. MaxPpSize
		// returns the same value.
		return 288230376151711743uL;
	}

	internal unsafe static gt* ZeroGt(gt* iter)
	{
		*(long*)iter = 0;
		return iter;
	}

	internal unsafe static ulong MaxPpSize(pp* allocator)
	{
		return 288230376151711743uL;
	}

	internal unsafe static pp* CastNpToPp(np* allocator)
	{
		return (pp*)allocator;
	}

	internal unsafe static pp* CastPnToPp(pn* allocator)
	{
		return (pp*)allocator;
	}

	internal unsafe static void AssignBjgObject(GARTARO.ModelCore.Object.bjg* source, void* target)
	{
		// The argument order is reversed here: source comes first, target second. AssignBjg
		// receives them as (target, source). AssignBjhObject does the same.
		AssignBjg((GARTARO.ModelCore.Object.bjg*)target, source);
	}

	internal unsafe static GARTARO.ModelCore.Object.bjg* CastToBjg(GARTARO.ModelCore.Object.ObjectBase* p)
	{
		return (GARTARO.ModelCore.Object.bjg*)p;
	}

	internal unsafe static bka* DerefBjz(NativeRecord08* holder)
	{
		// This returns the pointer held in the holder's first field, without checking it.
		return *(bka**)holder;
	}

	internal unsafe static void AssignBjhObject(GARTARO.ModelCore.Object.bjh* source, void* target)
	{
		AssignBjh((GARTARO.ModelCore.Object.bjh*)target, source);
	}

	internal unsafe static GARTARO.ModelCore.Object.bjh* CastToBjh(GARTARO.ModelCore.Object.ObjectBase* p)
	{
		return (GARTARO.ModelCore.Object.bjh*)p;
	}

	internal unsafe static bkc* DerefBkb(bkb* holder)
	{
		return *(bkc**)holder;
	}

	internal unsafe static nn* FindNodeByKey(kc* tree, _Not_a_node_tag tag, cn* _Val)
	{
		// The tag is ignored. The tree is reinterpreted as np* for the lookup in vwb.
		return vwb((np*)tree, _Val);
	}

	internal unsafe static ep* PassEpArg(ep* _Arg)
	{
		return _Arg;
	}

	internal unsafe static ep* PassEpArgAlt(ep* _Arg)
	{
		return _Arg;
	}

	internal static void NoOpEzAlt(ez tag)
	{
	}

	internal unsafe static NativeRecord32* AssignAgbThisKey(NativeRecord32* record, cn* _This_arg)
	{
		*(cn**)record = _This_arg;
		return record;
	}

	internal unsafe static NativeRecord32* PassAgb(NativeRecord32* _Arg)
	{
		return _Arg;
	}

	internal unsafe static kb* PassKb(kb* _Arg)
	{
		return _Arg;
	}

	internal unsafe static kb* PassKbAlt(kb* _Arg)
	{
		return _Arg;
	}

	internal unsafe static GARTARO.ModelCore.VariantKey* PassVariantKey(GARTARO.ModelCore.VariantKey* _Arg)
	{
		return _Arg;
	}

	internal unsafe static NativeRecord31* AssignBkdFromVariant(NativeRecord31* record, GARTARO.ModelCore.VariantKey* key)
	{
		*(GARTARO.ModelCore.VariantKey**)record = key;
		return record;
	}

	internal unsafe static ulong HashApe(bke* hasher, GARTARO.ModelCore.ape* pl)
	{
		// The hasher is never read. The hash comes only from the ape value.
		return HashApeValue(pl);
	}

	internal unsafe static bkc* DerefBkf(bkf* holder)
	{
		return *(bkc**)holder;
	}

	internal unsafe static bka* DerefBkg(bkg* holder)
	{
		return *(bka**)holder;
	}

	internal unsafe static fk* ClearFk(fk* self)
	{
		// This goes through ClearRa, unlike ZeroFk, which just writes 0 over the first 8 bytes.
		ClearRa((ra*)self);
		return self;
	}

	internal unsafe static fk* ZeroFk(fk* self)
	{
		*(long*)self = 0;
		return self;
	}

	internal unsafe static void FreeNpNode(np* allocator, nn* _Pnode)
	{
		delete(_Pnode, 64uL);
	}

	internal unsafe static ra* ZeroRa(ra* self)
	{
		*(long*)self = 0;
		return self;
	}

	internal unsafe static cn* DerefEtValue(et* _Iter)
	{
		return *(cn**)_Iter;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsBjzEqual(NativeRecord08* _Left, NativeRecord08* _Right)
	{
		// This compares held addresses only. Two holders are equal when they point to the same
		// object, whatever its contents.
		return *(long*)_Left == *(long*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ApeEquals(GARTARO.ModelCore.ape* lhs, GARTARO.ModelCore.ape* rhs)
	{
		// Unlike the address checks around it, this compares record contents through RecordsEqual.
		return RecordsEqual((NativeRecord39*)lhs, (NativeRecord39*)rhs);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsBkbEqual(bkb* _Left, bkb* _Right)
	{
		return *(long*)_Left == *(long*)_Right;
	}

	internal unsafe static NativeRecord32* AssignAgbExact(NativeRecord32* record, _Exact_args_t tag, cn* _This_arg)
	{
		*(cn**)record = _This_arg;
		return record;
	}

	internal unsafe static NativeRecord31* AssignBkdThis(NativeRecord31* record, GARTARO.ModelCore.VariantKey* _This_arg)
	{
		*(GARTARO.ModelCore.VariantKey**)record = _This_arg;
		return record;
	}

	internal unsafe static NativeRecord31* PassBkd(NativeRecord31* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void AdvanceNotePointer(GARTARO.ModelCore.Annotations.Note** _Where, long _Off)
	{
		*(long*)_Where += _Off * 88;
	}

	internal unsafe static void AdvanceLinePointer(GARTARO.ModelCore.Annotations.Line** _Where, long _Off)
	{
		*(long*)_Where += _Off * 32;
	}

	internal unsafe static bkb* PassBkbArg(bkb* _Arg)
	{
		return _Arg;
	}

	internal unsafe static NativeRecord08* PassBjz(NativeRecord08* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void SwapBkcPointers(bkc** _Left, bkc** _Right)
	{
		bkc* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal unsafe static void SwapBkaPointers(bka** _Left, bka** _Right)
	{
		bka* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal unsafe static kb* ClearKb(kb* self)
	{
		ClearRa((ra*)self);
		return self;
	}

	internal unsafe static ulong MaxGxSize(gx* tree)
	{
		// A fixed constant is returned, different from the one MaxKcSize returns. MaxPkSize
		// repeats this value.
		return 256204778801521550uL;
	}

	internal unsafe static void* DestroyBkaAndFree(bka* self, uint flags)
	{
		// The record destructor always runs first, whatever the flags.
		RunRecordDestructor((NativeRecord39*)self);
		// Only bit 0 matters. Flags 0 or 2 keep the storage, while 1 or 3 pass it to delete with
		// size 32.
		if ((flags & 1) != 0)
		{
			delete(self, 32uL);
		}
		// The same address is returned in both cases. When bit 0 was set, it no longer refers to
		// live storage.
		return self;
	}

	internal unsafe static void DestroyBka(bka* self)
	{
		RunRecordDestructor((NativeRecord39*)self);
	}

	internal unsafe static ulong MaxPkSize(pk* allocator)
	{
		return 256204778801521550uL;
	}

	internal unsafe static void NoOpQnAlloc(qn* self, qo* _Al)
	{
	}

	internal unsafe static GARTARO.ModelCore.ape* PassApe(GARTARO.ModelCore.ape* _Arg)
	{
		return _Arg;
	}

	internal unsafe static GARTARO.ModelCore.Annotations* PassAnnotationsAlt(GARTARO.ModelCore.Annotations* _Arg)
	{
		return _Arg;
	}

	internal unsafe static nn* PassNodeWithKey(kc* tree, nn* _Node, cn* key)
	{
		// The node is returned unchanged, and the tree and key are ignored. PassNjWithNi behaves
		// the same way.
		return _Node;
	}

	internal unsafe static ahx* AssignAhxFromKey(ahx* self, cn* _Arg)
	{
		*(cn**)self = _Arg;
		return self;
	}

	internal unsafe static nj* PassNjWithNi(gx* tree, nj* _Node, ni* value)
	{
		return _Node;
	}

	internal unsafe static NativeRecord31* AssignBkdExact(NativeRecord31* record, _Exact_args_t tag, GARTARO.ModelCore.VariantKey* _This_arg)
	{
		*(GARTARO.ModelCore.VariantKey**)record = _This_arg;
		return record;
	}

	internal unsafe static void AdvanceNotePointerTagged(GARTARO.ModelCore.Annotations.Note** _Where, long _Off, random_access_iterator_tag tag)
	{
		*(long*)_Where += _Off * 88;
	}

	internal unsafe static GARTARO.ModelCore.Annotations.Note* PassNote(GARTARO.ModelCore.Annotations.Note* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void CopyNotes(qk* allocator, GARTARO.ModelCore.Annotations.Note* _Ptr, GARTARO.ModelCore.Annotations.Note* source)
	{
		// The allocator argument is ignored. CopyConstructNote builds the copy at _Ptr.
		CopyConstructNote(_Ptr, source);
	}

	internal unsafe static void AdvanceLinePointerTagged(GARTARO.ModelCore.Annotations.Line** _Where, long _Off, random_access_iterator_tag tag)
	{
		*(long*)_Where += _Off * 32;
	}

	internal unsafe static GARTARO.ModelCore.Annotations.Line* PassLine(GARTARO.ModelCore.Annotations.Line* _Arg)
	{
		return _Arg;
	}

	internal unsafe static bkc** PassBkcPointer(bkc** _Arg)
	{
		return _Arg;
	}

	internal unsafe static bka** PassBkaPointer(bka** _Arg)
	{
		return _Arg;
	}

	internal unsafe static NativeRecord40* PassKu(NativeRecord40* _Val)
	{
		return _Val;
	}

	internal unsafe static void AssignPointRange2(NativeRecord40* points, GARTARO.ModelCore.Point* _First, GARTARO.ModelCore.Point* _Last)
	{
		AssignPoints(points, _First, _Last, default(forward_iterator_tag));
	}

	internal unsafe static void NoOpQoPair(qo* _Left, qo* _Right)
	{
	}

	internal unsafe static void NoOpBki(bki* self)
	{
	}

	internal unsafe static void NoOpBkh(bkh* self)
	{
	}

	internal unsafe static qo* PassQoAlloc(qo* self, qo* _Al)
	{
		return self;
	}

	internal unsafe static void NoOpBjzBka(NativeRecord08* _This, bka* _Ptr)
	{
	}

	internal unsafe static void NoOpBkbBkc(bkb* _This, bkc* _Ptr)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsGkKeyLess(gk* compare, cn* _Left, cn* _Right)
	{
		// This ordering goes through IsKeyBefore, not CompareKeys. A change to one of these two
		// comparisons does not reach the other.
		return IsKeyBefore(_Left, _Right);
	}

	internal unsafe static bkj* AssignBkjFromVariant(bkj* self, GARTARO.ModelCore.VariantKey* _Arg)
	{
		*(GARTARO.ModelCore.VariantKey**)self = _Arg;
		return self;
	}

	internal unsafe static void NoOpQoPair(qo* left, qo* right, go tag)
	{
	}

	internal unsafe static GARTARO.ModelCore.Point* MovePointRange(NativeRecord40* points, GARTARO.ModelCore.Point* _First, GARTARO.ModelCore.Point* _Last, GARTARO.ModelCore.Point* _Dest)
	{
		return MovePointsTo(_First, _Last, _Dest, (qo*)points);
	}

	internal unsafe static void NoOpBjzBkaTagged(NativeRecord08* holder, bka* pointer, go tag)
	{
	}

	internal unsafe static void NoOpBkbBkcTagged(bkb* holder, bkc* pointer, go tag)
	{
	}

	internal unsafe static NativeRecord32* PassAgbAlt(NativeRecord32* _Arg)
	{
		return _Arg;
	}

	internal unsafe static cn* DerefAgb(NativeRecord32* _Tuple)
	{
		return *(cn**)_Tuple;
	}

	internal unsafe static NativeRecord31* PassBkdAlt(NativeRecord31* _Arg)
	{
		return _Arg;
	}

	internal unsafe static GARTARO.ModelCore.VariantKey* DerefBkd(NativeRecord31* _Tuple)
	{
		return *(GARTARO.ModelCore.VariantKey**)_Tuple;
	}

	internal unsafe static void AdvancePointPointer(GARTARO.ModelCore.Point** _Where, long _Off)
	{
		*(long*)_Where += _Off * 8;
	}

	internal unsafe static _Trivially_copyable_ptr_iterator_tag* PassTrivialIterTag(_Trivially_copyable_ptr_iterator_tag* self, GARTARO.ModelCore.Point** first, GARTARO.ModelCore.Point** last)
	{
		return self;
	}

	internal unsafe static void AdvancePointPointerTagged(GARTARO.ModelCore.Point** _Where, long _Off, random_access_iterator_tag tag)
	{
		*(long*)_Where += _Off * 8;
	}

	internal unsafe static GARTARO.ModelCore.Point* PassPoint(GARTARO.ModelCore.Point* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void RegisterExitHandlerOne()
	{
		// The address of wam is handed to _atexit_m. The next two methods differ only in the
		// handler they pass, wao and waq.
		_atexit_m(&wam);
	}

	internal unsafe static void RegisterExitHandlerTwo()
	{
		_atexit_m(&wao);
	}

	internal unsafe static void RegisterExitHandlerThree()
	{
		_atexit_m(&waq);
	}

	internal static ModelCoreWrapper.CorrectionType ToWrapperCorrectionType(GARTARO.ModelCore.ColorCorrectionPieType argType)
	{
		// The enum members map by position; note that core Advanced pairs with wrapper Adv.
		switch (argType)
		{
			case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
				return ModelCoreWrapper.CorrectionType.Basic;
			case GARTARO.ModelCore.ColorCorrectionPieType.Advanced:
				return ModelCoreWrapper.CorrectionType.Adv;
			case GARTARO.ModelCore.ColorCorrectionPieType.Skin:
				return ModelCoreWrapper.CorrectionType.Skin;
		}
		// Any other value reaches DebugEx.Fail. If that call returns, Adv is the fallback.
		ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
		return ModelCoreWrapper.CorrectionType.Adv;
	}

	internal static GARTARO.ModelCore.ColorCorrectionPieType ToCoreCorrectionPieType(ModelCoreWrapper.CorrectionType argType)
	{
		// This is the inverse of ToWrapperCorrectionType: Basic, Adv and Skin each round-trip to
		// the value they started from.
		switch (argType)
		{
			case ModelCoreWrapper.CorrectionType.Basic:
				return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
			case ModelCoreWrapper.CorrectionType.Adv:
				return GARTARO.ModelCore.ColorCorrectionPieType.Advanced;
			case ModelCoreWrapper.CorrectionType.Skin:
				return GARTARO.ModelCore.ColorCorrectionPieType.Skin;
		}
		// An unknown wrapper value falls back to Advanced. An unknown value passed through both
		// methods therefore ends up as Adv.
		ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
		return GARTARO.ModelCore.ColorCorrectionPieType.Advanced;
	}
}
