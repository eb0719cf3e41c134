/*
 * Describes one license: its product, type, expiry, version and feature flags, plus sub-licenses
 * for other products. Assigning Features recomputes the flag list and a numeric code, and both
 * read Product, so Product must be set first. Sub-licenses are appended under a lock and exposed
 * through a cached read-only view that is rebuilt after each addition.
 */
using Zalvetor.Common.Services.Infrastructure.Enums;
using Common.Licensing.License.Features;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Common.Licensing.License
{
    internal class LicenseInfo
    {
        private readonly List<LicenseInfo> _subLicenses = new List<LicenseInfo>();

        /// <summary>
        /// Flags value whose enum type depends on Product; FeatureList and FeaturesValue are
        /// derived from it only in the setter.
        /// </summary>
        private Enum _features;

        private ReadOnlyCollection<LicenseInfo> _readonlySublicenses;

        public LicenseInfo(string id)
        {
            FeatureList = new List<Enum>();

            Id = id;
        }

        public LicenseProduct Product { get; set; }

        public DateTime Expires { get; set; }

        public LicenseType Type { get; set; }

        public string Id { get; private set; }

        public Enum Features
        {
            get
            {
                return _features;
            }

            internal set
            {
                _features = value;
                // Order matters: GetFeatures reads the Features getter, so the backing field must
                // be assigned before this call.
                FeatureList = GetFeatures();
                FeaturesValue = EnumExtensions.GetProductFeaturesValue(value);
            }
        }

        public int FeaturesValue { get; private set; }

        public List<Enum> FeatureList { get; private set; }

        public int Version { get; internal set; }

        public bool IsExpired { get; internal set; }

        public override string ToString()
        {
            return string.Format("V{0} {1} license for {2}: {3}. Features: {4} (features code {5})", Version, Type, Product,
                Expires.ToString("yyyy/MM/dd"), LicenseDescriptionsManager.GetFeaturesDescription(this, false), FeaturesValue);
        }

        /// <summary>
        /// Features must be of the enum type mapped from Product, or HasFlag throws; a zero-valued
        /// member of that enum is always included, since HasFlag returns true for zero.
        /// </summary>
        private List<Enum> GetFeatures()
        {
            var productEnumType = EnumExtensions.GetProductEnumType(Product);

            var enumValues = Enum.GetValues(productEnumType).Cast<Enum>();

            return enumValues.Where(feature => Features.HasFlag(feature)).ToList();
        }

        public LicenseInfo SubLicense(LicenseProduct product)
        {
            // Returns the first sub-license for the product, or null when none matches.
            var subLicenses = _subLicenses.Where(l => l.Product == product);

            if (subLicenses.Any())
            {
                return subLicenses.First();
            }
            return null;
        }

        public ReadOnlyCollection<LicenseInfo> SubLicenses
        {
            get
            {
                // The wrapper is built lazily and reused; it wraps the live list rather than
                // copying it.
                if (_readonlySublicenses == null)
                {
                    lock (_subLicenses)
                    {
                        _readonlySublicenses = new ReadOnlyCollection<LicenseInfo>(_subLicenses);
                    }
                }
                return _readonlySublicenses;
            }
        }

        public void AddSubLicese(List<LicenseInfo> licenseInfos)
        {
            lock (_subLicenses)
            {
                // Drops the cached view so the next SubLicenses read builds a fresh wrapper.
                _readonlySublicenses = null;

                foreach (var licenseInfo in licenseInfos)
                {
                    _subLicenses.Add(licenseInfo);
                }
            }
        }
    }
}
