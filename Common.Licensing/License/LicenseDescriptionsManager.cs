/*
 * Builds human-readable license text from display names for products and for the feature flags
 * inside a license. Two static dictionaries, filled once by the static constructor, map each
 * LicenseProduct to a display name and to a table of feature values. Each table entry holds
 * display text and a visible-to-user flag. GetFeaturesDescription turns one product's flag set
 * into a comma-separated list. The two LicenseInfo-based methods combine a license with its
 * sub-licenses by product name and format each product through the LIC_ProductLicenseIncludes_F2
 * resource, either as one text or as a list.
 */
using Zalvetor.Common.Services.Infrastructure.Enums;
using Common.Licensing.License.Features;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Licensing.License
{
    internal static class LicenseDescriptionsManager
    {
        /// <summary>
        /// Products without an entry here get no description from any method below.
        /// </summary>
        private static readonly Dictionary<LicenseProduct, string> _productsDescriptions;
        /// <summary>
        /// For each product, maps a single feature value to its display text (Item1) and to whether
        /// it may be shown to the user (Item2).
        /// </summary>
        private static readonly Dictionary<LicenseProduct, Dictionary<Enum, Tuple<string, bool>>> _featuresDescriptions;


        static LicenseDescriptionsManager()
        {
            _featuresDescriptions = new Dictionary<LicenseProduct, Dictionary<Enum, Tuple<string, bool>>>();
            _productsDescriptions = new Dictionary<LicenseProduct, string>();
            InitializeDictionaries();
        }

        private static void InitializeDictionaries()
        {
            _productsDescriptions.Add(LicenseProduct.ZalvetorTouch, "Zalvetor Touch");
            _productsDescriptions.Add(LicenseProduct.UFEDTouch, "UFED Touch");
            _productsDescriptions.Add(LicenseProduct.PhysicalAnalyzer, "Physical Analyzer");
            _productsDescriptions.Add(LicenseProduct.PhoneFilter, "Phone Filter");
            _productsDescriptions.Add(LicenseProduct.LinkAnalysis, "Link Analysis");
            _productsDescriptions.Add(LicenseProduct.ComputerForensics, "Computer Forensics");
            // The three language packs share one localized name, so the LicenseInfo-based methods
            // collect their feature lists under one key.
            _productsDescriptions.Add(LicenseProduct.BasicLanguagePack1, Resources.ResourceService.GetString("LIC_Translation"));
            _productsDescriptions.Add(LicenseProduct.BasicLanguagePack2, Resources.ResourceService.GetString("LIC_Translation"));
            _productsDescriptions.Add(LicenseProduct.PrimumLanguagePack, Resources.ResourceService.GetString("LIC_Translation"));
            _productsDescriptions.Add(LicenseProduct.CloudAnalyzer, "Cloud Analyzer");

            _featuresDescriptions.Add(LicenseProduct.PhysicalAnalyzer, new Dictionary<Enum, Tuple<string, bool>>());
            // None has visible text, so a PhysicalAnalyzer license with no features yields "None"
            // rather than the LIC_NoExtraFeatures text.
            _featuresDescriptions[LicenseProduct.PhysicalAnalyzer].Add(PAFeatures.None, new Tuple<string, bool>("None", true));
            _featuresDescriptions[LicenseProduct.PhysicalAnalyzer].Add(PAFeatures.PA_BlackBerry, new Tuple<string, bool>("BlackBerry", true));
            _featuresDescriptions[LicenseProduct.PhysicalAnalyzer].Add(PAFeatures.PA_CHINEX, new Tuple<string, bool>("CHINEX", true));
            _featuresDescriptions[LicenseProduct.PhysicalAnalyzer].Add(PAFeatures.PA_iOS_Physical, new Tuple<string, bool>("iOS Physical", true));
            // Item2 false hides these two from user-facing text; they still appear when
            // shownToUser is false.
            _featuresDescriptions[LicenseProduct.PhysicalAnalyzer].Add(PAFeatures.PA_PhysicalPlugins, new Tuple<string, bool>("Physical Plugins", false));
            _featuresDescriptions[LicenseProduct.PhysicalAnalyzer].Add(PAFeatures.PA_PhysicalFunctionality, new Tuple<string, bool>("Physical Functionality", false));
            _featuresDescriptions[LicenseProduct.PhysicalAnalyzer].Add(PAFeatures.PA_GPS, new Tuple<string, bool>("GPS", true));

            var featuresDics = new Dictionary<Enum, Tuple<string, bool>>();
            var enumType = typeof(BasicLanguagePack1);
            _featuresDescriptions.Add(LicenseProduct.BasicLanguagePack1, featuresDics);
            // Every member name gets an entry, with text from the resource key
            // "ENUM_BasicLanguagePack1_" followed by the name.
            foreach (var name in Enum.GetNames(enumType))
            {
                var nameLocalized = Resources.ResourceService.GetString(string.Format("ENUM_BasicLanguagePack1_{0}", name));
                featuresDics.Add((Enum)Enum.Parse(enumType, name), new Tuple<string, bool>(nameLocalized, true));
            }

            featuresDics = new Dictionary<Enum, Tuple<string, bool>>();
            enumType = typeof(BasicLanguagePack2);
            _featuresDescriptions.Add(LicenseProduct.BasicLanguagePack2, featuresDics);
            foreach (var name in Enum.GetNames(enumType))
            {
                var nameLocalized = Resources.ResourceService.GetString(string.Format("ENUM_BasicLanguagePack2_{0}", name));
                featuresDics.Add((Enum)Enum.Parse(enumType, name), new Tuple<string, bool>(nameLocalized, true));
            }

            featuresDics = new Dictionary<Enum, Tuple<string, bool>>();
            enumType = typeof(PrimumLanguagePack);
            _featuresDescriptions.Add(LicenseProduct.PrimumLanguagePack, featuresDics);
            // Unlike the other packs, the member name itself is the display text and no resource
            // lookup is made.
            foreach (var name in Enum.GetNames(enumType))
            {
                featuresDics.Add((Enum)Enum.Parse(enumType, name), new Tuple<string, bool>(name, true));
            }
        }

        /// <summary>
        /// Returns null for a product without a description.
        /// </summary>
        internal static string GetProductDescription(LicenseProduct product)
        {
            string description;
            if (_productsDescriptions.TryGetValue(product, out description))
                return description;

            return null;
        }

        /// <summary>
        /// Works on the enum's string form: features.ToString() lists the set flags by name,
        /// separated by commas, and each part is parsed back and looked up. For PhysicalAnalyzer
        /// with PA_GPS and PA_PhysicalPlugins set, shownToUser true gives "GPS", while false gives
        /// both texts joined by ", ". Names without an entry add nothing.
        /// </summary>
        internal static string GetFeaturesDescription(LicenseProduct product, bool shownToUser, Enum features)
        {
            Dictionary<Enum, Tuple<string, bool>> productEnums;
            var sb = new StringBuilder();

            var featuresContent = features.ToString();
            var enumType = features.GetType();

            if (_featuresDescriptions.TryGetValue(product, out productEnums))
            {
                foreach (var content in featuresContent.Split(','))
                {
                    var contentTrimmed = content.Trim();
                    // Dictionary keys compare by enum type and value, so a features value of a
                    // different enum type finds no entry.
                    var enumValue = (Enum)Enum.Parse(enumType, contentTrimmed);
                    Tuple<string, bool> description;
                    if (productEnums.TryGetValue(enumValue, out description))
                    {
                        if (description.Item2 || !shownToUser)
                            sb.AppendFormat("{0}, ", description.Item1);
                    }
                }
            }

            // An empty result gives null for internal use and the LIC_NoExtraFeatures text for the
            // user. The same happens for a product with no feature table.
            if (sb.Length == 0)
            {
                if (!shownToUser)
                    return null;
                else
                    return Resources.ResourceService.GetString("LIC_NoExtraFeatures");
            }

            // Drops the ", " left after the last entry.
            return sb.ToString().Substring(0, sb.Length - 2);
        }

        /// <summary>
        /// Starts with the license's own product, then folds in every sub-license by product
        /// description. Returns an empty string when the main product has no description, and skips
        /// sub-licenses that have none.
        /// </summary>
        internal static string GetFeaturesDescription(LicenseInfo license, bool shownToUser = true)
        { 
            var sb = new StringBuilder();
            var features = new Dictionary<string, string>();
            var description = GetProductDescription(license.Product);
            if (description == null)
                return string.Empty;

            features.Add(description,
                         GetFeaturesDescription(license.Product,
                                                shownToUser,
                                                license.Features));

            if (license.SubLicenses.Count > 0)
            {
                var noExtraFeatures = Resources.ResourceService.GetString("LIC_NoExtraFeatures");
                foreach (var sublicense in license.SubLicenses)
                {
                    var sublicenseDesc = GetProductDescription(sublicense.Product);
                    if (!string.IsNullOrEmpty(sublicenseDesc))
                    {
                        var currentFeaturesString = GetFeaturesDescription(sublicense.Product,
                                                                           shownToUser,
                                                                           sublicense.Features);

                        string currentFeaturesForLicense;

                        // When the product is already present, it keeps its text if the new part
                        // is the LIC_NoExtraFeatures text. An existing LIC_NoExtraFeatures text is
                        // replaced by real features. Otherwise the two are joined with ", ", so
                        // "GPS" plus "BlackBerry" becomes "GPS, BlackBerry".
                        if (features.TryGetValue(sublicenseDesc, out currentFeaturesForLicense))
                        {
                            if (currentFeaturesString != noExtraFeatures)
                            {
                                if (currentFeaturesForLicense.Contains(noExtraFeatures))
                                {
                                    features[sublicenseDesc] = currentFeaturesString;
                                }
                                else
                                {
                                    features[sublicenseDesc] = string.Format("{0}, {1}", currentFeaturesForLicense, currentFeaturesString);
                                }
                            }
                        }
                        else
                        {
                            features.Add(sublicenseDesc, currentFeaturesString);
                        }
                    }
                }
            }

            foreach (var featureDescription in features)
            {
                // Each product gets one formatted line followed by a blank line; the final Trim
                // removes the trailing blank line.
                sb.AppendLine(Resources.ResourceService.GetString("LIC_ProductLicenseIncludes_F2",
                                                                  featureDescription.Key,
                                                                  featureDescription.Value));
                sb.AppendLine();
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Merges the same way as the method above, with two differences. Only sub-licenses whose
        /// Id equals the license's Id are folded in, and each product yields its own trimmed entry
        /// instead of one combined text. Returns an empty list when the main product has no
        /// description.
        /// </summary>
        internal static List<string> GetLicenseDescription(LicenseInfo license, bool shownToUser = true)
        {
            var descriptions = new List<string>();
            var features = new Dictionary<string, string>();
            var description = GetProductDescription(license.Product);
            if (description == null)
                return descriptions;

            features.Add(description,
                         GetFeaturesDescription(license.Product,
                                                shownToUser,
                                                license.Features));

            var subLicensesForId = license.SubLicenses.Where(sl => sl.Id == license.Id);
            if(subLicensesForId.Any())
            {
                var noExtraFeatures = Resources.ResourceService.GetString("LIC_NoExtraFeatures");
                foreach (var sublicense in subLicensesForId)
                {
                    var sublicenseDesc = GetProductDescription(sublicense.Product);
                    if (string.IsNullOrEmpty(sublicenseDesc))
                        continue;

                    var currentFeaturesString = GetFeaturesDescription(sublicense.Product,
                                                                       shownToUser,
                                                                       sublicense.Features);
                    string currentFeaturesForLicense;
                    if (features.TryGetValue(sublicenseDesc, out currentFeaturesForLicense))
                    {
                        if (currentFeaturesString != noExtraFeatures)
                        {
                            if (currentFeaturesForLicense.Contains(noExtraFeatures))
                            {
                                features[sublicenseDesc] = currentFeaturesString;
                            }
                            else
                            {
                                features[sublicenseDesc] = string.Format("{0}, {1}", currentFeaturesForLicense, currentFeaturesString);
                            }
                        }
                    }
                    else
                    {
                        features.Add(sublicenseDesc, currentFeaturesString);
                    }
                }
            }

            foreach (var featureDescription in features)
            {
                descriptions.Add(Resources.ResourceService.GetString("LIC_ProductLicenseIncludes_F2",
                                                                     featureDescription.Key,
                                                                     featureDescription.Value).Trim());
            }

            return descriptions;
        }
    }
}
