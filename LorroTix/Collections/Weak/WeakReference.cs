using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LorroTix.Collections.Weak
{
    /// <summary>
    /// Typed wrapper over the non-generic WeakReference. It rejects null targets and caches the
    /// target's hash, from the given comparer when there is one, at construction.
    /// </summary>
    [DebuggerDisplay("{Target} - Is alive: {IsAlive}")]
    internal sealed class WeakReference<T>
        where T : class
    {
        private int _hashcode;
        private WeakReference _weakReference;

        internal WeakReference(T target, IEqualityComparer<T> comparer)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // A short weak reference that does not track resurrection, so Target reads null once
            // the object is unreachable, even before its finalizer runs.
            this._weakReference = new WeakReference(target);

            // Cache the hashcode.  An important detail of this class is that we cache the value of the
            // target's hashcode because we still need it even when the weak reference has gone cold so that
            // we can purge it from any hash tables efficiently once we detect that it is cold.
            this._hashcode = comparer == null ? target.GetHashCode() : comparer.GetHashCode(target);
        }

        public override int GetHashCode()
        {
            return this._hashcode;
        }

        internal bool IsAlive
        {
            get
            {
                return this._weakReference.IsAlive;
            }
        }

        internal T Target
        {
            get
            {
                // IsAlive and Target are separate reads. When both are needed, read Target once
                // and test the result.
                return (T)this._weakReference.Target;
            }
        }
    }
}
