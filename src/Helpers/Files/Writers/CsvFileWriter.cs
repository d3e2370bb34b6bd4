using System.Linq;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Writers
{
    /// <summary>
    /// Writes a CSV file: the fields of a line are joined by <see cref="Separator"/>; a field holding the
    /// separator, a double quote or a line break is written in double quotes, its quotes doubled.
    /// </summary>
    public class CsvFileWriter : FileWriter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFileWriter"/> class and opens the file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="encoding">The encoding (code page) the file is written in.</param>
        /// <param name="overwrite">Whether an existing file is replaced.</param>
        public CsvFileWriter(string filePath, Encoding encoding, bool overwrite)
            : base(filePath, encoding, overwrite)
        {
            Separator = ';';
        }

        /// <summary>
        /// Gets or sets the character between two fields.
        /// </summary>
        public char Separator { get; set; }

        /// <inheritdoc />
        protected override string FormatLine(string[] fields)
        {
            return string.Join(Separator.ToString(), fields.Select(Escape));
        }

        private string Escape(string field)
        {
            if (string.IsNullOrEmpty(field))
            {
                return string.Empty;
            }
            if (field.IndexOf(Separator) < 0 && field.IndexOfAny(new[] { '"', '\r', '\n' }) < 0)
            {
                return field;
            }
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
