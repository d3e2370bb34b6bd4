/*
 * Implements wildcard search and replace by turning a pattern into a case-insensitive,
 * culture-invariant regular expression that must match whole words only. The wildcard fields hold
 * regex-escaped text so they can be found inside a pattern escaped the same way. Search caches the
 * regexes it builds, keyed by converted pattern, while Replace builds a new regex on each call.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.SearchReplace
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    internal class SearchReplaceDefault : SearchReplace
    {
        /// <summary>
        /// Stored escaped so they match the output of Regex.Escape on a pattern; the getters
        /// unescape them again.
        /// </summary>
        private string _several;
        private string _one;
        private Dictionary<string, Regex> _executedSearch;
        
        public sealed override string SeveralWildcard
        {
            get
            {
                return Regex.Unescape(_several);
            }

            set
            {
                // Null or empty values are ignored, so a wildcard can never be cleared.
                if (!string.IsNullOrEmpty(value))
                {
                    _several = Regex.Escape(value);
                }
            }
        }

        public sealed override string OneWildcard
        {
            get
            {
                return Regex.Unescape(_one);
            }

            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _one = Regex.Escape(value);
                }
            }
        }

        public SearchReplaceDefault()
        {
            SeveralWildcard = "*";
            OneWildcard = "?";
            _executedSearch = new Dictionary<string, Regex>();
        }

        public override bool Search(string expression, string pattern)
        {
            pattern = Regex.Escape(pattern);
            // The escaped several-wildcard becomes \S* (any run of non-space characters), the
            // one-wildcard becomes \S, and an escaped space becomes \s. Example with the defaults:
            // 'M*' becomes 'M\S*', which matches 'Motor' in 'LD Motor'.
            pattern = pattern.Replace(_several, "\\S*").Replace(_one, "\\S").Replace("\\ ", "\\s");

            Regex regex;

            // The cache is keyed by the converted pattern and is never cleared, so it grows with
            // each distinct pattern searched.
            if (_executedSearch.ContainsKey(pattern))
            {
                regex = _executedSearch[pattern];
            }
            else
            {
                // The lookarounds forbid a word character directly before or after the match, so
                // 'Mot?r' does not match inside 'XMotor'.
                regex = new Regex(@"(?<!\w)(?<tag>" + pattern + @")(?!\w)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                _executedSearch.Add(pattern, regex);
            }
            
            MatchCollection matches = regex.Matches(expression);

            return matches.Count > 0;
        }

        public override string Replace(string expression, string pattern, string replaceBy)
        {
            pattern = Regex.Escape(pattern);
            pattern = pattern.Replace(_several, "\\S*").Replace(_one, "\\S").Replace("\\ ", "\\s");

            Regex regex = new Regex(@"(?<!\w)(?<tag>" + pattern + @")(?!\w)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            // replaceBy is a .NET replacement string, so sequences such as '$1' or '${tag}' in it
            // are substituted rather than copied literally.
            return regex.Replace(expression, replaceBy);
        }
    }
}
