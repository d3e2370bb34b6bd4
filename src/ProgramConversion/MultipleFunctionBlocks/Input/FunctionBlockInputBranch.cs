using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    /// <summary>
    /// Splits the ladder elements feeding a function block input into one major sub branch and any
    /// number of minor ones, one per rung start in the leftmost column.
    /// </summary>
    public abstract class FunctionBlockInputBranch : FunctionBlockBranch
    {
        #region Public Properties

        public IFunctionBlockInputMajorSubBranch MajorSubBranch { get; private set; }

        public IList<IFunctionBlockInputMinorSubBranch> MinorSubBranches { get; private set; }

        /// <summary>
        /// Major sub branch first, then minor ones in creation order; empty when nothing was built.
        /// </summary>
        public IEnumerable<IFunctionBlockInputSubBranch> AllSubBranches
        {
            get
            {
                List<IFunctionBlockInputSubBranch> result = new List<IFunctionBlockInputSubBranch>();

                // Major sub branch if present
                if (MajorSubBranch != null)
                {
                    result.Add(MajorSubBranch);
                }

                // Minor sub branches
                result.AddRange(MinorSubBranches);

                return result;
            }
        }

        /// <summary>
        /// One main input junction per sub branch, in the same order as AllSubBranches.
        /// </summary>
        public IList<FunctionBlockJunction> Inputs
        {
            get
            {
                List<FunctionBlockJunction> result = new List<FunctionBlockJunction>();

                // Major sub branch if present
                if (MajorSubBranch != null)
                {
                    result.Add(MajorSubBranch.MainInput);
                }

                // Minor sub branches
                result.AddRange(MinorSubBranches.Select(b => b.MainInput));

                return result;
            }
        }

        public override IEnumerable<LadderElementViewModel> LadderElementsViewModel
        {
            get
            {
                // Major sub branch if present
                List<LadderElementViewModel> allLadderElements = new List<LadderElementViewModel>();
                if (MajorSubBranch != null)
                {
                    allLadderElements.AddRange(MajorSubBranch.LadderElementsViewModel);
                }

                // Minor sub branches
                allLadderElements.AddRange(MinorSubBranches.SelectMany(b => b.LadderElementsViewModel));
               
                return allLadderElements;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Starts empty: no entities and fresh internal objects, so no sub branch is built.
        /// </summary>
        protected FunctionBlockInputBranch(int indexInParent) :
            this(indexInParent, new List<LadderEntity>(), new MultiFbInternalObjects())
        {
        }

        protected FunctionBlockInputBranch(int indexInParent, IList<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects)
            : base(indexInParent, ladderEntities)
        {
            MinorSubBranches = new List<IFunctionBlockInputMinorSubBranch>();

            // With no entities the branch keeps a null MajorSubBranch and an empty minor list,
            // which every member below tolerates.
            if (ladderEntities.Any())
            {
                // Construct LadderElementViewModels from entities
                var allLadderElements = ladderEntities.Select(l => new LadderElementViewModel(l, null, false));

                // Collect the column value of the branches starting points that should be found in the far left column
                var minColumn = allLadderElements.Min(ll => ll.Column);

                // Clone the ladder elements in order to freeze the MajorSubBranch content. This is necessary as 
                // program decomposing may result in connected element miscalculation
                var clonedLadderElements = allLadderElements.Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();

                // Extract the branches starting points - only considering row and column coordinates
                var strictlyOrderedSubBranchesStartriggElements = 
                    clonedLadderElements.Where(l => l.Column == minColumn && (l.Connections & Connections.Left) == Connections.Left).
                    OrderBy(l => l.Row);

                // Ids already given to an earlier sub branch; a later search that reaches shared
                // elements skips them, so each entity lands in exactly one sub branch.
                var ladderEntitiesTreated = new List<Guid>();

                // Create main, and minor sub branches
                for (int i = 0; i < strictlyOrderedSubBranchesStartriggElements.Count(); i++)
                {
                    // The major sub branch takes index 0, while each minor sub branch is indexed
                    // by its position within MinorSubBranches, so the first minor one is also 0.
                    var branchInParent = i;

                    // Get all ladder entities ids
                    var subBranchLadderEntitiesIds = GetSubBranchLadderEntityIds(clonedLadderElements, 
                        strictlyOrderedSubBranchesStartriggElements.ElementAt(i),
                        ladderEntitiesTreated);
                    // Entities are taken from the original view models rather than the clones, so
                    // sub branches get the live entities while the clones served only for the
                    // search.
                    var subBranchLadderEntities = allLadderElements.Where(l => subBranchLadderEntitiesIds.Contains(l.Entity.Id));
                    
                    // Starting elements are ordered by row, so the topmost start in the far left
                    // column always becomes the major sub branch.
                    if (i == 0)
                    {
                        // First sub branch, assumed to be the major sub branch
                        MajorSubBranch = new FunctionBlockInputMajorSubBranch(branchInParent,
                            subBranchLadderEntities.Select(e => e.Entity), multiFbInternalObjects);
                    }
                    else
                    {
                        MinorSubBranches.Add(new FunctionBlockInputMinorSubBranch(MinorSubBranches.Count,
                            subBranchLadderEntities.Select(e => e.Entity), multiFbInternalObjects));
                    }

                    // Affect already treated elements
                    ladderEntitiesTreated.AddRange(subBranchLadderEntitiesIds);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the major sub branch carries the elbow level; minor sub branches are left
        /// untouched.
        /// </summary>
        public override void SetExpectingElbowLevel(int elbowLevel)
        {
            if (MajorSubBranch != null)
            {
                MajorSubBranch.SetExpectingElbowLevel(elbowLevel);
            }
        }

        /// <summary>
        /// Each added column shifts the major sub branch actively and every minor one passively,
        /// one step at a time; nothing moves when there is no major sub branch, minor ones
        /// included.
        /// </summary>
        public override void ExtendBranch(int columnAddedCount)
        {
            if (MajorSubBranch != null)
            {
                for (int i = 0; i < columnAddedCount; i++)
                {
                    // Shift wires from major sub branch wires
                    MajorSubBranch.ShiftHorizontalBranchActiveAction();

                    // In minor sub branches, shift only the wires of the junctions that are not output levels
                    foreach (var subBranch in MinorSubBranches)
                    {
                        subBranch.ShiftHorizontalBranchPassiveAction();
                    }
                }
            }
        }

        public override void RemoveColumn(int columnNumber)
        {
            if (MajorSubBranch != null)
            {
                // Remove the column from the sub branch
                MajorSubBranch.RemoveColumn(columnNumber);
            }
            // Remove the column from the sub branch
            foreach (var subBranch in MinorSubBranches)
            {
                // Remove the column from the sub branch
                subBranch.RemoveColumn(columnNumber);
            }
        }

        public override void RemoveRow(int rowNumber)
        {
            if (MajorSubBranch != null)
            {
                MajorSubBranch.RemoveRow(rowNumber);
            }
            // Remove the row from the sub branch
            foreach (var subBranch in MinorSubBranches)
            {
                // Remove the row from the sub branch
                subBranch.RemoveRow(rowNumber);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Follows right-hand connections from the start element, then keeps only ids not yet
        /// claimed, preserving search order. The start element itself is always searched, even if
        /// already claimed.
        /// </summary>
        protected IEnumerable<Guid> GetSubBranchLadderEntityIds(IEnumerable<LadderElementViewModel> allLadderElements, 
            LadderElementViewModel startingElementViewModel, IEnumerable<Guid> alreadyTreatedLadderEntities)
        {
            var result = new List<Guid>();

            var ladderEltsFound = new List<LadderElementViewModel> {startingElementViewModel};
            ProgramConverter.IncrementalRightSearch(allLadderElements, 
                ladderEltsFound, startingElementViewModel, Connections.Left, false, false);
            // Output item connections are adjusted on the found elements before their ids are
            // collected.
            ProgramConverter.FixOutputItemsConnections(ladderEltsFound);

            foreach (var elementFound in ladderEltsFound)
            {
                if (!alreadyTreatedLadderEntities.Any(id => id.Equals(elementFound.Entity.Id)))
                {
                    result.Add(elementFound.Entity.Id);
                }
            }

            return result;
        }

        #endregion
    }
}
