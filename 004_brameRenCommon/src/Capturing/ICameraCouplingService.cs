/*
 * Keeps permanent camera groups: adds one by name and id, removes one, looks up an index by id,
 * and exposes them read-only.
 */
using System;
using System.Collections.ObjectModel;

namespace brameRen.Common.Capturing
{
    public interface ICameraCouplingService
    {
        void AddGroup(String name, Guid id);
        void RemoveGroup(IPermanentCameraGroupModel group);
        Int32 IndexOfGroup(Guid id);
        ReadOnlyObservableCollection<IPermanentCameraGroupModel> Groups { get; }
    }
}
