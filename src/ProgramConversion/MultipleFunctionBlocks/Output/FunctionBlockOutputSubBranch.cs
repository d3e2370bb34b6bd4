namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

	/// <summary>
	/// The function block output sub branch.
	/// </summary>
	public abstract class FunctionBlockOutputSubBranch
	{
	}
}
