/*
 * A named group of TItem cameras; callers add or remove cameras by provider and observe the
 * read-only collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace brameRen.Common.Capturing
{
    public interface ICameraGroupModel<TItem> : INotifyPropertyChanged
    {
        string Name { get; set; }
        ReadOnlyObservableCollection<TItem> Cameras { get; }

        void AddCamera(ICameraPropertyProvider camera);
        bool RemoveCamera(ICameraPropertyProvider camera);
    }
}
