/*
 * Defines an event whose payload records a change of active view, holding the newly active view
 * and the one it replaced, both fixed once constructed.
 */
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.UI.Services.Events;

namespace Zalvetor.Common.UI.Services.ViewsInput
{
    public class ActiveViewChangedEventDescription
    {
        /// <summary>
        /// No null check is made, so both arguments are stored exactly as given.
        /// </summary>
        public ActiveViewChangedEventDescription(IView curView, IView prevView)
        {
            CurActiveView = curView;
            PrevActiveView = prevView;
        }

        public IView CurActiveView { get; private set; }
        public IView PrevActiveView { get; private set; }
    }

    public class ActiveViewChangedEvent : EventBaseImpl<ActiveViewChangedEventDescription>
    {
    }
} 
