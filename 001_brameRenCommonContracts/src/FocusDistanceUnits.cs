/*
 * Units for focus distance; Meters is zero, so it is the default.
 */
namespace brameRen.Common.Contracts
{
    public enum FocusDistanceUnits
    {
        Meters,
        Feet,
        Steps
    }
}
