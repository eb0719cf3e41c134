using System;
using System.Threading;

namespace Zalvetor.Common.UI.Services.Events
{
    /// <summary>
    /// Delivers the payload on the publisher's thread, when the filter accepts it.
    /// </summary>
    internal class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference _actionReference;
        private readonly IDelegateReference _filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            _actionReference = actionReference;
            _filterReference = filterReference;
        }

        /// <summary>
        /// Null once a weakly held subscriber was collected.
        /// </summary>
        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)_actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)_filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Returns null when the action or the filter is gone, so the event drops this subscription.
        /// </summary>
        public Action<object[]> GetExecutionStrategy()
        {
            Action<TPayload> action = Action;
            Predicate<TPayload> filter = Filter;
            if (action == null || filter == null)
                return null;

            return arguments =>
            {
                TPayload argument = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                    argument = (TPayload)arguments[0];
                if (filter(argument))
                    InvokeAction(action, argument);
            };
        }

        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }

    /// <summary>
    /// Delivers the payload on a thread-pool thread.
    /// </summary>
    internal class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            ThreadPool.QueueUserWorkItem(state => action(argument));
        }
    }

    /// <summary>
    /// Delivers the payload through a dispatcher, without waiting for it.
    /// </summary>
    internal class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        private readonly IDispatcherFacade _dispatcher;

        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference,
                                           IDispatcherFacade dispatcher)
            : base(actionReference, filterReference)
        {
            _dispatcher = dispatcher;
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            _dispatcher.BeginInvoke(action, argument);
        }
    }
}
