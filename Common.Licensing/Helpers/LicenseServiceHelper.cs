using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Common.Licensing.License;
using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Common.Licensing.Helpers
{
    internal static class LicenseServiceHelper
    {
        private const int SHA512Length = 64;

        internal static void LogLicenses(IEnumerable<LicenseInfo> licenses, string source)
        {
            var list = licenses == null ? new List<LicenseInfo>() : licenses.ToList();
            LogService.Instance.WriteInfo("{0} licenses: {1}", source, list.Count);
            foreach (var license in list)
            {
                LogService.Instance.WriteInfo("{0} license: {1}", source, license);
            }
        }

        internal static byte[] ReadFile(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        internal static bool VerifyFileLength(string filePath, int length)
        {
            return new FileInfo(filePath).Length == length;
        }

        /// <summary>
        /// True when the record ends with the SHA-512 hash of the bytes before it.
        /// </summary>
        internal static bool VerifyValidSHA512Ending(byte[] record)
        {
            if (record.Length <= SHA512Length)
            {
                return false;
            }
            var hash = SHA512.Create().ComputeHash(record, 0, record.Length - SHA512Length);
            return hash.SequenceEqual(record.Skip(record.Length - SHA512Length));
        }

        /// <summary>
        /// True when the licence bytes differ from the previous ones (one of them null counts as a
        /// change, both null does not).
        /// </summary>
        internal static bool SetLicensesBytesChanged(byte[] licenseBytes, byte[] previousLicenseBytes)
        {
            if (licenseBytes == null || previousLicenseBytes == null)
            {
                return licenseBytes != previousLicenseBytes;
            }
            return !licenseBytes.SequenceEqual(previousLicenseBytes);
        }

        /// <summary>
        /// Refuses an update that holds no licence for the application's products
        /// (LicenseOfWrongProductException). Unless overrideLicense is set, it also refuses one that
        /// holds an expired demo or that would replace a current licence of a product with a weaker
        /// one: a permanent licence by another kind, or a licence by one of the same kind that ends
        /// sooner (LicenseNotAllowedToUpdateException). Each message is the LIC_ key of the reason.
        /// </summary>
        internal static void VerifyUpdateLicense(IEnumerable<LicenseInfo> currentLicenses, List<LicenseInfo> newLicenses,
                                                 IList<LicenseProduct> overridables, bool overrideLicense)
        {
            if (!newLicenses.Any(l => overridables.Contains(l.Product)))
            {
                throw new LicenseOfWrongProductException("LIC_ErrorWrongProductLicense");
            }
            if (overrideLicense)
            {
                return;
            }
            if (newLicenses.Any(l => l.Type == LicenseType.Demo && l.Expires < DateTime.Today))
            {
                throw new LicenseNotAllowedToUpdateException("LIC_NewLicenseContainsExpiredDemoLicense");
            }
            foreach (var current in currentLicenses ?? Enumerable.Empty<LicenseInfo>())
            {
                var replacement = newLicenses.Where(l => l.Product == current.Product).ToList();
                if (replacement.Any() && !replacement.Any(l => IsAtLeast(l, current)))
                {
                    throw new LicenseNotAllowedToUpdateException("LIC_NewLicenseContradictsCurrentOne");
                }
            }
        }

        private static bool IsAtLeast(LicenseInfo newLicense, LicenseInfo currentLicense)
        {
            if (currentLicense.Type == LicenseType.Permanent)
            {
                return newLicense.Type == LicenseType.Permanent;
            }
            return newLicense.Type != currentLicense.Type || newLicense.Expires >= currentLicense.Expires;
        }
    }
}
