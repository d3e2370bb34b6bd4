/*
 * Output branch built from a list of ladder entities; the base FunctionBlockOutputBranch
 * constructor splits the forwarded entities into major and minor sub-branches.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    using System.Collections.Generic;
    using ProgramConversion.MultipleFunctionBlocks.Decompositions;
    using Entities.Program.Pou.IlLadder;

    public class FunctionBlockOutputJunctionBranch : FunctionBlockOutputBranch, IFunctionBlockOutputJunctionBranch
    {
        public FunctionBlockOutputJunctionBranch(int indexInParent, IList<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects)
            : base(indexInParent, ladderEntities, multiFbInternalObjects)
        {
        }
    }
}
