// Engine stand-in, compiled into 006 (Module1 is a partial class there): the CRT and engine functions that
// Module1 and the wrapper classes call and no file of 006 defines. Memory comes from the process heap; a
// native colour-correction list is a vector (first, last and end pointers) over 72-byte corrections; hashes
// are FNV-1a over the bytes. Engine functions whose work the code does not show throw NotSupportedException.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    static NotSupportedException StandInMissing([CallerMemberName] string name = null) => new NotSupportedException(name + " is not in the engine stand-in.");

    internal static unsafe void* @new(ulong size) => (void*)Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 1ul));
    internal static unsafe void* AllocateAligned(ulong size) => @new(size);
    internal static unsafe void delete(void* p, ulong size) => Marshal.FreeHGlobal((IntPtr)p);
    internal static unsafe void FreeSized(void* p, ulong size) => delete(p, size);
    internal static unsafe void Deallocate(void* p, ulong size) => delete(p, size);
    internal static unsafe void DeallocateBytes(void* p, ulong size) => delete(p, size);
    internal static unsafe void* memmove(void* dest, void* src, ulong count)
    {
        Buffer.MemoryCopy(src, dest, count, count);
        return dest;
    }

    internal static unsafe ulong ComputeHashRange(void* p, ulong count, ulong seed)
    {
        ulong hash = 14695981039346656037ul ^ seed;
        for (ulong i = 0; i < count; i++)
            hash = (hash ^ ((byte*)p)[i]) * 1099511628211ul;
        return hash;
    }

    internal static unsafe ulong HashInt(int* v) => ComputeHashRange(v, 4ul, 0ul);
    internal static unsafe ulong HashUlong(ulong* v) => ComputeHashRange(v, 8ul, 0ul);

    static unsafe bool StandInBytesEqual(byte* a, byte* b, ulong count)
    {
        for (ulong i = 0; i < count; i++)
            if (a[i] != b[i])
                return false;
        return true;
    }

    internal static unsafe bool AreColorCorrectionsEqual(GARTARO.ModelCore.ColorCorrection* a, GARTARO.ModelCore.ColorCorrection* b) => StandInBytesEqual((byte*)a, (byte*)b, 72ul);

    internal static unsafe void CopyConstructNativeRecord(std.NativeRecord39* target, std.NativeRecord39* source)
    {
        byte** s = (byte**)source, t = (byte**)target;
        ulong count = (ulong)(s[1] - s[0]);
        t[0] = count == 0 ? null : (byte*)@new(count);
        if (count > 0)
            Buffer.MemoryCopy(s[0], t[0], count, count);
        t[1] = t[2] = t[0] + count;
    }

    internal static unsafe void DestroyNativeRecord(std.NativeRecord39* record)
    {
        byte** v = (byte**)record;
        if (v[0] != null)
            delete(v[0], (ulong)(v[2] - v[0]));
        v[0] = v[1] = v[2] = null;
    }

    internal static unsafe bool AreNativeRecordsEqual(std.NativeRecord39* a, std.NativeRecord39* b)
    {
        byte** x = (byte**)a, y = (byte**)b;
        return x[1] - x[0] == y[1] - y[0] && StandInBytesEqual(x[0], y[0], (ulong)(x[1] - x[0]));
    }

    internal static unsafe GARTARO.ModelCore.ColorCorrection* GetNativeListItem(GARTARO.ModelCore.ColorCorrectionList* list, ulong index) =>
        (GARTARO.ModelCore.ColorCorrection*)(*(byte**)list + index * 72);

    internal static unsafe ulong HashNativeList(GARTARO.ModelCore.ColorCorrectionList* list) =>
        ComputeHashRange(*(byte**)list, (ulong)(*((byte**)list + 1) - *(byte**)list), 0ul);

    internal static unsafe bool TryReadSecondaryBlue(GARTARO.ModelCore.NativeElementSet* set, GARTARO.ModelCore.NativeElementChannel* channel, bool includeDefaults) => throw StandInMissing();
    internal static unsafe bool TryReadSecondaryRed(GARTARO.ModelCore.NativeElementSet* set, GARTARO.ModelCore.NativeElementChannel* channel, bool includeDefaults) => throw StandInMissing();
    internal static unsafe bool TryReadPrimaryBlue(GARTARO.ModelCore.NativeElementSet* set, GARTARO.ModelCore.NativeElementChannel* channel, bool includeDefaults) => throw StandInMissing();
    internal static unsafe bool TryReadPrimaryRed(GARTARO.ModelCore.NativeElementSet* set, GARTARO.ModelCore.NativeElementChannel* channel, bool includeDefaults) => throw StandInMissing();

    // Called only from Module1's own std and engine code.
    internal static unsafe void AssignBuffer(std.NativeBuffer* a0, std.NativeBuffer* a1) => throw StandInMissing();
    internal static unsafe void AssignConfig(std.ConfigPointer* a0, std.ConfigTarget* a1) => throw StandInMissing();
    internal static unsafe void AssignCorrectionObject(GARTARO.ModelCore.Object.CorrectionObject* a0, GARTARO.ModelCore.Object.CorrectionObject* a1) => throw StandInMissing();
    internal static unsafe void AssignGx(std.NativeGx* a0, std.NativeGx* a1) => throw StandInMissing();
    internal static unsafe void AssignKc(NativeKc* a0, NativeKc* a1) => throw StandInMissing();
    internal static unsafe void AssignLayerMap(std.LayerMap* a0, std.LayerMap* a1) => throw StandInMissing();
    internal static unsafe void AssignNativeObject(std.NativeObject* a0, std.NativeObject* a1) => throw StandInMissing();
    internal static unsafe void AssignNativeRecord(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void AssignRecord(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void AssignRecord39(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void AssignScalingTarget1(GARTARO.ModelCore.Object.ScalingTarget1Object* a0, GARTARO.ModelCore.ScalingParameter1 a1) => throw StandInMissing();
    internal static unsafe void AssignScalingTarget1(GARTARO.ModelCore.Object.ScalingTarget1Object* a0, GARTARO.ModelCore.Object.ScalingTarget1Object* a1) => throw StandInMissing();
    internal static unsafe void AssignScalingTarget2(GARTARO.ModelCore.Object.ScalingTarget2Object* a0, GARTARO.ModelCore.ScalingParameter2 a1) => throw StandInMissing();
    internal static unsafe void AssignScalingTarget2(GARTARO.ModelCore.Object.ScalingTarget2Object* a0, GARTARO.ModelCore.Object.ScalingTarget2Object* a1) => throw StandInMissing();
    internal static unsafe void* BuildHeadNode(NodePn* a0) => throw StandInMissing();
    internal static unsafe ulong BuyHeadNode(std.TreeValueHolder* a0) => throw StandInMissing();
    internal static unsafe std.TreeNode* BuyNode(std.TreeValueHolder* a0, std.TreeValue* a1) => throw StandInMissing();
    internal static unsafe void ClearFgNode(std.FgNode* a0) => throw StandInMissing();
    internal static unsafe void ClearFhNode(std.FhNode* a0) => throw StandInMissing();
    internal static unsafe void ClearFi(std.FiMap* a0) => throw StandInMissing();
    internal static unsafe void ClearGl(std.NativeGl* a0) => throw StandInMissing();
    internal static unsafe void ClearGt(NodeGt* a0) => throw StandInMissing();
    internal static unsafe void ClearKc(NativeKc* a0) => throw StandInMissing();
    internal static unsafe int CompareConfig(std.ConfigPointer* a0, std.ConfigPointer* a1) => throw StandInMissing();
    internal static unsafe void CopyFiMap(std.FiMap* a0, std.FiMap* a1) => throw StandInMissing();
    internal static unsafe void CopyFiNodes(std.FiMap* a0, std.FiMap* a1, std.FiMap._Copy_tag a2) => throw StandInMissing();
    internal static unsafe void CopyGlNodes(std.NativeGl* a0, std.NativeGl* a1, std.NativeGl._Copy_tag a2) => throw StandInMissing();
    internal static unsafe void CopyNativeGl(std.NativeGl* a0, std.NativeGl* a1) => throw StandInMissing();
    internal static unsafe void CopyObjectAua(ObjectAua* a0, ObjectAua* a1) => throw StandInMissing();
    internal static unsafe void CopyRangeImpl(NativeEo* a0, NodeIterator a1, NodeIterator a2, NodeIterator a3, NodeIterator a4, NativeEo a5, std.CopyTag a6) => throw StandInMissing();
    internal static unsafe void CopyRecord(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void CopyRecord39(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void DestroyFiMap(std.FiMap* a0) => throw StandInMissing();
    internal static unsafe void DestroyGl(std.NativeGl* a0) => throw StandInMissing();
    internal static unsafe void DestroyKeyTree(std.KeyTree* a0) => throw StandInMissing();
    internal static unsafe void DestroyLayerMap(std.LayerMap* a0) => throw StandInMissing();
    internal static unsafe void DestroyManagedHandleWrapper(ManagedHandleWrapper* a0) => throw StandInMissing();
    internal static unsafe void DestroyNativeGl(std.NativeGl* a0) => throw StandInMissing();
    internal static unsafe void DestroyNativeGx(std.NativeGx* a0) => throw StandInMissing();
    internal static unsafe void DestroyNativeObject(std.NativeObject* a0) => throw StandInMissing();
    internal static unsafe void DestroyRecord(std.NativeRecord39* a0) => throw StandInMissing();
    internal static unsafe void DestroyRecord36(std.NativeRecord36* a0) => throw StandInMissing();
    internal static unsafe void DestroyRecord37(std.NativeRecord37* a0) => throw StandInMissing();
    internal static unsafe void DestroyRecord39(std.NativeRecord39* a0) => throw StandInMissing();
    internal static unsafe void DestroyRecord40(std.NativeRecord40* a0) => throw StandInMissing();
    internal static unsafe void DestroyValueSource(std.ValueSource* a0) => throw StandInMissing();
    internal static unsafe void DisposeObjectBase(GARTARO.ModelCore.Object.ObjectBase* a0) => throw StandInMissing();
    internal static unsafe void* FindGxNode(std.NativeGx* a0, std.ConfigPointer* a1) => throw StandInMissing();
    internal static unsafe void FindJwNode(std.NativeJw* a0, std.LookupResult* a1, std.ConfigPointer* a2) => throw StandInMissing();
    internal static unsafe void* FindKcNode(NativeKc* a0, std.ConfigPointer* a1) => throw StandInMissing();
    internal static unsafe ulong FindNodeByKey(std.NativeBuffer* a0, GARTARO.ModelCore.RecipeKey* a1) => throw StandInMissing();
    internal static unsafe double GetDoubleValueA(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe double GetDoubleValueB(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe double GetDoubleValueC(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe long GetLongValueA(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe long GetLongValueB(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe long GetLongValueC(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe ulong GetObjectId(GARTARO.ModelCore.Object* a0) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.ProcessingEngine GetProcessingEngineValue(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe bool GlEquals(std.NativeGl* a0, std.NativeGl* a1) => throw StandInMissing();
    internal static unsafe bool HasVariantKey(GARTARO.ModelCore.NativeElementSet* a0, GARTARO.ModelCore.VariantKey a1) => throw StandInMissing();
    internal static unsafe ulong HashCoreUnit(GARTARO.ModelCore.CoreUnit* a0) => throw StandInMissing();
    internal static unsafe ulong HashVariant(GARTARO.ModelCore.NativeElementSet* a0) => throw StandInMissing();
    internal static unsafe void InitLookupFromKey(GARTARO.ModelCore.RecipeTree* a0, std.LookupResult* a1, GARTARO.ModelCore.RecipeKey* a2) => throw StandInMissing();
    internal static unsafe void InsertKc(NativeKc* a0, std.InsertResult* a1, bool a2, std.ConfigPointer* a3, std._Not_a_node_tag a4) => throw StandInMissing();
    internal static unsafe void LookupKey(GARTARO.ModelCore.RecipeTree* a0, std.LookupResult* a1, GARTARO.ModelCore.RecipeKey* a2) => throw StandInMissing();
    internal static unsafe void MoveAssignRecord39(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void MoveFiMap(std.FiMap* a0, std.FiMap* a1) => throw StandInMissing();
    internal static unsafe void MoveNativeGl(std.NativeGl* a0, std.NativeGl* a1) => throw StandInMissing();
    internal static unsafe bool RangesEqualImpl(std.FjIterator a0, std.FjIterator a1, std.FjIterator a2, std.CompareTag a3) => throw StandInMissing();
    internal static unsafe void ReleaseSharedReference(GARTARO.Universal.SharedReference* a0) => throw StandInMissing();
    internal static unsafe void RemoveTracker(VariantSideCarMap* a0, GARTARO.ModelCore.SideCarID* a1) => throw StandInMissing();
    internal static unsafe void ResetIterator(std.TreeConstIterator* a0) => throw StandInMissing();
    internal static unsafe void SetIosBaseFormat(std.ios_base* a0, int a1, int a2) => throw StandInMissing();
    internal static unsafe void SetIosBaseWidth(std.ios_base* a0, int a1) => throw StandInMissing();
    internal static unsafe void SetSharedReference(GARTARO.Universal.SharedReference* a0, long a1) => throw StandInMissing();
    internal static unsafe void StoreAtIterator(std.NativeBuffer* a0, std.TreeMutableIterator* a1, std.TreeIterator a2) => throw StandInMissing();
    internal static unsafe bool TryGetProfile(VariantSideCarMap* a0, GARTARO.ModelCore.SideCarID* a1, GARTARO.ModelCore.LCCProfile* a2) => throw StandInMissing();
    internal static unsafe void __ExceptionPtrCopy(void* a0, void* a1) => throw StandInMissing();
    internal static unsafe void __ExceptionPtrDestroy(void* a0) => throw StandInMissing();
    internal static unsafe void _atexit_m(delegate*<void> a0) => throw StandInMissing();
    internal static unsafe void MoveRecord(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void ngt(GARTARO.Universal.km* a0) => throw StandInMissing();
    internal static unsafe void RunRecordDestructor(std.NativeRecord39* a0) => throw StandInMissing();
    internal static unsafe void njl(std.LayerMap* a0, std.GhIterator* a1, std.FgIterator a2) => throw StandInMissing();
    internal static unsafe void njy(std.FiMap* a0, std.GfIterator* a1, std.FhIterator a2) => throw StandInMissing();
    internal static unsafe void nkk(std.gl* a0, std.gi* a1, std.fj a2) => throw StandInMissing();
    internal static unsafe void* npc(std.MwIterator* a0) => throw StandInMissing();
    internal static unsafe void* npo(std.NbHandle* a0) => throw StandInMissing();
    internal static unsafe void* nqc(std.NeHead* a0) => throw StandInMissing();
    internal static unsafe void* nre(std.NxIterator* a0) => throw StandInMissing();
    internal static unsafe void CopyLayerMap(std.LayerMap* a0, std.LayerMap* a1) => throw StandInMissing();
    internal static unsafe bool RecordsEqual(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void okn(GARTARO.ModelCore.Object.da* a0, GARTARO.ModelCore.Object.da* a1) => throw StandInMissing();
    internal static unsafe void ola(GARTARO.ModelCore.Object.db* a0, GARTARO.ModelCore.Object.db* a1) => throw StandInMissing();
    internal static unsafe void omx(GARTARO.ModelCore.Object.dc* a0, GARTARO.ModelCore.Object.dc* a1) => throw StandInMissing();
    internal static unsafe void onf(GARTARO.ModelCore.Object.dd* a0, GARTARO.ModelCore.Object.dd* a1) => throw StandInMissing();
    internal static unsafe void onq(GARTARO.ModelCore.Object.de* a0, GARTARO.ModelCore.Object.de* a1) => throw StandInMissing();
    internal static unsafe void ool(GARTARO.ModelCore.Object.df* a0, GARTARO.ModelCore.Object.df* a1) => throw StandInMissing();
    internal static unsafe void opp(GARTARO.ModelCore.Object.ObjectKindDj* a0, GARTARO.ModelCore.Object.ObjectKindDj* a1) => throw StandInMissing();
    internal static unsafe void opx(GARTARO.ModelCore.Object.ObjectKindDk* a0, GARTARO.ModelCore.Object.ObjectKindDk* a1) => throw StandInMissing();
    internal static unsafe void oqf(GARTARO.ModelCore.Object.dl* a0, GARTARO.ModelCore.Object.dl* a1) => throw StandInMissing();
    internal static unsafe void oqm(GARTARO.ModelCore.Object.dm* a0, GARTARO.ModelCore.Object.dm* a1) => throw StandInMissing();
    internal static unsafe void oqt(GARTARO.ModelCore.Object.ObjectKindDn* a0, GARTARO.ModelCore.Object.ObjectKindDn* a1) => throw StandInMissing();
    internal static unsafe void* FindLayerMapNode(std.LayerMap* a0, GARTARO.ModelCore.LocalAdjLayerKey* a1) => throw StandInMissing();
    internal static unsafe void* FindFiMapNode(std.FiMap* a0, GARTARO.ModelCore.AdjLayerKey* a1) => throw StandInMissing();
    internal static unsafe void* FindGlNode(std.NativeGl* a0, GARTARO.ModelCore.VariantKey* a1) => throw StandInMissing();
    internal static unsafe void MoveObjectsTo(GARTARO.ModelCore.Object* a0, GARTARO.ModelCore.Object* a1, GARTARO.ModelCore.Object* a2, std.RawBuffer* a3) => throw StandInMissing();
    internal static unsafe type_info* AdjLayerKeyTypeInfo(GARTARO.ModelCore.AdjLayerKey a0) => throw StandInMissing();
    internal static unsafe void puv(GARTARO.ModelCore.Object.ef* a0, GARTARO.ModelCore.ColorCorrection a1) => throw StandInMissing();
    internal static unsafe bool IsKeyBefore(std.cn* a0, std.cn* a1) => throw StandInMissing();
    internal static unsafe void CopyConstructNote(GARTARO.ModelCore.Annotations.Note* a0, GARTARO.ModelCore.Annotations.Note* a1) => throw StandInMissing();
    internal static unsafe void sbm(std.NativeRecord37* a0, GARTARO.ModelCore.Annotations.Note* a1) => throw StandInMissing();
    internal static unsafe void sbt(std.NativeRecord36* a0, GARTARO.ModelCore.Annotations.Line* a1) => throw StandInMissing();
    internal static unsafe void sca(std.NativeRecord40* a0, GARTARO.ModelCore.Point* a1) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.Annotations.Note* CopyNotesTo(GARTARO.ModelCore.Annotations.Note* a0, GARTARO.ModelCore.Annotations.Note* a1, GARTARO.ModelCore.Annotations.Note* a2, std.qk* a3) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.Annotations.Line* CopyLinesTo(GARTARO.ModelCore.Annotations.Line* a0, GARTARO.ModelCore.Annotations.Line* a1, GARTARO.ModelCore.Annotations.Line* a2, std.qm* a3) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.Point* CopyPointsTo(GARTARO.ModelCore.Point* a0, GARTARO.ModelCore.Point* a1, GARTARO.ModelCore.Point* a2, std.qo* a3) => throw StandInMissing();
    internal static unsafe std.cn* AssignCn(std.cn* a0, std.cn* a1) => throw StandInMissing();
    internal static unsafe void sgo(GARTARO.Universal.kn* a0) => throw StandInMissing();
    internal static unsafe void sho(std.jt* a0, std.aho* a1, GARTARO.ModelCore.ImageKey* a2) => throw StandInMissing();
    internal static unsafe void InsertObjectAt(std.NativeRecord39* a0, std.arj* a1, std.gs a2, GARTARO.ModelCore.Object* a3) => throw StandInMissing();
    internal static unsafe int CompareKeys(std.cn* a0, std.cn* a1) => throw StandInMissing();
    internal static unsafe void* FindKeyNode(std.gx* a0, std.cn* a1) => throw StandInMissing();
    internal static unsafe void uxd(std.up* a0) => throw StandInMissing();
    internal static unsafe void DestroyRecord43(std.NativeRecord43* a0) => throw StandInMissing();
    internal static unsafe void DestructVk(std.vk* a0) => throw StandInMissing();
    internal static unsafe void vqm(std.gt* a0) => throw StandInMissing();
    internal static unsafe void LookupVariantKey(std.jx* a0, std.tg* a1, GARTARO.ModelCore.VariantKey* a2) => throw StandInMissing();
    internal static unsafe void AssignNotes(std.NativeRecord37* a0, GARTARO.ModelCore.Annotations.Note* a1, GARTARO.ModelCore.Annotations.Note* a2, std.forward_iterator_tag a3) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.Annotations.Note* MoveNotesTo(GARTARO.ModelCore.Annotations.Note* a0, GARTARO.ModelCore.Annotations.Note* a1, GARTARO.ModelCore.Annotations.Note* a2, std.qk* a3) => throw StandInMissing();
    internal static unsafe void AssignLines(std.NativeRecord36* a0, GARTARO.ModelCore.Annotations.Line* a1, GARTARO.ModelCore.Annotations.Line* a2, std.forward_iterator_tag a3) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.Annotations.Line* MoveLinesTo(GARTARO.ModelCore.Annotations.Line* a0, GARTARO.ModelCore.Annotations.Line* a1, GARTARO.ModelCore.Annotations.Line* a2, std.qm* a3) => throw StandInMissing();
    internal static unsafe void InsertAtHint(std.kc* a0, std.ep* a1, std.ep a2, std.cn* a3, std._Not_a_node_tag a4) => throw StandInMissing();
    internal static unsafe void AssignBjg(GARTARO.ModelCore.Object.bjg* a0, GARTARO.ModelCore.Object.bjg* a1) => throw StandInMissing();
    internal static unsafe void AssignBjh(GARTARO.ModelCore.Object.bjh* a0, GARTARO.ModelCore.Object.bjh* a1) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.Object* vtp(GARTARO.ModelCore.Object* a0, GARTARO.ModelCore.Object* a1, GARTARO.ModelCore.ProcessHistory* a2, std.go a3) => throw StandInMissing();
    internal static unsafe bool EtRangesEqual(std.et a0, std.et a1, std.et a2, std.gk a3) => throw StandInMissing();
    internal static unsafe void ClearRa(std.ra* a0) => throw StandInMissing();
    internal static unsafe ulong HashApeValue(GARTARO.ModelCore.ape* a0) => throw StandInMissing();
    internal static unsafe std.nn* vwb(std.np* a0, std.cn* a1) => throw StandInMissing();
    internal static unsafe void AssignPoints(std.NativeRecord40* a0, GARTARO.ModelCore.Point* a1, GARTARO.ModelCore.Point* a2, std.forward_iterator_tag a3) => throw StandInMissing();
    internal static unsafe GARTARO.ModelCore.Point* MovePointsTo(GARTARO.ModelCore.Point* a0, GARTARO.ModelCore.Point* a1, GARTARO.ModelCore.Point* a2, std.qo* a3) => throw StandInMissing();
    internal static unsafe void CopyAssignRecord(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void CopyAssignSettingsRecord(std.NativeRecord39* a0, std.NativeRecord39* a1) => throw StandInMissing();
    internal static unsafe void ConstructNote(GARTARO.ModelCore.Annotations.Note* a0, GARTARO.ModelCore.Annotations.Note* a1) => throw StandInMissing();

    // Exit handlers whose addresses Module1 registers with _atexit_m.
    static void saq() => throw StandInMissing(); static void say() => throw StandInMissing();
    static void sba() => throw StandInMissing(); static void sgu() => throw StandInMissing();
    static void sgw() => throw StandInMissing(); static void sgy() => throw StandInMissing();
    static void sif() => throw StandInMissing(); static void sih() => throw StandInMissing();
    static void sij() => throw StandInMissing(); static void sip() => throw StandInMissing();
    static void sir() => throw StandInMissing(); static void sit() => throw StandInMissing();
    static void sjm() => throw StandInMissing(); static void sjo() => throw StandInMissing();
    static void sjq() => throw StandInMissing(); static void skd() => throw StandInMissing();
    static void skf() => throw StandInMissing(); static void wam() => throw StandInMissing();
    static void wao() => throw StandInMissing(); static void waq() => throw StandInMissing();
    static void ExitHandlerOne() => throw StandInMissing(); static void ExitHandlerTwo() => throw StandInMissing();
    static void ExitHandlerThree() => throw StandInMissing();
    static void ExitHandlerFour() => throw StandInMissing();
    static void ExitHandlerFive() => throw StandInMissing(); static void ExitHandlerSix() => throw StandInMissing();
    static void RunExitCleanup() => throw StandInMissing();
    static void RunSecondExitCleanup() => throw StandInMissing();
    static void RunThirdExitCleanup() => throw StandInMissing();
}
