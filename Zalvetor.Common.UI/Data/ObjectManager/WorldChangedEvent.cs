using Zalvetor.Common.UI.Services.Events;

namespace Zalvetor.Common.UI.Data.ObjectManager
{
    /// <summary>
    /// defines the event that notifies of a change in the world,
    /// subscribe to this event through the object manager
    /// </summary>
    public class WorldChangedEvent : EventBaseImpl<WorldChangedEventDescription>
    {
        /// <summary>
        /// Only code in this assembly can construct it.
        /// </summary>
        internal WorldChangedEvent() { }
    }

}
