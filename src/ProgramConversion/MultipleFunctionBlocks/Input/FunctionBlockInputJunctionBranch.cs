/*
 * Input branch built from a list of ladder entities; the constructor passes the branch index, the
 * entities and the shared internal objects unchanged to FunctionBlockInputBranch.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    using System.Collections.Generic;
    using Entities.Program.Pou.IlLadder;
    using ProgramConversion.MultipleFunctionBlocks.Decompositions;

    public class FunctionBlockInputJunctionBranch : FunctionBlockInputBranch, IFunctionBlockInputJunctionBranch
    {
        public FunctionBlockInputJunctionBranch(int indexInParent, IList<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects)
            : base(indexInParent, ladderEntities, multiFbInternalObjects)
        {
        }
    }
}
