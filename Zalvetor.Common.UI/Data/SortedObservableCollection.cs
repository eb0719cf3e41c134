/*
 * Inserts each added item at the position a binary search finds under the given comparison; with
 * no comparison, Add is a plain append. Items passed to a constructor are kept as given, so the
 * order holds only if they were already sorted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zalvetor.Common.UI.Data
{
    public class SortedObservableCollection<T> : ObservableCollection<T>
    {
        private Comparison<T> _compare;
        public SortedObservableCollection(Comparison<T> compare = null)
        {
            _compare= compare;
        }
        public SortedObservableCollection(IEnumerable<T> collection, Comparison<T> compare = null) : base(collection)
        {
            _compare = compare;
        }

        public SortedObservableCollection(List<T> list, Comparison<T> compare = null) : base(list)
        {
            _compare = compare;
        }

        /// <summary>
        /// Hides rather than overrides Add, so calls through ObservableCollection or ICollection
        /// references append without sorting.
        /// </summary>
        public new void Add(T item)
        {
            if (_compare == null)
            {
                base.Add(item);
                return;
            }
            InsertInternal(item, this.Count);
        }

        private void InsertInternal(T item, int length)
        {
            // Example: with items 1, 3, 5 and value 4, the search ends with lo 2, returned as ~2,
            // so 4 is inserted at index 2. An equal item is inserted at the matching index.
            int index = BinarySearch(0, Count, item);
            if (index >= 0)
                Insert(index, item);
            else
                Insert(~index, item);
        }

        private int BinarySearch(int index, int length, T value)
        {
            int lo = index;
            var hi = index + length - 1;
            while (lo <= hi)
            {
                var i = GetMedian(lo, hi);
                var c = _compare(Items[i], value);
                if (c == 0)
                    return i;
                if (c < 0)
                    lo = i + 1;
                else
                    hi = i - 1;
            }
            return ~lo;
        }
        private int GetMedian(int low, int hi)
        {
            // Avoids the overflow that lo + hi could cause; low 2 and hi 5 give 3.
            return low + ((hi - low) >> 1);
        }

    }
}
