// Stand-in for the native engine's types named by the engine wrapper (006): GARTARO.ModelCore, GARTARO.Universal,
// P1.ModelCore and those Module1 names with no namespace. Opaque structs reached through pointers and raw offsets,
// the engine's enums, and the few value structs the wrapper copies by value (scaling, point, crop, RGB, id).
namespace GARTARO.ModelCore
{
    public struct Buffer { } public struct ColorCorrection { } public struct ColorCorrectionList { }
    public struct CoreEk { } public struct CoreEl { } public struct CoreRecord { } public struct CoreUnit { }
    public struct CoreUnitHasher { } public struct CropSettings { } public struct ICCProfile { }
    public struct ImageKey { } public struct InMemorySideCar { } public struct LCCProfile { }
    public struct LayerSettings { } public struct NativeColorList { } public struct NativeDictionary { }
    public struct NativeDictionary2 { } public struct NativeElementChannel { } public struct NativeElementSet { }
    public struct ProcessHistory { } public struct RecipeKey { } public struct RecipeTree { }
    public struct Sharpening { } public struct SideCarHandler { } public struct SideCarID { }
    public struct Size { } public struct VariantSideCarMap { } public struct VariantSideCarTrackers { }
    public struct Vignetting { } public struct ape { } public struct co { } public struct cq { }
    public struct cr { } public struct cs { } public struct ek { }
    public struct Annotations { public struct Line { } public struct Note { } }
    public struct Object
    {
        public struct CorrectionObject { } public struct ObjectBase { } public struct ObjectKindDj { }
        public struct ObjectKindDk { } public struct ObjectKindDn { } public struct ReleasableObjectAry { }
        public struct ReleasableObjectArz { } public struct ReleasableObjectAsa { }
        public struct ReleasableObjectAsb { } public struct ReleasableObjectAsc { }
        public struct ReleasableObjectAsd { } public struct ReleasableObjectAse { }
        public struct ReleasableObjectAsf { } public struct ReleasableObjectAsg { }
        public struct ReleasableObjectAsh { } public struct ReleasableObjectAsi { }
        public struct ReleasableObjectAsj { } public struct ScalingTarget1Object { }
        public struct ScalingTarget2Object { } public struct bjg { } public struct bjh { } public struct da { }
        public struct db { } public struct dc { } public struct dd { } public struct de { } public struct df { }
        public struct dl { } public struct dm { } public struct ds { } public struct dt { } public struct du { }
        public struct dv { } public struct dw { } public struct dx { } public struct dy { } public struct dz { }
        public struct ea { } public struct ef { }
    }
    public enum AdjLayerKey { LayerOpacity, LayerMask, LayerEnabled, LayerName, LayerType, AdjLayerKey, AdjExpLayerKey }
    public enum CanvasClip { CanvasClipNone, CanvasClipWarpLoose, CanvasClipWarpTight }
    public enum CanvasFlip { None, Horizontal, Vertical }
    public enum ChromAberOrigin { OriginNone, fromLensDB, custom }
    public enum ClarityMethod { ClarityNeutral, ClarityPunch, ClarityClassic, ClarityNatural }
    public enum ColorCorrectionPieType { Basic, Advanced, SkinTone, Adv = Advanced, Skin = SkinTone }
    public enum CropExportMethod { Ignore, Crop, Embed }
    public enum CropType { }
    public enum DestinationRootFolder { Capture, Output, Source, Custom }
    public enum FileFormat { Jpeg, Tiff, Png, Psd, Dng, Jpeg2000, JpegXR, Heif, WebP }
    public enum FilmGrainType { GrainFineGrain, GrainSilverRich, GrainSoft, GrainCubicGrain, GrainTabularGrain, GrainHarsh }
    public enum LayerSideCarType { Adjustment }
    public enum LocalAdjLayerKey { }
    public enum MetadataIncludeKeywordsMode { None, Flat, Hierarchical }
    public enum MultiShotType { }
    public enum ProcessQuality { Standard, High }
    public enum ProcessingEngine { }
    public enum ResolutionUnit { None, Inch, Centimeter }
    public enum ScalingMethod { Fixed, Percentage, Width, Height, Dimensions, LongEdge, ShortEdge }
    public enum ScalingUnit { Pixel, Inch, Millimeter, Centimeter, suPixel = Pixel, suInch = Inch, suMillimeter = Millimeter, suCentimeter = Centimeter }
    public enum SharpeningOutputControl { Off, Low, Medium, High, Custom }
    public enum SharpeningOutputMethod { Off, Screen, Print }
    public enum SharpeningOutputViewingDistanceUnit { Meter, Feet, Inch }
    public enum TechnicalProcessingMethod { Photography, Scientific, ReproFilmNegatives, ReproFilmPositives }
    public enum TiffCompressionMethod { None, Lzw, Zip }
    public enum UsmMethod { UsmClassic, UsmSmooth, UsmEdge }
    public enum VariantKey { ProcessingEngine, LongValueA, LongValueB, LongValueC, DoubleValueA, DoubleValueB, DoubleValueC }
    public enum VignettingCenter { Crop, Camera, Lens, Custom }
    public enum VignettingShape { Circular, Elliptic }
    public enum WatermarkType { None, Text, Image }
    public struct ScalingParameter1 { public float Amount; public ScalingUnit Unit; }
    public struct ScalingParameter2 { public float Height, Width; public ScalingUnit Unit; }
    public struct Point { public float X, Y; public static implicit operator System.Drawing.PointF(Point p) => new System.Drawing.PointF(p.X, p.Y); }
    public struct Crop { public float CenterX, CenterY, Width, Height; }
    public struct RGB { public float R, G, B; }
    public unsafe struct UniqueId { private fixed byte m_bytes[16]; public void initialize() { for (int i = 0; i < 16; i++) m_bytes[i] = 0; } }
}
namespace GARTARO.ModelCore.Persistency
{
    public struct ImageAndVariants { }
}
namespace GARTARO.Universal
{
    public struct SharedReference { } public struct StringIconPair { } public struct km { } public struct kn { }
    public struct Log { public struct KeyValueVariant { public struct Value { } } }
}
namespace P1.ModelCore
{
    public enum ColorCorrectionPieType { Basic, Advanced, Skin }
    public enum ScalingUnit { Pixel, Inch, Millimeter, Centimeter }
}
public struct CoreAub { } public struct ManagedHandleWrapper { } public struct NativeCw { }
public struct NativeEo { } public struct NativeHandle { } public struct NativeJv { }
public struct NativeKc { } public struct NativePointerAuc { } public struct NativePointerAud { }
public struct NativeRecord41 { } public struct NodeEs { } public struct NodeGt { }
public struct NodeIterator { } public struct NodeLink { } public struct NodeNo { } public struct NodePm { }
public struct NodePn { } public struct NodePnRef { } public struct NodePp { } public struct NodeValue { }
public struct ObjectAua { } public struct type_info { }
