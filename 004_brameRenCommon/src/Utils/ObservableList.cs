using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// An observable list with Swap and Move-to-index; each change is reported as a Move.
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>, IObservableList<T>
    {
        public ObservableList() { }

        public ObservableList(IEnumerable<T> items) : base(items) { }

        public void Swap(int firstIndex, int secondIndex)
        {
            if (firstIndex == secondIndex) return;
            var low = System.Math.Min(firstIndex, secondIndex);
            var high = System.Math.Max(firstIndex, secondIndex);
            Move(high, low);
            Move(low + 1, high);
        }

        public void Swap(T firstItem, T secondItem) => Swap(IndexOf(firstItem), IndexOf(secondItem));

        /// <summary>
        /// Moves item to index.
        /// </summary>
        public void Move(int index, T item) => Move(IndexOf(item), index);
    }
}
