/*
 * Reads a license blob from the registry and checks it against a challenge bound to this machine.
 * The challenge is 13 bytes: the first 8 bytes of a SHA-1 hash of processor, board and BIOS data
 * from WMI, then 4 random bytes kept in the registry, then a one-byte sum. ChallengeString
 * permutes these bytes and encodes them in Base32. GetLicenses reads the blob, notes whether it
 * differs from the blob read by the previous call, and hands the blob, the challenge bytes and the
 * challenge string to V4Licensing. The hardware hash is cached per instance, while the random
 * bytes are read from the registry on every challenge build.
 */
using System;
using System.Security.Cryptography;
using Common.Licensing.Cryptography;
using Common.Licensing.Helpers;
using Common.Licensing.License;
using Microsoft.Win32;
using System.Collections.Generic;
using Common.Licensing.Sources;
using System.Management;
using System.Text;
using Common.Licensing.LicenseStructures;

namespace Common.Licensing.Sources.Registry
{
    internal class RegistrySource
    {
        #region Public Members

        /// <summary>
        /// Set on each GetLicenses call by comparing the newly read blob with the one read by the
        /// call before.
        /// </summary>
        public bool SoftwareLicensesChanged { get; private set; }

        #endregion

        #region Private Members

        //These constants are in bytes
        const int HARDWARE_ID_LENGTH = 8;
        const int RANDOM_DATA_LENGTH = 4;
        const int CHECKSUM_LENGTH = 1;
        /// <summary>
        /// 8 + 4 + 1 = 13 bytes; the permutation tables in RegistrySourceConsts have 104 entries,
        /// one per bit of this length.
        /// </summary>
        const int CHALLENGE_LENGTH = HARDWARE_ID_LENGTH + RANDOM_DATA_LENGTH + CHECKSUM_LENGTH;

        /// <summary>
        /// Blob read by the last GetLicenses call; null before the first call or when no blob was
        /// stored.
        /// </summary>
        private byte[] _previousLicenseBytes;

        #endregion

        #region Methods

        #region Public Methods

        public IEnumerable<LicenseInfo> GetLicenses()
        {
            // Get hardware registered OK byte
            byte[] details = GetRegistrySoftwareLicenseBytes();

            SoftwareLicensesChanged = LicenseServiceHelper.SetLicensesBytesChanged(details, _previousLicenseBytes);

            // Stored even when null, so the next call compares against exactly what this call
            // read.
            _previousLicenseBytes = details;

            if (details == null)
            {
                // No stored blob means no licenses, returned as an empty array rather than null.
                return new LicenseInfo[0];
            }

            // Get hardware describing bytes
            byte[] hardware = ChallengeBytes;

            if (hardware == null)
            {
                return new LicenseInfo[0];
            }

            List<LicenseInfo> licenses;

            // The blob is verified against both the raw challenge and its encoded string; licenses
            // receives whatever V4Licensing builds.
            V4Licensing.VerifyAndBuildLicenses(details, hardware, ChallengeString, out licenses);

            return licenses;
        }

        #endregion //Public Methods

        #region Internal Methods

        /// <summary>
        /// The layout read here has one leading byte, then the 8-byte hardware id at offset 1; a
        /// blob shorter than 9 bytes makes Array.Copy throw.
        /// </summary>
        internal byte[] GetHardwareIDFromLicense(byte[] licenseBytes)
        {
            // Copy to the output
            var hardwareBytes = new byte[HARDWARE_ID_LENGTH];
            Array.Copy(licenseBytes, 1, hardwareBytes, 0, HARDWARE_ID_LENGTH);

            return hardwareBytes;

        }

        /// <summary>
        /// The 4 random bytes follow the hardware id at offset 9, so the blob needs at least 13
        /// bytes.
        /// </summary>
        internal byte[] GetPersistentRandomFromLicense(byte[] licenseBytes)
        {
            // Copy to the output
            var randomBytes = new byte[RANDOM_DATA_LENGTH];
            Array.Copy(licenseBytes, 1 + HARDWARE_ID_LENGTH, randomBytes, 0, RANDOM_DATA_LENGTH);

            return randomBytes;
        }

