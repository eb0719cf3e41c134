/*
 * Decides whether to warn about an upcoming license expiry and keeps per-product notification
 * settings in the registry. Only the first SetNotifyLicenses call does any work. That call
 * collects the licenses inside their warning window and picks the license with the latest expiry
 * date. If that license is also inside its window, the call consults the stored setting. The
 * setting is a four-byte integer named "n" plus the product number, written by
 * SetLicenseNotification and deleted by RemoveLicenseNotifications.
 */
using Zalvetor.Common.Services.Infrastructure.Enums;
using Common.Licensing.Helpers;
using Common.Licensing.License;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Licensing.Notification
{
    internal static class LicenseExpirationNotificator
    {
        private static readonly List<LicenseInfo> _notifyLicenses = new List<LicenseInfo>();

        private const int DaysToExpirationForNotificationCheck = 90;

        private const int DaysToExpirationForNotificationCheckOnDemo = 14;

        /// <summary>
        /// Set after the first SetNotifyLicenses call; every later call returns false without
        /// changing NotifyLicenses or LicenseToNotify.
        /// </summary>
        private static bool _isLicenseNotificationChecked = false;

        public static LicenseInfo LicenseToNotify { get; private set; } = null;

        public static IEnumerable<LicenseInfo> NotifyLicenses
        {
            get { return _notifyLicenses.AsReadOnly(); }
        }

        public static bool SetNotifyLicenses(IEnumerable<LicenseInfo> licenses)
        {
            if (_isLicenseNotificationChecked)
            {
                return false;
            }

            _notifyLicenses.Clear();

            LicenseToNotify = null;

            _notifyLicenses.AddRange(licenses.Where(lic => IsLicenseExpired(lic)));

            // Picks the license with the latest expiry date; an empty input leaves it null.
            LicenseToNotify = licenses.OrderByDescending(lic => lic.Expires).FirstOrDefault();

            _isLicenseNotificationChecked = true;

            if (LicenseToNotify == null)
            {
                return false;
            }

            // Cleared if outside its window, so LicenseToNotify is non-null only when a
            // notification might be due.
            if (!IsLicenseExpired(LicenseToNotify))
            {
                LicenseToNotify = null;
                return false;
            }

            return NeedToNotifySingleLicense(LicenseToNotify);
        }

        public static int DaysToExpire(DateTime licenseExpirationDate)
        {
            // TimeSpan.Days truncates toward zero: an expiry 1.5 days away gives 1, and half a day
            // past gives 0.
            return licenseExpirationDate.Subtract(DateTime.Today).Days;
        }

        public static int DaysToExpire(DateTime licenseExpirationDate, DateTime baseDate)
        {
            return licenseExpirationDate.Subtract(baseDate.Date).Days;
        }

        /// <summary>
        /// True within the warning window, including after expiry: Upgrade from 90 days out, Demo
        /// and TermBase from 14, other types never. For example, an Upgrade license 30 days from
        /// expiry gives 30 &lt;= 90, so true.
        /// </summary>
        public static bool IsLicenseExpired(LicenseInfo licenseInfo)
        {
            int daysToExpiration = DaysToExpire(licenseInfo.Expires);

            switch (licenseInfo.Type)
            {
                case LicenseType.Upgrade:
                    return daysToExpiration <= DaysToExpirationForNotificationCheck;

                case LicenseType.Demo:
                case LicenseType.TermBase:
                    return daysToExpiration <= DaysToExpirationForNotificationCheckOnDemo;

                default:
                    return false;
            }
        }

        private static bool NeedToNotifySingleLicense(LicenseInfo closestExpirationLicense)
        {
            using (var registryRoot = RegistryUtils.RegistryProductRoot)
            {
                // Without the registry key no notification is shown; the failure is only logged.
                if (registryRoot == null)
                {
                    LogService.Instance.WriteFatal("Notification checker: Cannot open registry key!");
                    return false;
                }

                var notificationKey = $"n{(int) closestExpirationLicense.Product}";
                var notificationByte = registryRoot.GetValue(notificationKey) as byte[];

                if (notificationByte != null)
                {
                    // Reads four bytes as an int in machine byte order, matching
                    // BitConverter.GetBytes in SetLicenseNotification.
                    var daysToNotify = BitConverter.ToInt32(notificationByte, 0);

                    // A stored zero or negative count turns notifications off for this product;
                    // with no stored value the user is always notified.
                    if (daysToNotify <= 0)
                    {
                        return false;
                    }

                    // Notifies once the license is that many days or fewer from expiry: with 7
                    // stored, 10 days left gives false and 5 gives true.
                    if (daysToNotify >= DaysToExpire(closestExpirationLicense.Expires))
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }
        }

        public static void SetLicenseNotification(LicenseInfo notificationLicense, int daysToNotify)
        {
            using (var registryRoot = RegistryUtils.RegistryProductRoot)
            {
                if (registryRoot == null)
                {
                    LogService.Instance.WriteFatal("Notification checker: Cannot open registry key!");
                    return;
                }

                var notificationKey = $"n{(int) notificationLicense.Product}";
                registryRoot.SetValue(notificationKey, BitConverter.GetBytes(daysToNotify));
            }
        }

        public static void RemoveLicenseNotifications(List<LicenseInfo> newSoftwareLicenses)
        {
            using (var registryRoot = RegistryUtils.RegistryProductRoot)
            {
                if (registryRoot == null)
                {
                    LogService.Instance.WriteFatal("Notification checker: Cannot open registry key!");
                    return;
                }

                // Each product's setting is deleted once; false makes DeleteValue ignore a missing
                // value instead of throwing.
                var uniqueProducts = newSoftwareLicenses.Select(x => x.Product).Distinct();

                foreach (var product in uniqueProducts)
                {
                    var notificationKey = $"n{(int) product}";
                    registryRoot.DeleteValue(notificationKey, false);
                }
            }
        }
    }
}
