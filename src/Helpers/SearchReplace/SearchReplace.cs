/*
 * Declares the strategy contract for wildcard text search and replace, with two configurable
 * wildcard strings, used by SearchReplaceManager.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.SearchReplace
{
    internal abstract class SearchReplace
    {
        public abstract string SeveralWildcard { get; set; }

        public abstract string OneWildcard { get; set; }

        public abstract bool Search(string expression, string pattern);

        public abstract string Replace(string expression, string pattern, string replaceBy);
    }
}
