/*
 * Stores a regex pattern with a lazily built, cached Regex and an ordered list of format names
 * added one at a time.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    public class RegularExpressionSyntax
    {
        private string _syntax;
        private Regex _regex;
        private readonly Collection<string> _formatNameList = new Collection<string>();

        public string GetSyntax()
        {
            return _syntax;
        }

        public Regex GetSyntaxRegex()
        {
            // Called before SetSyntax, this passes a null pattern to the Regex constructor, which
            // throws ArgumentNullException.
            return _regex ?? (_regex = new Regex(_syntax, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
        }

        public void SetSyntax(string syntax)
        {
            _syntax = syntax;
            // Dropping the cache makes the next GetSyntaxRegex call build the Regex from the new
            // pattern.
            _regex = null;
        }

        public void FormatNameListAdd(string name)
        {
            _formatNameList.Add(name);
        }

        public Collection<string> GetFormatNameList()
        {
            return _formatNameList;
        }
    }
}
