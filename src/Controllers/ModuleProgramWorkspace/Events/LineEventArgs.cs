namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    using System.ComponentModel;

    /// <summary>
    /// Defines LineEventArgs which is used for navigating to a particular line.
    /// </summary>
    public class LineEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The line
        /// </summary>
        private readonly int _line;

        /// <summary>
        /// Gets the line
        /// </summary>
        public int Line
        {
            get
            {
                return _line;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LineEventArgs"/> class.
        /// </summary>
        /// <param name="line">Line that has changed</param>
        public LineEventArgs(int line)
        {
            // The line number is fixed at construction. Handlers can only cancel through
            // CancelEventArgs.Cancel; they cannot redirect to another line.
            _line = line;
        }
    }
}
