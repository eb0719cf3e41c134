/*
 * Helpers that treat product feature enums as integer flag sets. They convert to and from int,
 * test for zero, merge two values of one type, and map each LicenseProduct to its feature enum
 * type.
 */
using System;
using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Common.Licensing.License.Features
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value is converted to its underlying type and unboxed as int, so this works only for
        /// int-backed enums; other underlying types fail the cast.
        /// </summary>
        public static bool IsEmpty(this Enum enumValue)
        {
            return (int)Convert.ChangeType(enumValue, enumValue.GetTypeCode()) == 0;
        }

        /// <summary>
        /// Throws when the two enums are of different types. Otherwise it parses the combined "a,
        /// b" flag names and returns the result; sourceValue itself is not changed.
        /// </summary>
        public static Enum Merge(this Enum sourceValue, Enum targetValue)
        {
            var sourceType = sourceValue.GetType();
            var targetType = targetValue.GetType();
            if (sourceType != targetType)
            {
                throw new ArgumentException("not the same type");
            }
            // Enum.Parse of "A, B" ORs the named values together, so merging values 1 and 4 gives
            // 5.
            return (Enum)Enum.Parse(sourceType, string.Format("{0}, {1}", sourceValue, targetValue));
        }

        public static Type GetProductEnumType(LicenseProduct product)
        {
            switch (product)
            {
                case LicenseProduct.BasicLanguagePack1:
                    return typeof(BasicLanguagePack1);
                case LicenseProduct.BasicLanguagePack2:
                    return typeof(BasicLanguagePack2);
                case LicenseProduct.PrimumLanguagePack:
                    return typeof(PrimumLanguagePack);
                default:
                    // Any product not listed above maps to PAFeatures.
                    return typeof(PAFeatures);
            }
        }

        public static int GetProductFeaturesValue(Enum features)
        {
            return (int)Convert.ChangeType(features, features.GetTypeCode());
        }

        /// <summary>
        /// Enum.ToObject does not check the value against defined members, so bits without a name
        /// are kept as they are.
        /// </summary>
        public static Enum GetProductFeaturesByValue(LicenseProduct product, int value)
        {
            var enumType = GetProductEnumType(product);
            return (Enum)Enum.ToObject(enumType, value);
        }
    }
}
