namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    /// <summary>
    /// Secondary sub-branch of a function block output branch, connected at a column of the main one.
    /// </summary>
    public interface IFunctionBlockOutputMinorSubBranch : IFunctionBlockMinorSubBranch, IFunctionBlockOutputSubBranch
    {
    }
}
