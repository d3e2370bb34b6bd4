/*
 * Base for a branch of ladder elements inside a function-block conversion. Subclasses supply the
 * element view models, and the base derives the branch's bounding box from their Row, Column,
 * Height and Width. It can also shift all the elements by a delta and decide whether a given grid
 * row or column may be deleted. The bounds and the removal checks enumerate
 * LadderElementsViewModel again on every call, so they reflect the current positions after MoveTo
 * or subclass edits. Removing rows or columns and extending the branch are left to subclasses.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    public abstract class FunctionBlockBranch : IFunctionBlockBranch
    {
        /// <summary>
        /// Every property and check below enumerates this sequence again on each access.
        /// </summary>
        public abstract IEnumerable<LadderElementViewModel> LadderElementsViewModel { get; }

        /// <summary>
        /// Position of this branch within its parent, set once at construction.
        /// </summary>
        public int IndexInParent { get; private set; }

        public bool IsEmpty
        {
            get
            {
                return !LadderElementsViewModel.Any();
            }
        }

        /// <summary>
        /// MinRow and MinCol give the top-left cell and are inclusive; MaxRow and MaxCol are one
        /// past the bottom-right edge, so an element at Row 2 with Height 3 gives MaxRow 5.
        /// </summary>
        public int MinRow
        {
            get { return GetMinRow(LadderElementsViewModel); }
        }

        public int MinCol
        {
            get { return GetMinCol(LadderElementsViewModel); }
        }

        public int MaxRow
        {
            get { return GetMaxRow(LadderElementsViewModel); }
        }

        public int MaxCol
        {
            get { return GetMaxCol(LadderElementsViewModel); }
        }

        protected FunctionBlockBranch(int indexInParent, IList<LadderEntity> ladderEntities)
        {
            IndexInParent = indexInParent;
        }

        /// <summary>
        /// Shifts every element by the same offset, xDelta in columns and yDelta in rows, so their
        /// relative layout is kept and the derived bounds move by the same deltas.
        /// </summary>
        public virtual void MoveTo(int xDelta, int yDelta)
        {
            foreach (var entity in LadderElementsViewModel)
            {
                entity.Row += yDelta;
                entity.Column += xDelta;
            }
        }

        public abstract void ExtendBranch(int columnAddedCount);

        public abstract void SetExpectingElbowLevel(int elbowLevel);

        public abstract void RemoveColumn(int columnNumber);
        public abstract void RemoveRow(int rowNumber);

        /// <summary>
        /// Returns 0 for an empty set instead of letting Min throw on an empty sequence.
        /// </summary>
        protected int GetMinRow(IEnumerable<LadderElementViewModel> ladderElts)
        {
            if (!ladderElts.Any())
            {
                return 0;
            }

            return ladderElts.Min(entity => entity.Row);
        }

        protected int GetMinCol(IEnumerable<LadderElementViewModel> ladderElts)
        {
            if (!ladderElts.Any())
            {
                return 0;
            }

            return ladderElts.Min(entity => entity.Column);
        }


        /// <summary>
        /// Starts from 0, so an empty set yields 0 and the result never drops below 0, even if
        /// every element sits at a negative row.
        /// </summary>
        protected int GetMaxRow(IEnumerable<LadderElementViewModel> ladderElts)
        {
            int maxRow = 0;
            foreach (var entity in ladderElts)
            {
                maxRow = Math.Max(maxRow, entity.Row + entity.Height);
            }
            return maxRow;
        }

        /// <summary>
        /// Same as GetMaxRow but on the horizontal axis, giving the first column past the widest
        /// element.
        /// </summary>
        public int GetMaxCol(IEnumerable<LadderElementViewModel> ladderElts)
        {
            int maxCol = 0;
            foreach (var entity in ladderElts)
            {
                maxCol = Math.Max(maxCol, entity.Column + entity.Width);
            }
            return maxCol;
        }

        public bool CanRemoveColumn(int columnNumber)
        {
            // Selects the elements whose span covers the column: an element at Column 3 with Width
            // 2 covers columns 3 and 4, so removing either one puts it in this list.
            var affected = LadderElementsViewModel.Where(l => l.Column <= columnNumber && ((columnNumber <= l.Column + l.Width - 1))).ToList();
            if (affected.Any())
            {
                // A column can be removed only if every element spanning it is an FbDecomposition
                // with neither an Up nor a Down connection; any other element type blocks
                // removal, and an empty column is always removable.
                if (affected.All(l => l.ElementType == Entities.Program.ProgramElementTypes.FbDecomposition))
                {
                    if (affected.Any(l => (l.Connections & Entities.Program.Connections.Up) == Entities.Program.Connections.Up || (l.Connections & Entities.Program.Connections.Down) == Entities.Program.Connections.Down))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public bool CanRemoveRow(int rowNumber)
        {
            // Same span test on rows: an element at Row 1 with Height 2 is affected by rows 1 and
            // 2.
            var affected = LadderElementsViewModel.Where(l => (l.Row <= rowNumber) && (rowNumber <= l.Row + l.Height - 1)).ToList();
            if (affected.Any())
            {
                // Rows follow the same rule as columns, but FbContact elements are also accepted
                // and the blocking connections are Left and Right.
                if (affected.All(l => l.ElementType == Entities.Program.ProgramElementTypes.FbContact || l.ElementType == Entities.Program.ProgramElementTypes.FbDecomposition))
                {
                    if (affected.Any(l => (l.Connections & Entities.Program.Connections.Left) == Entities.Program.Connections.Left || (l.Connections & Entities.Program.Connections.Right) == Entities.Program.Connections.Right))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }

}
