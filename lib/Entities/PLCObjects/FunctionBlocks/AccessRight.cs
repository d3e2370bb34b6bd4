namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Access a program has to a function block element; ordered so that a greater value grants more.
    /// </summary>
    public enum AccessRight
    {
        /// <summary>No access (element unknown).</summary>
        None = 0,

        /// <summary>Access not defined; same as <see cref="None"/>.</summary>
        Undefined = 0,

        /// <summary>Read only.</summary>
        Read = 1,

        /// <summary>Read only; same as <see cref="Read"/>.</summary>
        READ = 1,

        /// <summary>Read only; same as <see cref="Read"/>.</summary>
        ReadOnly = 1,

        /// <summary>Write only.</summary>
        Write = 2,

        /// <summary>Read and write.</summary>
        ReadWrite = 3
    }
}
