/*
 * Units for distances, with Unknown as the zero default value.
 */
namespace brameRen.Common.Contracts
{
    public enum DistanceUnits
    {
        Unknown = 0,
        Meters = 1,
        Miles = 2
    }
}
