using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.PhoneFilter.Data.Matching
{
    /// <summary>
    /// Filters a phone list by phone type and by one matcher per answered question. The list is
    /// kept, not copied, so phones added to it later are matched too.
    /// </summary>
    public class PhoneMatcher : IEnumerable<IQuestionMatcher>
    {
        private readonly IEnumerable<Phone> _phones;
        private readonly List<IQuestionMatcher> _matchers = new List<IQuestionMatcher>();

        public PhoneMatcher(IEnumerable<Phone> phones)
        {
            _phones = phones;
        }

        /// <summary>
        /// The chosen phone type; None (All) filters no type
        /// </summary>
        public PhoneType PhoneType { get; set; }

        /// <summary>
        /// Drops every question matcher; the phone type stays
        /// </summary>
        public void Reset()
        {
            _matchers.Clear();
        }

        /// <summary>
        /// Adds a matcher, replacing the matcher of the same question
        /// </summary>
        public void Set(IQuestionMatcher matcher)
        {
            _matchers.RemoveAll(m => m.Question.Id == matcher.Question.Id);
            _matchers.Add(matcher);
        }

        /// <summary>
        /// The phones of the chosen type that no matcher rejects
        /// </summary>
        public IEnumerable<Phone> GetMatchingPhones()
        {
            return _phones.Where(p => (PhoneType == PhoneType.None || p.Type == PhoneType) && _matchers.All(m => m.IsMatch(p) != false));
        }

        public IEnumerator<IQuestionMatcher> GetEnumerator()
        {
            return _matchers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
