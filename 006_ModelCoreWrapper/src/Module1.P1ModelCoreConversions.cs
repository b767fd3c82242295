/*
 * Translates enum values both ways between the P1.ModelCore types and the ModelCoreWrapper types,
 * for color correction kinds and for scaling units. Each method matches members one to one in a
 * switch. A value with no matching case reports a failure and then returns a fallback instead of
 * throwing, so callers still get a usable value. Defining DEBUG here keeps the Debug.Fail calls
 * below compiled in even when the build leaves that symbol off.
 */
#define DEBUG

using System.Diagnostics;

internal partial class Module1
{
    /// <summary>
    /// Advanced becomes the shorter Adv member. Passing the result to ToColorCorrectionPieType
    /// gives back the original value for each of the three handled members.
    /// </summary>
    internal static ModelCoreWrapper.CorrectionType ToCorrectionType(P1.ModelCore.ColorCorrectionPieType argType)
    {
        switch (argType)
        {
            case P1.ModelCore.ColorCorrectionPieType.Basic:
                return ModelCoreWrapper.CorrectionType.Basic;
            case P1.ModelCore.ColorCorrectionPieType.Advanced:
                return ModelCoreWrapper.CorrectionType.Adv;
            case P1.ModelCore.ColorCorrectionPieType.Skin:
                return ModelCoreWrapper.CorrectionType.Skin;
        }
        // Reached only for a value outside the three cases, such as an integer cast to the enum.
        // After the failure report, Adv is returned as the default.
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return ModelCoreWrapper.CorrectionType.Adv;
    }

    internal static P1.ModelCore.ColorCorrectionPieType ToColorCorrectionPieType(ModelCoreWrapper.CorrectionType argType)
    {
        switch (argType)
        {
            case ModelCoreWrapper.CorrectionType.Basic:
                return P1.ModelCore.ColorCorrectionPieType.Basic;
            case ModelCoreWrapper.CorrectionType.Adv:
                return P1.ModelCore.ColorCorrectionPieType.Advanced;
            case ModelCoreWrapper.CorrectionType.Skin:
                return P1.ModelCore.ColorCorrectionPieType.Skin;
        }
        ModelCoreWrapper.DebugEx.Fail("Unknown color correction type");
        return P1.ModelCore.ColorCorrectionPieType.Advanced;
    }

    /// <summary>
    /// Members map by identical name, so ToScalingUnit reverses this mapping exactly for the four
    /// handled units.
    /// </summary>
    internal static ModelCoreWrapper.ScalingUnit ToScalingUnitWrapper(P1.ModelCore.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case P1.ModelCore.ScalingUnit.Pixel:
                return ModelCoreWrapper.ScalingUnit.Pixel;
            case P1.ModelCore.ScalingUnit.Inch:
                return ModelCoreWrapper.ScalingUnit.Inch;
            case P1.ModelCore.ScalingUnit.Millimeter:
                return ModelCoreWrapper.ScalingUnit.Millimeter;
            case P1.ModelCore.ScalingUnit.Centimeter:
                return ModelCoreWrapper.ScalingUnit.Centimeter;
        }
        // Debug.Fail reports the problem and then returns, so execution continues to the Pixel
        // fallback.
        Debug.Fail("Unknown scaling unit");
        return ModelCoreWrapper.ScalingUnit.Pixel;
    }

    internal static P1.ModelCore.ScalingUnit ToScalingUnit(ModelCoreWrapper.ScalingUnit argUnit)
    {
        switch (argUnit)
        {
            case ModelCoreWrapper.ScalingUnit.Pixel:
                return P1.ModelCore.ScalingUnit.Pixel;
            case ModelCoreWrapper.ScalingUnit.Inch:
                return P1.ModelCore.ScalingUnit.Inch;
            case ModelCoreWrapper.ScalingUnit.Millimeter:
                return P1.ModelCore.ScalingUnit.Millimeter;
            case ModelCoreWrapper.ScalingUnit.Centimeter:
                return P1.ModelCore.ScalingUnit.Centimeter;
        }
        Debug.Fail("Unknown scaling unit");
        return P1.ModelCore.ScalingUnit.Pixel;
    }
}