        /// <summary>
        /// Returns the unnamed default value of the product key, or null when the key is absent or
        /// the value is not binary, for example a string.
        /// </summary>
        internal byte[] GetRegistrySoftwareLicenseBytes()
        {
            using (RegistryKey software = RegistryUtils.RegistryProductRoot)
            {
                if (software == null)
                    return null;

                var identityData = software.GetValue(null) as byte[];
                if (identityData == null)
                {
                    return null;
                }

                return identityData;
            }
        }

        /// <summary>
        /// Overwrites the default value of the product key and returns false only when that key
        /// could not be obtained.
        /// </summary>
        internal bool SetRegistrySoftwareLicenseBytes(byte[] licenseBytes)
        {
            using (RegistryKey software = RegistryUtils.RegistryProductRoot)
            {
                if (software != null)
                {
                    // Set new license
                    software.SetValue(null, licenseBytes);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Goes through the PersistentRandom setter, so anything but 4 bytes throws
        /// RegistryException before the registry is touched.
        /// </summary>
        internal void SetPersistentRandom(byte[] newRandomBytes)
        {
            PersistentRandom = newRandomBytes;
        }

        /// <summary>
        /// Applies the reverse table to a permuted id; the two tables pair up entry by entry, as
        /// shown in RegistrySourceConsts.
        /// </summary>
        internal byte[] PermuteBackComputerID(byte[] permutedComputerIDBytes)
        {
            return CryptoUtils.PermuteData(permutedComputerIDBytes, RegistrySourceConsts.COMPUTER_ID_REVERSE_BIT_PERMUTATION);
        }

        #endregion //Internal Methods

        #endregion //Methods

        #region Properties

        /// <summary>
        /// Built fresh on each access from 8 hash bytes, 4 persistent random bytes and a checksum;
        /// only the first 8 of SHA-1's 20 bytes are used.
        /// </summary>
        internal byte[] ChallengeBytes
        {
            get
            {
                // Concatenate values
                var challengeBytes = new byte[CHALLENGE_LENGTH];
                Array.Copy(ComputerUniqueIdentifier, 0, challengeBytes, 0, HARDWARE_ID_LENGTH);
                Array.Copy(PersistentRandom, 0, challengeBytes, HARDWARE_ID_LENGTH, RANDOM_DATA_LENGTH);

                // Set the checksum
                byte checksum = 0;
                for (int i = 0; i < CHALLENGE_LENGTH - 1; i++)
                {
                    // Byte addition wraps modulo 256: twelve bytes summing to 300 give a checksum
                    // of 44.
                    checksum += challengeBytes[i];
                }

                challengeBytes[CHALLENGE_LENGTH - 1] = checksum;

                return challengeBytes;
            }
        }

        internal string ChallengeString
        {
            get
            {
                // Base32 of 13 bytes gives (13 * 8 + 4) / 5 = 21 characters when the permutation
                // keeps the length.
                var permutedChallengeBytes = CryptoUtils.PermuteData(ChallengeBytes, RegistrySourceConsts.COMPUTER_ID_BIT_PERMUTATION);
                return Base32.Encode(permutedChallengeBytes);
            }
        }

        /// <summary>
        /// Reads value "4" under RANDOM_REGISTRY_PATH. A missing value, or one of the wrong size,
        /// is replaced by new random bytes that are saved, which changes ChallengeBytes and
        /// ChallengeString from then on.
        /// </summary>
        private byte[] PersistentRandom
        {
            get
            {
                using (RegistryKey clsid = RegistryUtils.RegistrySoftwareRoot)
                {
                    using (RegistryKey licensing = clsid.OpenSubKey(RegistryUtils.RANDOM_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        // Read-write opening failed. The read-only retry only adds a second log
                        // line when even read access fails, and the exception is thrown in both
                        // cases.
                        if (licensing == null)
                        {
                            LogService.Instance.WriteFatal("Registry failure clsid get: failed opening clsid for readwrite at {0}", clsid);
                            using (var licensingRelaxed = clsid.OpenSubKey(RegistryUtils.RANDOM_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                            {
                                if (licensingRelaxed == null)
                                {
                                    LogService.Instance.WriteFatal("Registry failure: failed opening clsid for read");
                                }
                            }
                            throw new LicenseRegistryFailureException();
                        }
                        var persistenRandomBytes = licensing.GetValue("4") as byte[];
                        if (persistenRandomBytes == null || persistenRandomBytes.Length != RANDOM_DATA_LENGTH)
                        {
                            //Generate a new set of bytes and return right away
                            byte[] randomBytes = new byte[RANDOM_DATA_LENGTH];
                            var rng = new RNGCryptoServiceProvider();
                            rng.GetBytes(randomBytes);
                            licensing.SetValue("4", randomBytes);
                            return randomBytes;
                        }
                        return persistenRandomBytes;
                    }//using licensing
                }//using clsid
            }
            set
            {
                var revivedBytes = value;
                // The length is checked before any registry access, so a bad value leaves the
                // stored one unchanged.
                if (revivedBytes.Length != RANDOM_DATA_LENGTH)
                    throw new Common.Licensing.Sources.Registry.RegistryException(revivedBytes.Length.ToString());
                
                using (RegistryKey clsid = RegistryUtils.RegistrySoftwareRoot)
                {
                    using (RegistryKey licensing = clsid.OpenSubKey(RegistryUtils.RANDOM_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        // Same failure handling as the getter: log, probe read-only access for a
                        // second log line, then throw.
                        if (licensing == null)
                        {
                            LogService.Instance.WriteFatal("Registry failure clsid set: failed opening clsid for readwrite at {0}", clsid);
                            using (var licensingRelaxed = clsid.OpenSubKey(RegistryUtils.RANDOM_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                            {
                                if (licensingRelaxed == null)
                                {
                                    LogService.Instance.WriteFatal("Registry failure: failed opening clsid for read");
                                }
                            }
                            throw new LicenseRegistryFailureException();
                        }
                        licensing.SetValue("4", revivedBytes);
                    }
                }
            }
        }

        /// <summary>
        /// The hardware hash is cached after the first ComputerUniqueIdentifier read, so WMI is
        /// queried at most once per instance.
        /// </summary>
        private byte[] _computerID;

        private byte[] ComputerUniqueIdentifier
        {
            get
            {
                if (_computerID != null)
                    return _computerID;

                #region Read Values From WMI
                // Each WMI query runs in its own try block: a failure is logged and leaves that
                // part empty, and the first object with a string value wins.
                string productID = string.Empty;
                try
                {
                    ManagementObjectSearcher objMOS = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                    ManagementObjectCollection objMOC = objMOS.Get();
                    foreach (var obj in objMOC)
                    {
                        productID = obj["ProcessorId"] as string;
                        if (productID != null)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError(ex);
                }
                #endregion

                #region Motherboard S/N

                string boardNumber = string.Empty;
                try
                {
                    ManagementObjectSearcher objMOS = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                    ManagementObjectCollection objMOC = objMOS.Get();

                    foreach (var obj in objMOC)
                    {
                        boardNumber = obj["SerialNumber"] as string;
                        if (boardNumber != null)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError(ex);
                }
                #endregion

                #region BIOS
                string biosSN = string.Empty;
                try
                {
                    ManagementObjectSearcher objMOS = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
                    ManagementObjectCollection objMOC = objMOS.Get();
                    foreach (var obj in objMOC)
                    {
                        biosSN = obj["SMBIOSBIOSVersion"] as string;
                        if (biosSN != null)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError(ex);
                }
                #endregion

                // The parts are joined in the fixed order processor, board, BIOS. The ?? handles a
                // query whose objects gave no string value, which leaves the variable null. ASCII
                // encoding turns non-ASCII characters into '?'.
                string concat = (productID ?? string.Empty) + (boardNumber ?? string.Empty) + (biosSN ?? string.Empty);

                var sha1 = SHA1.Create();

                return _computerID = sha1.ComputeHash(Encoding.ASCII.GetBytes(concat));
            }
        }

        #endregion //Properties
    }
}
