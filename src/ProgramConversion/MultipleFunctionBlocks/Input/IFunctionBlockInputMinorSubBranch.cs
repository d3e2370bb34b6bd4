namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    /// <summary>
    /// Secondary sub-branch of a function block input branch, connected at a column of the main one.
    /// </summary>
    public interface IFunctionBlockInputMinorSubBranch : IFunctionBlockMinorSubBranch, IFunctionBlockInputSubBranch
    {
    }
}
