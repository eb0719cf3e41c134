/*
 * Checks a signed byte block read from a dongle and turns it into one licence record. The static
 * constructor loads an RSA public key once. VerifyAndBuildLicenses then checks the SHA-1 signature
 * over the first 13 bytes, matches the device ID and decodes the expiry. Callers are expected to
 * produce the device bytes with ConvertDeviceIDToBytes, so both sides use the same byte order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Common.Licensing.License;
using Features = Common.Licensing.License.Features;

namespace Common.Licensing.LicenseStructures
{
    internal class V2Licensing
    {
        #region Fields

        /// <summary>
        /// The signed part of the block is bytes 0 to 12. The signature follows at HashOffset, so a
        /// block needs at least 13 + 80 = 93 bytes.
        /// </summary>
        private const int DataLength = 13;
        // expiration offset is 5 bytes away from the start of the data section
        private const int DataOffset = 0;
        private const int VersionOffset = 0;
        private const int VersionNumber = 2;

        private const int ExpirationOffset = 5;
        private const int ExpirationBytesLength = sizeof (Int32);

        private const int HashOffset = DataOffset + DataLength;
        private const int HashLength = 80;

        /// <summary>
        /// The 4 device-ID bytes sit at 1 to 4, just before the expiry at 5 to 8, inside the signed
        /// range.
        /// </summary>
        private const int DongleIdOffset = 1;
        private const int DongleIdLength = 4;

        #endregion

        /// <summary>
        /// Stays null when the key resource is missing, and every verification then fails.
        /// </summary>
        private static readonly RSACryptoServiceProvider _rsa;

        /// <summary>
        /// With no public key in the resources no verifier is made, and no licence is built.
        /// </summary>
        static V2Licensing()
        {
            if (Properties.Resources.rsa_public_key == null)
                return;
            _rsa = new RSACryptoServiceProvider();
            _rsa.FromXmlString(Properties.Resources.rsa_public_key);
        }

        internal static void VerifyAndBuildLicenses(byte[] dongleBytes, byte[] deviceID, string id,
                                                    out List<LicenseInfo> licenses)
        {
            // The list is assigned before any check, so callers get an empty list rather than null
            // on each failed path.
            licenses = new List<LicenseInfo>();
            byte[] data = new byte[DataLength];
            // Array.Copy throws if dongleBytes is shorter than 93 bytes.
            Array.Copy(dongleBytes, DataOffset, data, DataOffset, DataLength);
            byte[] cryptoHash = new byte[HashLength];
            Array.Copy(dongleBytes, HashOffset, cryptoHash, 0, HashLength);

            SHA1 sha = SHA1.Create();
            byte[] dataHash = sha.ComputeHash(data);

            // The signature is checked before the device ID, so no field is trusted until its
            // bytes are signed.
            if (_rsa == null || false == _rsa.VerifyHash(dataHash, null, cryptoHash))
            {
                return;
            }

            if (!VerifyDeviceID(dongleBytes, deviceID))
            {
                return;
            }

            var expirationBytes = new byte[ExpirationBytesLength];
            Array.Copy(dongleBytes, ExpirationOffset, expirationBytes, 0, ExpirationBytesLength);

            LicenseInfo dongleLicense = new LicenseInfo(id)
                                            {
                                                Version = VersionNumber,
                                                Features = Features.PAFeatures.PA_iOS_Physical |
                                                           Features.PAFeatures.PA_PhysicalPlugins |
                                                           Features.PAFeatures.PA_PhysicalFunctionality |
                                                           Features.PAFeatures.PA_GPS,
                                                Product = Zalvetor.Common.Services.Infrastructure.Enums.LicenseProduct.CancunUIZalvetorUFED,
                                                Type = LicenseType.Upgrade,
                                                Expires = ExpirationBytes2ExpirationDatetime(expirationBytes)
                                            };

            LogService.Instance.WriteInfo("Found dongle license: {0}", dongleLicense);

            licenses.Add(dongleLicense);
        }
        
        private static bool VerifyDeviceID(byte[] data, byte[] deviceID)
        {
            // The loop runs over deviceID's length, which is 4 from ConvertDeviceIDToBytes and
            // matches DongleIdLength.
            for (int i = 0; i < deviceID.Length; i++)
            {
                if (deviceID[i] != data[DongleIdOffset + i])
                    return false;
            }
            return true;
        }

        internal static byte[] ConvertDeviceIDToBytes(string deviceID)
        {
            int res = int.Parse(deviceID);
            byte[] deviceIDBytes = new byte[4];
            // BitConverter follows machine byte order. On a little-endian machine "258" gives 02
            // 01 00 00, and the reverse makes it 00 00 01 02 to match the dongle layout.
            BitConverter.GetBytes(res).CopyTo(deviceIDBytes, 0);
            Array.Reverse(deviceIDBytes);
            return deviceIDBytes;
        }

        private static DateTime ExpirationBytes2ExpirationDatetime(byte[] expirationBytes)
        {
            // The array is reversed in place, which is harmless here because the caller passes a
            // fresh copy.
            Array.Reverse(expirationBytes);
            Int32 secondsFrom1970 = BitConverter.ToInt32(expirationBytes, 0);

            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // For example, bytes 00 00 0E 10 give 3600 seconds, one hour after the 1970 epoch,
            // with DateTimeKind left Unspecified.
            dt = dt.Add(new TimeSpan(0, 0, secondsFrom1970));
            return dt;
        }
    }
}
