/*
 * Declares a list that raises collection change events and adds swap and move, plus an interface
 * for a typed property data change event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

namespace brameRen.Common.Utils
{
    public interface IObservableList<T> : IList<T>, INotifyCollectionChanged
    {
        /// <summary>
        /// For IObservableList&lt;int&gt;, Swap(1, 2) binds to this index overload, because C#
        /// prefers declared int parameters over ones substituted from T.
        /// </summary>
        void Swap(int firstIndex, int secondIndex);
        void Swap(T firstItem, T secondItem);
        void Move(int index, T item);
    }

    public interface INotifyPropertyDataChanged<T> : INotifyPropertyChanged
    {
        event PropertyDataChangedEventHandler<T> PropertyDataChanged;
    }
}
