namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Level of a code generator message.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>Information.</summary>
        Info,
        /// <summary>Log entry.</summary>
        Log,
        /// <summary>Warning.</summary>
        Warning,
        /// <summary>Error.</summary>
        Error,
        /// <summary>Error that stopped the generation.</summary>
        Abort
    }
}
