using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Writers
{
    /// <summary>
    /// Writes a plain text file: the parts of a line are joined by a space.
    /// </summary>
    public class TxtFileWriter : FileWriter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TxtFileWriter"/> class and opens the file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="encoding">The encoding (code page) the file is written in.</param>
        /// <param name="overwrite">Whether an existing file is replaced.</param>
        public TxtFileWriter(string filePath, Encoding encoding, bool overwrite)
            : base(filePath, encoding, overwrite)
        {
        }

        /// <inheritdoc />
        protected override string FormatLine(string[] fields)
        {
            return string.Join(" ", fields);
        }
    }
}
