using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.PhoneFilter.Data.Search;

namespace Zalvetor.PhoneFilter.Data.Values
{
    /// <summary>
    /// Map from string quwstion to value
    /// </summary>
    public class StringValuesCollection : IEnumerable<KeyValuePair<StringQuestion, string>>
            {
        /// <summary>
        /// One value per question; a second Set for an equal question replaces the first rather
        /// than adding a pair.
        /// </summary>
        private readonly Dictionary<StringQuestion, string> _values = new Dictionary<StringQuestion, string>();

        /// <summary>
        /// Set a value for the question
        /// </summary>
        /// <param name="question">The question to set for</param>
        /// <param name="value">The new value</param>
        public void Set(StringQuestion question, string value)
        {
            _values[question] = value;
        }

        /// <summary>
        /// Get a value for the specified question, or null if not set
        /// </summary>
        /// <param name="question">The question to get for</param>
        public string Get(StringQuestion question)
        {
            string result;
            // Null means either never set or set to null; callers cannot tell the two apart.
            return _values.TryGetValue(question, out result) ? result : null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Enumerate all set pairs
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<StringQuestion, string>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        public IEnumerable<string> Values
        {
            get { return _values.Values; }
        }

        public bool? IsMatch(StringQuestion question, string value)
        {
            var storedValue = Get(question);

            // Null when no answer is stored, otherwise a case-sensitive comparison, so a stored
            // "Abc" against "abc" gives false.
            return storedValue == null ? (bool?)null : storedValue == value;
        }

        /// <summary>
        /// Search all set values, that have some match to the search string
        /// </summary>
        /// <param name="search">A string to search for</param>
        public IEnumerable<SearchResult> Search(string search)
        {
            // An empty search would match every value, so it yields nothing instead. Being an
            // iterator, this check runs only when enumeration starts.
            if (String.IsNullOrEmpty(search))
                yield break;
            
            // Null or empty values are skipped before ToLower so it never sees null; lowering both
            // sides makes "ABC" match a search of "bc".
            foreach (var match in this.Where(v => !String.IsNullOrEmpty(v.Value)).Where(v => v.Value.ToLower().Contains(search.ToLower())))
            {
                yield return new SearchResult(match.Key, match.Value);
            }
        }
    }
}
