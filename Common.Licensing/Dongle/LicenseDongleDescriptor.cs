using System;
using System.Collections.Generic;
using Common.Licensing.License;

namespace Common.Licensing.Dongle
{
    /// <summary>
    /// A dongle together with the licences found on it.
    /// </summary>
    internal class LicenseDongleDescriptor : IDisposable
    {
        private bool _disposed;

        public LicenseDongleDescriptor(DongleDescriptor dongleDescriptor, List<LicenseInfo> licenses)
        {
            DongleDescriptor = dongleDescriptor;
            Licenses = licenses ?? new List<LicenseInfo>();
        }

        public DongleDescriptor DongleDescriptor { get; private set; }

        public string Serial => DongleDescriptor.Serial;

        /// <summary>
        /// Never null; the verifier replaces it with the licences that pass.
        /// </summary>
        public List<LicenseInfo> Licenses { get; internal set; }

        public bool LogIn(string featureId)
        {
            return DongleDescriptor.LogIn(featureId);
        }

        /// <summary>
        /// Writes new licence data to the key, logging in to the default feature when no session
        /// is open, and keeps the written bytes as the descriptor's data.
        /// </summary>
        public void UpdateDongleLicense(byte[] licenseData)
        {
            var wasLoggedIn = DongleDescriptor.IsLoggedIn;
            if (!wasLoggedIn && !DongleDescriptor.LogIn("0"))
            {
                throw new LicenseDongleFailureException();
            }
            try
            {
                DongleDescriptor.DongleInfo.WriteData(licenseData);
                DongleDescriptor.Data = licenseData;
            }
            finally
            {
                if (!wasLoggedIn)
                {
                    DongleDescriptor.LogOut();
                }
            }
        }

        /// <summary>
        /// Ends the session on the key; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            DongleDescriptor.LogOut();
        }
    }
}
