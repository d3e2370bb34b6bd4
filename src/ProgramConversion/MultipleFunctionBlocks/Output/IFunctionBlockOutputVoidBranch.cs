namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    /// <summary>
    /// Output branch of a function block that holds no element.
    /// </summary>
    public interface IFunctionBlockOutputVoidBranch : IFunctionBlockOutputBranch
    {
    }
}
