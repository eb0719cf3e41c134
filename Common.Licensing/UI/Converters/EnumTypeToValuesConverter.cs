/*
 * A one-way WPF binding converter that uses the bound enum value only to pick its type, and
 * returns every member of that type as a list. Null or non-enum input gives null, and ConvertBack
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Common.Licensing.UI.Converters
{
    /// <summary>
    /// Used to convert enum to a values list
    /// </summary>
    class EnumTypeToValuesConverter : IValueConverter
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
            // Each name is parsed back to a boxed value in the order Enum.GetNames gives. Names
            // that share a value add that value more than once.
            var names = Enum.GetNames(value.GetType());
            var result = new List<object>();
            foreach (var name in names)
            {
                result.Add(Enum.Parse(value.GetType(), name));
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
