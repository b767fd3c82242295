/*
 * Translates between the core library's enums and the wrapper's own enums for colour correction
 * types and scaling units, and checks whether core enum values for export, metadata, sharpening,
 * watermark and crop settings are among the members each method lists. Every method is a static
 * switch that reads no field, so the methods can be called in any order and from any caller
 * without setup. The converters come in pairs that mirror each other, so a known value converted
 * one way and then back returns unchanged. For an unlisted value, each converter reports a failure
 * and then returns a fixed default instead of throwing.
 */
using System.Diagnostics;

internal partial class Module1
{
    /// <summary>
    /// Returns true for exactly five layer keys (opacity, mask, enabled, name, type) and false for
    /// every other key, including integer values cast to AdjLayerKey that match no declared member.
    /// </summary>
    internal static bool IsSpecialAdjLayerKey(GARTARO.ModelCore.AdjLayerKey aKey)
    {
        switch (aKey)
        {
            case GARTARO.ModelCore.AdjLayerKey.LayerOpacity:
            case GARTARO.ModelCore.AdjLayerKey.LayerMask:
            case GARTARO.ModelCore.AdjLayerKey.LayerEnabled:
            case GARTARO.ModelCore.AdjLayerKey.LayerName:
            case GARTARO.ModelCore.AdjLayerKey.LayerType:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Maps the core's three pie types one to one onto the wrapper's CorrectionType, for example
    /// SkinTone becomes Skin. ToColorCorrectionPieType2 is its inverse.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionType4(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case GARTARO.ModelCore.ColorCorrectionPieType.Advanced:
                return ModelCoreWrapper.CorrectionType.Adv;
            case GARTARO.ModelCore.ColorCorrectionPieType.SkinTone:
                return ModelCoreWrapper.CorrectionType.Skin;
        }
        // Only reached when argType matches none of the three cases, such as a raw integer cast to
        // the enum.
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        // Whatever DebugEx.Fail does, the method still returns Adv when control comes back here.
        // An unknown value therefore ends up as Advanced after a round trip through
        // ToColorCorrectionPieType2, and the original value is lost.
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    /// <summary>
    /// Inverse of ToCorrectionType4, for example Adv becomes Advanced. Converting Basic, Adv or
    /// Skin to the core type and back gives the starting value.
    /// </summary>
    internal static GARTARO.ModelCore.ColorCorrectionPieType ToColorCorrectionPieType2(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return GARTARO.ModelCore.ColorCorrectionPieType.Advanced;
            case ModelCoreWrapper.CorrectionType.Skin:
                return GARTARO.ModelCore.ColorCorrectionPieType.SkinTone;
        }
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        // Falls back to Advanced, the counterpart of the Adv fallback in ToCorrectionType4, so
        // both directions default to the same kind of correction.
        return GARTARO.ModelCore.ColorCorrectionPieType.Advanced;
    }

