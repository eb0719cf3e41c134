/*
 * Describes the licenses that something needs. Each LicenseRequirement names a product, a feature
 * value, an expiration mode and an optional expiry time, and the collection groups them under one
 * LicenseRequirementMode.
 */
using System;
using System.Collections.Generic;
using Common.Licensing.License.Features;
using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Common.Licensing.LicenseRequirements
{
    class LicenseRequirement
    {
        /// <summary>
        /// expiresOn defaults to null when not given.
        /// </summary>
        public LicenseRequirement(LicenseProduct product, Enum feature, LicenseRequirementExpirationMode expirationMode, DateTime? expiresOn = null)
        {
            this.Product = product;
            this.Feature = feature;
            this.ExpirationMode = expirationMode;
            this.ExpiresOn = expiresOn;
        }
        public LicenseProduct Product { get; private set; }
        public Enum Feature { get; private set; }
        public LicenseRequirementExpirationMode ExpirationMode { get; private set; }
        public DateTime? ExpiresOn { get; private set; }
    }

    class LicenseRequirementsCollection : List<LicenseRequirement>
    {
        public LicenseRequirementsCollection(LicenseRequirementMode requirementMode)
        {
            this.RequirementMode = requirementMode;
        }
        public LicenseRequirementMode RequirementMode { get; private set; }
        /// <summary>
        /// Produces text like "Mode: M; Required: PhysicalAnalyzer-PA_GPS ", with one
        /// "Product-Feature " item per requirement, each followed by a space. An empty collection
        /// ends right after "Required: ".
        /// </summary>
        public override string ToString()
        {
            string str = "Mode: " + this.RequirementMode + "; Required: ";
            foreach (var req in this)
            {
                str += req.Product + "-" + req.Feature + " ";
            }
            return str;
        }

    }
}
