/*
 * Declares the output side of a function block branch: its output junctions, a single major
 * sub-branch and a list of minor ones, on top of the shared branch operations.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    public interface IFunctionBlockOutputBranch : IFunctionBlockBranch
    {
        /// <summary>
        /// All the outputs
        /// </summary>
        IList<FunctionBlockJunction> Outputs { get; }

        IEnumerable<IFunctionBlockOutputSubBranch> AllSubBranches { get; }

        /// <summary>
        /// Major and minor sub-branches use distinct interfaces.
        /// </summary>
        IFunctionBlockOutputMajorSubBranch MajorSubBranch { get; }

        IList<IFunctionBlockOutputMinorSubBranch> MinorSubBranches { get; }
    }
}
