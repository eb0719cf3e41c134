/*
 * Specializes the read-only wrapper for SortedSet<T>. It adds the sorted-set members Comparer,
 * Min, Max, GetViewBetween and Reverse as pass-throughs, and provides a debugger proxy that shows
 * the elements as a flat array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroTix.Collections
{
    [Serializable]
    [System.Diagnostics.DebuggerTypeProxy(typeof(SortedSetDebugView<>))]
    [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
    public class ReadOnlySortedSet<T> : ReadOnlySet<T, SortedSet<T>>
    {
        public ReadOnlySortedSet(SortedSet<T> set)
            : base(set)
        {
        }
        /// <summary>
        /// Wraps a new empty set. The wrapper's mutators throw, so through this type the set stays
        /// empty unless a subclass changes _set.
        /// </summary>
        public ReadOnlySortedSet(IComparer<T> comparer)
            : base(new SortedSet<T>(comparer))
        {
        }
        /// <summary>
        /// SortedSet drops duplicates from collection, so Count can be smaller than the number of
        /// inputs.
        /// </summary>
        public ReadOnlySortedSet(IEnumerable<T> collection)
            : base(new SortedSet<T>(collection))
        {
        }
        public ReadOnlySortedSet(IEnumerable<T> collection, IComparer<T> comparer)
            : base(new SortedSet<T>(collection, comparer))
        {
        }

        public IComparer<T> Comparer { get { return _set.Comparer; } }

        /// <summary>
        /// Min and Max follow SortedSet, which returns default(T) when the set is empty.
        /// </summary>
        public T Min { get { return _set.Min; } }
        public T Max { get { return _set.Max; } }


        public static IEqualityComparer<SortedSet<T>> CreateSetComparer()
        {
            // The returned comparer compares SortedSet<T> instances, not ReadOnlySortedSet<T>
            // wrappers.
            return SortedSet<T>.CreateSetComparer();
        }

        public static IEqualityComparer<SortedSet<T>> CreateSetComparer(IEqualityComparer<T> memberEqualityComparer)
        {
            return SortedSet<T>.CreateSetComparer(memberEqualityComparer);
        }

        //read-only variable
        public virtual ReadOnlySortedSet<T> GetViewBetween(T lowerValue, T upperValue)
        {
            // SortedSet returns a live view bounded by the two values, and wrapping it keeps that
            // view read-only. SortedSet throws when lowerValue sorts after upperValue.
            return new ReadOnlySortedSet<T>(_set.GetViewBetween(lowerValue, upperValue));
        }

        public IEnumerable<T> Reverse()
        {
            // Yields the elements from largest to smallest under the set's comparer.
            return _set.Reverse();
        }

    }

    /// <summary>
    /// http://referencesource.microsoft.com/#System.Core/System/Collections/Generic/SortedSet.cs
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class SortedSetDebugView<T>
    {
        private SortedSet<T> _set;

        public SortedSetDebugView(SortedSet<T> set)
        {
            if (set == null)
            {
                throw new ArgumentNullException("set");
            }
            _set = set;
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get
            {
                // RootHidden makes the debugger list the array's elements directly as the object's
                // children.
                return _set.ToArray<T>();
            }
        }
    }
}
