using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalvetor.Common.UI.WPF.Views.TreeView
{
    /// <summary>
    /// Need a dedicated WeakEvent subscriber to avoid memory leaks.
    /// </summary>
    public class MouseEventsManager : WeakEventManager, IWeakEventsManager
    {
        private string _EventName;
        /// <param name="EventName">Pass the event you want to subscribe in the constructor.</param>
        public MouseEventsManager(string EventName)
        {
            _EventName = EventName;
        }

        /// <summary>
        /// Adding the first listener for a source makes WeakEventManager call StartListening for
        /// that source.
        /// </summary>
        public void AddListener(Control source, IWeakEventListener listener)
        {
            ProtectedAddListener(source, listener);
        }
        public void RemoveListener(Control source, IWeakEventListener listener)
        {
            ProtectedRemoveListener(source, listener);
        }
        /// <summary>
        /// Attaches to the event named in the constructor through reflection; if the control type
        /// has no event of that name, nothing is attached.
        /// </summary>
        protected override void StartListening(object source)
        {
            var ctrl = source as Control;
            var controlType = ctrl.GetType();
            var eventInfo = controlType.GetEvent(_EventName);
            if (eventInfo != null)
            {
                eventInfo.AddEventHandler(source, new MouseEventHandler(OnMouseEvent));
            }
        }
        /// <summary>
        /// Passes in a new delegate; removal still works because delegates over the same method and
        /// instance compare as equal.
        /// </summary>
        protected override void StopListening(object source)
        {
            var ctrl = source as Control;
            var controlType = ctrl.GetType();
            var eventInfo = controlType.GetEvent(_EventName);
            if (eventInfo != null)
            {
                eventInfo.RemoveEventHandler(source, new MouseEventHandler(OnMouseEvent));
            }
        }
        // Normally you can do massage the event details like StringOfEvent, or using EventArgs
        // (depending on what you are passing. But since we only use Routed event in this example,
        // WPF has already raised the event with control pass back as sender along with event
        // details
        private void OnMouseEvent(Object sender, MouseEventArgs e)
        {
            // Wraps the original args together with the event name so the listener can choose its
            // handler by name.
            DeliverEvent(sender, new CustomMouseEventArgs(_EventName, e));
        }
    }

    /// <summary>
    /// Provide an arg wrapper so we can pass back the strings in OnMouseEvents
    /// This step is optional - it all depend on how you want it to be flow
    /// because we need to do some analysis to which delegate we need to call.
    /// </summary>
    class CustomMouseEventArgs : EventArgs, ICustomMouseEventArgs
    {
        private readonly String _EventName;
        private readonly MouseEventArgs _Args;
        public CustomMouseEventArgs(String EventName, MouseEventArgs e)
        {
            _EventName = EventName;
            _Args = e;
        }
        public String EventName { get { return _EventName; } }
        public EventArgs Args { get { return _Args; } }
    }

}
