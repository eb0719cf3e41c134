using System.ComponentModel;

namespace LorroTix.Filters
{
    /// <summary>
    /// Interface for log object that can have one filter applied.
    /// </summary>
    public interface IFilterable : INotifyPropertyChanged
    {
        /// <summary>
        /// Active filter or null if no filter is active
        /// </summary>
        Filter Filter { get; }

        /// <summary>
        /// Retrieves whether any filter is active.
        /// </summary>
        bool IsFiltered { get; }

        /// <summary>
        /// Applies the filter on the underlying object items.
        /// </summary>
        /// <param name="filter">Filter or null to clear the current filter.</param>
        void ApplyFilter(Filter filter);

        /// <summary>
        /// Clears the filter applied to this collection.
        /// </summary>
        void ClearFilter();
    }
}
