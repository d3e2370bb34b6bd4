namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers.CsvGrammar
{
    /// <summary>
    /// One field of a CSV record: its text (quotes removed) and the column it starts at.
    /// </summary>
    public class CsvField
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CsvField"/> class.
        /// </summary>
        /// <param name="value">The text of the field.</param>
        /// <param name="position">The column (1-based) the field starts at.</param>
        public CsvField(string value, int position)
        {
            Value = value;
            Position = position;
        }

        /// <summary>
        /// Gets the text of the field.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Gets the column (1-based) the field starts at.
        /// </summary>
        public int Position { get; private set; }
    }
}
