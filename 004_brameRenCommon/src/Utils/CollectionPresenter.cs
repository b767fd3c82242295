using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Shows a list of native values (e.g. enum members) under display names. NativeView holds the
    /// values, PresentationView holds ProxyMenuItem entries; the current items are kept in step.
    /// </summary>
    public class CollectionPresenter<T>
    {
        private readonly List<T> _items;

        public CollectionPresenter(IEnumerable<T> items, Func<T, string> name, TupleList<string, string> nameConvertor = null, Action<ICollectionView> onItemNotFound = null)
        {
            _items = items.ToList();
            NativeView = CollectionViewSource.GetDefaultView(_items);
            PresentationView = NativeView.ToCollectionView(name, nameConvertor, onItemNotFound);
        }

        public ICollectionView NativeView { get; }

        public ICollectionView PresentationView { get; }

        public T CurrentItem() => NativeView.CurrentItem is T item ? item : default(T);

        /// <summary>
        /// Moves to the first value matching the predicate; false when none matches.
        /// </summary>
        public bool MoveCurrentTo(Func<T, bool> predicate)
        {
            var index = _items.FindIndex(i => predicate(i));
            return index >= 0 && NativeView.MoveCurrentToPosition(index);
        }
    }
}
