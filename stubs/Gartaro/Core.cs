// Stand-in for the engine's style contract (GARTARO.C1.Core; the engine framework is not served).
namespace GARTARO.C1.Core
{
    /// <summary>
    /// A processing style (adjustment set) of the engine.
    /// </summary>
    public interface IStyle
    {
    }
}
