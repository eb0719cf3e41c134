using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Licensing.Sources.Registry
{
    /// <summary>
    /// Packs up to 8 characters from a 40-symbol set into 6 bytes of 6-bit codes. Code 0 is NULL,
    /// used as padding and as the end of the name.
    /// </summary>
    internal static class NetbiosEncoder
    {
        public class NetbiosEncoderException : Exception
        {
            public NetbiosEncoderException(string message) : base(message) { }
        }

        /* NetBIOS names use an escape character to use characters beyond the supported uppercase subset.
         * We're not implementing names with lowercase because it must be case insensitive (conversion to an after escape character (from a) to upper (A) just doesn't work)
         * since all casings must represent the same name (e.g. the password is based on the name so it must be the same)
         * It seems that Win9X supports NULL, which flags the name as "end of string" - this is considered a single legal character in our context because only one may be involved.
         * ** LIMITATION **********************************************************************************
         * The end result is that we only have the ordinal range that does fit in 6 bits (such as numbers, letters, dash underscore and dot)
         **************************************************************************************************/
        private static readonly char[] DecodingTable = new char[] {
            (char)0,  'A', 'B', 'C',  'D', 'E', 'F', 'G',
            'H',      'I', 'J', 'K',  'L', 'M', 'N', 'O',
            'P',      'Q', 'R', 'S',  'T', 'U', 'V', 'W',
            'X',      'Y', 'Z', '0',  '1', '2', '3', '4',
            '5',      '6', '7', '8',  '9', '-', '.', '_'
        };

        /// <summary>
        /// Keys are uppercase only. Encode upper-cases its input first, so lowercase letters are
        /// still accepted. Every code from 0 to 39 fits in 6 bits.
        /// </summary>
        private static readonly Dictionary<char, byte> EncodingTable = new Dictionary<char, byte>() {
            { (char)0, 0 },   { 'A', 1 },  { 'B', 2 },  { 'C', 3 },  { 'D', 4 },  { 'E', 5 },  { 'F', 6 },  { 'G', 7 },
            { 'H', 8 },   { 'I', 9 },  { 'J', 10 }, { 'K', 11 }, { 'L', 12 }, { 'M', 13 }, { 'N', 14 }, { 'O', 15 },
            { 'P', 16 },  { 'Q', 17 }, { 'R', 18 }, { 'S', 19 }, { 'T', 20 }, { 'U', 21 }, { 'V', 22 }, { 'W', 23 },
            { 'X', 24 },  { 'Y', 25 }, { 'Z', 26 }, { '0', 27 }, { '1', 28 }, { '2', 29 }, { '3', 30 }, { '4', 31 },
            { '5', 32 },  { '6', 33 }, { '7', 34 }, { '8', 35 }, { '9', 36 }, { '-', 37 }, { '.', 38 }, { '_', 39 }
        };


        /// <summary>
        /// Encodes the first 8 supported characters of a name into 6 bytes, each character taking 6 bits
        /// </summary>
        /// <param name="name">The name to encode</param>
        /// <returns>An array 6 bytes long</returns>
        public static byte[] Encode(string name)
        {
            name = name.ToUpper(); //Use only capital letters to avoid case sensitiveness

            char[] outputArray = new char[8]; //Names are always encoded as 8 characters. It can still be padded with NULLs
            int j = 0;
            // Characters not in the table are skipped, not rejected. Only the first 8 accepted
            // characters are kept, so "my pc#01" encodes as "MYPC01".
            for (int i = 0; i < name.Length && j < 8; i++)
            {
                if (EncodingTable.ContainsKey(name[i]))
                {
                    outputArray[j] = Char.ToUpper(name[i]);
                    j++;
                }
            }
            //Add padding for the outputArray
            for (int i = j; i < 8; i++)
                outputArray[i] = (char)0;
            // 8 characters at 6 bits each make 48 bits, exactly 6 bytes. The two 4-character
            // blocks already give 6 bytes, so the RemoveRange below removes nothing at this
            // length.
            var result = new List<byte>((outputArray.Length * 6 + 7) / 8);
            for (int i = 0; i < outputArray.Length; i += 4)
            {
                result.AddRange(EncodeBlock(outputArray, i));
            }
            //Resize the array - we don't need to add a null terminator because we're taking a specific number of bytes.
            var encodedByteCount = (outputArray.Length * 6 + 7) / 8;
            result.RemoveRange(encodedByteCount, result.Count - encodedByteCount);
            return result.ToArray();
        }

        /// <summary>
        /// Encodes a block of 4 chars from <paramref name="data"/>, starting at offset into 3 bytes.
        /// </summary>
        /// <param name="data">The entire char array to be encoded</param>
        /// <param name="offset">The offset from where to start encoding 4 characters block</param>
        private static byte[] EncodeBlock(char[] data, int offset)
        {
            // Each 3 bytes hold four 6-bit codes, most significant bit first. The byte casts drop
            // the bits that the shifts move past bit 7.
            return new byte[]{
                (byte)((EncodingTable[data[    offset]]     << 2) | (EncodingTable[data[offset + 1]] >> 4)),
                (byte)((EncodingTable[data[offset + 1]] << 4) | (EncodingTable[data[offset + 2]] >> 2)),
                (byte)((EncodingTable[data[offset + 2]] << 6) | EncodingTable[data[            offset + 3]])
            };
        }

        /// <summary>
        /// Converts a set of 6 bit values back into their characters
        /// Used for Name to bits round trip
        /// </summary>
        /// <param name="data">The encoded bytes, holding 6 bits per character</param>
        /// <returns>The decoded name</returns>
        public static string Decode(byte[] data)
        {
            // A length that is a multiple of 3 still gets 3 zero bytes. Example: 6 bytes become 9,
            // which decode to 12 characters whose last 4 are NULL and are cut off.
            var list = new List<byte>(data);
            //Add padding, we're operating in groups of 3 bytes, that represent 4 chars (24 bits = 4 x 6 bits)
            for (int i = 0; i < 3 - (data.Length % 3); i++)
                list.Add(0);
            var stringResult = new StringBuilder(list.Count * 8 / 6);
            for (int i = 0; i < list.Count; i += 3)
            {
                stringResult.Append(DecodeBlock(list, i));
            }
            //Drop NULLs at the end of stringResult
            var paddedString = stringResult.ToString();
            // Everything from the first NULL onward is dropped, so a NULL inside the data ends the
            // name early.
            var stringLength = paddedString.IndexOf((char)0);
            if (stringLength == -1) //There is no null terminator
                return paddedString;
            else
                return paddedString.Substring(0, stringLength);
        }

        /// <summary>
        /// Decodes a block of 3 bytes from <paramref name="data"/>, starting at offset into 4 characters.
        /// </summary>
        /// <param name="data">The entire byte array to be decoded</param>
        /// <param name="offset">The offset from where to start decoding 3 bytes block</param>
        private static char[] DecodeBlock(List<byte> data, int offset)
        {
            // A 6-bit code above 39 lies outside DecodingTable and throws
            // IndexOutOfRangeException.
            return new char[]{
                DecodingTable[(data[offset] >> 2)],
                DecodingTable[((data[offset]      << 4)         & 0x3F)  | (data[offset + 1]   >> 4)],
                DecodingTable[((data[offset + 1]  << 2)         & 0x3F)  | (data[offset + 2]   >> 6)],
                DecodingTable[( data[offset + 2]                & 0x3F)]
            };
        }
    }
}
