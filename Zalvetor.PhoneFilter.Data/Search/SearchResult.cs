using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.Search
{
    /// <summary>
    /// A string value that matched a search, with the question it answers.
    /// </summary>
    public class SearchResult
    {
        public SearchResult(StringQuestion question, string value)
        {
            Question = question;
            Value = value;
        }

        public StringQuestion Question { get; private set; }

        public string Value { get; private set; }
    }
}
