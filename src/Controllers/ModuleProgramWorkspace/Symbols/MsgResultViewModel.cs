namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// One line of the report shown after a symbol table import: its kind, text and place in the file.
    /// </summary>
    public class MsgResultViewModel
    {
        /// <summary>
        /// Creates a report line.
        /// </summary>
        public MsgResultViewModel(MsgResultType type, string message, int line, int column)
        {
            Type = type;
            Message = message;
            Line = line;
            Column = column;
        }

        /// <summary>Gets the kind of the message.</summary>
        public MsgResultType Type { get; private set; }

        /// <summary>Gets the message text.</summary>
        public string Message { get; private set; }

        /// <summary>Gets the line of the file the message is about.</summary>
        public int Line { get; private set; }

        /// <summary>Gets the column of the file the message is about.</summary>
        public int Column { get; private set; }
    }
}
