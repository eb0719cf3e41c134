using System.Collections.Generic;

namespace Zalvetor.Common.Interfaces
{
    public enum ESelectionMode
    {
        /// <summary>
        /// The given objects replace the selection.
        /// </summary>
        New,
        Toggle
    }

    /// <summary>
    /// ESelectionMode decides how each added object combines with the current Selection.
    /// </summary>
    public interface ISelectionManager
    {
        void Add(object obj, ESelectionMode mode);

        void AddRange(IEnumerable<object> objs, ESelectionMode mode);

        IEnumerable<object> Selection { get; }

        void ClearSelection();
    }
}
