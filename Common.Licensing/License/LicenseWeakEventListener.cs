/*
 * Adapts a plain Action to WPF's weak event pattern. The action runs for events delivered by a
 * manager whose type is assignable to ILicenseService.
 */
using System;
using System.Windows;
using Zalvetor.Common.Services.Interfaces;
using Zalvetor.Common.Services.Interfaces.Licensing;

namespace Common.Licensing.License
{
    public class LicenseWeakEventListener : IWeakEventListener
    {
        private Action _licenseChangedAction;

        public LicenseWeakEventListener(Action licenseChangedAction)
        {
            _licenseChangedAction = licenseChangedAction;
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Returning false reports the event as unhandled to the delivering manager; the action
            // runs only when true is returned.
            if (typeof(ILicenseService).IsAssignableFrom(managerType))
            {
                _licenseChangedAction();
                return true;
            }
            return false;
        }
    }
}
