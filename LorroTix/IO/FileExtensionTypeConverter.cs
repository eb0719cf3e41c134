using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace LorroTix.IO
{
    /// <summary>
    /// A type converter, which is also used to convert the type in the config files.
    /// </summary>
    public class FileExtensionTypeConverter : TypeConverter
    {
        /// <summary>Returns whether the type converter can convert an object from the specified type to the type of this converter.</summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type"></see> that represents the type you want to convert from.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(
          ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are accepted as a source. Other types report false.
            return (sourceType == typeof(string));
        }

        /// <summary>Returns whether the type converter can convert an object to the specified type.</summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="T:System.Type"></see> that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(
          ITypeDescriptorContext context, Type destinationType)
        {
            // Only string is offered as a target.
            return (destinationType == typeof(string));
        }

        /// <summary>Converts the given value object to the specified type, using the specified context and culture information.</summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
        /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"></see>. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="T:System.Object"></see> to convert.</param>
        /// <returns>An <see cref="T:System.Object"></see> that represents the converted value.</returns>
        /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed, the source value type is invalid or the destination type is null.</exception>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Any accepted form is normalized, e.g. "*.JPG" becomes "jpg". Bad characters
                // throw InvalidDataException from the constructor rather than
                // NotSupportedException.
                return new FileExtension((string)value);
            }

            // Non-string input, including null, goes to the base class, which throws
            // NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>Converts the given value object to the specified type, using the specified context and culture information.</summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
        /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"></see>. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="T:System.Object"></see> to convert.</param>
        /// <param name="destinationType">The <see cref="T:System.Type"></see> to convert the value parameter to.</param>
        /// <returns>An <see cref="T:System.Object"></see> that represents the converted value.</returns>
        /// <exception cref="T:System.ArgumentNullException">The destinationType parameter is null</exception>
        /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is FileExtension)
            {
                // Writes the bare form, so converting to a string and back gives an equal value.
                // The culture is not used.
                return ((FileExtension)value).Extension;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
