using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase
{
    /// <summary>
    /// Interface to be implement on the viewMOdels which can support
    /// binaryinstructions
    /// </summary>
    public interface IMultiOperandBinaryInstructions
    {
        /// <summary>
        /// Gets the IL binary instructions
        /// </summary>
        List<BinaryInstruction> BinaryInstruction { get; }
    }
}
