using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers.CsvGrammar
{
    /// <summary>
    /// One record (row) of a CSV file: its fields and the line it starts on.
    /// </summary>
    public class CsvRecord
    {
        private readonly List<CsvField> _fields = new List<CsvField>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvRecord"/> class.
        /// </summary>
        /// <param name="position">The line (1-based) the record starts on.</param>
        public CsvRecord(int position)
        {
            Position = position;
        }

        /// <summary>
        /// Gets the fields of the record, in file order.
        /// </summary>
        public List<CsvField> Fields
        {
            get { return _fields; }
        }

        /// <summary>
        /// Gets the line (1-based) the record starts on.
        /// </summary>
        public int Position { get; private set; }
    }
}
