/*
 * A dictionary stored as a singly linked list of DictionaryNode entries in insertion order. Every
 * lookup scans from _head, matching keys with _comparer (Compare == 0) when one is set, or else
 * with the key's Equals. Each change through Add, the indexer setter, Remove or Clear increments
 * _version. The enumerators record it and throw if it differs later. Keys and Values are views
 * that read _head and _count live rather than copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace LorroTix.Collections.Specialized
{
    public class ListDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary
    {
        /// <summary>
        /// Head of the chain. New entries are linked at the tail, which is found by scanning, so
        /// enumeration order is insertion order.
        /// </summary>
        private DictionaryNode _head;
        /// <summary>
        /// Compared by every enumerator on MoveNext and Reset, so any change made after an
        /// enumerator was created makes it throw.
        /// </summary>
        private int _version;
        /// <summary>
        /// Kept in step with the chain by Add, the setter, Remove and Clear, so Count is O(1)
        /// instead of a walk.
        /// </summary>
        private int _count;
        /// <summary>
        /// Only equality is used (Compare == 0), never ordering, so the list is not sorted by it.
        /// When null, keys are matched with Equals.
        /// </summary>
        private IComparer<TKey> _comparer;

        [NonSerialized]
        private object _syncRoot;


        public ListDictionary()
        {
        }


        /// <summary>
        /// A null comparer behaves like the parameterless constructor.
        /// </summary>
        public ListDictionary(IComparer<TKey> comparer)
        {
            _comparer = comparer;
        }


        public TValue this[TKey key]
        {
            get
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                DictionaryNode node = _head;
                // Both branches walk the whole chain in the worst case, so a lookup costs O(n)
                // comparisons.
                if (_comparer == null)
                {
                    for (; node != null; node = node.next)
                    {
                        // Typed as object, so the virtual Equals(object) runs, and a value-type
                        // key is boxed for the call.
                        object nodeKey = node.key;
                        if (nodeKey != null && nodeKey.Equals(key))
                        {
                            return node.value;
                        }
                    }
                }
                else
                {
                    for (; node != null; node = node.next)
                    {
                        TKey nodeKey = node.key;
                        if (nodeKey != null && _comparer.Compare(nodeKey, key) == 0)
                        {
                            return node.value;
                        }
                    }
                }
                // The message embeds the key's ToString result.
                throw new KeyNotFoundException(string.Format("The key '{0}' could not be found.", key));
            }
            set
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                // Bumped before the search, so even overwriting an existing key's value makes open
                // enumerators throw.
                _version++;

                DictionaryNode last = null;
                DictionaryNode node;
                // last trails node, so when the loop ends without a match, last is the tail and
                // the new node can be appended without a second walk.
                for (node = _head; node != null; node = node.next)
                {
                    TKey nodeKey = node.key;
                    if ((_comparer == null) ? nodeKey.Equals(key) : _comparer.Compare(nodeKey, key) == 0)
                    {
                        break;
                    }
                    last = node;
                }
                // Existing key: only the value is replaced, so position and _count stay the same.
                if (node != null)
                {
                    node.value = value;
                    return;
                }
                DictionaryNode newNode = new DictionaryNode()
                {
                    key = key,
                    value = value,
                };
                // last is null only when the list was empty. Example: with keys A and B, setting C
                // ends with last = B, then B.next = C and _count = 3.
                if (last != null)
                {
                    last.next = newNode;
                }
                else
                {
                    _head = newNode;
                }
                _count++;
            }
        }


        public int Count { get { return _count; } }

        /// <summary>
        /// Builds a new view on each call. It holds no copy, so it sees later changes to the
        /// dictionary.
        /// </summary>
        public ICollection<TKey> Keys { get { return new NodeKeyCollection(this); } }

        public bool IsReadOnly { get { return false; } }

        public bool IsFixedSize { get { return false; } }

        public bool IsSynchronized { get { return false; } }

        public object SyncRoot
        {
            get
            {
                // CompareExchange installs an object only if the field is still null. Concurrent
                // first callers therefore all return the same object, and the extra objects are
                // discarded.
                if (_syncRoot == null)
                {
                    Interlocked.CompareExchange(ref _syncRoot, new Object(), null);
                }
                return _syncRoot;
            }
        }

        public ICollection<TValue> Values { get { return new NodeValueCollection(this); } }


        /// <summary>
        /// Same scan as the indexer setter, but a match throws instead of overwriting.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            _version++;
            DictionaryNode last = null;
            DictionaryNode node;
            for (node = _head; node != null; node = node.next)
            {
                TKey nodeKey = node.key;
                if ((_comparer == null) ? nodeKey.Equals(key) : _comparer.Compare(nodeKey, key) == 0)
                {
                    // Throws before any link is changed, so the list and _count are left as they
                    // were.
                    throw new ArgumentException(string.Format("The key '{0}' already exists.", key));
                }
                last = node;
            }
            DictionaryNode newNode = new DictionaryNode()
            {
                key = key,
                value = value,
            };
            if (last != null)
            {
                last.next = newNode;
            }
            else
            {
                _head = newNode;
            }
            _count++;
        }

        public void Clear()
        {
            // Dropping _head leaves the whole chain unreachable. The version bump makes live
            // enumerators throw on their next MoveNext or Reset.
            _count = 0;
            _head = null;
            _version++;
        }

        public bool ContainsKey(TKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            for (DictionaryNode node = _head; node != null; node = node.next)
            {
                TKey nodeKey = node.key;
                // Keys are never null here, because every insertion path rejects null keys, so
                // nodeKey.Equals is always safe to call.
                if ((_comparer == null) ? nodeKey.Equals(key) : _comparer.Compare(nodeKey, key) == 0)
                {
                    return true;
                }
            }
            return false;
        }





        /// <summary>
        /// Writes DictionaryEntry items, the element type expected from the non-generic
        /// IDictionary.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            // Checks for room for the whole list before writing anything. Example: length 5, index
            // 3, _count 3 gives 2 < 3, which throws.
            if (array.Length - index < _count)
            {
                throw new ArgumentException("The array does not have enough space.");
            }
            for (DictionaryNode node = _head; node != null; node = node.next)
            {
                // SetValue checks the element type at run time, so an array that cannot hold
                // DictionaryEntry throws here.
                array.SetValue(new System.Collections.DictionaryEntry(node.key, node.value), index);
                index++;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return new NodeEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new NodeEnumerator(this);
        }

        public bool Remove(TKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            _version++;
            DictionaryNode last = null;
            DictionaryNode node;
            // As in the setter, last trails node so the predecessor is known when unlinking.
            for (node = _head; node != null; node = node.next)
            {
                TKey nodeKey = node.key;
                if ((_comparer == null) ? nodeKey.Equals(key) : _comparer.Compare(nodeKey, key) == 0)
                {
                    break;
                }
                last = node;
            }
            if (node == null)
            {
                return false;
            }
            // At the head there is no predecessor (last is null), so _head itself moves forward.
            if (node == _head)
            {
                _head = node.next;
            }
            else
            {
                // Example: for A, B, C, removing B gives last = A, then A.next = C and _count = 2.
                last.next = node.next;
            }
            _count--;
            return true;
        }

        /// <summary>
        /// Same scan as the indexer getter, but a missing key returns false with default(TValue)
        /// instead of throwing.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            DictionaryNode node = _head;
            if (_comparer == null)
            {
                for (; node != null; node = node.next)
                {
                    object nodeKey = node.key;
                    if (nodeKey != null && nodeKey.Equals(key))
                    {
                        value = node.value;
                        return true;
                    }
                }
            }
            else
            {
                for (; node != null; node = node.next)
                {
                    TKey nodeKey = node.key;
                    if (nodeKey != null && _comparer.Compare(nodeKey, key) == 0)
                    {
                        value = node.value;
                        return true;
                    }
                }
            }
            value = default(TValue);
            return false;
        }


        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            // The pair's key and value go through Add, so a duplicate key throws
            // ArgumentException.
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            // Matches only when the key is present and its stored value equals the pair's value.
            TValue value;
            return TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }
            // Same room check as the non-generic CopyTo, against the pair array's length.
            if (array.Length - arrayIndex < _count)
            {
                throw new ArgumentException("The array does not have enough space.");
            }
            for (DictionaryNode node = _head; node != null; node = node.next)
            {
                array.SetValue(new KeyValuePair<TKey, TValue>(node.key, node.value), arrayIndex);
                arrayIndex++;
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when it holds the pair, as Contains matches it.
            return ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);
        }

        void IDictionary.Add(Object key, Object value)
        {
            // A wrongly typed argument throws InvalidCastException. A null key reaches Add's null
            // check when TKey is a reference type, but fails the unboxing cast first when TKey is
            // a value type.
            Add((TKey)key, (TValue)value);
        }

        bool IDictionary.Contains(Object key)
        {
            // Checks the key only, unlike the generic Contains, which also compares the value.
            return ContainsKey((TKey)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return new NodeEnumerator(this);
        }

        ICollection IDictionary.Keys
        {
            get { return new NodeKeyCollection(this); }
        }

        void IDictionary.Remove(Object key)
        {
            Remove((TKey)key);
        }

        ICollection IDictionary.Values
        {
            get { return new NodeValueCollection(this); }
        }

        Object IDictionary.this[Object key]
        {
            get { return this[(TKey)key]; }
            // Both casts run before the setter, so a wrongly typed value throws before the
            // dictionary or its version changes.
            set { this[(TKey)key] = (TValue)value; }
        }


        /// <summary>
        /// Walks the chain directly from _head. The _start flag separates "before the first item"
        /// from "past the end", because _current is null in both states.
        /// </summary>
        private class NodeEnumerator :
            IEnumerator<KeyValuePair<TKey, TValue>>,
            System.Collections.IDictionaryEnumerator
        {
            private ListDictionary<TKey, TValue> _list;
            private DictionaryNode _current;
            private int _version;
            private bool _start;

            public NodeEnumerator(ListDictionary<TKey, TValue> list)
            {
                _list = list;
                // Snapshot of the version at creation. It is later compared with the dictionary's
                // current value.
                _version = list._version;
                _start = true;
                _current = null;
            }

            Object System.Collections.IEnumerator.Current { get { return Current; } }

            public KeyValuePair<TKey, TValue> Current
            {
                get
                {
                    // _current is null before the first MoveNext and after the last one, so
                    // Current is only valid after MoveNext returned true.
                    if (_current == null)
                    {
                        throw new InvalidOperationException(
                            ("Cannot enumerate items."));
                    }
                    return new KeyValuePair<TKey, TValue>(_current.key, _current.value);
                }
            }



            public Boolean MoveNext()
            {
                // The check runs before the step, so a change throws even when the walk was
                // already at the end.
                if (_version != _list._version)
                {
                    throw new InvalidOperationException(
                        "Collection was changed while enumerating.");
                }
                if (_start)
                {
                    _current = _list._head;
                    _start = false;
                }
                else
                {
                    // Once past the end, _current stays null and repeated calls keep returning
                    // false.
                    if (_current != null)
                    {
                        _current = _current.next;
                    }
                }
                return (_current != null);
            }

            public void Reset()
            {
                if (_version != _list._version)
                {
                    throw new InvalidOperationException(
                        "Collection was changed while enumerating.");
                }
                // Returns the enumerator to the before-first state. The next MoveNext starts again
                // from the current _head.
                _start = true;
                _current = null;
            }

            public void Dispose()
            {
                // Resets only an unchanged dictionary, so a loop that changes it and then breaks
                // or throws is not failed again here.
                if (_version == _list._version)
                {
                    Reset();
                }
            }
            /// <summary>
            /// Key, Value and Entry serve IDictionaryEnumerator and read the same current node as
            /// Current.
            /// </summary>
            public System.Collections.DictionaryEntry Entry
            {
                get
                {
                    if (_current == null)
                    {
                        throw new InvalidOperationException(
                            "Cannot enumerate items.");
                    }
                    return new System.Collections.DictionaryEntry(_current.key, _current.value);
                }
            }

            public Object Key
            {
                get
                {
                    if (_current == null)
                    {
                        throw new InvalidOperationException(
                            "Cannot enumerate items.");
                    }
                    return _current.key;
                }
            }

            public Object Value
            {
                get
                {
                    if (_current == null)
                    {
                        throw new InvalidOperationException(
                            "Cannot enumerate items.");
                    }
                    return _current.value;
                }
            }
        }

        // IDictionary.Keys
        private class NodeKeyCollection : ICollection<TKey>, ICollection
        {
            /// <summary>
            /// The live dictionary, not a copy. Count and the enumeration always reflect its
            /// current state.
            /// </summary>
            private ListDictionary<TKey, TValue> _list;

            public NodeKeyCollection(ListDictionary<TKey, TValue> list)
            {
                _list = list;
            }

            void ICollection.CopyTo(Array array, int index)
            {
                if (array == null)
                {
                    throw new ArgumentNullException("array");
                }
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                // Writes keys in insertion order starting at index.
                for (DictionaryNode node = _list._head; node != null; node = node.next)
                {
                    array.SetValue(node.key, index);
                    index++;
                }
            }

            int ICollection.Count
            {
                // Reads the dictionary's counter directly, so it reflects later Add and Remove
                // calls.
                get { return _list._count; }
            }

            bool ICollection.IsSynchronized
            {
                get { return false; }
            }

            Object ICollection.SyncRoot
            {
                get { return _list.SyncRoot; }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new NodeKeyEnumerator(_list);
            }

            public void Add(TKey item)
            {
                // The view rejects changes with NotSupportedException, and IsReadOnly reports true
                // for it. The dictionary itself stays writable.
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(TKey item)
            {
                // Goes through ContainsKey, so a null item throws ArgumentNullException and
                // matching uses the dictionary's comparer.
                return _list.ContainsKey(item);
            }

            public void CopyTo(TKey[] array, int arrayIndex)
            {
                if (array == null)
                {
                    throw new ArgumentNullException("array");
                }
                if (arrayIndex < 0)
                {
                    throw new ArgumentOutOfRangeException("arrayIndex");
                }
                for (DictionaryNode node = _list._head; node != null; node = node.next)
                {
                    array.SetValue(node.key, arrayIndex);
                    arrayIndex++;
                }
            }

            public int Count
            {
                get { return _list._count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public bool Remove(TKey item)
            {
                throw new NotSupportedException();
            }

            IEnumerator<TKey> IEnumerable<TKey>.GetEnumerator()
            {
                return new NodeKeyEnumerator(_list);
            }

            // Used internally by NodeKeyCollection.GetEnumerator implementations
            private class NodeKeyEnumerator : IEnumerator<TKey>
            {
                private ListDictionary<TKey, TValue> _list;
                private DictionaryNode _current;
                private int _version;
                private bool _start;

                public NodeKeyEnumerator(ListDictionary<TKey, TValue> list)
                {
                    _list = list;
                    // Same version snapshot and _start scheme as NodeEnumerator, but it yields
                    // only keys.
                    _version = list._version;
                    _start = true;
                    _current = null;
                }

                public TKey Current
                {
                    get
                    {
                        if (_current == null)
                        {
                            throw new InvalidOperationException(
                                ("Cannot enumerate items."));
                        }
                        return _current.key;
                    }
                }

                public bool MoveNext()
                {
                    // A change to the dictionary after this enumerator was created throws here.
                    if (_version != _list._version)
                    {
                        throw new InvalidOperationException(
                            "Collection was changed while enumerating.");
                    }
                    if (_start)
                    {
                        _current = _list._head;
                        _start = false;
                    }
                    else
                    {
                        if (_current != null)
                        {
                            _current = _current.next;
                        }
                    }
                    return (_current != null);
                }

                public void Reset()
                {
                    if (_version != _list._version)
                    {
                        throw new InvalidOperationException(
                            "Collection was changed while enumerating.");
                    }
                    _start = true;
                    _current = null;
                }

                Object System.Collections.IEnumerator.Current
                {
                    get { return Current; }
                }

                public void Dispose()
                {
                    // Resets only when the dictionary is unchanged, because Reset would throw
                    // otherwise.
                    if (_version == _list._version)
                    {
                        Reset();
                    }
                }
            }
        }

        // IDictionary.Values
        private class NodeValueCollection : ICollection<TValue>, ICollection
        {
            /// <summary>
            /// The live dictionary. Like the key view, this one holds no copy.
            /// </summary>
            ListDictionary<TKey, TValue> _list;

            public NodeValueCollection(ListDictionary<TKey, TValue> list)
            {
                _list = list;
            }

            void ICollection.CopyTo(Array array, int index)
            {
                if (array == null)
                {
                    throw new ArgumentNullException("array");
                }
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                for (DictionaryNode node = _list._head; node != null; node = node.next)
                {
                    array.SetValue(node.value, index);
                    index++;
                }
            }

            int ICollection.Count
            {
                get { return _list._count; }
            }

            bool ICollection.IsSynchronized
            {
                get { return false; }
            }

            Object ICollection.SyncRoot
            {
                get { return _list.SyncRoot; }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new NodeValueEnumerator(_list);
            }

            public void Add(TValue item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(TValue item)
            {
                // Linear scan through the dictionary's own enumerator. Object.Equals treats two
                // nulls as equal, so a null item matches a stored null value.
                foreach (KeyValuePair<TKey, TValue> pair in _list)
                {
                    if (Object.Equals(pair.Value, item))
                    {
                        return true;
                    }
                }
                return false;
            }

            public void CopyTo(TValue[] array, int arrayIndex)
            {
                if (array == null)
                {
                    throw new ArgumentNullException("array");
                }
                if (arrayIndex < 0)
                {
                    throw new ArgumentOutOfRangeException("arrayIndex");
                }
                for (DictionaryNode node = _list._head; node != null; node = node.next)
                {
                    array.SetValue(node.value, arrayIndex);
                    arrayIndex++;
                }
            }

            public int Count
            {
                get { return _list._count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public bool Remove(TValue item)
            {
                // Values cannot be removed through this view.
                throw new NotSupportedException();
            }

            IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
            {
                return new NodeValueEnumerator(_list);
            }

            // Used internally by NodeValueCollection.GetEnumerator implementations
            private class NodeValueEnumerator : IEnumerator<TValue>
            {
                private ListDictionary<TKey, TValue> _list;
                private DictionaryNode _current;
                private int _version;
                private bool _start;

                public NodeValueEnumerator(ListDictionary<TKey, TValue> list)
                {
                    _list = list;
                    // Same version snapshot and _start scheme as the other enumerators, yielding
                    // values.
                    _version = list._version;
                    _start = true;
                    _current = null;
                }

                public TValue Current
                {
                    get
                    {
                        if (_current == null)
                        {
                            throw new InvalidOperationException(
                                ("Cannot enumerate items."));
                        }
                        return _current.value;
                    }
                }

                public Boolean MoveNext()
                {
                    // A change to the dictionary after this enumerator was created throws here.
                    if (_version != _list._version)
                    {
                        throw new InvalidOperationException(
                            "Collection was changed while enumerating.");
                    }
                    if (_start)
                    {
                        _current = _list._head;
                        _start = false;
                    }
                    else
                    {
                        if (_current != null)
                        {
                            _current = _current.next;
                        }
                    }
                    return (_current != null);
                }

                public void Reset()
                {
                    if (_version != _list._version)
                    {
                        throw new InvalidOperationException(
                            "Collection was changed while enumerating.");
                    }
                    _start = true;
                    _current = null;
                }

                Object System.Collections.IEnumerator.Current
                {
                    get { return Current; }
                }

                public void Dispose()
                {
                    if (_version == _list._version)
                    {
                        Reset();
                    }
                }
            }
        }


        // Do not rename (binary serialization)
        [Serializable]
        private class DictionaryNode
        {
            /// <summary>
            /// Never null, because Add and the indexer setter reject null keys before creating a
            /// node.
            /// </summary>
            public TKey key;
            public TValue value;
            /// <summary>
            /// Null on the tail node, and walks stop there.
            /// </summary>
            public DictionaryNode next;
        }
    }
}
