/*
 * Holds two 104-entry index tables used with CryptoUtils.PermuteData: the first reorders the
 * 13-byte challenge before Base32 encoding, and PermuteBackComputerID applies the second.
 */
namespace Common.Licensing.Sources.Registry
{
    /// <summary>
    /// The tables pair up by position: the first has 81 at index 0 and the second has 0 at index
    /// 81, and 0 sits at index 35 in the first while 35 is at index 0 in the second, so keeping
    /// that pairing means editing both tables together.
    /// </summary>
    internal class RegistrySourceConsts
    {
        // Bit permutation as defined originally
        internal static readonly int[] COMPUTER_ID_BIT_PERMUTATION =
        {
            81, 103, 9, 96, 18, 11, 25, 71, 12, 14, 86, 43, 58, 62, 45, 54,
            42, 65, 59, 87, 39, 31, 92, 85, 4, 99, 33, 5, 27, 64, 83, 67,
            80, 50, 88, 0, 70, 41, 95, 56, 22, 57, 51, 98, 47, 82, 48, 2,
            77, 8, 15, 75, 60, 16, 29, 46, 100, 35, 34, 61, 76, 38, 79, 69,
            13, 7, 90, 23, 101, 68, 26, 44, 74, 84, 10, 32, 37, 24, 72, 66,
            102, 36, 89, 3, 78, 21, 73, 6, 19, 17, 53, 49, 40, 55, 63, 93,
            97, 30, 94, 52, 91, 20, 28, 1
        };

        // Reversed bit permutation 
        internal static readonly int[] COMPUTER_ID_REVERSE_BIT_PERMUTATION =
        {
            35, 103, 47, 83, 24, 27, 87, 65, 49, 2, 74, 5, 8, 64, 9, 50, 
            53, 89, 4, 88, 101, 85, 40, 67, 77, 6, 70, 28, 102, 54, 97, 21, 
            75, 26, 58, 57, 81, 76, 61, 20, 92, 37, 16, 11, 71, 14, 55, 44, 
            46, 91, 33, 42, 99, 90, 15, 93, 39, 41, 12, 18, 52, 59, 13, 94, 
            29, 17, 79, 31, 69, 63, 36, 7, 78, 86, 72, 51, 60, 48, 84, 62, 
            32, 0, 45, 30, 73, 23, 10, 19, 34, 82, 66, 100, 22, 95, 98, 38, 
            3, 96, 43, 25, 56, 68, 80, 1
        };
    }
}
