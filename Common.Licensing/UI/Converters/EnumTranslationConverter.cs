/*
 * A one-way WPF binding converter that shows an enum value as its localized text from
 * ResourceService. Null and non-enum values convert to null, and ConvertBack throws
 * NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Common.Resources;

namespace Common.Licensing.UI.Converters
{
    class EnumTranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (!value.GetType().IsEnum)
            {
                return null;
            }
            var enumValue = value as Enum;
            return ResourceService.GetString(enumValue, true, null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
