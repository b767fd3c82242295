/*
 * Declares one class of public string constants, each naming a recipe property and each holding a
 * value spelled exactly like its own identifier, from RecipeVersionXML through WinOpenWith. The
 * class has no methods and no state. Callers refer to these constants instead of retyping the
 * literals, so a misspelled key fails to compile rather than becoming a second, silently different
 * string.
 */
using System;

using RecipePropertyString = GARTARO.C1.Core.RecipePropertyStrings;

namespace GARTARO.C1.Core
{
    /// <summary>
    /// Every member below keeps the same rule: its value is its identifier, character for character
    /// and case for case, so nameof(RecipePropertyStrings.CropIgnore) and
    /// RecipePropertyStrings.CropIgnore give the same string. Keep that when adding a key.
    /// </summary>
    public class RecipePropertyStrings
    {

        /// <summary>
        /// Each value is const, so it is copied into calling assemblies at compile time. A changed
        /// value here reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const String RecipeVersionXML = "RecipeVersionXML";

        /// <summary>
        /// String equality in .NET is ordinal and case-sensitive by default, so a spelling that
        /// differs only in case would not equal this value.
        /// </summary>
        public const String CropIgnore = "CropIgnore";

        public const String DestinationRootFolder = "DestinationRootFolder";
        public const String DestinationRootFolderCustom = "DestinationRootFolderCustom";
        public const String DestinationRootFolderPath = "DestinationRootFolderPath";
        public const String DestinationSubFolder = "DestinationSubFolder";
        public const String DestinationSubName = "DestinationSubName";

        public const String FileFormat = "FileFormat";

        public const String ICCOutputProfile = "ICCOutputProfile";
        public const String ICCShowAllProfiles = "ICCShowAllProfiles";

        public const String IncludeAnnotations = "IncludeAnnotations";
        public const String IncludeOverlay = "IncludeOverlay";

        public const String JpegBitDepth = "JpegBitDepth";
        public const String JpegQuality = "JpegQuality";

        public const String MacCreateFileIcon = "MacCreateFileIcon";
        public const String MacOpenWith = "MacOpenWith";

        public const String MetadataIncludeAllOther = "MetadataIncludeAllOther";
        public const String MetadataIncludeCameraData = "MetadataIncludeCameraData";
        public const String MetadataIncludeCopyright = "MetadataIncludeCopyright";
        public const String MetadataIncludeGPS = "MetadataIncludeGPS";
        public const String MetadataIncludeKeywords = "MetadataIncludeKeywords";
        public const String MetadataIncludeRating = "MetadataIncludeRating";
        public const String MetadataSelectedLibrariesWhitelist = "MetadataSelectedLibrariesWhitelist";

        public const String ProcessQuality = "ProcessQuality";

        public const String RecipeEnabled = "RecipeEnabled";
        public const String RecipeName = "RecipeName";
        public const String RecipeSortIndex = "RecipeSortIndex";
        public const String RecipeUniqueIdentifier = "RecipeUniqueIdentifier";
        /// <summary>
        /// RecipeVersion is a different key from RecipeVersionXML at the top of the class. The
        /// shorter string is a prefix of the longer, so only a whole-value comparison tells the two
        /// apart.
        /// </summary>
        public const String RecipeVersion = "RecipeVersion";

        public const String Resolution = "Resolution";
        public const String ResolutionUnit = "ResolutionUnit";

        /// <summary>
        /// The nine scaling keys are separate literals. ScalingWidthByHeight is not built by
        /// joining ScalingWidth and ScalingHeight.
        /// </summary>
        public const String ScalingBoundingBox = "ScalingBoundingBox";
        public const String ScalingFixed = "ScalingFixed";
        public const String ScalingHeight = "ScalingHeight";
        public const String ScalingLongEdge = "ScalingLongEdge";
        public const String ScalingMethod = "ScalingMethod";
        public const String ScalingNeverUpscale = "ScalingNeverUpscale";
        public const String ScalingShortEdge = "ScalingShortEdge";
        public const String ScalingWidth = "ScalingWidth";
        public const String ScalingWidthByHeight = "ScalingWidthByHeight";

        public const String SharpeningDisable = "SharpeningDisable";
        public const String SharpeningMethod = "SharpeningMethod";

        public const String TiffBitDepth = "TiffBitDepth";
        public const String TiffCompressionMethod = "TiffCompressionMethod";
        public const String TiffNoThumbnail = "TiffNoThumbnail";
        public const String TiffTileDimension = "TiffTileDimension";

        /// <summary>
        /// The watermark group does not follow strict alphabetical order: WatermarkTextColor leads,
        /// and FontSize follows its Pixel and Point variants. Declaration order has no effect on
        /// any value.
        /// </summary>
        public const String WatermarkTextColor = "WatermarkTextColor";
        public const String WatermarkFontName = "WatermarkFontName";
        public const String WatermarkFontSizePixel = "WatermarkFontSizePixel";
        public const String WatermarkFontSizePoint = "WatermarkFontSizePoint";
        public const String WatermarkFontSize = "WatermarkFontSize";
        public const String WatermarkFontStrikeThrough = "WatermarkFontStrikeThrough";
        public const String WatermarkFontStrikeThroughColor = "WatermarkFontStrikeThroughColor";
        public const String WatermarkFontType = "WatermarkFontType";
        public const String WatermarkFontUnderline = "WatermarkFontUnderline";
        public const String WatermarkFontUnderlineColor = "WatermarkFontUnderlineColor";
        public const String WatermarkImageFilePath = "WatermarkImageFilePath";
        public const String WatermarkImageOpacity = "WatermarkImageOpacity";
        public const String WatermarkImagePlacementH = "WatermarkImagePlacementH";
        public const String WatermarkImagePlacementV = "WatermarkImagePlacementV";
        public const String WatermarkImageScale = "WatermarkImageScale";
        public const String WatermarkText = "WatermarkText";
        public const String WatermarkTextOpacity = "WatermarkTextOpacity";
        public const String WatermarkTextPlacementH = "WatermarkTextPlacementH";
        public const String WatermarkTextPlacementV = "WatermarkTextPlacementV";
        public const String WatermarkTextRelativeSize = "WatermarkTextRelativeSize";
        public const String WatermarkTextScale = "WatermarkTextScale";
        public const String WatermarkType = "WatermarkType";

        /// <summary>
        /// WinOpenWith and MacOpenWith are distinct keys with distinct values, not one key shared
        /// by both.
        /// </summary>
        public const String WinOpenWith = "WinOpenWith";
    }
}
