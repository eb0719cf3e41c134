/*
 * Turns a question into its help text, a resource named Questions_HelpTexts_ plus the question's
 * Key, with each line trimmed and empty lines dropped; anything other than a question gives null.
 */
using System;
using System.Linq;
using Zalvetor.PhoneFilter.Data.Definition;
using System.Windows.Data;
using System.Windows;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class QuestionHelpTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var question = value as IQuestion;
            if (question == null)
                return null;

            string key = "Questions_HelpTexts_" + question.Key;

            // TryFindResource gives null for a missing key, but the cast throws if the resource
            // isn't a string.
            var found = (string)Application.Current.TryFindResource(key);

            const string newLine = "\n";
            string result = "";

            if (!string.IsNullOrEmpty(found))
            {
                // For example, "  a \n\n b " splits into "  a " and " b ", and the result is
                // "a\nb"; a missing resource gives an empty string rather than null.
                var lines = found.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                result = string.Join(newLine, lines.Select(s => s.Trim())).Trim();
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
