using System;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Error reported by the code generator or the controller, with its error code.
    /// </summary>
    [Serializable]
    public class BinaryCodeGeneratorException : Exception
    {
        /// <summary>
        /// Creates the error.
        /// </summary>
        public BinaryCodeGeneratorException(string message, int errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode { get; private set; }
    }
}
