/*
 * Checks license blocks read from a dongle and turns them into LicenseInfo records. As read here,
 * a block holds a version byte, a 13-byte device ID from offset 1, a license count at offset 14,
 * 5-byte license records from offset 19, and a 48-byte ECDSA signature at the end.
 * VerifyAndBuildLicenses checks version, then signature, then device ID, and only then parses
 * records with BuildLicense. The static constructor loads up to two public keys from resources.
 * The deactivation helpers reorder bits using permutation tables from V4LicensingConsts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Common.Licensing.License.Features;
using Zalvetor.Common.Services.Infrastructure.Enums;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using System.IO;
using Org.BouncyCastle.Math;
using Common.Licensing.License;
using Common.Licensing.Cryptography;
using Common.Licensing.Dongle;
using Zalvetor.Common.Services.Interfaces.Licensing;

namespace Common.Licensing.LicenseStructures
{
    static class V4Licensing
    {
        private static readonly ECDsaSigner _oldVerifier;
        private static readonly ECDsaSigner _newVerifier;
        /// <summary>
        /// Both public keys are loaded once. A signature is accepted if either key verifies it.
        /// A key missing from the resources gives no verifier, so nothing is accepted by it.
        /// </summary>
        static V4Licensing()
        {
            if (Properties.Resources.ecpubkey != null)
            {
                _oldVerifier = new ECDsaSigner();
                var keys = (ECPublicKeyParameters)(new PemReader(new StringReader(Properties.Resources.ecpubkey))).ReadObject();
                _oldVerifier.Init(false, keys);
            }

            if (Properties.Resources.NewEcpubkey != null)
            {
                _newVerifier = new ECDsaSigner();
                var newKeys = (ECPublicKeyParameters)(new PemReader(new StringReader(Properties.Resources.NewEcpubkey))).ReadObject();
                _newVerifier.Init(false, newKeys);
            }
        }


        /// <summary>
        /// The dongle serial serves both as the expected device ID bytes and as the id attached to
        /// each license and log line. A non-numeric serial throws from Int32.Parse.
        /// </summary>
        internal static V4LicensingReturnValue VerifyAndBuildLicenses(DongleDescriptor dongleDescriptor, out List<LicenseInfo> licenses)
        {
            return VerifyAndBuildLicenses(dongleDescriptor.Data,
                                                 ConvertDeviceIDToBytes(dongleDescriptor.Serial),
                                                 dongleDescriptor.Serial,
                                                 out licenses);
        }


        /// <summary>
        /// Checks if the given license data structure is a valid one.
        /// This functions verifies data integrity and signature.
        /// </summary>
        internal static V4LicensingReturnValue VerifyAndBuildLicenses(byte[] rawData, byte[] deviceID,string id,out List<LicenseInfo> licenses)
        {
            // licenses is assigned first, so callers get an empty list on each early return. On
            // InvalidLicenseFormat, the list keeps the records built before the failure.
            licenses = new List<LicenseInfo>();
            // The version is checked first because VerifySignature also branches on rawData[0];
            // rawData must hold at least one byte.
            if (!VerifyLicenseVersion(rawData))
            {
                LogService.Instance.WriteDebug(string.Format("{0} Verify Error :{1}", id, V4LicensingReturnValue.NotSupportedLicenseVersion));
                return V4LicensingReturnValue.NotSupportedLicenseVersion;
            }
            if (!VerifySignature(rawData))
            {
                LogService.Instance.WriteDebug(string.Format("{0} Verify Error :{1}", id, V4LicensingReturnValue.InvalidSignature));
                return V4LicensingReturnValue.InvalidSignature;
            }


            if (!VerifyDeviceID(rawData, deviceID))
            {
                LogService.Instance.WriteDebug(string.Format("{0} Verify Error :{1}", id, V4LicensingReturnValue.InvalidDeviceID));
                return V4LicensingReturnValue.InvalidDeviceID;
            }

            var licenseVersion = (int)rawData[0];

            int licenseCount = 0;
            // Only one byte, at offset 14, is read, so the count ranges from 0 to 255.
            for (int i = 0; i < 1; ++i)
                licenseCount = (licenseCount << 8) + Convert.ToInt32(rawData[14 + i]);

            // A count of 3 gives records at offsets 19, 24 and 29, ending at 34. A count reaching
            // past the array makes BuildLicense throw, which is reported as InvalidLicenseFormat.
            int licenseCountEnd = 19 + 5 * licenseCount;
            try
            {
                for (int offset = 19; offset < licenseCountEnd; offset += 5)
                {
                    licenses.Add(BuildLicense(rawData, offset, licenseVersion,id));
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteError(ex);
                return V4LicensingReturnValue.InvalidLicenseFormat;
            }

            return V4LicensingReturnValue.OK;
        }

        /// <summary>
        /// Everything except the trailing 48 bytes is signed. The signature is split into R (the
        /// first 24 bytes) and S (the next 24), each read as an unsigned big-endian integer. Data
        /// of 48 bytes or less holds no signed content and is refused.
        /// </summary>
        internal static bool VerifySignature(byte[] rawData)
        {
            if (rawData.Length <= 48)
                return false;
            byte[] licenseData = new byte[rawData.Length - 48];
            Array.Copy(rawData, 0, licenseData, 0, licenseData.Length);

            // Version 5 data is hashed with SHA-1 first. For other versions the signed bytes go
            // straight to the signer, which treats its message argument as the hash value.
            if (rawData[0] == 5)
            {
                // Support for V5 licenses - compute sha1 of license data prior to checking signature.
                licenseData = SHA1.Create().ComputeHash(licenseData);
            }

            byte[] sig = new byte[48];
            Array.Copy(rawData, rawData.Length - 48, sig, 0, sig.Length);
            BigInteger R = new BigInteger(1, sig, 0, sig.Length / 2);
            BigInteger S = new BigInteger(1, sig, sig.Length / 2, sig.Length / 2);
            // The old key is tried first and the new key only when the old one rejects, so either
            // key can validate a license.
            bool verify = _oldVerifier != null && _oldVerifier.VerifySignature(licenseData, R, S);
            if (!verify && _newVerifier != null)
            {
                //verify with new key
                verify = _newVerifier.VerifySignature(licenseData, R, S);
            }

            return verify;
        }

        internal static bool VerifyLicenseVersion(byte[] rawData)
        {
            // Reads rawData[0], so an empty array throws.
            foreach (byte version in V4LicensingConsts.SUPPORTED_LICENSE_VERSIONS)
                if (rawData[0] == version)
                    return true;
            return false;
        }

        internal static bool VerifyDeviceID(byte[] data, byte[] deviceID)
        {
            // Only deviceID.Length bytes from offset 1 are compared; the 13-byte ID from
            // ConvertDeviceIDToBytes covers offsets 1 to 13.
            for (int i = 0; i < deviceID.Length; ++i)
                if (deviceID[i] != data[1 + i])
                    return false;
            return true;
        }

        internal static byte[] ConvertDeviceIDToBytes(string deviceID)
        {
            // Parsed as a decimal int. BitConverter's 4 bytes go into a 13-byte array that is then
            // reversed whole. On a little-endian host this gives 9 zero bytes followed by the int
            // in big-endian order, so "258" becomes nine zeros then 00 00 01 02.
            int deviceIDNoHex = Int32.Parse(deviceID);
            var bytes = new byte[13];
            BitConverter.GetBytes(deviceIDNoHex).CopyTo(bytes, 0);
            Array.Reverse(bytes);
            return bytes;
        }


        private static LicenseInfo BuildLicense(byte[] data, int offset, int version,string id)
        {
            LicenseInfo license = new LicenseInfo(id);
            license.Version = version;
            license.Product = (LicenseProduct)((int)data[offset]);
            // Features take 12 bits: the second byte shifted left by 4 plus the high nibble of the
            // third. For bytes 0xAB and 0xC5 this gives features 0xABC (2748), and the low nibble
            // gives type 5.
            license.Features = EnumExtensions.GetProductFeaturesByValue(license.Product, (data[offset + 1] << 4) + (data[offset + 2] >> 4));
            license.Type = (LicenseType)(int)(data[offset + 2] & 0x0F);
            // The expiry is a big-endian 16-bit day count added to the base date, so bytes 0x01
            // 0x23 add 291 days.
            int expiryDay = (data[offset + 3] << 8) | (data[offset + 4]);
            license.Expires = new DateTime(2010, 1, 1);
            license.Expires = license.Expires.AddDays(expiryDay);
            return license;
        }

        internal static byte[] PermuteDeactivationBytes(byte[] licenseBytes)
        {
            // Both directions delegate to CryptoUtils.PermuteData and differ only in which
            // V4LicensingConsts table they pass.
            return CryptoUtils.PermuteData(licenseBytes, V4LicensingConsts.DEACTIVATION_BIT_PERMUTATION);
        }

        internal static byte[] PermuteBackDeactivationBytes(byte[] permutedLicenseBytes)
        {
            return CryptoUtils.PermuteData(permutedLicenseBytes, V4LicensingConsts.DEACTIVATION_REVERSE_BIT_PERMUTATION);
        }

        internal static byte[] GetDeviceIDFromLicense(byte[] licenseBytes)
        {
            // Copies the 13 device ID bytes at offsets 1 to 13, the same span VerifyDeviceID
            // compares.
            byte[] bytes = new byte[13];
            Array.Copy(licenseBytes, 1, bytes, 0, 13);
            return bytes;
        }


    }
}
