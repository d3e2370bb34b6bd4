/*
 * Holds one symbol entry, pairing an integer index with a symbol name and its comment text.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public class SymbolObject
    {
        public SymbolObject()
        {
            // Both strings start empty rather than null, so a new entry has text before either is
            // set.
            Symbol = string.Empty;
            Comment = string.Empty;
        }

        public int Index
        {
            get;
            set;
        }

        public string Symbol
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }
    }
}
