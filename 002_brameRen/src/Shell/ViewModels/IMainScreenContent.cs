/*
 * Describes a Caliburn.Micro screen that can reach its main view model.
 */
using Caliburn.Micro;

namespace brameRen.Shell.ViewModels
{
    public interface IMainScreenContent : IScreen
    {
        /// <summary>
        /// Getter only, so implementers decide how the parent gets assigned.
        /// </summary>
        IMainViewModel Parent { get; }
    }
}
