/*
 * Maps a PhoneType to a pack URI for a small PNG under Resources/types, or to null for
 * PhoneType.None; the conversion is one-way.
 */
using System;
using Zalvetor.PhoneFilter.Data;
using System.Windows.Data;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class PhoneTypeSmallPicture : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PhoneType type = (PhoneType)value;
            if (type == PhoneType.None)
                return null;
            // The file name is the lowercased enum name, so resource files must be named in lower
            // case.
            return new Uri(string.Format("pack://application:,,,/Resources/types/{0}.png", type.ToString().ToLower()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
