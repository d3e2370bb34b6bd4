namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    /// <summary>
    /// Input branch of a function block whose elements stay fixed in place.
    /// </summary>
    public interface IFunctionBlockInputFixedBranch : IFunctionBlockInputBranch
    {
    }
}
