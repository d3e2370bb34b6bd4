namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files
{
    /// <summary>
    /// One finding of a file reader or writer: what happened, its text and where in the file.
    /// </summary>
    public class FileResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileResult"/> class.
        /// </summary>
        /// <param name="type">The kind of finding.</param>
        /// <param name="message">The text shown to the user.</param>
        /// <param name="line">The line (1-based, 0 when the whole file is meant).</param>
        /// <param name="column">The column (1-based, 0 when the whole line is meant).</param>
        public FileResult(FileResultType type, string message, int line = 0, int column = 0)
        {
            Type = type;
            Message = message;
            Line = line;
            Column = column;
        }

        /// <summary>
        /// Gets the kind of finding.
        /// </summary>
        public FileResultType Type { get; private set; }

        /// <summary>
        /// Gets the text shown to the user.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the line of the finding (1-based, 0 for the whole file).
        /// </summary>
        public int Line { get; private set; }

        /// <summary>
        /// Gets the column of the finding (1-based, 0 for the whole line).
        /// </summary>
        public int Column { get; private set; }
    }
}
