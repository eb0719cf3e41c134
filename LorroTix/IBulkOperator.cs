namespace LorroTix
{
    /// <summary>
    /// Generic interface that implements bulk operation in an optimized way.
    /// </summary>
    public interface IBulkOperator
    {
        /// <summary>
        /// Notify source or collection that bulk operation will happen soon.
        /// </summary>
        void BeginBulkOperation();

        /// <summary>
        /// Notifiy source or collection that bulk operation has ended.
        /// </summary>
        void EndBulkOperation();
    }
}
