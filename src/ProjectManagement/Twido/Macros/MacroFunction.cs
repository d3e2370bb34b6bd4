namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros
{
    /// <summary>
    /// Describes a function defined in a Macro.
    /// </summary>
    public class MacroFunction
    {
        /// <summary>
        /// Create the function object
        /// </summary>
        public MacroFunction()
        {
            // Every new function starts as NotAMacro until a caller sets the real kind, so an
            // uninitialized function never passes for a macro. Address starts at zero by default.
            MacroFunctionType = MacroFunctionTypeEnum.NotAMacro;
        }

        /// <summary>
        /// Get or set the function address.
        /// </summary>
        public uint Address { get; set; }

        /// <summary>
        /// Get or set the macro function type.
        /// </summary>
        public MacroFunctionTypeEnum MacroFunctionType { get; set; }
    }
}
