using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Common.Licensing.License.Features;
using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Common.Licensing.LicenseRequirements
{
    /// <summary>
    /// Reads the LicenseRequirements resource:
    /// a root with an Application attribute (the name that is logged), an Application element
    /// with the products the program needs, a SubProducts element whose licences are attached to
    /// the application's, and a Features element with one Feature per name the program asks for.
    /// Application and Feature take a Mode (AND or OR, OR when absent) and hold Requirement
    /// elements with a Product, and optionally Feature (flag names of the product's feature enum),
    /// ExpirationMode (None or Expires) and ExpiresOn (yyyy-MM-dd).
    /// </summary>
    internal static class LicenseRequirementsLoader
    {
        internal static string LoadRequirements(XDocument document,
                                                out LicenseRequirementsCollection applicationRequirements,
                                                out Dictionary<string, LicenseRequirementsCollection> featuresRequirements,
                                                out HashSet<LicenseProduct> subProducts)
        {
            var root = document.Root;
            applicationRequirements = LoadCollection(root.Element("Application"));
            featuresRequirements = new Dictionary<string, LicenseRequirementsCollection>();
            foreach (var feature in root.Elements("Features").Elements("Feature"))
            {
                featuresRequirements.Add((string)feature.Attribute("Name"), LoadCollection(feature));
            }
            subProducts = new HashSet<LicenseProduct>(root.Elements("SubProducts").Elements("SubProduct")
                .Select(e => Parse<LicenseProduct>((string)e.Attribute("Product"))));
            return (string)root.Attribute("Application");
        }

        private static LicenseRequirementsCollection LoadCollection(XElement element)
        {
            var collection = new LicenseRequirementsCollection(Parse<LicenseRequirementMode>((string)element.Attribute("Mode") ?? "OR"));
            foreach (var requirement in element.Elements("Requirement"))
            {
                var product = Parse<LicenseProduct>((string)requirement.Attribute("Product"));
                var featureNames = (string)requirement.Attribute("Feature");
                var feature = string.IsNullOrEmpty(featureNames)
                    ? EnumExtensions.GetProductFeaturesByValue(product, 0)
                    : (Enum)Enum.Parse(EnumExtensions.GetProductEnumType(product), featureNames);
                var expirationMode = Parse<LicenseRequirementExpirationMode>((string)requirement.Attribute("ExpirationMode") ?? "None");
                var expiresOnText = (string)requirement.Attribute("ExpiresOn");
                DateTime? expiresOn = expiresOnText == null
                    ? (DateTime?)null
                    : DateTime.ParseExact(expiresOnText, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                collection.Add(new LicenseRequirement(product, feature, expirationMode, expiresOn));
            }
            return collection;
        }

        private static T Parse<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
