/*
 * Keeps the observable list of cameras and raises a CameraCount change notification on every
 * change to that list.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using LogoFX.Core;

namespace brameRen.Common.Model
{
    public class DataService : PropertyChangedBase, IDataService
    {
        private readonly RangeObservableCollection<IXCamera> _cameras;

        public DataService()
        {
            _cameras = new RangeObservableCollection<IXCamera>();
            // Subscribing here means CameraCount notifications also cover changes made directly on
            // the collection, not only those made through AddCamera and RemoveCamera.
            _cameras.CollectionChanged += CamerasChanged;
        }

        private void CamerasChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => CameraCount);
        }

        /// <summary>
        /// Cameras and CamerasNotification expose the same live collection, one for enumeration and
        /// one for subscribing to its changes.
        /// </summary>
        public IEnumerable<IXCamera> Cameras => _cameras;
        public INotifyCollectionChanged CamerasNotification => _cameras;
        public int CameraCount => _cameras.Count;

        public void AddCamera(IXCamera camera)
        {
            _cameras.Add(camera);
        }

        public bool RemoveCamera(IXCamera camera)
        {
            return _cameras.Remove(camera);
        }
    }
}
