/*
 * Models one input branch of a multi-function-block conversion that ends at a merge point. The
 * constructor picks as merge node the first ladder element whose descriptor appears among the
 * internal connection addresses. It then hands the element list, the redundant list and that node
 * to ProgramConverter.IncrementalLeftSearch, and the elements exposed afterwards omit whatever the
 * redundant list holds. UpdateNodeType swaps the merge node in the major sub-branch for an
 * OrBranchMerge entity in the same cell, and AddConnections appends further entities there.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    using System.Collections.Generic;
    using System.Linq;

    using Controllers.ModuleProgramWorkspace;
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Decompositions;
    using Entities.Program;
    using Entities.Program.Pou.IlLadder;

    public class FunctionBlockInputHybridMergeBranch : FunctionBlockInputBranch, IFunctionBlockInputHybridMergeBranch
    {
        private readonly IList<LadderElementViewModel> _redundantElements;

        public LadderElementViewModel MergeNode { get; private set; }

        public override IEnumerable<LadderElementViewModel> LadderElementsViewModel
        {
            // Except also drops duplicates, and ToList builds a fresh copy on every read, so edits
            // to the result don't reach the branch.
            get { return base.LadderElementsViewModel.Except(_redundantElements).ToList(); }
        }

        public FunctionBlockInputHybridMergeBranch(int indexInParent, 
            IList<LadderEntity> ladderEntities, 
            MultiFbInternalObjects multiFbInternalObjects)
            : base(indexInParent, ladderEntities, multiFbInternalObjects)
        {
            // Must be set before the read of LadderElementsViewModel below, because that getter
            // calls Except on this list.
            _redundantElements = new List<LadderElementViewModel>();
            // Stays null when no non-empty descriptor matches an address listed under any key.
            MergeNode = LadderElementsViewModel.FirstOrDefault(l => 
                !string.IsNullOrEmpty(l.Entity.Descriptor) && 
                multiFbInternalObjects.InternalConnectionAddresses.Values.SelectMany(
                v => v).Contains(l.Entity.Descriptor));
            ProgramConverter.IncrementalLeftSearch(LadderElementsViewModel, 
                _redundantElements, 
                MergeNode, 
                Connections.RightVerticalFeedBelow,
                false,
                false);
        }

        public LadderEntity UpdateNodeType(Connections connections)
        {
            MajorSubBranch.LadderElementsViewModel.Remove(MergeNode);

            var mergeNode = new LadderEntity
            {
                ChosenConnection = MergeNode.Connections | connections,
                ElementType = ProgramElementTypes.OrBranchMerge,
                ElementName = ProgramElementTypes.OrBranchMerge.ToString(),
                Row = MergeNode.Row,
                Column = MergeNode.Column
            };

            var updatedNode = new LadderElementViewModel(mergeNode, (IRungController)null, false);

            // MergeNode still refers to the removed element, so the new node is reachable only
            // through this list and the returned entity.
            MajorSubBranch.LadderElementsViewModel.Add(updatedNode);

            return mergeNode;
        }

        public void AddConnections(LadderEntity ladderEntity)
        {
            MajorSubBranch.LadderElementsViewModel.Add(new LadderElementViewModel(ladderEntity, (IRungController)null, false));            
        }
    }
}
