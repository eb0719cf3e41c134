using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.Common.UI.Services.Events
{
    /// <summary>
    /// Extends <see cref="EventBase"/> by strong typing to an specific payload type.
    /// </summary>
    /// <typeparam name="TPayload">The type of message that will be sent to subscribers.</typeparam>
    /// <remarks>
    /// When publishing an <see cref="EventBaseImpl{TPayload}"/> event, all subscribers will immediately receive the message in the same order they were subscribed.
    /// </remarks> 
    public class EventBaseImpl<TPayload> : EventBase
    {

        #region Members
        /// <summary>
        /// Created on the first UIThread subscription and shared by all later UI-thread
        /// subscriptions of this event.
        /// </summary>
        private IDispatcherFacade uiDispatcher;
        #endregion
        #region Property
        /// <summary>
        /// Gets the current UI Dispatcher, or creates a new one if none was specified.
        /// </summary>
        private IDispatcherFacade UIDispatcher
        {
            get
            {
                if (uiDispatcher == null)
                    uiDispatcher = new DefaultDispatcher();
                return uiDispatcher;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Subscribes a delegate to an event that will be published on the thread specified.        
        /// </summary>
        /// <param name="action">The delegate that gets executed when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback. Use <see cref="EThreadOption.PublisherThread"/> to 
        /// receive the event on the publishing thread, <see cref="EThreadOption.UIThread"/> to receive the event using the current user interface SynchronizationContext, 
        /// or <see cref="EThreadOption.BackgroundThread"/> to receive the event on a background thread by using  the ThreadPool threads.</param>        
        /// <returns>An <see cref="SubscriptionToken"/> used to unsubscribe from the event.</returns>
        /// <remarks>
        /// The subscriber is stored as a <see cref="WeakReference"/>, so you will need to keep a reference of the subscriber by yourself to avoid 
        /// having the it garbage collected.
        /// </remarks>  
        public SubscriptionToken Subscribe(System.Action<TPayload> action, EThreadOption threadOption)
        {
            // By default only a weak reference to the subscriber is kept.
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(System.Action<TPayload> action)
        {
            // By default the callback runs on the publishing thread.
            return Subscribe(action, EThreadOption.PublisherThread);
        }
        public SubscriptionToken Subscribe(System.Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, EThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Subscribes a delegate to an event that will be published on the thread specified.        
        /// </summary>
        /// <param name="action">The delegate that gets executed when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback. Use <see cref="EThreadOption.PublisherThread"/> to 
        /// receive the event on the publishing thread, <see cref="EThreadOption.UIThread"/> to receive the event using the current user interface SynchronizationContext, 
        /// or <see cref="EThreadOption.BackgroundThread"/> to receive the event on a background thread by using  the ThreadPool threads.</param>        
        /// <param name="keepSubscriberReferenceAlive">When <code>true</code> the event keeps a strong reference to the action's target. 
        /// If you specify <code>false</code>, only a <see cref="WeakReference"/> is stored, so you will need to keep a reference to
        /// the target object of the action by yourself, to avoid having it accidentally released.</param>
        /// <returns>An <see cref="SubscriptionToken"/> used to unsubscribe from the event.</returns>
        public SubscriptionToken Subscribe(System.Action<TPayload> action, EThreadOption threadOption,
                                           bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// The action and the filter use the same weak or strong choice. The default pass-all
        /// filter is always held strongly because nothing else references it, so a weak hold would
        /// let it be collected.
        /// </summary>
        public virtual SubscriptionToken Subscribe(System.Action<TPayload> action, EThreadOption threadOption,
                                           bool keepSubscriberReferenceAlive, System.Predicate<TPayload> filter)
        {
            IDelegateReference actionReference = new Utils.DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference;
            if (filter != null)
                filterReference = new Utils.DelegateReference(filter, keepSubscriberReferenceAlive);
            else
                filterReference = new Utils.DelegateReference(new System.Predicate<TPayload>(delegate { return true; }), true);

            EventSubscription<TPayload> subscription;

            // An unrecognized option falls back to delivery on the publishing thread.
            switch (threadOption)
            {
                case EThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case EThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case EThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, UIDispatcher);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            // The returned token is what identifies this subscription later.
            return base.InternalSubscribe(subscription);
        }

        /// <summary>
        /// Publishes the event.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        public virtual void Publish(TPayload payload)
        {
            // Wrapped in a one-element array because the base publishes an argument array.
            base.InternalPublish(new object[] { payload });
        }

        /// <summary>
        /// Removes the first subscriber matching <see cref="System.Type"/> from the subscribers' list.
        /// </summary>
        /// <param name="subscriber">Subscriber delegate to remove.</param>
        public virtual void Unsubscribe(System.Action<TPayload> subscriber)
        {
            // Matches on Action equality and removes only the first match. Cast requires every
            // stored subscription to derive from EventSubscription<TPayload>, which holds for all
            // three kinds created by Subscribe.
            IEventSubscription eventSubscription;
            lock (Subscriptions)
            {
                eventSubscription =
                    Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);

                if (eventSubscription != null)
                {
                    Subscriptions.Remove(eventSubscription);
                }
            }
        }

        /// <summary>
        /// Returns <see langword="true" /> if there is a <see cref="System.Type"/> subscriber in the subscribers' list, <see langword="false" /> otherwise.
        /// </summary>
        /// <param name="subscriber">Subscriber delegate to be checked for presence in the event subscribers' list.</param>
        /// <returns><see langword="true" /> if there is an <see cref="System.Type"/> subscriber in the subscribers' list, <see langword="false" /> otherwise.</returns>
        public virtual bool Contains(System.Action<TPayload> subscriber)
        {
            // Uses the same matching rule as Unsubscribe, read under the same lock.
            IEventSubscription eventSubscription;
            lock (this.Subscriptions)
            {
                eventSubscription =
                    Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
            }
            return (eventSubscription != null);
        }

        #endregion
    }
}
