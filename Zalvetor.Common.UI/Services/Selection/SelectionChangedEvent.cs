/*
 * Defines the selection-changed event as EventBaseImpl over a payload that holds a selection
 * sequence. The payload keeps the sequence reference it was given, not a copy.
 */
using System.Collections.Generic;
using Zalvetor.Common.UI.Services.Events;

namespace Zalvetor.Common.UI.Services.Selection
{
    public class SelectionChangedEventDescription
    {
        private IEnumerable<object> _selection;

        public SelectionChangedEventDescription(IEnumerable<object> selection)
        {
            _selection = selection;
        }

        public IEnumerable<object> Selection
        {
            get { return _selection; }
        }
    }
    public class SelectionChangedEvent : EventBaseImpl<SelectionChangedEventDescription>
    { 

    }
}
