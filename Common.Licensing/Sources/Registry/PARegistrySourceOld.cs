using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using Common.Licensing.Helpers;
using Common.Licensing.License;
using Common.Licensing.LicenseStructures;
using Microsoft.Win32;
using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Common.Licensing.Sources.Registry
{
    /// <summary>
    /// The older (V2) software licences: one record per product, kept as values named by the
    /// product's code under the product key's "V2" subkey, each in the V2 layout and bound to the
    /// computer's 4-byte unique identifier. The V2 deactivation code is built from that identifier
    /// and 2 persistent random bytes.
    /// </summary>
    internal class PARegistrySourceOld
    {
        private const string OLD_LICENSES_KEY = "V2";

        /// <summary>
        /// Static, so the identifier is read once per process and shared by all instances.
        /// </summary>
        private static byte[] _computerUniqueIdentifier;

        private byte[] _previousLicenseBytes;

        public bool SoftwareLicensesChanged { get; private set; }

        /// <summary>
        /// The serial number of the system volume, 4 bytes, read once; zeros when it cannot be read.
        /// </summary>
        internal static byte[] ComputerUniqueIdentifier
        {
            get
            {
                if (_computerUniqueIdentifier != null)
                    return _computerUniqueIdentifier;

                // Stays all zeros when any step below throws.
                var identifier = new byte[V2LicensingConsts.UNIQUE_ID_LENGTH];
                try
                {
                    // The first two characters of the system folder path are the drive, such as
                    // "C:" from "C:\Windows\system32".
                    var drive = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2);
                    using (var disk = new ManagementObject("Win32_LogicalDisk.DeviceID=\"" + drive + "\""))
                    {
                        // VolumeSerialNumber is a hexadecimal string, so "1A2B3C4D" becomes
                        // 0x1A2B3C4D.
                        var serial = Convert.ToUInt32((string)disk["VolumeSerialNumber"], 16);
                        identifier = BitConverter.GetBytes(serial);
                        // On a little-endian machine GetBytes gives 4D 3C 2B 1A. Reversing puts
                        // the bytes in the order the string reads, 1A 2B 3C 4D.
                        Array.Reverse(identifier);
                    }
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError(ex);
                }
                // The zero fallback is cached too, so a failed read is not retried while the
                // process runs.
                return _computerUniqueIdentifier = identifier;
            }
        }

        /// <summary>
        /// 2 random bytes kept under the random key as value "2"; made and stored on first read.
        /// </summary>
        internal static byte[] PersistentRandom
        {
            get
            {
                using (RegistryKey clsid = RegistryUtils.RegistrySoftwareRoot)
                using (RegistryKey licensing = clsid.OpenSubKey(RegistryUtils.RANDOM_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // The random key is opened here but never created, so a missing key is a fatal
                    // registry error.
                    if (licensing == null)
                    {
                        LogService.Instance.WriteFatal("Registry failure: failed opening clsid for readwrite at {0}", clsid);
                        throw new LicenseRegistryFailureException();
                    }
                    var randomBytes = licensing.GetValue("2") as byte[];
                    // A missing value, a non-binary value or one of the wrong length is replaced
                    // with fresh random bytes and written back.
                    if (randomBytes == null || randomBytes.Length != V2LicensingConsts.RANDOM_DATA_LENGTH)
                    {
                        randomBytes = new byte[V2LicensingConsts.RANDOM_DATA_LENGTH];
                        new RNGCryptoServiceProvider().GetBytes(randomBytes);
                        licensing.SetValue("2", randomBytes);
                    }
                    return randomBytes;
                }
            }
        }

        /// <summary>
        /// Every V2 record that verifies for this computer; records that fail are left out.
        /// </summary>
        public IEnumerable<LicenseInfo> GetLicenses()
        {
            var licenses = new List<LicenseInfo>();
            // Holds the raw bytes of every binary record, including ones that fail verification,
            // so any edit to a stored record counts as a change.
            var allBytes = new List<byte>();
            using (RegistryKey oldLicenses = OpenOldLicenses(false))
            {
                if (oldLicenses != null)
                {
                    var id = Base32.Encode(ComputerUniqueIdentifier);
                    foreach (var name in oldLicenses.GetValueNames())
                    {
                        var record = oldLicenses.GetValue(name) as byte[];
                        if (record == null)
                            continue;
                        allBytes.AddRange(record);
                        try
                        {
                            List<LicenseInfo> recordLicenses;
                            // A record that throws is logged and skipped, and the other records
                            // are still read.
                            V2Licensing.VerifyAndBuildLicenses(record, ComputerUniqueIdentifier, id, out recordLicenses);
                            licenses.AddRange(recordLicenses);
                        }
                        catch (Exception ex)
                        {
                            LogService.Instance.WriteError("Failed to read V2 license {0}: {1}", name, ex);
                        }
                    }
                }
            }
            var bytes = allBytes.ToArray();
            // Compared with the bytes from the previous call. On the first call the previous value
            // is null.
            SoftwareLicensesChanged = LicenseServiceHelper.SetLicensesBytesChanged(bytes, _previousLicenseBytes);
            _previousLicenseBytes = bytes;
            return licenses;
        }

        public void DeactivateSingle(LicenseProduct product)
        {
            using (RegistryKey oldLicenses = OpenOldLicenses(true))
            {
                // Values are named by the product's numeric code. Passing false means a missing
                // value is no error.
                oldLicenses?.DeleteValue(((int)product).ToString(), false);
            }
        }

        public void DeactivateAll()
        {
            using (RegistryKey productRoot = RegistryUtils.RegistryProductRoot)
            {
                // Removes the whole V2 subkey with every record in it. A missing subkey is
                // ignored.
                productRoot?.DeleteSubKeyTree(OLD_LICENSES_KEY, false);
            }
        }

        /// <summary>
        /// Returns null when the product root or the V2 subkey is missing. The returned key is a
        /// separate handle from the disposed product root, and the caller must dispose it.
        /// </summary>
        private static RegistryKey OpenOldLicenses(bool writable)
        {
            using (RegistryKey productRoot = RegistryUtils.RegistryProductRoot)
            {
                return productRoot?.OpenSubKey(OLD_LICENSES_KEY, writable);
            }
        }
    }
}
