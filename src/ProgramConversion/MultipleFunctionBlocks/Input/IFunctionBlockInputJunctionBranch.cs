namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    /// <summary>
    /// Input branch of a function block that joins the output of another function block.
    /// </summary>
    public interface IFunctionBlockInputJunctionBranch : IFunctionBlockInputBranch
    {
    }
}
