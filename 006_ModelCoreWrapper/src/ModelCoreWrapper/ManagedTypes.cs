namespace ModelCoreWrapper
{
    // Managed mirrors of the engine's enums. Those that the wrapper casts by number keep the engine's order.
    public enum CanvasFlip { None, Horizontal, Vertical }
    public enum CanvasClip { None, WarpLoose, WarpTight }
    public enum ClarityMethod { Neutral, Punch, Classic, Natural }
    public enum FilmGrainType { FineGrain, SilverRich, Soft, CubicGrain, TabularGrain, Harsh }
    public enum UsmMethod { Classic, Smooth, Edge }
    public enum TechnicalProcessingMethod { Photography, Scientific, ReproFilmNegatives, ReproFilmPositives }
    public enum VignettingCenter { Crop, Camera, Lens, Custom }
    public enum VignettingShape { Circular, Elliptic }
    public enum CorrectionType { Basic, Adv, Skin }
    public enum ScalingUnit { Pixel, Inch, Millimeter, Centimeter }
    public enum CropExportMethod { Ignore, Crop, Embed }
    public enum DestinationRootFolder { Capture, Output, Source, Custom }
    public enum FileFormat { Jpeg, Tiff, Png, Psd, Dng, Jpeg2000, JpegXR, Heif, WebP }
    public enum MetadataIncludeKeywordsMode { None, Flat, Hierarchical }
    public enum RecipeProcessQuality { Standard, High }
    public enum ResolutionUnit { None, Inch, Centimeter }
    public enum ScalingMethod { Fixed, Percentage, Width, Height, Dimensions, LongEdge, ShortEdge }
    public enum SharpeningOutputControl { Off, Low, Medium, High, Custom }
    public enum SharpeningOutputMethod { Off, Screen, Print }
    public enum SharpeningOutputViewingDistanceUnit { Meter, Feet, Inch }
    public enum TiffCompressionMethod { None, Lzw, Zip }
    public enum WatermarkType { None, Text, Image }
    // The engine ids these stand for are not named anywhere in the code; values pass through by number.
    public enum CoProcessingEngine { }
    public enum SetCropType { }
    public enum McMultiShotType { }

    /// <summary>Root of the smart-layer property types.</summary>
    public abstract class McSmartLayerProperty { }

    /// <summary>Managed sidecar callback, held by the native SideCarHanderInterop through a GC handle.</summary>
    public interface IMcSideCarHandler { }

    internal struct SideCarHanderInterop { }

    internal static class EngineMapper
    {
        internal static unsafe CoProcessingEngine ProcessingEngineNativeToManaged(GARTARO.ModelCore.ProcessingEngine* engine) => (CoProcessingEngine)(*(int*)engine);

        internal static GARTARO.ModelCore.ProcessingEngine ProcessingEngineManagedToNative(CoProcessingEngine engine) => (GARTARO.ModelCore.ProcessingEngine)(int)engine;
    }
}

namespace GARTARO.C1.Common
{
    public enum ChromaticAberrationOrigin { None, FromLensDB, Custom }
}
