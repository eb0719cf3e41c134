using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

namespace Zalvetor.Common.Services.Interfaces.Licensing
{
    /// <summary>
    /// Outcome of the dongle check; Ok is the only value that signals success.
    /// </summary>
    public enum DongleStatuses
    {
        Ok,
        DriverNotInstalled,
        MissingNetDlls,
        MissingService,
        ServiceNotRunning,
        UnknownError,
        InvalidLicense,
        TooManyLogins
    };

    /// <summary>
    /// Licence and dongle checks, with per-feature rights, expiry dates and licence dialogs.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// Takes a licensing folder, such as IApplicationService.LicensingPath.
        /// </summary>
        void Initialize(string licensingPath);

        /// <summary>
        /// Takes a native window handle so device changes can be reported through that window.
        /// </summary>
        void StartupDeviceMonitor(IntPtr windowHandle);

        void VerifyLicense();

        bool VerifyResult { get; }

        DongleStatuses DongleStatus { get; }

        bool NotifyLicenseExpiration { get; }

        bool IsFeatureAllowed(string featureName);

        bool IsFeatureExpired(string featureName);

        string GetLicenseID();

        List<string> LicenseFeaturesNeededForFeature(string featureName);

        DateTime? GetFeatureExpirationDate(string featureName);

        void ShowDialogLicenseWindow(Form form);

        void ShowDialogLicenseWindow(Window window);

        void ShowDialogLicenseExpirationNotificationWindow(Window window);

        bool IsLicenseWindowOpen();

        /// <summary>
        /// Listeners are held through weak events, so a listener must unregister itself if it
        /// should stop getting events before it is collected.
        /// </summary>
        void RegisterWeakEvent(IWeakEventListener listener);

        void UnregisterWeakEvent(IWeakEventListener listener);
    }
}
