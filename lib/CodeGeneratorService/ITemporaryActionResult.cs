using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Result of a call whose messages are shown to the user.
    /// </summary>
    public interface ITemporaryActionResult
    {
        /// <summary>
        /// Gets the messages to show to the user.
        /// </summary>
        List<string> UserMessages { get; }
    }
}
