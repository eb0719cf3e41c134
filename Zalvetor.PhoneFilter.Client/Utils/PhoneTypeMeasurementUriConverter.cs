/*
 * Turns a PhoneType value into a pack URI for a JPEG under Views/Measurements named after the enum
 * value; the conversion is one-way.
 */
using System;
using System.Windows.Data;
using Zalvetor.PhoneFilter.Data;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class PhoneTypeMeasurementUriConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PhoneType type = (PhoneType)value;
            // PhoneType.None is not special-cased here and produces a URI ending in None.jpg.
            return new Uri(string.Format("pack://application:,,,/Views/Measurements/{0}.jpg", type));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
