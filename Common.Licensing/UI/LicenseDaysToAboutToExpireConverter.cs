/*
 * Returns true when the integer day count is below the number given as the binding parameter. For
 * example, 5 with "30" gives true and 30 gives false. ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace Common.Licensing.UI
{
    class LicenseDaysToAboutToExpireConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value < System.Convert.ToInt32(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
