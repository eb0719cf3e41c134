using System;
using LorroTix.Utilities;

namespace LorroTix
{
    /// <summary>
    /// Represent a closed interval.
    /// The Ranges ensure that From is always before or equal to To.
    /// </summary>
    /// <typeparam name="T">Type of range bound</typeparam>
    public class Range<T>
        where T : IComparable<T>
    {
        private T _from;
        private T _to;

        /// <summary>
        /// Lower bound of range.
        /// </summary>
        public T From
        {
            get
            {
                // Bounds are kept exactly as assigned, and the getters swap them on read. For
                // example, Range(5, 2) reports From 2 and To 5. From <= To holds only while both
                // bounds are non-null.
                if (_from != null && _to != null && _from.CompareTo(_to) > 0)
                {
                    return _to;
                }
                return _from;
            }
            set
            {
                _from = value;
            }
        }

        /// <summary>
        /// Upper bound of range.
        /// </summary>
        public T To
        {
            get
            {
                if (_from != null && _to != null && _from.CompareTo(_to) > 0)
                {
                    return _from;
                }
                return _to;
            }
            set
            {
                _to = value;
            }
        }

        /// <summary>
        /// Constructs range with from and to bounds at minimum and maximum available.
        /// </summary>
        public Range()
        {
        }

        /// <summary>
        /// Constructs range with from as lower bound and to as upper bound. Automatically swaps bounds if from &gt; to
        /// </summary>
        /// <param name="from">Lower bound</param>
        /// <param name="to">Upper bound</param>
        public Range(T from, T to)
        {
            _from = from;
            _to = to;
        }

        /// <summary>
        /// Check if item is within the bounds.
        /// </summary>
        /// <param name="item">Item to check</param>
        /// <returns>true if item is between bounds, inclusively.</returns>
        public bool IsInRange(T item)
        {
            // A null item is never in range, even when both bounds are null.
            if (item == null)
            {
                return false;
            }

            // A null bound means that side is unbounded. With both null, every non-null item is in
            // range.
            if (From == null && To == null)
            {
                return true;
            }

            if (From == null)
            {
                return To.CompareTo(item) >= 0;
            }

            if (To == null)
            {
                return From.CompareTo(item) <= 0;
            }

            // Both ends are inclusive, so From and To themselves are in range.
            return From.CompareTo(item) <= 0 && 0 <= To.CompareTo(item);
        }

        /// <summary>
        /// Hash code of the range.
        /// </summary>
        /// <returns>Hash code of range.</returns>
        public override int GetHashCode()
        {
            // The hash uses the normalized bounds. Range(5, 2) and Range(2, 5) hash the same,
            // which matches Equals comparing From and To.
            if (From == null && To == null)
            {
                return 0;
            }

            if (From == null)
            {
                return To.GetHashCode();
            }

            if (To == null)
            {
                return From.GetHashCode();
            }

            return HashCodeHelper.CombineHashCodes(From.GetHashCode(), To.GetHashCode());
        }

        /// <summary>
        /// Check if ranges are equal. 
        /// </summary>
        /// <param name="obj">Range to compare.</param>
        /// <returns>true if ranges are the same, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Range<T>);
        }

        /// <summary>
        /// Check if ranges are equal. 
        /// </summary>
        /// <param name="other">Range to compare.</param>
        /// <returns>true if ranges are the same, false otherwise.</returns>        
        public bool Equals(Range<T> other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Comparison uses the swapped getters, so bound order at construction does not affect
            // equality.
            return Equals(From, other.From) && Equals(To, other.To);
        }

        #region Overloaded operators

        /// <summary>
        /// Test whether the two Range objects are identical.
        /// </summary>
        /// <param name="first">Left operand.</param>
        /// <param name="second">Right operand.</param>
        /// <returns>True if two objects are equal.</returns>
        public static bool operator ==(Range<T> first, Range<T> second)
        {
            return ObjectUtils.EqualsForEqualityOperator(first, second);
        }

        /// <summary>
        /// Test whether the two Range objects are different.
        /// </summary>
        /// <param name="first">Left operand.</param>
        /// <param name="second">Right operand.</param>
        /// <returns>True if two objects are different.</returns>
        public static bool operator !=(Range<T> first, Range<T> second)
        {
            return !(first == second);
        }

        #endregion
    }
}
