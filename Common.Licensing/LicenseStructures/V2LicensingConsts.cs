/*
 * Field sizes, in bytes, for version 2 license challenges, responses and deactivation codes, plus
 * a bit-order table.
 */
using Common.Licensing.Dongle;

namespace Common.Licensing.LicenseStructures
{
    class V2LicensingConsts
    {
        public const int MACHINE_NAME_ENCODED_LENGTH = 6;
        public const int UNIQUE_ID_LENGTH = 4;
        public const int RANDOM_DATA_LENGTH = 2;
        public const int CHECKSUM_LENGTH = 1;
        public const int EXPIRY_DATA_LENGTH = 2;
        public const int RESPONSE_HASH_LENGTH = 8;
        /// <summary>
        /// 6 + 4 + 2 + 1 gives 13 bytes.
        /// </summary>
        public const int CHALLENGE_LENGTH = MACHINE_NAME_ENCODED_LENGTH + UNIQUE_ID_LENGTH + RANDOM_DATA_LENGTH + CHECKSUM_LENGTH;
        public const int RESPONSE_TOTAL_LENGTH = 11;
        public const int DEACTIVATION_LENGTH = 7;
        /// <summary>
        /// Holds 56 entries, equal to the bit count of DEACTIVATION_LENGTH bytes (7 × 8).
        /// </summary>
        public static readonly int[] DEACTIVATION_BIT_PERMUTATION = new int[] { 6, 52, 27, 39, 7, 13, 42, 2, 25, 4, 3, 51, 45, 22, 38, 16,
            31, 40, 35, 44, 1, 17, 53, 5, 18, 48, 12, 36, 8, 10, 34, 46, 14, 41, 23, 47, 49, 54, 0, 37, 33, 15, 21, 32,
            26, 9, 11, 30, 24, 43, 50, 29, 20, 19, 55, 28 };

    }

}
