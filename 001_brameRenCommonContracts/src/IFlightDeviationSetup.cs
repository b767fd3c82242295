/*
 * Flight project settings, paired with the live navigation data they apply to.
 */
namespace brameRen.Common.Contracts
{
    public interface IFlightDeviationSetup
    {
        uint LedCount { get; }
        DistanceUnits DistanceUnits { get; }
        string ProjectName { get; }
        uint AllowedHorizontalDeviation { get; }

        IFlightNavigationData NavigationData { get; }
    }
}
