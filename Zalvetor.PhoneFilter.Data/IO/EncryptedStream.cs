/*
 * Wraps another stream in Rijndael CBC encryption when writing and decryption when reading, with
 * the same fixed key and IV each time, so data written by one instance can be read back by
 * another.
 */
using System.IO;
using System.Security.Cryptography;

namespace Zalvetor.PhoneFilter.Data.IO
{
	public class EncryptedStream : CryptoStream
	{
		public EncryptedStream(Stream stream, CryptoStreamMode mode)
			: base(stream, GetTransform(mode), mode)
		{
		}

		private static ICryptoTransform GetTransform(CryptoStreamMode mode)
		{
			// Block size and padding keep the RijndaelManaged defaults of 128-bit blocks and
			// PKCS7, so the 16-byte IV matches the block size.
			var rm = new RijndaelManaged
			{
				Mode = CipherMode.CBC
			};
			return mode == CryptoStreamMode.Write
				? rm.CreateEncryptor(GetKey(), GetIv())
				: rm.CreateDecryptor(GetKey(), GetIv());
		}

		private static byte[] GetKey()
		{
			// A 32-byte array selects a 256-bit key.
			var key =
				new byte[32];
			return key;
		}

		private static byte[] GetIv()
		{
			var iv = new byte[] { 103, 6, 77, 60, 148, 180, 228, 225, 228, 76, 14, 185, 169, 134, 37, 191 };
			return iv;
		}
	}
}
