/*
 * Contracts for the mouse weak-event managers: attaching or detaching a listener on a control, and
 * args pairing the event name with the original arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalvetor.Common.UI.WPF.Views.TreeView
{
    internal interface ICustomMouseEventArgs
    {
        string EventName { get; }
        EventArgs Args { get; }
    }
    internal interface IWeakEventsManager
    {
        void AddListener(Control source, IWeakEventListener listener);
        void RemoveListener(Control source, IWeakEventListener listener);
    }
}
