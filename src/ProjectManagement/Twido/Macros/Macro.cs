using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros
{
    /// <summary>
    /// Describes a macro defined for twido MUS.
    /// </summary>
    public class Macro
    {
        /// <summary>
        /// Get or set the macro file number
        /// </summary>
        public uint Number { get; set; }

        /// <summary>
        /// Get or set the macro associated network type
        /// </summary>
        public MacroNetworkTypeEnum NetworkType { get; set; }

        /// <summary>
        /// Get or set the macro network address used when the macro association network type is as modbus client.
        /// Default read at startup only by the controller
        /// </summary>
        public ushort NetworkAddress { get; set; }

        /// <summary>
        /// Get the list of functions defined for this macro file.
        /// </summary>
        public IList<MacroFunction> FunctionList { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Macro()
        {
            // The list is created here and the setter is private, so FunctionList is never null
            // and callers add or remove functions on this instance rather than replacing it. A new
            // macro starts with no functions.
            FunctionList = new List<MacroFunction>();
        }
    }
}
