using System.Collections.Generic;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.Matching
{
    /// <summary>
    /// Interface for objects that match a question definition against a phone object
    /// </summary>
    public interface IQuestionMatcher
    {
        /// <summary>
        /// The matched question definition
        /// </summary>
        IQuestion Question { get; }

        /// <summary>
        /// Test if and how a phone object matches this matcher
        /// </summary>
        /// <param name="phone">The phone object to test</param>
        /// <returns>False if not matching, true if an exact match, null if any match but an exact match</returns>
        bool? IsMatch(Phone phone);

        /// <summary>
        /// Currently selected values, in a textual representation
        /// </summary>
        IEnumerable<string> SelectedValues { get; }
    }
}
