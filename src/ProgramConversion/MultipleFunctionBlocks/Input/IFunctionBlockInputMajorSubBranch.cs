namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    /// <summary>
    /// Main sub-branch of a function block input branch, the one that may make an elbow.
    /// </summary>
    public interface IFunctionBlockInputMajorSubBranch : IFunctionBlockMajorSubBranch, IFunctionBlockInputSubBranch
    {
    }
}
