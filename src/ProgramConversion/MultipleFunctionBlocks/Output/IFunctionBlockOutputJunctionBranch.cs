namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    /// <summary>
    /// Output branch of a function block that feeds the input of another function block.
    /// </summary>
    public interface IFunctionBlockOutputJunctionBranch : IFunctionBlockOutputBranch
    {
    }
}
