/*
 * One camera in a group: a name held in a property proxy, and the camera's property provider.
 */
using brameRen.Common.Utils;
using System.ComponentModel;

namespace brameRen.Common.Capturing
{
    public interface ICameraGroupItemModel : INotifyPropertyChanged
    {
        PropertyProxy<string> Name { get; }
        ICameraPropertyProvider Camera { get; }
    }
}
