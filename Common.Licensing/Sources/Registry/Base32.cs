using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Licensing.Sources.Registry
{
    /// <summary>
    /// Base32 encoding and decoding of byte arrays.
    /// Input is padded internally to whole blocks and the padding is dropped from the result.
    /// </summary>
    internal static class Base32
    {
        /// <summary>
        /// Thrown when Decode meets a character outside the 32-character alphabet.
        /// </summary>
        public class Base32Exception : Exception
        {
            public Base32Exception(string message) : base(message) { }
        }
        /// <summary>
        /// Encoding and decoding table with the Base 32 commonly used subset for storing bytes on media (uppercase variant)
        /// Note that this is different from the less common variant defined in Base32Hex.
        /// </summary>
        private static readonly char[] EncodingTable = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".ToCharArray();

        /// <summary>
        /// Private helper class that makes the inversion of EncodingTable (the decoding dictionary) case insensitive
        /// </summary>
        private class CharEqualityComparer : IEqualityComparer<char>
        {
            //Hide the constructor since we use a singleton.
            private CharEqualityComparer() { }

            /// <summary>
            /// Equals and GetHashCode must both lower-case first, or equal letters of different
            /// case would land in different hash buckets and lookups would miss.
            /// </summary>
            public bool Equals(char x, char y)
            {
                return Char.ToLowerInvariant(x) == Char.ToLowerInvariant(y);
            }

            public int GetHashCode(char c)
            {
                return Char.ToLowerInvariant(c).GetHashCode();
            }

            /// <summary>
            /// We use the singleton pattern to avoid unnecessary calls to the default constructor
            /// </summary>
            public static CharEqualityComparer Instance = new CharEqualityComparer();
        }

        /// <summary>
        /// This dictionary contains the inverse of the EncodingTable, for decoding Base32 encoded strings.
        /// It is expected to contain an entry for every character defined in the encoding table, for both the upper and lowercase representation.
        /// Any reference in the encoded string that is not in this table will cause an error when attempting the decode the string.
        /// </summary>
        private static readonly Dictionary<char, byte> DecodingTable = new Dictionary<char, byte>(CharEqualityComparer.Instance) {
            { 'A', 0 },   { 'B', 1 },  { 'C', 2 },  { 'D', 3 },  { 'E', 4 },  { 'F', 5 },  { 'G', 6 },  { 'H', 7 },
            { 'I', 8 },   { 'J', 9 },  { 'K', 10 }, { 'L', 11 }, { 'M', 12 }, { 'N', 13 }, { 'O', 14 }, { 'P', 15 },
            { 'Q', 16 },  { 'R', 17 }, { 'S', 18 }, { 'T', 19 }, { 'U', 20 }, { 'V', 21 }, { 'W', 22 }, { 'X', 23 },
            { 'Y', 24 },  { 'Z', 25 }, { '2', 26 }, { '3', 27 }, { '4', 28 }, { '5', 29 }, { '6', 30 }, { '7', 31 }
        };

        /// <summary>
        /// Case-insensitive, so callers can check input characters before calling Decode.
        /// </summary>
        public static readonly HashSet<char> Alphabet = new HashSet<char>(EncodingTable, CharEqualityComparer.Instance);

        /// <summary>
        /// Converts a Base32 encoded character into its 5 bit value.
        /// </summary>
        /// <param name="c">The character to decode - must be in upper or lowercase as defined above and exist in the inverted dictionary</param>
        /// <returns>A byte containing 5 bits</returns>
        private static byte DecodeChar(char c)
        {
            byte result;
            // Lowercase input is found through the comparer. Anything else, including '=' padding,
            // throws.
            if (DecodingTable.TryGetValue(c, out result))
                return result;
            else
                throw new Base32Exception("The char " + c + " can't be decoded in Base32");
        }

        /// <summary>
        /// Encodes a byte array in Base32 format
        /// </summary>
        /// <param name="data">The bytes to be encoded</param>
        /// <returns>The Base32 encoded string</returns>
        public static string Encode(byte[] data)
        {
            // When data.Length is already a multiple of 5, the loop adds a whole extra block of 5
            // zero bytes. The truncation below drops it again, and an empty array encodes to "".
            var dataList = new List<byte>(data);
            //The algorithm works in blocks of 5 bytes (40 bits) encoded into 8 characters (5 bits each).
            //If the last block doesn't have 5 bytes, we need padding to complete the block.
            for (int i = 0; i < 5 - (data.Length % 5); i++)
                dataList.Add(0);

            //The final character count is ceil(data.Length * 8 / 5), because each character holds 5 bits.
            //The StringBuilder is created with a capacity, avoiding the need for reallocations.
            var builder = new StringBuilder(dataList.Count * 8 / 5);
            // Each pass turns 5 bytes into 8 characters. Example: 13 bytes get 2 padding bytes,
            // making 15 bytes and 24 characters, then are cut to (104 + 4) / 5 = 21 characters.
            for (int i = 0; i < dataList.Count; i += 5)
            {
                builder.Append(EncodeBlock(dataList, i));
            }
            builder.Length = (data.Length * 8 + 4) / 5; //Add 4 to round the division up and drop the characters that only hold padding
            return builder.ToString();
        }

        /// <summary>
        /// Encodes a block of 5 bytes from <paramref name="data"/>, starting at offset into 8 characters.
        /// </summary>
        /// <param name="data">The entire byte array to be encoded</param>
        /// <param name="offset">The offset from where to start encoding 5 bytes block</param>
        private static char[] EncodeBlock(List<byte> data, int offset)
        {
            // The 40 bits are read most significant bit first, 5 per character. The & 0x1F drops
            // the higher bits that the left shifts leave in the promoted int.
            return new char[]{
                EncodingTable[(data[offset]       >> 3) & 0x1F],
                EncodingTable[((data[offset]      << 2) | (data[offset + 1] >> 6)) & 0x1F],
                EncodingTable[(data[offset + 1]   >> 1) & 0x1F],
                EncodingTable[((data[offset + 1]  << 4) | (data[offset + 2] >> 4)) & 0x1F],
                EncodingTable[((data[offset + 2]  << 1) | (data[offset + 3] >> 7)) & 0x1F],
                EncodingTable[(data[offset + 3]   >> 2) & 0x1F],
                EncodingTable[((data[offset + 3]  << 3) | (data[offset + 4] >> 5)) & 0x1F],
                EncodingTable[(data[offset + 4]         ) & 0x1F]
            };
        }

        /// <summary>
        /// Decodes a Base32 encoded string and returns the set of bytes
        /// </summary>
        /// <param name="data">A Base32 encoded string</param>
        /// <returns>The bytes it represented</returns>
        public static byte[] Decode(string data)
        {
            // A length that is a multiple of 8 gets 8 extra 'A' characters. They decode to zero
            // bytes that are removed below, so "" decodes to an empty array.
            var inputList = new List<char>(data);
            //The decode loop works in blocks of 8 characters. If the last block doesn't have 8 characters, we need padding to reach a full block
            //The padding we want is using '00000', so in this case we just repeat the 'A' character from the encoding table.
            for (int i = 0; i < 8 - (data.Length % 8); i++)
                inputList.Add(EncodingTable[0]);
            // Example: 21 characters get 3 padding characters, making 24 characters and 15 bytes.
            // The first 21 * 5 / 8 = 13 bytes are kept.
            var resultList = new List<byte>(inputList.Count * 5 / 8);
            for (int i = 0; i < inputList.Count; i += 8)
            {
                resultList.AddRange(DecodeBlock(inputList, i));
            }
            //Ultimately, if we added padding we must remove the result bytes so we don't change the original data.
            //Only whole bytes are kept, floor(data.Length * 5 / 8), because each character holds 5 bits
            int dataLength = data.Length * 5 / 8;
            // Leftover bits that do not fill a whole byte are ignored unchecked. For 21
            // characters, the last of the 105 bits is dropped, so two strings can decode to the
            // same bytes.
            resultList.RemoveRange(dataLength, resultList.Count - dataLength);
            return resultList.ToArray();
        }

        /// <summary>
        /// Decodes a block of 8 characters from <paramref name="data"/>, starting at offset into 5 bytes.
        /// </summary>
        /// <param name="data">The entire char array to be decoded</param>
        /// <param name="offset">The offset from where to start decoding 8 characters block</param>
        private static byte[] DecodeBlock(List<char> data, int offset)
        {
            byte[] dataBits = new byte[8];
            for (int i = 0; i < 8; i++)
                dataBits[i] = Base32.DecodeChar(data[offset + i]);
            // The byte casts discard the bits that the shifts push above bit 7.
            return new byte[]{
                (byte)((dataBits[0] << 3) | (dataBits[1] >> 2)),
                (byte)((dataBits[1] << 6) | (dataBits[2] << 1) | (dataBits[3] >> 4)),
                (byte)((dataBits[3] << 4) | (dataBits[4] >> 1)),
                (byte)((dataBits[4] << 7) | (dataBits[5] << 2) | (dataBits[6] >> 3)),
                (byte)((dataBits[6] << 5)  | dataBits[7])
            };
        }
    }
}
