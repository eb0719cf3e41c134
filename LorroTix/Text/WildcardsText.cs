using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LorroTix.Text
{
    /// <summary>
    /// This class contains a pattern in a text format.
    /// Wildcard characters are:
    /// - * (star) which means zero or more characters
    /// - ? (question sign) which means exact one character
    /// With a strict search the whole text must match the pattern.
    /// </summary>
    public class WildcardsText : Regex
    {
        /// <summary>
        /// A Regex built from a wildcard pattern. Without strictSearch it matches anywhere in the
        /// text.
        /// </summary>
        public WildcardsText(string pattern, bool strictSearch = false) : base(ConvertWildcardToRegex(pattern, strictSearch))
        {
        }

        public WildcardsText(string pattern, RegexOptions options, bool strictSearch = false)
            : base(ConvertWildcardToRegex(pattern, strictSearch), options)
        {
        }

        #region Wildcard methods

        /// <summary>
        /// Converts a wildcard to regular expression.
        /// </summary>
        /// <param name="pattern">The wildcard pattern to convert.</param>
        /// <param name="strictSearch">if set to <c>true</c> the expression is anchored to the start and the end of the text.</param>
        /// <returns>A regular expression equivalent of the given wildcard.</returns>
        public static string ConvertWildcardToRegex(string pattern, bool strictSearch)
        {
            StringBuilder sb = new StringBuilder();

            if (strictSearch)
            {
                sb.Append('^');
            }
            // Escaping first makes regex metacharacters in the pattern literal. Only then are the
            // escaped \* and \? turned back into wildcards. Example: "a.b*" becomes "a\.b\*", then
            // "a\.b.*". Reversing these steps would let "." match any character.
            sb.Append(Escape(pattern));
            sb.Replace(@"\*", ".*");
            sb.Replace(@"\?", ".");
            if (strictSearch)
            {
                sb.Append('$');
            }

            return sb.ToString();
        }
        #endregion
    }
}
