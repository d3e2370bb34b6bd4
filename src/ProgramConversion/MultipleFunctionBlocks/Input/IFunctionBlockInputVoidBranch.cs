namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    /// <summary>
    /// Input branch of a function block that holds no element.
    /// </summary>
    public interface IFunctionBlockInputVoidBranch : IFunctionBlockInputBranch
    {
    }
}
