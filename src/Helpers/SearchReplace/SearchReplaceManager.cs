/*
 * Front end for wildcard search and replace that handles null and empty inputs itself and hands
 * the actual matching to a SearchReplaceDefault strategy created in the constructor. The wildcard
 * properties pass straight through to that strategy.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.SearchReplace
{
    using System;

    public class SearchReplaceManager
    {
        private readonly SearchReplace _stragegy;
        
        public string SeveralWildcard
        {
            get { return _stragegy.SeveralWildcard; }
            set { _stragegy.SeveralWildcard = value; }
        }

        public string OneWildcard
        {
            get { return _stragegy.OneWildcard; }
            set { _stragegy.OneWildcard = value; }
        }

        public SearchReplaceManager()
        {
            _stragegy = new SearchReplaceDefault();
        }

        /// <summary>
        /// Null on either side gives false. An empty pattern matches only an empty expression, and
        /// an empty expression never matches a non-empty pattern. The pattern is trimmed before the
        /// search; the expression is not.
        /// </summary>
        public bool Contains(string expression, string pattern)
        {
            if ((expression == null) || (pattern == null))
            {
                return false;
            }

            if (string.IsNullOrEmpty(pattern))
            {
                return string.IsNullOrEmpty(expression);
            }

            if (string.IsNullOrEmpty(expression))
            {
                return string.IsNullOrEmpty(pattern);
            }

            pattern = pattern.Trim();

            return _stragegy.Search(expression, pattern);
        }

        /// <summary>
        /// Returns expression unchanged when any argument is null or empty, or when pattern and
        /// replaceBy are equal under case-sensitive comparison. This means an empty replaceBy
        /// cannot be used to delete matches.
        /// </summary>
        public string Replace(string expression, string pattern, string replaceBy)
        {
            if (string.IsNullOrEmpty(expression) || string.IsNullOrEmpty(pattern) || string.IsNullOrEmpty(replaceBy))
            {
                return expression;
            }
            
            if (pattern.Equals(replaceBy))
            {
                return expression;
            }

            pattern = pattern.Trim();

            return _stragegy.Replace(expression, pattern, replaceBy);
        }
    }
}
