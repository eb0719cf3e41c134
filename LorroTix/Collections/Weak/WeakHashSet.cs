using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Permissions;

namespace LorroTix.Collections.Weak
{
    /// <summary>
    /// Represents a set of unique objects that does not prevent those objects from
    /// their being garbage collected.
    /// </summary>
    /// <typeparam name="T">The types of objects contained by the set.</typeparam>
    [DebuggerDisplay("Count = {Count}")]
    [DebuggerTypeProxyAttribute(typeof(WeakHashSetDebugView<>))]
    [Serializable()]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Class inherits from a set, making its name misleading to those familiar with the BCL's concrete collection types.")]
    public class WeakHashSet<T> : ISet<T> where T : class
    {
        /// <summary>
        /// Each element is held by a WeakReference&lt;T&gt;. A null element is stored as a null
        /// wrapper, which hashes to 0 and equals only another null.
        /// </summary>
        private readonly HashSet<WeakReference<T>> _set;

        /// <summary>
        /// Null unless given; each wrapper caches its target's hash from it.
        /// </summary>
        private readonly IEqualityComparer<T> _comparer;

        /// <summary>
        /// Initializes a new <see cref="WeakHashSet&lt;T&gt;"/> instance.
        /// </summary>
        public WeakHashSet()
        {
            // With no comparer, live targets are compared with object.Equals and hashed with their
            // own GetHashCode.
            this._set = new HashSet<WeakReference<T>>(new WeakReferenceEqualityComparer(null));
        }

        /// <summary>
        /// Initializes a new <see cref="WeakHashSet&lt;T&gt;"/> instance
        /// using the specified <see cref="IEqualityComparer&lt;T&gt;"/>.
        /// </summary>
        /// <param name="comparer">
        /// The <see cref="IEquatable&lt;T&gt;"/> implementation to use when
        /// comparing objects.
        /// </param>
        public WeakHashSet(IEqualityComparer<T> comparer)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            this._comparer = comparer;
            this._set = new HashSet<WeakReference<T>>(new WeakReferenceEqualityComparer(comparer));
        }

        /// <summary>
        /// Initializes a new <see cref="WeakHashSet&lt;T&gt;"/> instance
        /// that contains elements copied from the specified
        /// <see cref="IEnumerable&lt;T&gt;"/> and using the default
        /// <see cref="IEqualityComparer&lt;T&gt;"/>.
        /// </summary>
        /// <param name="items">
        /// The <see cref="IEnumerable&lt;T&gt;"/> whose elements are to be copied.
        /// </param>
        public WeakHashSet(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            this._set = new HashSet<WeakReference<T>>(new WeakReferenceEqualityComparer(null));
            foreach (var item in items)
            {
                if (item == null)
                {
                    // Null items become a single null entry, the same form ConvertItem produces.
                    this._set.Add(null);
                }
                else
                {
                    this._set.Add(new WeakReference<T>(item, this._comparer));
                }
            }
        }

