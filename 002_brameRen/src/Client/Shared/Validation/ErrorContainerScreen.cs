using Caliburn.Micro;

namespace brameRen.Client.Shared.Validation
{
    /// <summary>
    /// Base screen of the camera pages.
    /// </summary>
    public abstract class ErrorContainerScreen : Screen
    {
    }
}
