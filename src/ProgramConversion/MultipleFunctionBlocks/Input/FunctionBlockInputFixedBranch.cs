/*
 * Input branch built from a list of ladder entities; the constructor only forwards the branch
 * index, the entities and the shared internal objects to FunctionBlockInputBranch.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    using System.Collections.Generic;
    using ProgramConversion.MultipleFunctionBlocks.Decompositions;
    using Entities.Program.Pou.IlLadder;

    public class FunctionBlockInputFixedBranch : FunctionBlockInputBranch, IFunctionBlockInputFixedBranch
    {
        public FunctionBlockInputFixedBranch(int indexInParent, IList<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects)
            : base(indexInParent, ladderEntities, multiFbInternalObjects)
        {
        }
    }
}
