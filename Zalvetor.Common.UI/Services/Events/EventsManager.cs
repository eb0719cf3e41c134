/*
 * Keeps one shared instance per event type. It is created on first request through a parameterless
 * constructor, public or not, and returned to every later caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zalvetor.Common.UI.Services.Events
{
    public class EventsManager : IEventsManager
    {
        private readonly List<EventBase> _events = new List<EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase
        {
            // Matches the exact runtime type, so asking for a base event type does not return a
            // stored subclass.
            var evt = _events.FirstOrDefault(e => e.GetType() == typeof(TEventType)) as TEventType;
            if (evt == null)
            {
                var type = typeof(TEventType);
                var ctor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                                               null, new System.Type[] { }, null);
                evt = ctor.Invoke(null) as TEventType;
                _events.Add(evt);
            }
            return evt;
        }
    }
}
