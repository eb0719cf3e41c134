using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using LorroTix.Text;

namespace LorroTix.Filters
{
    /// <summary>
    /// Filter whose text is split into words that must all appear in the given order, with any text
    /// allowed between them.
    /// </summary>
    public class SeparatedWordsTextFilter : TextFilter
    {
        protected readonly ObservableCollection<string> _separators;

        public SeparatedWordsTextFilter()
        {
            _separators = new ObservableCollection<string>();
            _separators.Add(" ");
            // Any change to the separators rebuilds the regex at once.
            _separators.CollectionChanged += new NotifyCollectionChangedEventHandler(OnSeparatorsCollectionChanged);
        }

        protected override void HandleFilterText()
        {
            // If no text was passed then no regex is used.
            if (string.IsNullOrEmpty(FilterText))
            {
                _useRegex = false;
                _regex = null;
                return;
            }

            // If no separators are defined this class acts the same as the base class.
            if (_separators.Count == 0)
            {
                // No separators
                base.HandleFilterText();
                return;
            }

            // Use the regex to locate the text with the specified separators.

            _useRegex = true;

            // Break a filter to separate texts with wild cards.
            RegexOptions options = DefaultRegexOpetions;
            if (_ignoreCase)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // Example: filter "red  car" with separator " " gives ["red", "car"] (empty entries
            // dropped), joined to "red*car" and wrapped as "*red*car*", so "a red sports car"
            // matches. A filter made only of separators yields "**", which matches any text.
            string[] filters = FilterText.Split(_separators.ToArray(), StringSplitOptions.RemoveEmptyEntries);

            string wildCardedFilter = string.Join("*", filters);
            _regex = new WildcardsText(string.Format("*{0}*", wildCardedFilter), options, false);
        }

        private void OnSeparatorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HandleFilterText();
        }
    }
}
