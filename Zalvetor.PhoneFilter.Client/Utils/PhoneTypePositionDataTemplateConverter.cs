/*
 * Maps a PhoneType to an application-level DataTemplate resource named after the enum value
 * followed by PositionDataTemplate, or to null for PhoneType.None; the conversion is one-way.
 */
using System;
using Zalvetor.PhoneFilter.Data;
using System.Windows.Data;
using System.Windows;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class PhoneTypePositionDataTemplateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PhoneType type = (PhoneType)value;
            if (type == PhoneType.None)
                return null;
            // FindResource throws when the key is missing, while the as cast gives null when the
            // resource isn't a DataTemplate.
            return Application.Current.FindResource(type + "PositionDataTemplate") as DataTemplate;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
