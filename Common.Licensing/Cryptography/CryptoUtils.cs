namespace Common.Licensing.Cryptography
{
    internal static class CryptoUtils
    {
        /// <summary>
        /// Moves bits by a table: bit i of the result is bit permutation[i] of the data, bits
        /// counted from the most significant bit of the first byte. Permuting by a table and then by
        /// its inverse gives the data back.
        /// </summary>
        internal static byte[] PermuteData(byte[] data, int[] permutation)
        {
            var result = new byte[data.Length];
            for (int i = 0; i < permutation.Length; i++)
            {
                int source = permutation[i];
                if ((data[source / 8] & (0x80 >> (source % 8))) != 0)
                {
                    result[i / 8] |= (byte)(0x80 >> (i % 8));
                }
            }
            return result;
        }
    }
}
