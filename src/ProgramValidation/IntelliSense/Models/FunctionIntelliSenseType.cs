using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IntelliSense.Models
{
    /// <summary>
    /// Lisf of function types used for IntelliSense.
    /// </summary>
    [Flags]
    public enum FunctionIntelliSenseType
    {
        /// <summary>
        /// Function type no specific.
        /// </summary>
        FunctionTypeNonSpecific         = 0b00000000,

        /// <summary>
        /// Function type numerical processing.
        /// </summary>
        FunctionTypeNumericalProcessing = 0b00000001,

        /// <summary>
        /// Function type floating point.
        /// </summary>
        FunctionTypeFloatingPoint       = 0b00000010,

        /// <summary>
        /// Function type ascii.
        /// </summary>
        FunctionTypeAscii               = 0b00000100,

        /// <summary>
        /// Function type table.
        /// </summary>
        FunctionTypeTable               = 0b00001000,

        /// <summary>
        /// Function type distributed IO object management.
        /// </summary>
        FunctionTypeIoObject            = 0b00010000,

        /// <summary>
        /// Function type PID.
        /// </summary>
        FunctionTypePid                 = 0b00100000,

        /// <summary>
        /// Function type communication.
        /// </summary>
        FunctionTypeCommunication       = 0b01000000,

        /// <summary>
        /// Function type user function.
        /// </summary>
        FunctionTypeUserFunction        = 0b10000000,
    }
}
