namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    using System.Collections.Generic;

    /// <summary>
    /// Input side branch that gathers the junctions feeding one function block input.
    /// </summary>
    public interface IFunctionBlockInputBranch : IFunctionBlockBranch
    {
        /// <summary>
        /// The main entity which has the branch
        /// For a simple junction case, it is the main input
        /// For hybrid, it is the main node
        /// </summary>
        IList<FunctionBlockJunction> Inputs { get; }

        /// <summary>
        /// The major sub branch followed by the minor sub branches.
        /// </summary>
        IEnumerable<IFunctionBlockInputSubBranch> AllSubBranches { get; }

        /// <summary>
        /// Only this sub branch can carry an elbow.
        /// </summary>
        IFunctionBlockInputMajorSubBranch MajorSubBranch { get; }

        /// <summary>
        /// Can be empty when the input has a single path.
        /// </summary>
        IList<IFunctionBlockInputMinorSubBranch> MinorSubBranches { get; }
    }
}
