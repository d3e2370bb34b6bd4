/*
 * Declares input branch contracts that can derive a LadderEntity from a Connections value and
 * accept added connections. The main and merge variants each add one read-only node view model.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    /// <summary>
    /// Hybrid Input branch allows to represent exclusive or
    /// </summary>
    public interface IFunctionBlockInputHybridBranch : IFunctionBlockInputBranch
    {
        /// <summary>
        /// Returns a LadderEntity computed from the given Connections value.
        /// </summary>
        LadderEntity UpdateNodeType(Connections connections);

        void AddConnections(LadderEntity ladderEntity);
    }

    /// <summary>
    /// The main and merge variants differ only in which node view model they expose.
    /// </summary>
    public interface IFunctionBlockInputHybridMainBranch : IFunctionBlockInputHybridBranch
    {
        LadderElementViewModel MainNode { get; }
    }

    public interface IFunctionBlockInputHybridMergeBranch : IFunctionBlockInputHybridBranch
    {
        LadderElementViewModel MergeNode { get; }
    }
}
