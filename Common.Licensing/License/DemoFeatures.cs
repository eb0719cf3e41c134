/*
 * Immutable pair of a product feature flag set and its expiry time, both fixed at construction.
 */
using Common.Licensing.License.Features;
using System;

namespace Common.Licensing.License
{
    internal class DemoFeatures
    {
        public Enum Features { get; private set; }

        public DateTime ExpiryDate { get; private set; }

        public DemoFeatures(Enum features, DateTime expiryDate)
        {
            this.Features = features;
            this.ExpiryDate = expiryDate;
        }
    }
}
