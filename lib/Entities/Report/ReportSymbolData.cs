namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of the symbol table: an object's address, symbol, comment and whether the program uses it.
    /// </summary>
    public class ReportSymbolData : TableListData
    {
        /// <summary>
        /// Creates the row.
        /// </summary>
        public ReportSymbolData(bool used, string address, string symbol, string comment)
        {
            Used = used ? "X" : string.Empty;
            Address = address;
            Symbol = symbol;
            Comment = comment;
        }

        /// <summary>Gets "X" when the program uses the object.</summary>
        public string Used { get; private set; }

        /// <summary>Gets the object's address.</summary>
        public string Address { get; private set; }

        /// <summary>Gets the object's symbol.</summary>
        public string Symbol { get; private set; }

        /// <summary>Gets the object's comment.</summary>
        public string Comment { get; private set; }

        /// <summary>
        /// Rows are equal when they show the same object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ReportSymbolData;
            return other != null && other.Address == Address && other.Symbol == Symbol;
        }

        /// <summary>
        /// Hash of the address and symbol.
        /// </summary>
        public override int GetHashCode()
        {
            return (Address ?? string.Empty).GetHashCode() ^ (Symbol ?? string.Empty).GetHashCode();
        }
    }
}
