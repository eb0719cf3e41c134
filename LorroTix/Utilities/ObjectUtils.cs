namespace LorroTix.Utilities
{
    /// <summary>
    /// Helpers for object comparison.
    /// </summary>
    public static class ObjectUtils
    {
        /// <summary>
        /// Body of an == operator: two nulls are equal, one null is not, otherwise Equals decides.
        /// Only ReferenceEquals is used for the null checks, so the operator is never called on
        /// itself.
        /// </summary>
        public static bool EqualsForEqualityOperator(object first, object second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (ReferenceEquals(first, null) || ReferenceEquals(second, null))
            {
                return false;
            }

            return first.Equals(second);
        }
    }
}
