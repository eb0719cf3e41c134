using System.Collections.Specialized;

namespace LorroTix.Filters
{
    /// <summary>
    /// Interface for log object that can have filters applied.
    /// </summary>
    public interface IFilterableCollection : IFilterable, INotifyCollectionChanged
    {
        /// <summary>
        /// Collection items count.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Count of unfiltered collections.
        /// </summary>
        int UnfilteredCount { get; }
    }
}
