using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers.CsvGrammar
{
    /// <summary>
    /// The content of a CSV file: its records in file order (blank lines hold none).
    /// </summary>
    public class CsvFile
    {
        private readonly List<CsvRecord> _records = new List<CsvRecord>();

        /// <summary>
        /// Gets the records of the file.
        /// </summary>
        public List<CsvRecord> Records
        {
            get { return _records; }
        }
    }
}
