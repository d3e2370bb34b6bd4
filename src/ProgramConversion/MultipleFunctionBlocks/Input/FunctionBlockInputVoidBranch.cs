/*
 * Input branch built with no ladder entities, from its index in the parent alone.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    public class FunctionBlockInputVoidBranch : FunctionBlockInputBranch, IFunctionBlockInputVoidBranch
    {
        public FunctionBlockInputVoidBranch(int indexInParent)
            : base(indexInParent)
        {
        }
    }
}
