using Caliburn.Micro;

namespace brameRen.Settings.ViewModels
{
    /// <summary>
    /// The ABOUT page of the System settings.
    /// </summary>
    public interface IAboutApplicationViewModel : IScreen
    {
    }

    /// <summary>
    /// The application's version panel.
    /// </summary>
    public interface ISystemAboutViewModel : IScreen
    {
    }
}
