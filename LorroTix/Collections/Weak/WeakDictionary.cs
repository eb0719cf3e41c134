namespace LorroTix.Collections.Weak
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// Maps keys to values while holding both only through weak references. Count drops entries
    /// whose key or value has been collected. Enumeration drops entries whose key has been
    /// collected. TryGetValue and the indexer getter drop an entry whose value has been collected.
    /// </summary>
    public class WeakDictionary<K, V> : IDictionary<K, V>
    {
        /// <summary>
        /// Set by the finalizer. The finder finalizers read it so they stop touching the internal
        /// dictionary once this instance is itself being finalized.
        /// </summary>
        private bool _finalized;
        private IDictionary<WeakKey, WeakValue> _internalDictionary;
        /// <summary>
        /// Null unless given; each WeakKey caches its key's hash from it.
        /// </summary>
        private IEqualityComparer<K> _comparer;

        public WeakDictionary()
        {
            // The ConcurrentDictionary is used through IDictionary, so Add throws
            // ArgumentException on a duplicate key instead of returning false.
            _internalDictionary = new ConcurrentDictionary<WeakKey, WeakValue>(new WeakComparer());
        }

        public WeakDictionary(IEqualityComparer<K> comparer)
        {
            _comparer = comparer;
            _internalDictionary = new ConcurrentDictionary<WeakKey, WeakValue>(new WeakComparer(comparer));
        }

        public WeakDictionary(int capacity)
        {
            _internalDictionary = new ConcurrentDictionary<WeakKey, WeakValue>(DefaultConcurrencyLevel, capacity, new WeakComparer());
        }

        public WeakDictionary(int capacity, IEqualityComparer<K> comparer)
        {
            _comparer = comparer;
            _internalDictionary = new ConcurrentDictionary<WeakKey, WeakValue>(DefaultConcurrencyLevel, capacity, new WeakComparer(comparer));
        }

        ~WeakDictionary()
        {
            _finalized = true;
        }

        public void Add(KeyValuePair<K, V> item)
        {
            this.Add(item.Key, item.Value);
        }

        /// <summary>
        /// A null key or value throws, because both wrappers hash their target in the
        /// constructor. A key equal to a stored key that is still alive throws as a
        /// duplicate.
        /// </summary>
        public void Add(K key, V value)
        {
            WeakKey wk = new WeakKey(key, _comparer);
            WeakValue wv = new WeakValue(value);
            _internalDictionary.Add(wk, wv);

            // Nothing references the finders, so they become garbage at once and act only in their
            // finalizers. While its entry is alive, each one re-registers itself, so it checks the
            // entry again on every collection that finalizes it.
            new LostKeyFinder(this, wk);
            new LostValueFinder(this, wk);
        }

        public void Clear()
        {
            _internalDictionary.Clear();
        }

        public bool Contains(KeyValuePair<K, V> item)
        {
            WeakValue wv;
            bool result = _internalDictionary.TryGetValue(new WeakKey(item.Key, _comparer), out wv);
            // WeakValue.Equals checks the cached hash first and then calls item.Value.Equals on
            // the live target. A null or collected value never matches.
            return result && wv.Equals(item.Value);
        }

        #region Lost key/value handling

        /// <summary>
        /// Class we tack on via a finalizer to know when a key has disappeared.
        /// </summary>
        private class LostKeyFinder
        {
            private WeakDictionary<K, V> _dictionary;
            private WeakKey _key;

            public LostKeyFinder(WeakDictionary<K, V> dictionary, WeakKey key)
            {
                _dictionary = dictionary;
                _key = key;
            }

            /// <summary>
            /// Runs on the finalizer thread. If the dictionary is finalizing or the key is already
            /// cleared, it only drops its reference. Otherwise it removes the entry when the key is
            /// gone, or keeps polling while the entry is still present.
            /// </summary>
            ~LostKeyFinder()
            {
                if (_dictionary._finalized || _key == null)
                {
                    if (_key != null)
                    {
                        _key.Release();
                        _key = null;
                    }
                }
                else
                {
                    // Removal through this same WeakKey works after its target is gone, because
                    // WeakComparer matches identical wrappers before reading targets.
                    if (_key.Target == null)
                    {
                        // In this case, both key and value are gone, so we're home-free
                        _dictionary._internalDictionary.Remove(_key);
                        _key.Release();
                        _key = null;
                    }
                    else
                    {
                        if (_dictionary._internalDictionary.ContainsKey(_key))
                        {
                            // The value is on the list, so this is the key we've got
                            System.GC.ReRegisterForFinalize(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Class we tack on via a finalizer to know when a value has disappeared.
        /// </summary>
        private class LostValueFinder
        {
            private WeakDictionary<K, V> _dictionary;
            private WeakKey _key;

            public LostValueFinder(WeakDictionary<K, V> dictionary, WeakKey key)
            {
                _dictionary = dictionary;
                _key = key;
            }

            /// <summary>
            /// Stops when the dictionary is finalizing or the entry is gone. Removes the entry once
            /// its value has been collected, and otherwise re-registers to look again after a later
            /// collection.
            /// </summary>
            ~LostValueFinder()
            {
                WeakValue wv;

                // If the dictionary isn't being finalized, and our key is still in there ...
                if (!_dictionary._finalized && _dictionary._internalDictionary.TryGetValue(_key, out wv))
                {
                    // And our value is still alive then *this* is the key that was on the 
                    // object we just finalized and we need to scavenge.
                    if (wv.IsAlive)
                    {
                        System.GC.ReRegisterForFinalize(this);
                    }
                    else
                    {
                        // Removes only the dead wrapper it saw, not a value set for the key meanwhile.
                        _dictionary._internalDictionary.Remove(new KeyValuePair<WeakKey, WeakValue>(_key, wv));
                    }
                }
            }
        }
        #endregion

        #region Comparer class
        /// <summary>
        /// Lets the internal dictionary compare wrappers by their targets. Equality uses the
        /// supplied comparer when one is given, and the key's own Equals otherwise.
        /// </summary>
        private class WeakComparer : IEqualityComparer<WeakKey>
        {
            private IEqualityComparer<K> _comparer;

            public WeakComparer()
            {
            }

            public WeakComparer(IEqualityComparer<K> comparer)
            {
                _comparer = comparer;
            }

            public bool Equals(WeakKey x, WeakKey y)
            {
                // Hash codes are cached at construction, so this test still works on dead keys and
                // rejects most pairs without reading a target.
                if (x.GetHashCode() != y.GetHashCode())
                {
                    return false;
                }

                // Identity is tested before the targets, so an entry can still be found and
                // removed through its own wrapper after the key was collected.
                if (object.ReferenceEquals(x, y))
                {
                    return true;
                }

                // Two distinct wrappers never match once either target is dead, so a fresh lookup
                // never reaches an entry whose key is gone.
                object xTarget = x.Target;
                if (xTarget == null)
                {
                    return false;
                }
                object yTarget = y.Target;
                if (yTarget == null)
                {
                    return false;
                }

                if (_comparer != null)
                {
                    return _comparer.Equals((K)xTarget, (K)yTarget);
                }
                else
                {
                    return xTarget.Equals(yTarget);
                }
            }

            /// <summary>
            /// Returns the hash the wrapper cached from the supplied comparer, or from the key's own
            /// GetHashCode when none is given.
            /// </summary>
            public int GetHashCode(WeakKey obj)
            {
                return obj.GetHashCode();
            }
        }
        #endregion

        #region Custom weak classes

        /// <summary>
        /// A weak reference that tracks resurrection (the true passed to the base). It keeps its
        /// target's hash so it stays in the same bucket after the target is collected.
        /// </summary>
        private class WeakKey : WeakReference
        {
            private int _hashCode;

            public WeakKey(K key, IEqualityComparer<K> comparer)
                : base(key, true)
            {
                _hashCode = comparer == null ? key.GetHashCode() : comparer.GetHashCode(key);
            }

            // For the purposes of dictionary lookup, consider equals to mean the same as being a VALID weak reference to,
            // i.e. still alive, i.e. not CLR-Null. If this weak reference is dead then it doesn't equal anything, not even
            // itself, because we want invalid keys to be removed from the dictionary.

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (obj.GetHashCode() != _hashCode)
                {
                    return false;
                }

                // obj == this is a reference comparison here, since obj is typed object.
                return (obj == this || (IsAlive && obj.Equals(this.Target)));
            }

            public override int GetHashCode()
            {
                return _hashCode;
            }

            internal void Release()
            {
            }
        }

        private class WeakValue : WeakReference
        {
            private int _hashCode;

            /// <summary>
            /// The value must not wrap the key, otherwise it'll never be finalized
            /// (well at least it never did on .NET 1.1.) With careful design the
            /// value may only need to wrap an external object.
            /// </summary>
            public WeakValue(V value)
                : base(value, true)
            {
                _hashCode = value.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (obj.GetHashCode() != _hashCode)
                {
                    return false;
                }

                return (obj == this || (IsAlive && obj.Equals(this.Target)));
            }

            public override int GetHashCode()
            {
                return _hashCode;
            }
        }
        #endregion

        /// <summary>
        /// Only a stored key that is still alive can match. The value's liveness is not checked.
        /// </summary>
        public bool ContainsKey(K key)
        {
            return _internalDictionary.ContainsKey(new WeakKey(key, _comparer));
        }

        public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<WeakKey, WeakValue> item in _internalDictionary)
            {
                array[arrayIndex] = new KeyValuePair<K, V>((K)item.Key.Target, (V)item.Value.Target);
                arrayIndex++;
            }
        }

        /// <summary>
        /// Pruning runs only after the caller enumerates to the end, so an abandoned foreach leaves
        /// dead entries in place. An entry with a live key is yielded even if its value has been
        /// collected.
        /// </summary>
        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            List<WeakKey> scavanged = null;
            foreach (KeyValuePair<WeakKey, WeakValue> item in _internalDictionary)
            {
                object keyTarget = item.Key.Target;
                if (keyTarget != null)
                {
                    yield return new KeyValuePair<K, V>((K)keyTarget, (V)item.Value.Target);
                }
                else // Collect keys & remove at end to avoid changing underlying internal
                // collection while enumerating (changing while enumerating
                // appears to cause the end of the enumeration :().
                {
                    if (scavanged == null)
                    {
                        scavanged = new List<WeakKey>();
                    }

                    scavanged.Add(item.Key);
                }
            }

            if (scavanged != null)
            {
                foreach (WeakKey key in scavanged)
                {
                    _internalDictionary.Remove(key);
                }
            }
        }

        public bool Remove(K key)
        {
            return _internalDictionary.Remove(new WeakKey(key, _comparer));
        }

        public bool Remove(KeyValuePair<K, V> item)
        {
            // Removes the entry only while its stored value is alive and equals the pair's value.
            WeakKey wk = new WeakKey(item.Key, _comparer);
            WeakValue wv;
            return _internalDictionary.TryGetValue(wk, out wv) && wv.Equals(item.Value)
                && _internalDictionary.Remove(new KeyValuePair<WeakKey, WeakValue>(wk, wv));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool TryGetValue(K key, out V value)
        {
            WeakKey wk = new WeakKey(key, _comparer);
            WeakValue wv;
            bool result = _internalDictionary.TryGetValue(wk, out wv);
            if (result)
            {
                // Target is copied into a local before IsAlive is tested, so the strong local
                // keeps the value reachable up to the cast.
                object valueTarget = wv.Target;
                if (wv.IsAlive)
                {
                    value = (V)valueTarget;
                }
                else
                {
                    result = false;
                    value = default(V);
                    // an added bonus!  Remove invalid items here, as well, so as not to leak them.
                    _internalDictionary.Remove(new KeyValuePair<WeakKey, WeakValue>(wk, wv));
                }
            }
            else
            {
                result = false;
                value = default(V);
            }
            return result;
        }

        /// <summary>
        /// Erase all the dictionary entries whose keys have gone away
        /// </summary>
        private void ScavangeLostKeys()
        {
            // Unlike the enumerator, this prunes an entry when either its key or its value is
            // dead. Removal waits until the loop is done.
            List<KeyValuePair<WeakKey, WeakValue>> scavenged = null;
            foreach (KeyValuePair<WeakKey, WeakValue> item in _internalDictionary)
            {
                if (!(item.Key.IsAlive && item.Value.IsAlive))
                {
                    if (scavenged == null)
                    {
                        scavenged = new List<KeyValuePair<WeakKey, WeakValue>>();
                    }
                    // Kept with its value, so a live value set for the key meanwhile is not removed.
                    scavenged.Add(item);
                }
            }

            if (scavenged != null)
            {
                foreach (KeyValuePair<WeakKey, WeakValue> entry in scavenged)
                {
                    _internalDictionary.Remove(entry);
                }
            }
        }

        /// <summary>
        /// Default concurrency level equals four times the number of processors
        /// </summary>
        private static int DefaultConcurrencyLevel { get { return 4 * Environment.ProcessorCount; } }

        public int Count
        {
            get
            {
                // Count is O(n) because it prunes first. It may drop between two calls with no
                // Remove in between.
                this.ScavangeLostKeys();
                return _internalDictionary.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public V this[K key]
        {
            get
            {
                // Throws KeyNotFoundException when no live key matches. It also removes the entry
                // and throws when the stored value has been collected.
                WeakKey wk = new WeakKey(key, _comparer);
                // Exceptions thrown by the underlying dictionary as the 
                // result of wrong types should be allowed to propogate
                WeakValue wv = _internalDictionary[wk];
                object valueTarget = wv.Target;
                if (!wv.IsAlive)
                {
                    _internalDictionary.Remove(new KeyValuePair<WeakKey, WeakValue>(wk, wv));
                    throw new KeyNotFoundException();
                }

                return (V)valueTarget;
            }
            set
            {
                // Replaces the value of a matching live key. A dead stored key never matches, so
                // setting an equal key then adds a separate entry while the dead one waits to be
                // pruned.
                WeakKey wk = new WeakKey(key, _comparer);
                // A key already present keeps its stored wrapper and the finders made for it.
                bool isNewKey = !_internalDictionary.ContainsKey(wk);
                _internalDictionary[wk] = new WeakValue(value);

                if (isNewKey)
                {
                    new LostKeyFinder(this, wk);
                    new LostValueFinder(this, wk);
                }
            }
        }

        public ICollection<K> Keys
        {
            get
            {
                // Returns a snapshot list of keys whose key and value are both alive. Editing the
                // list does not touch the dictionary.
                List<K> goodKeys = new List<K>();
                foreach (KeyValuePair<WeakKey, WeakValue> item in _internalDictionary)
                {
                    object keyTarget = item.Key.Target;
                    if (keyTarget != null && item.Value.IsAlive)
                    {
                        goodKeys.Add((K)keyTarget);
                    }
                }
                return goodKeys;
            }
        }

        public ICollection<V> Values
        {
            get
            {
                // The raw count includes dead entries, so it is only an upper bound for the list's
                // size.
                List<V> goodValues = new List<V>(_internalDictionary.Count);
                foreach (KeyValuePair<WeakKey, WeakValue> item in _internalDictionary)
                {
                    object valueTarget = item.Value.Target;
                    if (item.Value.IsAlive && item.Key.IsAlive)
                    {
                        goodValues.Add((V)valueTarget);
                    }
                }
                return goodValues;
            }
        }
    }
}
