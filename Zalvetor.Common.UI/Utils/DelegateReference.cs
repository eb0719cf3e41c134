using System;
using System.Reflection;
using Zalvetor.Common.UI.Services.Events;

namespace Zalvetor.Common.UI.Utils
{
    /// <summary>
    /// Holds a delegate strongly, or only weakly through its target so that the subscriber can be
    /// collected.
    /// </summary>
    internal class DelegateReference : IDelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _weakTarget;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
                throw new ArgumentNullException("delegate");

            // A static method has no target that could be collected, so it is held as it is.
            if (keepReferenceAlive || @delegate.Target == null)
            {
                _delegate = @delegate;
            }
            else
            {
                _weakTarget = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        /// <summary>
        /// The delegate, or null once its target was collected.
        /// </summary>
        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                    return _delegate;
                object target = _weakTarget.Target;
                if (target == null)
                    return null;
                return Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
