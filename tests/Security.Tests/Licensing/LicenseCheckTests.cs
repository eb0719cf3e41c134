using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Common.Licensing;
using Common.Licensing.Dongle;
using Common.Licensing.Helpers;
using Common.Licensing.License;
using Common.Licensing.License.Features;
using Common.Licensing.LicenseRequirements;
using Common.Licensing.LicenseStructures;
using Common.Licensing.Notification;
using Common.Licensing.Verifiers;
using SafeNet;
using Xunit;
using Zalvetor.Common.Services.Infrastructure.Enums;
using Zalvetor.Common.Services.Interfaces.Licensing;

namespace Security.Tests.Licensing
{
    /// <summary>
    /// The start-up check's parts that load without WPF: requirements, sources, verifier, update
    /// rules and reminders. No key, licence or signature is made: only bad or foreign data.
    /// </summary>
    public class LicenseCheckTests
    {
        /// <summary>
        /// The id defaults to "A". The verifier test gives sub-product licences the same id as the
        /// licence they should attach to.
        /// </summary>
        private static LicenseInfo License(LicenseProduct product, LicenseType type, DateTime expires, string id = "A")
        {
            return new LicenseInfo(id)
            {
                Product = product,
                Features = EnumExtensions.GetProductFeaturesByValue(product, 0),
                Type = type,
                Expires = expires
            };
        }

        private static string LoadShipped(out LicenseRequirementsCollection application, out Dictionary<string, LicenseRequirementsCollection> features, out HashSet<LicenseProduct> subProducts)
        {
            // This parses the requirements document embedded in the licensing assembly's
            // resources.
            return LicenseRequirementsLoader.LoadRequirements(XDocument.Parse(Common.Licensing.Properties.Resources.LicenseRequirements),
                out application, out features, out subProducts);
        }

        [Fact]
        public void StartUpFindsNoRegistryPathsAndNoKeyOnTheDongle()
        {
            // The test relies on a machine with no licensing registry paths.
            Assert.False(RegistryUtils.RegistryPathsExist());

            // A dongle as the licence manager would list it; the stand-in runtime finds no key.
            var hasp = XElement.Parse("<hasp><vendorid>1</vendorid><haspid>258</haspid><typename>HASP HL Pro</typename>"
                + "<islocal>true</islocal><localname>pc</localname><local>1</local><firmware>3.25</firmware><loginlimit>1</loginlimit>"
                + "<disabled>false</disabled><hostname>pc</hostname><configuration>hasphl</configuration></hasp>");
            // The dongle is built from XML shaped as the licence manager lists it, so a descriptor
            // exists without any key present.
            var safeNetDongle = (SafeNetDongle)new DataContractSerializer(typeof(SafeNetDongle)).ReadObject(hasp.CreateReader());
            var dongle = new LicenseDongleDescriptor(new DongleDescriptor(safeNetDongle), null);

            Assert.Equal(DongleTypes.Hardware, dongle.DongleDescriptor.Type);
            Assert.Empty(dongle.Licenses);
            // Login takes the product's numeric value as a string.
            Assert.False(dongle.LogIn(((int)LicenseProduct.PhoneFilter).ToString()));
            // A failed login leaves the status at UnknownError.
            Assert.Equal(DongleStatuses.UnknownError, dongle.DongleDescriptor.Status);
            // The update fails before anything is stored, so Data stays null.
            Assert.Throws<LicenseDongleFailureException>(() => dongle.UpdateDongleLicense(new byte[112]));
            Assert.Null(dongle.DongleDescriptor.Data);
            dongle.Dispose();
            // A second Dispose must not throw.
            dongle.Dispose();
        }

        [Fact]
        public void ShippedRequirementsAskForPhoneFilterWithAcademicAsSubProduct()
        {
            var name = LoadShipped(out var collection, out var features, out var subProducts);

            Assert.Equal("Phone Filter", name);
            Assert.Equal(LicenseProduct.PhoneFilter, collection.Single().Product);
            // The application requirement names the product with no feature.
            Assert.True(collection.Single().Feature.IsEmpty());
            Assert.Equal(LicenseProduct.Academic, Assert.Single(subProducts));
            Assert.Empty(features);
        }

        [Fact]
        public void VerifierMarksExpiredDropsOtherProductsAndAttachesSubProducts()
        {
            LoadShipped(out var application, out _, out var subProducts);
            var verifier = new LicenseDateVerifier(application, subProducts);
            var demo = License(LicenseProduct.PhoneFilter, LicenseType.Demo, DateTime.Today.AddDays(-1));
            // A permanent licence is not expired by a past date, even one five years back.
            var permanent = License(LicenseProduct.PhoneFilter, LicenseType.Permanent, DateTime.Today.AddYears(-5), "B");
            // An upgrade licence that ends before the version date counts as expired; here it ends
            // one day before.
            var upgrade = License(LicenseProduct.PhoneFilter, LicenseType.Upgrade, VersionDateCalculator.GetVersionDate().AddDays(-1), "C");
            // A licence that expires today is still valid.
            var termBase = License(LicenseProduct.PhoneFilter, LicenseType.TermBase, DateTime.Today, "D");
            // "other" and "academic" reuse id B. Only "permanent", also B, gets academic as a
            // sub-licence. "other" is dropped as a different product.
            var other = License(LicenseProduct.PhysicalAnalyzer, LicenseType.Permanent, DateTime.Today.AddYears(1), "B");
            var academic = License(LicenseProduct.Academic, LicenseType.Permanent, DateTime.Today.AddYears(1), "B");

            var result = verifier.Verify(new[] { demo, permanent, upgrade, termBase, other, academic }).ToList();

            // Sub-product licences are not returned on their own. Only the four PhoneFilter
            // licences come back, in input order.
            Assert.Equal(new[] { demo, permanent, upgrade, termBase }, result);
            Assert.True(demo.IsExpired);
            Assert.False(permanent.IsExpired);
            Assert.True(upgrade.IsExpired);
            Assert.False(termBase.IsExpired);
            Assert.Equal(new[] { academic }, permanent.SubLicenses);
            Assert.Empty(demo.SubLicenses);
        }

