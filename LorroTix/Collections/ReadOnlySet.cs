/*
 * Wraps an existing set of type TSet and exposes it as a read-only ISet<TItem> and ICollection.
 * Queries, enumeration, copying and serialization calls are forwarded to the wrapped set. Every
 * mutating member is implemented explicitly and throws InvalidOperationException. The wrapper
 * keeps a reference to the set rather than a copy, so it reflects later changes made by anyone
 * holding the inner set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LorroTix.Collections
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
    [System.Diagnostics.DebuggerTypeProxy(typeof(SortedSetDebugView<>))]
    public abstract class ReadOnlySet<TItem, TSet> : ISet<TItem>, ICollection
        , ISerializable, IDeserializationCallback
        where TSet : ISet<TItem>, ICollection, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// The wrapped set. Subclasses read it directly for members such as Min, Max and Comparer
        /// that ISet does not declare.
        /// </summary>
        protected readonly TSet _set;

        public ReadOnlySet(TSet set)
        {
            // When TSet is a value type this comparison is always false, so only reference-type
            // sets can be rejected here.
            if (set == null)
                throw new ArgumentNullException("set");
            _set = set;
        }


        /// <summary>
        /// Mutators are explicit interface members, so they are hidden from the public surface. A
        /// caller reaches them only by casting to ISet&lt;TItem&gt; or ICollection&lt;TItem&gt;,
        /// and then gets the exception.
        /// </summary>
        bool ISet<TItem>.Add(TItem item)
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        void ISet<TItem>.ExceptWith(IEnumerable<TItem> other)
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        void ISet<TItem>.IntersectWith(IEnumerable<TItem> other)
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        /// <summary>
        /// The comparison queries do not change the set, so they are forwarded unchanged to the
        /// inner set's own implementations.
        /// </summary>
        public bool IsProperSubsetOf(IEnumerable<TItem> other)
        {
            return _set.IsProperSubsetOf(other);
        }

        public bool IsProperSupersetOf(IEnumerable<TItem> other)
        {
            return _set.IsProperSupersetOf(other);
        }

        public bool IsSubsetOf(IEnumerable<TItem> other)
        {
            return _set.IsSubsetOf(other);
        }

        public bool IsSupersetOf(IEnumerable<TItem> other)
        {
            return _set.IsSupersetOf(other);
        }

        public bool Overlaps(IEnumerable<TItem> other)
        {
            return _set.Overlaps(other);
        }

        public bool SetEquals(IEnumerable<TItem> other)
        {
            return _set.SetEquals(other);
        }

        void ISet<TItem>.SymmetricExceptWith(IEnumerable<TItem> other)
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        void ISet<TItem>.UnionWith(IEnumerable<TItem> other)
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        void ICollection<TItem>.Add(TItem item)
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        void ICollection<TItem>.Clear()
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        public bool Contains(TItem item)
        {
            return _set.Contains(item);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            _set.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// TSet is both ICollection and ICollection&lt;TItem&gt;, and each declares Count. The cast
        /// picks the generic one, because a plain _set.Count would be an ambiguous member lookup.
        /// </summary>
        public int Count { get { return ((ICollection<TItem>)_set).Count; } }

        public bool IsReadOnly
        {
            get { return true; }
        }

        bool ICollection<TItem>.Remove(TItem item)
        {
            throw new InvalidOperationException("Cannot change read-only collections.");
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return _set.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _set.GetEnumerator();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            _set.CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return Count; }
        }

        bool ICollection.IsSynchronized
        {
            // No lock is taken; only the wrapper's mutators are blocked, so writers holding the
            // inner set can still change it.
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            // Returns the wrapper itself, so a lock taken on it is separate from any lock the
            // inner set offers.
            get { return this; }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialization writes the inner set's data into info, so the stored form is that of
            // the wrapped set.
            _set.GetObjectData(info, context);
        }

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            _set.OnDeserialization(sender);
        }



    }
}
