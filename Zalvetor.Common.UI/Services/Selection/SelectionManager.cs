/*
 * Keeps the selection as a set, so adding an object that is already present changes nothing. Each
 * Add or AddRange is announced through InfraEvents.SelectionChangedEvent.
 */
using System.Collections.Generic;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.UI.Utils;

namespace Zalvetor.Common.UI.Services.Selection
{
    public class SelectionManager : ISelectionManager
    {
        private HashSet<object> _Selection = new HashSet<object>();

        public void Add(object obj, ESelectionMode mode)
        {
            // New replaces the selection; any other mode adds to it.
            if (mode == ESelectionMode.New)
                _Selection.Clear();
            _Selection.Add(obj);
            // The payload gets the live set, so subscribers see later changes to it. The event is
            // published even if obj was already selected.
            InfraEvents.SelectionChangedEvent.Publish(new SelectionChangedEventDescription(_Selection));
        }

        public void AddRange(IEnumerable<object> objs, ESelectionMode mode)
        {
            // A null range returns before any clearing or publishing, even in New mode.
            if(objs == null)
                return;
            if (mode == ESelectionMode.New)
                _Selection.Clear();
            foreach (object o in objs)
                _Selection.Add(o);
            InfraEvents.SelectionChangedEvent.Publish(new SelectionChangedEventDescription(_Selection));
        }

        public IEnumerable<object> Selection
        {
            get { return _Selection; }
        }


        public void ClearSelection()
        {
            // Unlike Add and AddRange, this publishes no event.
            _Selection.Clear();
        }
    }
}
