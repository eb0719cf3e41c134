/*
 * Wraps a set of objects in a bulk operation: BulkOperation starts one on every given item that is
 * an IBulkOperator, and disposing the returned object ends them in the same order.
 */
using System;
using System.Collections.Generic;

namespace LorroTix
{
    public class BulkOperatorHelper : IDisposable
    {
        private List<IBulkOperator> _bulkOperators;

        private BulkOperatorHelper(object[] items)
        {
            _bulkOperators = new List<IBulkOperator>(items.Length);

            foreach (object item in items)
            {
                if (item is IBulkOperator)
                {
                    IBulkOperator itemAsBulk = (IBulkOperator)item;
                    _bulkOperators.Add(itemAsBulk);
                    itemAsBulk.BeginBulkOperation();
                }
            }   
        }

        public void Dispose()
        {
            foreach (IBulkOperator item in _bulkOperators)
            {
                item.EndBulkOperation();
            }
            // Clearing the list means a second Dispose call ends nothing again.
            _bulkOperators.Clear();
        }

        public static IDisposable BulkOperation(params object[] items)
        {
            return new BulkOperatorHelper(items);
        }
    }
}
