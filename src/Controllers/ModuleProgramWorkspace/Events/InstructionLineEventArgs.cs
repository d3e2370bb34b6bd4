namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    using System.ComponentModel;

    /// <summary>
    /// Defines InstructionLineEventArgs which is used after we clicked ok button in line dialog.
    /// </summary>
    public class InstructionLineEventArgs : CancelEventArgs
    {
        /// <summary>
        /// OldText of instruction line
        /// </summary>
        private readonly string _oldText;

        /// <summary>
        /// NewText of instruction line
        /// </summary>
        private readonly string _newText;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstructionLineEventArgs"/> class.
        /// </summary>
        /// <param name="oldText">OldText of instruction line</param>
        /// <param name="newText">NewText of instruction line</param>
        public InstructionLineEventArgs(string oldText, string newText)
        {
            // Both texts are fixed at construction. Handlers can only cancel; they cannot change
            // the new text.
            _oldText = oldText;
            _newText = newText;
        }
        
        /// <summary>
        /// Gets oldText of instruction line
        /// </summary>
        public string OldText
        {
            get
            {
                return _oldText;
            }
        }

        /// <summary>
        /// Gets newText of instruction line
        /// </summary>
        public string NewText
        {
            get
            {
                return _newText;
            }
        }
    }
}
