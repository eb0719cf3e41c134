/*
 * Stores items in per-key lists, with each item's key computed by the supplied function, so all
 * items sharing a key can be read together through the indexer. Add, Remove and Contains each
 * compute the item's key and then find or create that key's list. Count comes from a separate
 * counter that changes only on an add or a successful remove. Enumeration flattens the groups in
 * the dictionary's order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.PhoneFilter.Client.Utils.PhoneSupport
{
    public class AutoGroupingCollection<TKey, TItem> : ICollection<TItem>
    {
        private Func<TItem, TKey> _keyFunc;
        private Dictionary<TKey, List<TItem>> _items = new Dictionary<TKey, List<TItem>>();
        /// <summary>
        /// Tracks the total across all groups, so Count needs no walk over the lists.
        /// </summary>
        private int _count;

        public AutoGroupingCollection(Func<TItem, TKey> keyFunc)
        {
            _keyFunc = keyFunc;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return _items.Values.SelectMany(s => s).GetEnumerator();
        }

        public void Add(TItem item)
        {
            GetList(item).Add(item);
            _count++;
        }

        public void Clear()
        {
            _count = 0;
            _items.Clear();
        }

        public bool Contains(TItem item)
        {
            return GetList(item).Contains(item);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            // Builds a flattened array first, so the order matches enumeration.
            this.ToArray().CopyTo(array, arrayIndex);
        }

        public bool Remove(TItem item)
        {
            if (GetList(item).Remove(item))
            {
                _count--;
                return true;
            }

            return false;
        }

        public int Count
        {
            get { return _count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        private List<TItem> GetList(TItem item)
        {
            TKey key = _keyFunc(item);
            return GetList(key);
        }

        /// <summary>
        /// An unknown key gets a new empty list that is stored, so Contains, Remove and the indexer
        /// also leave empty groups behind for keys they look up.
        /// </summary>
        private List<TItem> GetList(TKey key)
        {
            List<TItem> list;
            if (!_items.TryGetValue(key, out list))
            {
                _items[key] = list = new List<TItem>();
            }
            return list;
        }

        public IEnumerable<TItem> this[TKey key]
        {
            // An unknown key gives an empty sequence rather than an error.
            get { return GetList(key); }
        }
    }
}
