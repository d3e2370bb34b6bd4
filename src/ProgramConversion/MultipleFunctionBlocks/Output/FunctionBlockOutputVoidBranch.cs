/*
 * Output branch with no ladder entities. The base constructor gives it no major sub-branch and an
 * empty minor list.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    using Entities.Program.Pou.IlLadder;
    using ProgramConversion.MultipleFunctionBlocks.Decompositions;

    public class FunctionBlockOutputVoidBranch : FunctionBlockOutputBranch, IFunctionBlockOutputVoidBranch
    {
        public FunctionBlockOutputVoidBranch(int indexInParent)
            : base(indexInParent)
        {
        }
    }
}
