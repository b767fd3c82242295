// Stand-in for the C++ standard library types that the engine wrapper (006) names. The wrapper touches
// them only through pointers and raw offsets, so empty unmanaged structs do; nothing here has a layout.
namespace std
{
    public struct AllocatorA { } public struct AllocatorC { } public struct AllocatorPair { }
    public struct AllocatorPointer { } public struct AnnotationsHasher { } public struct BlockHandle { }
    public struct BlockView { } public struct ByteAllocator { } public struct ByteBlock { }
    public struct CharAllocator { } public struct CharBufferHolder { } public struct ColorCorrectionHasher { }
    public struct CompareTag { } public struct ComparerPair { } public struct CompressedPair { }
    public struct CompressedPairBase { } public struct ConfigIterator { } public struct ConfigPointer { }
    public struct ConfigTarget { } public struct CopyTag { } public struct CropHasher { }
    public struct DefaultDeleter { } public struct DispatchTag { } public struct EmptyStateA { }
    public struct EmptyStateB { } public struct EntryAllocator { } public struct EntryHandle { }
    public struct EntryHandleAllocator { } public struct EntryIterator { } public struct EntryPointer { }
    public struct FgNode { } public struct FhNode { } public struct FjIterator { } public struct FnIterator { }
    public struct GfIterator { } public struct GhIterator { } public struct GiIterator { }
    public struct HandlePointer { } public struct HandleSlot { } public struct InsertResult { }
    public struct IntKeyHasher { } public struct IteratorPointer { } public struct KeyAccessor { }
    public struct KeyComparer { } public struct KeyCursor { } public struct KeyEntry { }
    public struct KeyHolder { } public struct KeyPair { } public struct KeyTree { }
    public struct KeyTreeHolder { } public struct KeyTuple { } public struct LayerMap { }
    public struct ListCompressedPair { } public struct ListCompressedPairBase { } public struct ListIterator { }
    public struct ListNode { } public struct ListPointer { } public struct LookupResult { }
    public struct MapIterator { } public struct MnAllocator { } public struct ModeFlags { }
    public struct MoveTag { } public struct MwIterator { } public struct NativeDictionary { }
    public struct NativeFk { } public struct NativeGx { } public struct NativeJw { } public struct NativeJx { }
    public struct NativeJz { } public struct NativeObject { } public struct NativeRecord03 { }
    public struct NativeRecord06 { } public struct NativeRecord06Holder { }
    public struct NativeRecord06Target { } public struct NativeRecord08 { } public struct NativeRecord10 { }
    public struct NativeRecord11 { } public struct NativeRecord13 { } public struct NativeRecord14 { }
    public struct NativeRecord14Holder { } public struct NativeRecord14Target { }
    public struct NativeRecord15 { } public struct NativeRecord15Holder { }
    public struct NativeRecord15Target { } public struct NativeRecord18 { } public struct NativeRecord28 { }
    public struct NativeRecord30 { } public struct NativeRecord31 { } public struct NativeRecord32 { }
    public struct NativeRecord35 { } public struct NativeRecord36 { } public struct NativeRecord37 { }
    public struct NativeRecord39 { } public struct NativeRecord40 { } public struct NativeRecord43 { }
    public struct NbHandle { } public struct NeHead { } public struct NkIterator { } public struct NlIterator { }
    public struct NoOpDeleter { } public struct NoOpPolicy { } public struct NoOpTag { }
    public struct NodeAllocator { } public struct NodeCompressedPair { } public struct NodeCursor { }
    public struct NodeHandle { } public struct NodeHandleAllocator { } public struct NodeList { }
    public struct NodeListHolder { } public struct NodeListIterator { } public struct NodeNi { }
    public struct NodeNm { } public struct NodePointer { } public struct NodeValueRef { }
    public struct NxIterator { } public struct ObIterator { } public struct ObjectAllocator { }
    public struct ObjectBlock { } public struct ObjectCursor { } public struct ObjectHasher { }
    public struct ObjectIterator { } public struct ObjectPointer { } public struct ObjectStorage { }
    public struct ObjectTag { } public struct ObjectView { } public struct PairSource { }
    public struct PairTarget { } public struct PcIterator { } public struct PiIterator { }
    public struct PjIterator { } public struct PointAllocator { } public struct PointHasher { }
    public struct PointerHolder { } public struct PointerList { } public struct PointerOwner { }
    public struct PointerSlot { } public struct RawBuffer { } public struct RgbHasher { }
    public struct SByteAllocator { } public struct SizeHasher { } public struct StdString { }
    public struct StorageRef { } public struct StringIterator { } public struct TreeConstIterator { }
    public struct TreeIterator { } public struct TreeMutableIterator { } public struct TreeNode { }
    public struct TreeNodeBase { } public struct TreeValue { } public struct TreeValueHolder { }
    public struct UlongKeyHasher { } public struct UuidHasher { } public struct ValueSource { }
    public struct ValueTarget { } public struct VariantHasher { } public struct _Container_base0 { }
    public struct _Container_base12 { } public struct _Exact_args_t { } public struct _Fnv1a_hasher { }
    public struct _Iterator_base0 { } public struct _Iterator_base12 { } public struct _Not_a_node_tag { }
    public struct _Ref_count_base { } public struct _Trivially_copyable_ptr_iterator_tag { }
    public struct afn { } public struct aho { } public struct ahx { } public struct aik { } public struct aqe { }
    public struct aqg { } public struct aqh { } public struct aqi { } public struct aqk { } public struct ard { }
    public struct ari { } public struct arj { } public struct bka { } public struct bkb { } public struct bkc { }
    public struct bke { } public struct bkf { } public struct bkg { } public struct bkh { } public struct bki { }
    public struct bkj { } public struct cn { } public struct cw { } public struct cx { } public struct cy { }
    public struct eo { } public struct ep { } public struct eq { } public struct es { } public struct et { }
    public struct ev { } public struct exception_ptr { } public struct ez { } public struct fk { }
    public struct fl { } public struct forward_iterator_tag { } public struct gi { } public struct gj { }
    public struct gk { } public struct gl { } public struct go { } public struct gs { } public struct gt { }
    public struct gx { } public struct ios_base { } public struct jt { } public struct jv { }
    public struct jx { } public struct kb { } public struct kc { } public struct na { } public struct nd { }
    public struct nf { } public struct ng { } public struct nh { } public struct ni { } public struct nj { }
    public struct nk { } public struct nm { } public struct nn { } public struct np { } public struct oa { }
    public struct og { } public struct oh { } public struct oy { } public struct pk { } public struct pn { }
    public struct pp { } public struct qd { } public struct qj { } public struct qk { } public struct ql { }
    public struct qm { } public struct qn { } public struct qo { } public struct qq { } public struct qx { }
    public struct qy { } public struct ra { } public struct random_access_iterator_tag { } public struct rf { }
    public struct rh { } public struct rj { } public struct rl { } public struct ro { } public struct sd { }
    public struct sw { } public struct sx { } public struct sz { } public struct tg { } public struct up { }
    public struct vk { } public struct vq { } public struct vs { }
    public struct BlockPointer { public struct BxtyMv { } }
    public struct CharBuffer { public struct BxtyMu { } }
    public struct FiMap { public struct _Copy_tag { } }
    public struct NativeBuffer { public struct _Copy_tag { } }
    public struct NativeGl { public struct _Copy_tag { } }
    public struct mu { public struct BxtyMu { } }
    public struct n { public struct __l2 { public struct er { } } }
    public struct fj { public static implicit operator fj(gi v) => default; }
    public struct FgIterator { public static implicit operator FgIterator(GhIterator v) => default; }
    public struct FhIterator { public static implicit operator FhIterator(GfIterator v) => default; }
}
