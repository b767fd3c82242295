using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// An ObservableCollection that may be changed from any thread: changes are serialized by a
    /// lock, and each CollectionChanged handler owned by a dispatcher object runs on its thread.
    /// </summary>
    public class MTObservableCollection<T> : ObservableCollection<T>
    {
        protected readonly object SyncRoot = new object();

        public MTObservableCollection() { }

        public MTObservableCollection(IEnumerable<T> items) : base(items) { }

        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        public void AddRange(IEnumerable<T> items)
        {
            lock (SyncRoot)
            {
                foreach (var item in items) Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item) { lock (SyncRoot) base.InsertItem(index, item); }

        protected override void RemoveItem(int index) { lock (SyncRoot) base.RemoveItem(index); }

        protected override void SetItem(int index, T item) { lock (SyncRoot) base.SetItem(index, item); }

        protected override void MoveItem(int oldIndex, int newIndex) { lock (SyncRoot) base.MoveItem(oldIndex, newIndex); }

        protected override void ClearItems() { lock (SyncRoot) base.ClearItems(); }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handlers = CollectionChanged;
            if (handlers == null) return;
            using (BlockReentrancy())
            {
                foreach (NotifyCollectionChangedEventHandler handler in handlers.GetInvocationList())
                {
                    if (handler.Target is DispatcherObject owner && !owner.CheckAccess())
                        owner.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
                    else
                        handler(this, e);
                }
            }
        }
    }
}
