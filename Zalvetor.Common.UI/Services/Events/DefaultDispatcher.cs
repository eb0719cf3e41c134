using System;
using System.Windows;

namespace Zalvetor.Common.UI.Services.Events
{
    /// <summary>
    /// Queues calls to the application's UI thread.
    /// </summary>
    public class DefaultDispatcher : IDispatcherFacade
    {
        public void BeginInvoke(Delegate method, object arg)
        {
            if (Application.Current != null)
                Application.Current.Dispatcher.BeginInvoke(method, arg);
        }
    }
}
