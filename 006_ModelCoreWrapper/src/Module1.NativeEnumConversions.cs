/*
 * Converts scaling units and color correction types between the managed and native enums in both
 * directions. Each value is mapped case by case rather than by numeric cast, so the two enums need
 * not share values. An unlisted value reports a failure and falls back to a default: Pixel for
 * scaling units and Adv for correction types. The Checked scaling-unit variants use the same
 * mapping and fallback as the plain ones. CopyNativeEntry assigns one native record onto another.
 */
using System.Diagnostics;
using ModelCoreWrapper;
using NativeCore = GARTARO.ModelCore;

internal partial class Module1
{
    internal static ScalingUnit ScalingUnitFromNative(NativeCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case NativeCore.ScalingUnit.Pixel:
                return ScalingUnit.Pixel;
            case NativeCore.ScalingUnit.Inch:
                return ScalingUnit.Inch;
            case NativeCore.ScalingUnit.Millimeter:
                return ScalingUnit.Millimeter;
            case NativeCore.ScalingUnit.Centimeter:
                return ScalingUnit.Centimeter;
        }
        // Debug.Fail acts only in builds with DEBUG defined; otherwise an unknown unit silently
        // becomes Pixel.
        Debug.Fail("Unknown scaling unit");
        return ScalingUnit.Pixel;
    }

    internal static NativeCore.ScalingUnit ScalingUnitToNative(ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ScalingUnit.Pixel:
                return NativeCore.ScalingUnit.Pixel;
            case ScalingUnit.Inch:
                return NativeCore.ScalingUnit.Inch;
            case ScalingUnit.Millimeter:
                return NativeCore.ScalingUnit.Millimeter;
            case ScalingUnit.Centimeter:
                return NativeCore.ScalingUnit.Centimeter;
        }
        // The same DEBUG-only report applies, and any other value maps to native Pixel.
        Debug.Fail("Unknown scaling unit");
        return NativeCore.ScalingUnit.Pixel;
    }

    internal static CorrectionType CorrectionTypeFromNative(NativeCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case NativeCore.ColorCorrectionPieType.Basic:
                return CorrectionType.Basic;
            case NativeCore.ColorCorrectionPieType.Adv:
                return CorrectionType.Adv;
            case NativeCore.ColorCorrectionPieType.Skin:
                return CorrectionType.Skin;
        }
        // DebugEx.Fail has an empty body, so an unknown native type silently becomes Adv.
        DebugEx.Fail("Unknown color correction type");
        return CorrectionType.Adv;
    }

    internal static NativeCore.ColorCorrectionPieType CorrectionTypeToNative(CorrectionType argType)
    {
        switch (argType)
        {
            case CorrectionType.Basic:
                return NativeCore.ColorCorrectionPieType.Basic;
            case CorrectionType.Adv:
                return NativeCore.ColorCorrectionPieType.Adv;
            case CorrectionType.Skin:
                return NativeCore.ColorCorrectionPieType.Skin;
        }
        // The same silent fallback applies: an unknown managed type becomes native Adv.
        DebugEx.Fail("Unknown color correction type");
        return NativeCore.ColorCorrectionPieType.Adv;
    }

    /// <summary>
    /// Uses the same mapping and Pixel fallback as ScalingUnitFromNative.
    /// </summary>
    internal static ScalingUnit ScalingUnitFromNativeChecked(NativeCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case NativeCore.ScalingUnit.Pixel:
                return ScalingUnit.Pixel;
            case NativeCore.ScalingUnit.Inch:
                return ScalingUnit.Inch;
            case NativeCore.ScalingUnit.Millimeter:
                return ScalingUnit.Millimeter;
            case NativeCore.ScalingUnit.Centimeter:
                return ScalingUnit.Centimeter;
        }
        Debug.Fail("Unknown scaling unit");
        return ScalingUnit.Pixel;
    }

    /// <summary>
    /// Uses the same mapping and Pixel fallback as ScalingUnitToNative.
    /// </summary>
    internal static NativeCore.ScalingUnit ScalingUnitToNativeChecked(ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ScalingUnit.Pixel:
                return NativeCore.ScalingUnit.Pixel;
            case ScalingUnit.Inch:
                return NativeCore.ScalingUnit.Inch;
            case ScalingUnit.Millimeter:
                return NativeCore.ScalingUnit.Millimeter;
            case ScalingUnit.Centimeter:
                return NativeCore.ScalingUnit.Centimeter;
        }
        Debug.Fail("Unknown scaling unit");
        return NativeCore.ScalingUnit.Pixel;
    }

    internal static unsafe CoreEk* CopyNativeEntry(CoreEk* argTarget, CoreEk* argSource)
    {
        // Both CoreEk pointers are treated as NativeRecord39 for the assignment, and the target is
        // returned so that calls can be chained.
        AssignNativeRecord((NativeRecord39*)argTarget, (NativeRecord39*)argSource);
        return argTarget;
    }
}
