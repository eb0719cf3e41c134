using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.UI.Services.Events;
using Zalvetor.Common.UI.Services.Selection;
using Zalvetor.Common.UI.Services.ViewsInput;

namespace Zalvetor.Common.UI.Utils
{
    /// <summary>
    /// The infrastructure's own events, taken from the registered events manager.
    /// </summary>
    public static class InfraEvents
    {
        /// <summary>
        /// Resolves the events manager and the event on every read instead of caching them, so a
        /// manager registered later is picked up.
        /// </summary>
        public static SelectionChangedEvent SelectionChangedEvent
        {
            get { return ServiceManager.Get<IEventsManager>().GetEvent<SelectionChangedEvent>(); }
        }

        public static ActiveViewChangedEvent ActiveViewChangedEvent
        {
            get { return ServiceManager.Get<IEventsManager>().GetEvent<ActiveViewChangedEvent>(); }
        }
    }
}
