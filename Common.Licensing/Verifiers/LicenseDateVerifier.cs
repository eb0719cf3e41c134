using System;
using System.Collections.Generic;
using System.Linq;
using Common.Licensing.Dongle;
using Common.Licensing.Helpers;
using Common.Licensing.License;
using Common.Licensing.License.Features;
using Common.Licensing.LicenseRequirements;
using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Common.Licensing.Verifiers
{
    /// <summary>
    /// Checks licences against the date and the application's requirements: it marks the expired
    /// ones, keeps those that meet a requirement of the application, and attaches to each the
    /// sub-product licences that came with it (the same Id).
    /// </summary>
    internal class LicenseDateVerifier
    {
        private readonly LicenseRequirementsCollection _applicationRequirements;
        private readonly HashSet<LicenseProduct> _subProducts;

        public LicenseDateVerifier(LicenseRequirementsCollection applicationRequirements, HashSet<LicenseProduct> subProducts)
        {
            _applicationRequirements = applicationRequirements;
            _subProducts = subProducts;
        }

        /// <summary>
        /// Replaces each dongle's licences with those that pass.
        /// </summary>
        public void Verify(IEnumerable<LicenseDongleDescriptor> dongles)
        {
            foreach (var dongle in dongles)
            {
                dongle.Licenses = Verify(dongle.Licenses).ToList();
            }
        }

        /// <summary>
        /// Returns the application's licences, never null. A clock set before the version date marks
        /// every licence expired.
        /// </summary>
        public IEnumerable<LicenseInfo> Verify(IEnumerable<LicenseInfo> licenses)
        {
            var all = licenses.ToList();
            var versionDate = VersionDateCalculator.GetVersionDate();
            try
            {
                // The version date is the UTC date of the build.
                if (DateTime.UtcNow.Date < versionDate)
                {
                    throw new LicenseDateTimeFailureException(string.Format("The clock ({0:yyyy-MM-dd}) is set before the version date ({1:yyyy-MM-dd})", DateTime.UtcNow.Date, versionDate));
                }
                foreach (var license in all)
                {
                    license.IsExpired = IsExpired(license, versionDate);
                }
            }
            catch (LicenseDateTimeFailureException ex)
            {
                LogService.Instance.WriteError(ex.Message);
                all.ForEach(l => l.IsExpired = true);
            }

            var subLicenses = all.Where(l => _subProducts.Contains(l.Product)).ToList();
            var result = all.Where(l => !_subProducts.Contains(l.Product) && MeetsApplicationRequirements(l)).ToList();
            foreach (var license in result)
            {
                license.AddSubLicese(subLicenses.Where(s => s.Id == license.Id && !license.SubLicenses.Contains(s)).ToList());
            }
            return result;
        }

        /// <summary>
        /// Permanent licences never expire; an Upgrade licence covers the versions built up to its
        /// date; Demo and TermBase licences end after their date.
        /// </summary>
        private static bool IsExpired(LicenseInfo license, DateTime versionDate)
        {
            switch (license.Type)
            {
                case LicenseType.Permanent:
                    return false;
                case LicenseType.Upgrade:
                    return license.Expires < versionDate;
                default:
                    return DateTime.Today > license.Expires;
            }
        }

        private bool MeetsApplicationRequirements(LicenseInfo license)
        {
            return _applicationRequirements.Any(r => r.Product == license.Product &&
                                                     (r.Feature.IsEmpty() || license.Features.HasFlag(r.Feature)));
        }
    }
}