    /// <summary>
    /// Maps the four core scaling units onto the wrapper units with the same names. Unlike the
    /// colour correction converters, failure is reported through System.Diagnostics.Debug rather
    /// than DebugEx.
    /// </summary>
    internal static ModelCoreWrapper.ScalingUnit ToWrapperScalingUnit2(GARTARO.ModelCore.ScalingUnit argUnit)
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
        // Debug.Fail is conditional on the DEBUG symbol, so in builds without it this call is
        // removed and an unknown unit silently becomes Pixel.
        Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    /// <summary>
    /// Inverse of ToWrapperScalingUnit2, so Inch maps to Inch and Centimeter to Centimeter in both
    /// directions.
    /// </summary>
    internal static GARTARO.ModelCore.ScalingUnit ToCoreScalingUnit(ModelCoreWrapper.ScalingUnit argUnit)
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
        // As with the opposite direction, an unknown unit defaults to Pixel, so a round trip of an
        // unknown value ends at Pixel.
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }

    /// <summary>
    /// Accepts None, Flat and Hierarchical. Because a C# enum variable can hold any value of its
    /// underlying type, this catches values that were cast in or read from stored data but match no
    /// listed member.
    /// </summary>
    internal static bool IsValidIncludeKeywordsMode(GARTARO.ModelCore.MetadataIncludeKeywordsMode m)
    {
        switch (m)
        {
            case GARTARO.ModelCore.MetadataIncludeKeywordsMode.None:
            case GARTARO.ModelCore.MetadataIncludeKeywordsMode.Flat:
            case GARTARO.ModelCore.MetadataIncludeKeywordsMode.Hierarchical:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// True for the four listed roots: Output, Capture, Source and Custom. Any other value of
    /// DestinationRootFolder gives false.
    /// </summary>
    internal static bool IsValidDestinationRootFolder(GARTARO.ModelCore.DestinationRootFolder d)
    {
        switch (d)
        {
            case GARTARO.ModelCore.DestinationRootFolder.Output:
            case GARTARO.ModelCore.DestinationRootFolder.Capture:
            case GARTARO.ModelCore.DestinationRootFolder.Source:
            case GARTARO.ModelCore.DestinationRootFolder.Custom:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Accepts nine formats. A value such as (FileFormat)999 falls through to default and returns
    /// false, and so does any declared member not named here.
    /// </summary>
    internal static bool IsValidFileFormat(GARTARO.ModelCore.FileFormat f)
    {
        switch (f)
        {
            case GARTARO.ModelCore.FileFormat.Jpeg:
            case GARTARO.ModelCore.FileFormat.Tiff:
            case GARTARO.ModelCore.FileFormat.Png:
            case GARTARO.ModelCore.FileFormat.Psd:
            case GARTARO.ModelCore.FileFormat.Dng:
            case GARTARO.ModelCore.FileFormat.JpegXR:
            case GARTARO.ModelCore.FileFormat.Jpeg2000:
            case GARTARO.ModelCore.FileFormat.WebP:
            case GARTARO.ModelCore.FileFormat.Heif:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only Standard and High pass; anything else returns false.
    /// </summary>
    internal static bool IsValidProcessQuality(GARTARO.ModelCore.ProcessQuality q)
    {
        switch (q)
        {
            case GARTARO.ModelCore.ProcessQuality.Standard:
            case GARTARO.ModelCore.ProcessQuality.High:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// None is listed as valid here, so a resolution with no unit passes this check alongside Inch
    /// and Centimeter.
    /// </summary>
    internal static bool IsValidResolutionUnit(GARTARO.ModelCore.ResolutionUnit u)
    {
        switch (u)
        {
            case GARTARO.ModelCore.ResolutionUnit.Inch:
            case GARTARO.ModelCore.ResolutionUnit.Centimeter:
            case GARTARO.ModelCore.ResolutionUnit.None:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Accepts seven methods, from fixed size through width, height, dimensions, long edge and
    /// short edge to percentage. The check looks only at the enum value; it does not inspect any
    /// size or percentage that goes with it.
    /// </summary>
    internal static bool IsValidScalingMethod(GARTARO.ModelCore.ScalingMethod m)
    {
        switch (m)
        {
            case GARTARO.ModelCore.ScalingMethod.Fixed:
            case GARTARO.ModelCore.ScalingMethod.Width:
            case GARTARO.ModelCore.ScalingMethod.Height:
            case GARTARO.ModelCore.ScalingMethod.Dimensions:
            case GARTARO.ModelCore.ScalingMethod.LongEdge:
            case GARTARO.ModelCore.ScalingMethod.ShortEdge:
            case GARTARO.ModelCore.ScalingMethod.Percentage:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Off, Print and Screen are valid; every other value returns false.
    /// </summary>
    internal static bool IsValidSharpeningOutputMethod(GARTARO.ModelCore.SharpeningOutputMethod m)
    {
        switch (m)
        {
            case GARTARO.ModelCore.SharpeningOutputMethod.Off:
            case GARTARO.ModelCore.SharpeningOutputMethod.Print:
            case GARTARO.ModelCore.SharpeningOutputMethod.Screen:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The order of the cases (Low before Off) does not matter, because all five labels share the
    /// same true result.
    /// </summary>
    internal static bool IsValidSharpeningOutputControl(GARTARO.ModelCore.SharpeningOutputControl m)
    {
        switch (m)
        {
            case GARTARO.ModelCore.SharpeningOutputControl.Low:
            case GARTARO.ModelCore.SharpeningOutputControl.Off:
            case GARTARO.ModelCore.SharpeningOutputControl.Medium:
            case GARTARO.ModelCore.SharpeningOutputControl.High:
            case GARTARO.ModelCore.SharpeningOutputControl.Custom:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Accepts no compression, LZW and Zip. Other values of TiffCompressionMethod return false.
    /// </summary>
    internal static bool IsValidTiffCompressionMethod(GARTARO.ModelCore.TiffCompressionMethod m)
    {
        switch (m)
        {
            case GARTARO.ModelCore.TiffCompressionMethod.None:
            case GARTARO.ModelCore.TiffCompressionMethod.Lzw:
            case GARTARO.ModelCore.TiffCompressionMethod.Zip:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// None counts as a valid watermark type, so "no watermark" passes the same check as Text and
    /// Image.
    /// </summary>
    internal static bool IsValidWatermarkType(GARTARO.ModelCore.WatermarkType t)
    {
        switch (t)
        {
            case GARTARO.ModelCore.WatermarkType.None:
            case GARTARO.ModelCore.WatermarkType.Text:
            case GARTARO.ModelCore.WatermarkType.Image:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Meter, Inch and Feet are the three accepted viewing distance units.
    /// </summary>
    internal static bool IsValidViewingDistanceUnit(GARTARO.ModelCore.SharpeningOutputViewingDistanceUnit s)
    {
        switch (s)
        {
            case GARTARO.ModelCore.SharpeningOutputViewingDistanceUnit.Meter:
            case GARTARO.ModelCore.SharpeningOutputViewingDistanceUnit.Inch:
            case GARTARO.ModelCore.SharpeningOutputViewingDistanceUnit.Feet:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Crop, Ignore and Embed pass; any other value returns false.
    /// </summary>
    internal static bool IsValidCropExportMethod(GARTARO.ModelCore.CropExportMethod m)
    {
        switch (m)
        {
            case GARTARO.ModelCore.CropExportMethod.Crop:
            case GARTARO.ModelCore.CropExportMethod.Ignore:
            case GARTARO.ModelCore.CropExportMethod.Embed:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Produces exactly the same mapping and fallback as ToCorrectionType4: Basic to Basic,
    /// Advanced to Adv, SkinTone to Skin, and Adv for anything else.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionTypeChecked(GARTARO.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case GARTARO.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case GARTARO.ModelCore.ColorCorrectionPieType.Advanced:
                return ModelCoreWrapper.CorrectionType.Adv;
            case GARTARO.ModelCore.ColorCorrectionPieType.SkinTone:
                return ModelCoreWrapper.CorrectionType.Skin;
        }
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    /// <summary>
    /// Mirrors ToColorCorrectionPieType2 case for case and also falls back to Advanced for an
    /// unknown value.
    /// </summary>
    internal static GARTARO.ModelCore.ColorCorrectionPieType ToColorCorrectionPieTypeChecked(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return GARTARO.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return GARTARO.ModelCore.ColorCorrectionPieType.Advanced;
            case ModelCoreWrapper.CorrectionType.Skin:
                return GARTARO.ModelCore.ColorCorrectionPieType.SkinTone;
        }
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return GARTARO.ModelCore.ColorCorrectionPieType.Advanced;
    }

    /// <summary>
    /// Same mapping as ToWrapperScalingUnit2. Like that method, it reports unknown units with
    /// Debug.Fail and returns Pixel.
    /// </summary>
    internal static ModelCoreWrapper.ScalingUnit ToWrapperScalingUnitChecked(GARTARO.ModelCore.ScalingUnit argUnit)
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
    /// Same mapping as ToCoreScalingUnit, converting each of the four wrapper units back to the
    /// core unit with the same name.
    /// </summary>
    internal static GARTARO.ModelCore.ScalingUnit ToCoreScalingUnitChecked(ModelCoreWrapper.ScalingUnit argUnit)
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
        // Without the DEBUG symbol this call is dropped, so an unlisted unit returns Pixel with no
        // report at all.
        Debug.Fail("Unknown scaling unit");
        return GARTARO.ModelCore.ScalingUnit.Pixel;
    }
}
