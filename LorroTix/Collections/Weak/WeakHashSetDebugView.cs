using System;
using System.Linq;

namespace LorroTix.Collections.Weak
{
    // <summary>
    // Default debugger attribute implementation for WeakHashSet.
    // </summary>
    // <typeparam name="T">Type of elements stored in the hash set.</typeparam>
    internal class WeakHashSetDebugView<T>
        where T : class
    {
        private WeakHashSet<T> _set;

        public WeakHashSetDebugView(WeakHashSet<T> set)
        {
            if (set == null)
            {
                throw new ArgumentNullException("set");
            }

            this._set = set;
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get
            {
                // Builds a new snapshot each time the debugger reads Items. The array holds its
                // elements strongly while it is displayed.
                return this._set.ToArray();
            }
        }
    }
}
