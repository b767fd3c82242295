using Caliburn.Micro;

namespace brameRen.Shell.ViewModels
{
    /// <summary>
    /// Base of the main window's screens: a conductor of pages, one active at a time.
    /// </summary>
    public abstract class MainScreenContent : Conductor<IScreen>.Collection.OneActive, IMainScreenContent
    {
        IMainViewModel IMainScreenContent.Parent => Parent as IMainViewModel;
    }
}
