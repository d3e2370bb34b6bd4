namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    /// <summary>
    /// Output branch of a function block whose elements stay fixed in place.
    /// </summary>
    public interface IFunctionBlockOutputFixedBranch : IFunctionBlockOutputBranch
    {
    }
}
