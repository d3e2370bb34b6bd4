/*
 * Splits the ladder entities on the output side of a function block into sub-branches, one for
 * each element that reaches the rightmost column and connects to its left. The constructor wraps
 * the entities in view models, finds those ending elements ordered by row and walks leftwards from
 * each one through GetSubBranchLadderElementViewModel. The topmost ending element becomes the
 * major sub-branch and the others become minor sub-branches. Entities already claimed by an
 * earlier sub-branch are left out of later ones. Outputs, ladder elements and layout edits are
 * then delegated to these sub-branches.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ProgramConversion.MultipleFunctionBlocks.Decompositions;
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Entities.Program;
    using Entities.Program.Pou.IlLadder;

    public abstract class FunctionBlockOutputBranch : FunctionBlockBranch
    {
        /// <summary>
        /// Lists the major sub-branch first, if there is one, then the minor sub-branches in
        /// creation order. A new list is built on each read.
        /// </summary>
        public IEnumerable<IFunctionBlockOutputSubBranch> AllSubBranches
        {
            get
            {
                var subBranches = new List<IFunctionBlockOutputSubBranch>();
                if (MajorSubBranch != null) subBranches.Add(MajorSubBranch);
                subBranches.AddRange(MinorSubBranches);
                return subBranches;
            }
        }

        public IFunctionBlockOutputMajorSubBranch MajorSubBranch { get; private set; }

        public IList<IFunctionBlockOutputMinorSubBranch> MinorSubBranches { get; private set; }

        /// <summary>
        /// Holds the main output of each sub-branch, in the same order as AllSubBranches, and is
        /// rebuilt on each read.
        /// </summary>
        public IList<FunctionBlockJunction> Outputs
        {
            get
            {
                var outputs = new List<FunctionBlockJunction>();
                if (MajorSubBranch != null) outputs.Add(MajorSubBranch.MainOutput);
                outputs.AddRange(MinorSubBranches.Select(b => b.MainOutput));
                return outputs;
            }
        }

        public override IEnumerable<LadderElementViewModel> LadderElementsViewModel
        {
            get
            {
                var ladderElements = new List<LadderElementViewModel>();
                if (MajorSubBranch != null) ladderElements.AddRange(MajorSubBranch.LadderElementsViewModel);
                ladderElements.AddRange(MinorSubBranches.SelectMany(b => b.LadderElementsViewModel));
                return ladderElements;
            }
        }

        /// <summary>
        /// With an empty entity list the main constructor skips the split, so MajorSubBranch stays
        /// null and MinorSubBranches stays empty.
        /// </summary>
        protected FunctionBlockOutputBranch(int indexInParent)
            : this(indexInParent, new List<LadderEntity>(), new MultiFbInternalObjects())
        {
        }

        protected FunctionBlockOutputBranch(int indexInParent, IList<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects)
            : base(indexInParent, ladderEntities)
        {
            // This is set before the emptiness check, so the list is never null even when the
            // branch has no entities.
            MinorSubBranches = new List<IFunctionBlockOutputMinorSubBranch>();

            if (ladderEntities.Any())
            {
                // This is a deferred Select, so each enumeration creates new view models. That is
                // why the filter inside the loop matches by entity Id and not by view-model
                // reference.
                IEnumerable<LadderElementViewModel> allLadderElements = ladderEntities
                    .Select(l => new LadderElementViewModel(l, null, false));

                // Gives the rightmost column the branch covers. An element at column 3 with width
                // 2 spans columns 3 and 4, so it contributes 4.
                var maxColumn = allLadderElements.Max(ll => ll.Column + ll.ElementType.GetWidth() - 1);
                // The left searches run on these materialised clones, which keeps them on one
                // fixed set of objects, separate from the view models used to build the
                // sub-branches.
                var clonedLadderElements = allLadderElements
                    .Select(clonedLadderElt => clonedLadderElt.CloneStrictly())
                    .ToList();

                // Keeps the elements whose right edge reaches maxColumn and that connect to the
                // left. Ordering by row puts the topmost one at index 0, which makes it the major
                // sub-branch.
                var sortedlistEndingLadderElements = clonedLadderElements
                    .Where(l => l.Column + l.ElementType.GetWidth() - 1 == maxColumn && (l.Connections & Connections.Left) == Connections.Left)
                    .OrderBy(l => l.Row);

                // Collects the Ids taken by earlier sub-branches, so an entity reached from
                // several ending elements belongs only to the first, upper sub-branch.
                var alreadyTreatedLadderEntities = new List<Guid>();
                for (int i = 0; i < sortedlistEndingLadderElements.Count(); i++)
                {
                    IEnumerable<Guid> subBranchLadderEntityIds = GetSubBranchLadderElementViewModel(clonedLadderElements, sortedlistEndingLadderElements.ElementAt(i), alreadyTreatedLadderEntities);
                    IEnumerable<LadderElementViewModel> subBranchLadderEntities = allLadderElements.Where(l => subBranchLadderEntityIds.Contains(l.Entity.Id));

                    // For example, ending elements at rows 0, 2 and 5 give a major sub-branch from
                    // row 0 and minor sub-branches with indexes 0 and 1 from rows 2 and 5.
                    if (i == 0)
                    {
                        MajorSubBranch = new FunctionBlockOutputMajorSubBranch(0, subBranchLadderEntities.Select(e => e.Entity), multiFbInternalObjects.TempAddresses);
                    }
                    else
                    {
                        MinorSubBranches.Add(new FunctionBlockOutputMinorSubBranch(MinorSubBranches.Count, subBranchLadderEntities.Select(e => e.Entity), multiFbInternalObjects.TempAddresses));
                    }

                    // The Ids are recorded only after the sub-branch is built, so the current
                    // sub-branch keeps them while every later search skips them.
                    alreadyTreatedLadderEntities.AddRange(subBranchLadderEntityIds);
                }
            }
        }

        /// <summary>
        /// Seeds resultList with the starting element, runs the left search from it and returns the
        /// Ids of all elements left in resultList, except those already in
        /// alreadyTreatedLadderEntities.
        /// </summary>
        protected IEnumerable<Guid> GetSubBranchLadderElementViewModel(
            IEnumerable<LadderElementViewModel> allLadderElements,
            LadderElementViewModel startingElementViewModel,
            IEnumerable<Guid> alreadyTreatedLadderEntities)
        {
            var subLadder = new List<Guid>();

            var resultList = new List<LadderElementViewModel>();
            resultList.Add(startingElementViewModel);

            // Search all childs of the startingElement
            ProgramConverter.IncrementalLeftSearch(allLadderElements, resultList, startingElementViewModel, Connections.Left, false, false);
            ProgramConverter.FixInputItemsConnections(resultList);

            foreach (LadderElementViewModel elementFound in resultList)
            {
                if (!alreadyTreatedLadderEntities.Any(id => id.Equals(elementFound.Entity.Id)))
                {
                    subLadder.Add(elementFound.Entity.Id);
                }
            }

            return subLadder;
        }

        /// <summary>
        /// Only the major sub-branch receives the elbow level; the minor sub-branches are left as
        /// they are.
        /// </summary>
        public override void SetExpectingElbowLevel(int elbowLevel)
        {
            if (MajorSubBranch != null) MajorSubBranch.SetExpectingElbowLevel(elbowLevel);
        }

        /// <summary>
        /// For each added column the major sub-branch makes one active shift and every minor
        /// sub-branch makes one passive shift. Adding 2 columns makes two rounds of shifts. Without
        /// a major sub-branch nothing moves.
        /// </summary>
        public override void ExtendBranch(int columnAddedCount)
        {
            if (MajorSubBranch != null)
            {
                for (int i = 0; i < columnAddedCount; ++i)
                {
                    MajorSubBranch.ShiftHorizontalBranchActiveAction();
                    foreach (IFunctionBlockOutputMinorSubBranch subbranch in MinorSubBranches) subbranch.ShiftHorizontalBranchPassiveAction();
                }
            }
        }

        /// <summary>
        /// The removal is forwarded to every sub-branch, the major one first.
        /// </summary>
        public override void RemoveColumn(int columnNumber)
        {
            if (MajorSubBranch != null) MajorSubBranch.RemoveColumn(columnNumber);
            foreach (IFunctionBlockOutputMinorSubBranch subbranch in MinorSubBranches) subbranch.RemoveColumn(columnNumber);
        }

        public override void RemoveRow(int rowNumber)
        {
            if (MajorSubBranch != null) MajorSubBranch.RemoveRow(rowNumber);
            foreach (IFunctionBlockOutputMinorSubBranch subbranch in MinorSubBranches) subbranch.RemoveRow(rowNumber);
        }
    }
}
