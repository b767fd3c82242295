/*
 * Holds a set of cameras in which a grouping strategy, given at construction, must approve each
 * addition and removal.
 */
using System.Collections.Generic;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;

namespace brameRen.Common.FMS
{
    public class CameraGroup : IGroup<IXCamera>
    {
        private readonly IGroupingStrategy<IXCamera> _strategy;
        private readonly MTObservableCollection<IXCamera> _members;

        public CameraGroup(IGroupingStrategy<IXCamera> strategy)
        {
            _strategy = strategy;
            _members = new MTObservableCollection<IXCamera>();
        }

        public bool AddCamera(IXCamera camera)
        {
            // The strategy sees the group before the camera is added. A refused camera leaves the
            // group unchanged.
            if (_strategy.CanAdd(this, camera))
            {
                _members.Add(camera);
                return true;
            }
            return false;
        }

        public bool RemoveCamera(IXCamera camera)
        {
            // Removal is tried only when the strategy allows it. A result of false also covers a
            // camera that is not in the group.
            return _strategy.CanRemove(this, camera) && _members.Remove(camera);
        }

        public IEnumerable<IXCamera> Members => _members;
    }
}
