/*
 * Wraps a DongleService for one product, reads the attached dongles and turns each dongle's data
 * into license records. GetDongleLicenses tries the V4 format first and falls back to V2 only when
 * V4 yields no licenses, while BuildDongleID derives a short four-character id from a dongle
 * serial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalvetor.Common.Services.Infrastructure.Enums;
using Zalvetor.Common.Services.Interfaces.Licensing;
using Common.Licensing.Cryptography;
using Common.Licensing.Dongle;
using Common.Licensing.License;
using Common.Licensing.LicenseStructures;
using Common.Licensing.UI;

namespace Common.Licensing.Sources.HaspDongle
{
    internal class HaspDongleSource
    {
        #region Fields

        private readonly DongleService _dongleService;

        #endregion // Fields.

        #region Constructors

        public HaspDongleSource(LicenseProduct product, string licensePath)
        {
            _dongleService = new DongleService(product);
            // The log path only joins licensePath with a fixed file name; nothing here creates the
            // folder or the file.
            LogFile = Path.Combine(licensePath, "DongleLog.txt");
        }

        #endregion // Constructors.

        #region Properties

        public string LogFile { get; private set; }

        public DongleStatuses Status
        {
            get { return _dongleService.Status; }
        }

        public DongleSettings DongleSettings
        {
            get { return _dongleService.DongleSettings; }
        }

        #endregion // Properties.

        #region Methods

        /// <summary>
        /// A null filter becomes a default filter. Dongles whose Data is null are skipped; every
        /// other dongle appears in the result, and if parsing throws it gets a null license list
        /// and Status InvalidLicense, so callers must expect null lists.
        /// </summary>
        public IList<LicenseDongleDescriptor> GetDongleLicenses(SafeNet.SafeNetDongleFilterOptions filter = null)
        {
            if (filter == null)
                filter = new SafeNet.SafeNetDongleFilterOptions();
            var result = new List<LicenseDongleDescriptor>();
            var descriptors = _dongleService.GetDongles(filter);

            foreach (var descriptor in descriptors)
            {
                try
                {
                    if (descriptor.Data == null) continue;
                    List<LicenseInfo> licenses = null;
                    V4Licensing.VerifyAndBuildLicenses(descriptor, out licenses);

                    // The V2 parser takes the serial both as text and as the bytes produced by
                    // ConvertDeviceIDToBytes.
                    if (licenses.Count == 0)
                        V2Licensing.VerifyAndBuildLicenses(descriptor.Data, V2Licensing.ConvertDeviceIDToBytes(descriptor.Serial), descriptor.Serial, out licenses);

                    result.Add(new LicenseDongleDescriptor(descriptor, licenses));
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError("Failed to parse dongle data: {0}, Error: {1}", descriptor.Serial, ex);
                    descriptor.LastError = ex;
                    descriptor.Status = DongleStatuses.InvalidLicense;
                    result.Add(new LicenseDongleDescriptor(descriptor, null));
                }
            }
            return result;
        }

        /// <summary>
        /// Null or empty serials give an empty string. Otherwise the serial is wrapped in a fixed
        /// prefix and suffix, hashed with MD5 over UTF-8, and the last two of the 16 hash bytes are
        /// printed as uppercase hex: last bytes 0x0A and 0xFF give "0AFF".
        /// </summary>
        public static string BuildDongleID(string dongleSerial)
        {
            if (string.IsNullOrEmpty(dongleSerial))
                return string.Empty;
            var md5 = System.Security.Cryptography.MD5.Create();
            var result = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("CELL" + dongleSerial + "EB52"));
            return result[result.Length - 2].ToString("X2") + result[result.Length - 1].ToString("X2");
        }

        #endregion // Methods.
    }
}
