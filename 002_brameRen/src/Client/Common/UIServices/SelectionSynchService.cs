using Caliburn.Micro;
using brameRen.Common.Capturing;
using System.ComponentModel;

namespace brameRen.Client.Common.UIServices
{
    /// <summary>
    /// The camera and settings sub-tab selected anywhere in the application, shared by all screens.
    /// </summary>
    public interface ISelectionSynchService : INotifyPropertyChanged
    {
        IXCamera SelectedCamera { get; set; }
        string SelectedSubTabName { get; set; }
    }

    public class SelectionSynchService : PropertyChangedBase, ISelectionSynchService
    {
        private IXCamera _selectedCamera;
        private string _selectedSubTabName;

        public IXCamera SelectedCamera
        {
            get => _selectedCamera;
            set => Set(ref _selectedCamera, value);
        }

        public string SelectedSubTabName
        {
            get => _selectedSubTabName;
            set => Set(ref _selectedSubTabName, value);
        }
    }
}
