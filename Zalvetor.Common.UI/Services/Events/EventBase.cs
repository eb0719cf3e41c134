using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.Common.UI.Services.Events
{
    /// <summary>
    /// Identifies one subscription; tokens compare by reference.
    /// </summary>
    public class SubscriptionToken
    {
    }

    /// <summary>
    /// Holds an event's subscriptions and publishes to them in the order they were made.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// Lock on this list while reading or changing it.
        /// </summary>
        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return _subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (Subscriptions)
            {
                Subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Subscriptions whose subscriber was collected have no execution strategy: they are
        /// dropped here. The others run outside the lock, so a subscriber may unsubscribe.
        /// </summary>
        protected virtual void InternalPublish(params object[] arguments)
        {
            var executionStrategies = new List<Action<object[]>>();
            lock (Subscriptions)
            {
                foreach (var subscription in Subscriptions.ToList())
                {
                    Action<object[]> executionStrategy = subscription.GetExecutionStrategy();
                    if (executionStrategy == null)
                        Subscriptions.Remove(subscription);
                    else
                        executionStrategies.Add(executionStrategy);
                }
            }

            foreach (var executionStrategy in executionStrategies)
            {
                executionStrategy(arguments);
            }
        }

        /// <summary>
        /// Removes the subscription that the token identifies.
        /// </summary>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                IEventSubscription subscription = Subscriptions.FirstOrDefault(evt => evt.SubscriptionToken == token);
                if (subscription != null)
                    Subscriptions.Remove(subscription);
            }
        }
    }
}
