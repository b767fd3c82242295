/*
 * Declares the camera list service. Cameras enumerates the cameras, CamerasNotification supplies
 * collection change events separately, and RemoveCamera returns a bool while AddCamera returns
 * nothing.
 */
using System.Collections.Generic;
using brameRen.Common.Utils;
using System.ComponentModel;
using System.Collections.Specialized;
using brameRen.Common.Capturing;

namespace brameRen.Common.Model
{
    public interface IDataService : INotifyPropertyChanged
    {
        IEnumerable<IXCamera> Cameras { get; }
        INotifyCollectionChanged CamerasNotification { get; }
        int CameraCount { get; }
        void AddCamera(IXCamera camera);
        bool RemoveCamera(IXCamera camera);
    }
}
