using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Object access type.
    /// </summary>
    [Flags]
    public enum ObjectAccessType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Internal read flag.
        /// </summary>
        InternalRead = 1,

        /// <summary>
        /// External read flag.
        /// </summary>
        ExternalRead = 2,

        /// <summary>
        /// Internal write flag.
        /// </summary>
        InternalWrite = 4,

        /// <summary>
        /// External write flag.
        /// </summary>
        ExternalWrite = 8,

        /// <summary>
        /// Internal read and internal write flag.
        /// </summary>
        InternalReadWrite = (InternalRead | InternalWrite),

        /// <summary>
        /// External read and external write flag.
        /// </summary>
        ExternalReadWrite = (ExternalRead | ExternalWrite),

        /// <summary>
        /// Read flag.
        /// </summary>
        Read = (InternalRead | ExternalRead),

        /// <summary>
        /// Write flag.
        /// </summary>
        Write = (InternalWrite | ExternalWrite),

        /// <summary>
        /// Read write flag
        /// </summary>
        ReadWrite = (Read | Write),
    }
}
