namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    /// <summary>
    /// Main sub-branch of a function block output branch, the one that may make an elbow.
    /// </summary>
    public interface IFunctionBlockOutputMajorSubBranch : IFunctionBlockMajorSubBranch, IFunctionBlockOutputSubBranch
    {
    }
}