        /// <summary>
        /// Initializes a new <see cref="WeakHashSet&lt;T&gt;"/> instance
        /// that contains elements copied from the specified
        /// <see cref="IEnumerable&lt;T&gt;"/> and using the specified
        /// <see cref="IEqualityComparer&lt;T&gt;"/>.
        /// </summary>
        /// <param name="items">
        /// The <see cref="IEnumerable&lt;T&gt;"/> whose elements are to be copied.
        /// </param>
        /// <param name="comparer">
        /// The <see cref="IEquatable&lt;T&gt;"/> implementation to use when
        /// comparing objects.
        /// </param>
        public WeakHashSet(IEnumerable<T> items, IEqualityComparer<T> comparer)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            this._comparer = comparer;
            this._set = new HashSet<WeakReference<T>>(new WeakReferenceEqualityComparer(comparer));
            foreach (var item in items)
            {
                if (item == null)
                {
                    this._set.Add(null);
                }
                else
                {
                    this._set.Add(new WeakReference<T>(item, this._comparer));
                }
            }
        }

        #region ISet<T> Members

        /// <summary>
        /// Adds an object to the current set and returns a value to indicate if it was successfully added.
        /// </summary>
        /// <param name="item">The object to add to the set.</param>
        /// <returns>true if the object was added to the set; false if the object is already present.</returns>
        public bool Add(T item)
        {
            // A fresh wrapper is built on every call. If an equal live item is already present,
            // the set keeps its existing wrapper, returns false, and the new wrapper is dropped.
            var weakReference = ConvertItem(item);

            return this._set.Add(weakReference);
        }

        void ICollection<T>.Add(T item)
        {
            this.Add(item);
        }

        /// <summary>
        /// Removes all items from the set.
        /// </summary>
        public void Clear()
        {
            this._set.Clear();
        }

        /// <summary>
        /// Removes all elements in the specified collection from the current set.
        /// </summary>
        /// <param name="other">The collection of items to remove from the set.</param>
        public void ExceptWith(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Elements of other get fresh wrappers lazily and match stored entries through the
            // comparer by their targets. A stored entry whose target is dead matches nothing.
            this._set.ExceptWith(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Modifies the current set so that it contains only elements that are also in a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        public void IntersectWith(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            this._set.IntersectWith(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Determines whether the current set is a proper (strict) subset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns>true if the current set is a proper subset of other; otherwise, false.</returns>
        public bool IsProperSubsetOf(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // These comparisons and the ones below do not prune first, so dead entries still count
            // as members that equal nothing.
            return this._set.IsProperSubsetOf(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Determines whether the current set is a proper (strict) superset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns>true if the current set is a proper superset of other; otherwise, false.</returns>
        public bool IsProperSupersetOf(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            return this._set.IsProperSupersetOf(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Determines whether a set is a subset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns>true if the current set is a subset of other; otherwise, false.</returns>
        public bool IsSubsetOf(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            return this._set.IsSubsetOf(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Determines whether the current set is a superset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns>true if the current set is a superset of other; otherwise, false.</returns>
        public bool IsSupersetOf(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            return this._set.IsSupersetOf(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Determines whether the current set overlaps with the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns>true if the current set and other share at least one common element; otherwise, false.</returns>
        public bool Overlaps(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            return this._set.Overlaps(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Determines whether the current set and the specified collection contain the same elements.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns>true if the current set is equal to other; otherwise, false.</returns>
        public bool SetEquals(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            return this._set.SetEquals(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Modifies the current set so that it contains only elements that are present either in the current
        /// set or in the specified collection, but not both.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        public void SymmetricExceptWith(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Items taken from other are stored only weakly. An item that nothing else references
            // may vanish after the next collection.
            this._set.SymmetricExceptWith(other.Select(item => ConvertItem(item)));
        }

        /// <summary>
        /// Modifies the current set so that it contains all elements that are present in the current set,
        /// in the specified collection, or in both.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        public void UnionWith(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // As with SymmetricExceptWith, added items are held only weakly.
            this._set.UnionWith(other.Select(item => ConvertItem(item)));
        }

        #endregion ISet<T> Members

        #region ICollection<T> Members

        void ICollection<T>.Clear()
        {
            this.Clear();
        }

        bool ICollection<T>.Contains(T item)
        {
            return this.Contains(item);
        }

        bool ICollection<T>.Remove(T item)
        {
            return this.Remove(item);
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            this.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="WeakHashSet&lt;T&gt;"/>.
        /// </summary>
        public int Count
        {
            get
            {
                // ScavangeLostItems runs before the count is read, so this is O(n) on every call.
                this.ScavangeLostItems();
                return this._set.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ICollection&lt;T&gt;"/> is read-only.
        /// </summary>
        /// <returns>true if the <see cref="ICollection&lt;T&gt;"/> is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        int ICollection<T>.Count
        {
            get
            {
                return this.Count;
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the ICollection&lt;T&gt; contains a specific value.
        /// </summary>
        /// <remarks>
        /// Will return true for CLR-Null objects only if the caller also passes a CLR-Null
        /// object for item.
        /// </remarks>
        /// <param name="item">The object to locate in the ICollection&lt;T&gt;.</param>
        /// <returns>true if item is found in the ICollection&lt;T&gt;; otherwise,
        /// false.</returns>
        public bool Contains(T item)
        {
            // A null item gives a null wrapper, which matches only a stored null. Any other item
            // matches only a stored entry whose target is alive.
            WeakReference<T> weakReference = this.ConvertItem(item);

            return this._set.Contains(weakReference);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <remarks>
        /// Only alive objects are copied.
        /// </remarks>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">The array index.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // shadowCopy has the array's full length so the same arrayIndex applies to both.
            // HashSet.CopyTo throws if the set's entries, dead ones included, do not fit after
            // arrayIndex.
            var shadowCopy = new WeakReference<T>[array.Length];
            this._set.CopyTo(shadowCopy, arrayIndex);

            // shuffle up in place!  Much faster.
            int j = arrayIndex;
            // Live targets are packed down from arrayIndex, skipping null and dead entries. Slots
            // after the last packed target keep whatever they held.
            for (int i = arrayIndex; i < array.Length; i++)
            {
                if (shadowCopy[i] != null && shadowCopy[i].IsAlive)
                {
                    array[j] = shadowCopy[i].Target;
                    j++;
                }
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the ICollection&lt;T&gt;.
        /// </summary>
        /// <remarks>
        /// Will remove CLR-Null objects IF the caller passes a CLR-Null object for item.
        /// </remarks>
        /// <param name="item">The object to remove from the ICollection&lt;T&gt;.</param>
        /// <returns>
        /// True if item was successfully removed from the ICollection&lt;T&gt;; otherwise, false. This
        /// method also returns false if item is not found in the ICollection&lt;T&gt;.
        /// </returns>
        public bool Remove(T item)
        {
            // Matches the same way as Contains: null matches only a stored null, and passing an
            // item never reaches a dead entry.
            WeakReference<T> weakReference = this.ConvertItem(item);

            return this._set.Remove(weakReference);
        }

        #endregion ICollection<T> Members

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator&lt;T&gt;"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Dead wrappers are gathered in a list and removed after the loop. That step runs only
            // if the caller enumerates to the end.
            var scavenged = default(List<WeakReference<T>>);

            foreach (var item in this._set)
            {
                // If an item from the set is the null element or refers to an object that is still
                // alive, then yield it.
                if (item == null || item.IsAlive)
                {
                    // The object can still be collected between IsAlive and Target, so a yielded
                    // item may be null.
                    yield return item == null ? null : item.Target;
                }
                else
                {
                    // Otherwise, note the item and schedule it for pruning later.  It does not appear that
                    // pruning the set during enumeration has any unpleasant side effects -- the enumeration
                    // abruptly ends if the set is altered.  I'm not sure why because documentation for HashSet.Remove()
                    // states that any items still not enumerated are still enumerated.
                    if (scavenged == null)
                    {
                        scavenged = new List<WeakReference<T>>();
                    }

                    scavenged.Add(item);
                }
            }

            // If there are any items that have been set aside for removal, then
            // remove them now.
            if (scavenged != null)
            {
                this._set.ExceptWith(scavenged);
            }
        }

        #endregion IEnumerable<T> Members

        /// <summary>
        /// Null maps to a null wrapper instead of throwing, since WeakReference&lt;T&gt; rejects
        /// null. This lets the set store and look up null.
        /// </summary>
        private WeakReference<T> ConvertItem(T item)
        {
            var convertedItem = default(WeakReference<T>);

            if (item != null)
            {
                convertedItem = new WeakReference<T>(item, this._comparer);
            }

            return convertedItem;
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion IEnumerator Members

        /// <summary>
        /// Removes items from the set whose weak references are no longer alive.
        /// </summary>
        private void ScavangeLostItems()
        {
            // Create a list of references that needs to be removed.
            var scavenged = default(List<WeakReference<T>>);
            foreach (var item in this._set)
            {
                // The null element's entry is a null wrapper and is kept.
                if (item != null && !item.IsAlive)
                {
                    if (scavenged == null)
                    {
                        scavenged = new List<WeakReference<T>>();
                    }

                    scavenged.Add(item);
                }
            }

            // If there are any weak references to be removed, then remove them now.
            if (scavenged != null)
            {
                this._set.ExceptWith(scavenged);
            }
        }

        // Wraps an IEqualityComparer<T> around an IEqualityComparer<WeakReference<T>>.
        [SuppressMessage("Microsoft.Design", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated in WeakHashSet<T> constructors.")]
        private sealed class WeakReferenceEqualityComparer : IEqualityComparer<WeakReference<T>>
        {
            /// <summary>
            /// When this is null, object.Equals and the target's own GetHashCode are used.
            /// </summary>
            private IEqualityComparer<T> _underlyingComparer;

            internal WeakReferenceEqualityComparer(IEqualityComparer<T> comparer)
            {
                this._underlyingComparer = comparer;
            }

            public bool Equals(WeakReference<T> left, WeakReference<T> right)
            {
                // Identity is checked first: the same wrapper, or two null entries, are equal
                // without reading any target.
                if (ReferenceEquals(left, right))
                {
                    return true;
                }

                if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                {
                    return false;
                }

                // Targets are read into locals before IsAlive is tested, so they stay reachable
                // for the whole comparison.
                var leftTarget = left.Target;
                var rightTarget = right.Target;

                //
                // If either of the two weak references is dead, then immediately return false.
                // HashSet will not automatically clear dead entries so our enumerator must prune
                // the set when it encounters dead entries.
                //
                // Alternative, we could eagerly remove dead nodes here, but because this method is only
                // used when adding or finding items in a collection, mitigating use of dead weak references,
                // it's ok to be lazy and wait for the enumerator.
                //
                if (!left.IsAlive || !right.IsAlive)
                {
                    return false;
                }

                if (this._underlyingComparer != null)
                {
                    return this._underlyingComparer.Equals(leftTarget, rightTarget);
                }
                else
                {
                    return object.Equals(leftTarget, rightTarget);
                }
            }

            /// <summary>
            /// A null wrapper hashes to 0, matching the null entry that ConvertItem produces.
            /// </summary>
            public int GetHashCode(WeakReference<T> item)
            {
                if (item == null)
                {
                    return 0;
                }

                var target = item.Target;
                if (!item.IsAlive)
                {
                    //
                    // In this case we return the hash the wrapper cached from its target, the one
                    // it was stored under, so the pruning can still find and remove it.
                    //
                    return item.GetHashCode();
                }

                // Because Target was read before IsAlive returned true, the supplied comparer only
                // ever sees a non-null target here.
                if (this._underlyingComparer != null)
                {
                    return this._underlyingComparer.GetHashCode(target);
                }
                else
                {
                    if (target == null)
                    {
                        return 0;
                    }

                    return target.GetHashCode();
                }
            }
        }
    }
}