        [Fact]
        public void V4LicensingRefusesBadLengthBadSignatureOtherDeviceAndOtherVersion()
        {
            var data = new byte[112];
            // Byte 0 is the format version, and bytes 1 to 13 hold the device id.
            data[0] = 4;
            Array.Copy(V4Licensing.ConvertDeviceIDToBytes("258"), 0, data, 1, 13);
            data[14] = 1;

            // A truncated buffer is reported as a bad signature, not a length error, and still
            // gives an empty list.
            Assert.Equal(V4LicensingReturnValue.InvalidSignature, V4Licensing.VerifyAndBuildLicenses(data.Take(40).ToArray(), V4Licensing.ConvertDeviceIDToBytes("258"), "258", out var shortLicenses));
            Assert.Equal(V4LicensingReturnValue.InvalidSignature, V4Licensing.VerifyAndBuildLicenses(data, V4Licensing.ConvertDeviceIDToBytes("258"), "258", out var licenses));
            Assert.Empty(shortLicenses);
            Assert.Empty(licenses);
            // The device id check does not depend on the signature: it passes on unsigned data.
            Assert.True(V4Licensing.VerifyDeviceID(data, V4Licensing.ConvertDeviceIDToBytes("258")));
            Assert.False(V4Licensing.VerifyDeviceID(data, V4Licensing.ConvertDeviceIDToBytes("259")));
            data[0] = 3;
            // The data is still unsigned, yet the version error wins, so the version is checked
            // before the signature.
            Assert.Equal(V4LicensingReturnValue.NotSupportedLicenseVersion, V4Licensing.VerifyAndBuildLicenses(data, V4Licensing.ConvertDeviceIDToBytes("258"), "258", out _));
        }

        [Fact]
        public void UpdateRulesRefuseWithTheReasonsKey()
        {
            var products = new List<LicenseProduct> { LicenseProduct.PhoneFilter };
            var current = new[] { License(LicenseProduct.PhoneFilter, LicenseType.Permanent, DateTime.Today) };
            var demo = new List<LicenseInfo> { License(LicenseProduct.PhoneFilter, LicenseType.Demo, DateTime.Today.AddDays(30)) };
            var expiredDemo = new List<LicenseInfo> { License(LicenseProduct.PhoneFilter, LicenseType.Demo, DateTime.Today.AddDays(-1)) };
            var otherProduct = new List<LicenseInfo> { License(LicenseProduct.PhysicalAnalyzer, LicenseType.Permanent, DateTime.Today) };

            // Messages are resource keys, not translated text. A wrong product is refused even
            // when the last argument is true.
            Assert.Equal("LIC_ErrorWrongProductLicense",
                Assert.Throws<LicenseOfWrongProductException>(() => LicenseServiceHelper.VerifyUpdateLicense(current, otherProduct, products, true)).Message);
            // The expired demo gets its own reason rather than the contradiction reason, so expiry
            // is checked first.
            Assert.Equal("LIC_NewLicenseContainsExpiredDemoLicense",
                Assert.Throws<LicenseNotAllowedToUpdateException>(() => LicenseServiceHelper.VerifyUpdateLicense(current, expiredDemo, products, false)).Message);
            Assert.Equal("LIC_NewLicenseContradictsCurrentOne",
                Assert.Throws<LicenseNotAllowedToUpdateException>(() => LicenseServiceHelper.VerifyUpdateLicense(current, demo, products, false)).Message);
            // With true, the same demo replaces the permanent licence without an exception.
            LicenseServiceHelper.VerifyUpdateLicense(current, demo, products, true);
        }

        [Fact]
        public void ReminderWindowsAreNinetyDaysForUpgradeAndFourteenForDemoAndTermBase()
        {
            // The bound is inclusive: 90 days out gives a reminder, 91 does not.
            Assert.True(LicenseExpirationNotificator.IsLicenseExpired(License(LicenseProduct.PhoneFilter, LicenseType.Upgrade, DateTime.Today.AddDays(90))));
            Assert.False(LicenseExpirationNotificator.IsLicenseExpired(License(LicenseProduct.PhoneFilter, LicenseType.Upgrade, DateTime.Today.AddDays(91))));
            Assert.True(LicenseExpirationNotificator.IsLicenseExpired(License(LicenseProduct.PhoneFilter, LicenseType.Demo, DateTime.Today.AddDays(14))));
            Assert.False(LicenseExpirationNotificator.IsLicenseExpired(License(LicenseProduct.PhoneFilter, LicenseType.TermBase, DateTime.Today.AddDays(15))));
            // A permanent licence never gives a reminder, even when its date has passed.
            Assert.False(LicenseExpirationNotificator.IsLicenseExpired(License(LicenseProduct.PhoneFilter, LicenseType.Permanent, DateTime.Today.AddDays(-1))));
        }
    }
}
