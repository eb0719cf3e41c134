using System;
using System.Collections.Generic;

namespace LorroTix
{
    /// <summary>
    /// Caompares WeakReferences wrapping an object using a reference type comparer.
    /// If target of weak reference has changed, the comparer will return false, even if old target object is equal to new target object.
    /// </summary>
    /// <typeparam name="T">Type of object to which weak ref points to.</typeparam>
    public sealed class WeakReferenceEqualityComparer<T> : IEqualityComparer<WeakReference>
        where T : class
    {
        private IEqualityComparer<T> _underlyingComparer;

        /// <summary>
        /// Constructs comparer for WeakReferences.
        /// </summary>
        /// <param name="comparer">Underlying comparer to compare values in weak references. If no comparer is specified, a default will be used.</param>
        public WeakReferenceEqualityComparer(IEqualityComparer<T> comparer)
        {
            _underlyingComparer = comparer;
        }

        /// <summary>
        /// Compares two WeakReferences using the underlying comparer.
        /// If target of weak reference has changed, this method will return false.
        /// </summary>
        /// <param name="left">First item to compare.</param>
        /// <param name="right">Second item to compare.</param>
        /// <returns>True if left and right are equal even if WeakReference is different, false otherwise.</returns>
        public bool Equals(WeakReference left, WeakReference right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // Two distinct null references are caught earlier by ReferenceEquals and count as
            // equal.
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }

            // The targets are copied into locals before IsAlive is checked. This keeps them
            // reachable while they are compared, so they cannot be collected between the check and
            // the comparison.
            var leftTarget  = (T)left.Target;
            var rightTarget = (T)right.Target;

            // If target has changed return false
            if (!left.IsAlive || !right.IsAlive)
            {
                return false;
            }

            if (_underlyingComparer != null)
            {
                // Use custom comparer
                return _underlyingComparer.Equals(leftTarget, rightTarget);
            }

            // Use default reference equals
            return Equals(leftTarget, rightTarget);
        }

        /// <summary>
        /// Computes hash code to use in hash-based collections.
        /// </summary>
        /// <param name="item">Item to calculate hashcode for.</param>
        /// <returns>
        /// Zero if item points to object which lost the reference, otherwise compute the underlying hash code.
        /// </returns>
        public int GetHashCode(WeakReference item)
        {
            if (item == null)
            {
                return 0;
            }

            // The target is read before IsAlive for the same reason as in Equals.
            var target = item.Target;
            if (!item.IsAlive)
            {
                // Dead references all hash to 0. This stays consistent with Equals, which never
                // matches them.
                return 0;
            }

            if (_underlyingComparer != null)
            {
                // Use underlying comparer.
                return _underlyingComparer.GetHashCode((T)target);
            }

            return target != null? target.GetHashCode() : 0;
        }
    }
}
