using System.Linq;

namespace Common.Licensing.LicenseStructures
{
    internal static class V4LicensingConsts
    {
        internal static readonly byte[] SUPPORTED_LICENSE_VERSIONS = { 4, 5 };

        /// <summary>
        /// 1792 entries, one for each bit of the 224-byte deactivation reply: bit i takes bit
        /// (i * 1013) mod 1792, a one-to-one map because 1013 shares no factor with 1792.
        /// </summary>
        internal static readonly int[] DEACTIVATION_BIT_PERMUTATION =
            Enumerable.Range(0, 1792).Select(i => i * 1013 % 1792).ToArray();

        /// <summary>
        /// The inverse of DEACTIVATION_BIT_PERMUTATION: the positions ordered by the bit they take.
        /// </summary>
        internal static readonly int[] DEACTIVATION_REVERSE_BIT_PERMUTATION =
            Enumerable.Range(0, 1792).OrderBy(i => DEACTIVATION_BIT_PERMUTATION[i]).ToArray();
    }
}
