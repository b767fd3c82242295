/*
 * Declares a generic group whose add and remove methods report success as bool, and a strategy
 * that answers whether a candidate may be added to or removed from a given group.
 */
using System.Collections.Generic;
using brameRen.Common.Utils;

namespace brameRen.Common.FMS
{
    public interface IGroup<T>
    {
        bool AddCamera(T camera);
        bool RemoveCamera(T camera);
        IEnumerable<T> Members { get; }
    }

    public interface IGroupingStrategy<T>
    {
        bool CanAdd(IGroup<T> group, T candidate);
        bool CanRemove(IGroup<T> group, T candidate);
    }
}
