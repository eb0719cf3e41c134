namespace LorroTix.Filters
{
    /// <summary>
    /// Searching style used in filters.
    /// </summary>
    public enum SearchStyle
    {
        /// <summary>
        /// Conditions is check if resource starts with specified text.
        /// </summary>
        StartsWith,

        /// <summary>
        /// Conditions is check if resource contains specified text.
        /// </summary>
        Contains
    }
}
