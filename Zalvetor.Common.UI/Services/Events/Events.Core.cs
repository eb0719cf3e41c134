using System;

namespace Zalvetor.Common.UI.Services.Events
{
    /// <summary>
    /// The mode in which the delegate is invoked.
    /// </summary>
    public enum EThreadOption
    {
        /// <summary>
        /// The delegate is exectued in the same thread that it was raised on.
        /// </summary>
        PublisherThread,
        /// <summary>
        /// The delegate is exectued in the UI thread.
        /// </summary>
        UIThread,
        /// <summary>
        /// The delegate is exectued in a background thread.
        /// </summary>
        BackgroundThread
    }

    /// <summary>
    /// Defines the interface to expose an <see cref="IEventsManager"/> capable of sending and subscribing to messages.
    /// </summary>
    public interface IEventsManager
    {
        /// <summary>
        /// Gets an instance of an <typeparamref name="TEventType"/> where clients can 
        /// subscribe and publsh events
        /// </summary>
        /// <typeparam name="TEventType">A type inheriting from <see cref="EventBase"/></typeparam>
        /// <returns>A singleton instance of a <typeparamref name="TEventType"/>.</returns>
        TEventType GetEvent<TEventType>() where TEventType : EventBase;
    }

    /// <summary>
    /// One subscription entry; the token identifies it when unsubscribing.
    /// </summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }
        /// <summary>
        /// Returns a delegate which when invoked will invoke on the correct thread the <see cref="Action"/> wrapped inside this class.
        /// </summary>
        /// <returns></returns>
        Action<object[]> GetExecutionStrategy();
    }

    /// <summary>
    /// DispatcherFacade adapts the <see cref="System.Windows.Threading.Dispatcher"/>
    /// </summary>
    public interface IDispatcherFacade
    {
        /// <summary>
        /// Takes a single argument and queues the call without waiting for it to run.
        /// </summary>
        void BeginInvoke(Delegate method, object arg);
    }

    /// <summary>
    /// The common interface of all Delegate references.
    /// </summary>
    internal interface IDelegateReference
    {
        /// <summary>
        /// Gets the target on the delegate.
        /// </summary>
        Delegate Target { get; }
    }
}
