/*
 * Node in a graph of function-block decompositions. It links one decomposition to parent and child
 * nodes and stores the horizontal and vertical levels assigned to it. Parents and children are
 * added without duplicates and can later be reordered to match the decomposition's input and
 * output constraints. Layout calls are forwarded to the wrapped decomposition, and equality
 * compares decompositions only.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.TreeNode
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class FunctionBlockTreeNode : IFunctionBlockTreeNode
    {
        private readonly IFunctionBlockDecomposition _fbDecomposition;
        /// <summary>
        /// The horizontal level and the vertical level both stay at -1 until their setters are
        /// called.
        /// </summary>
        private int _horizontalLevel;
        private int _verticalLevel;

        public IFunctionBlockDecomposition FbDecomposition
        {
            get { return _fbDecomposition; }
        }

        public IList<IFunctionBlockTreeNode> ParentNodes { get; private set; }
        public IList<IFunctionBlockTreeNode> ChildrenNodes { get; private set; }

        public int HorizontalLevel
        {
            get { return _horizontalLevel; }
        }

        public int VerticalLevel
        {
            get { return _verticalLevel; }
        }

        /// <summary>
        /// This is true as soon as either side has been placed; both sides are not required.
        /// </summary>
        public bool IsPlaced
        {
            get { return OutputBranchesPlaced || InputBranchesPlaced; }
        }

        public bool OutputBranchesPlaced { get; set; }

        public bool InputBranchesPlaced { get; set; }

        public FunctionBlockTreeNode(IFunctionBlockDecomposition fbDecompositionDecomposition)
        {
            _horizontalLevel = -1;
            _verticalLevel = -1;

            _fbDecomposition = fbDecompositionDecomposition;
            ParentNodes = new List<IFunctionBlockTreeNode>();
            ChildrenNodes = new List<IFunctionBlockTreeNode>();
        }

        /// <summary>
        /// Adds columns only when needed. If the rightmost covered column is 7 and newColumn is 10,
        /// three output columns are added; for a newColumn of 7 or less nothing changes. Max
        /// requires AllLadderViewModel to be non-empty.
        /// </summary>
        public void SetFinalElementsInColumn(int newColumn)
        {
            // If a final element must be set not on the column computed, all the ladders are extended
            int maxColumn = _fbDecomposition.AllLadderViewModel.Max(e => e.Column + e.Width - 1);
            if (maxColumn < newColumn)
            {
                _fbDecomposition.AddOutputColumns(newColumn - maxColumn);
            }
        }

        /// <summary>
        /// Returns true if some element spans the row, meaning it starts at or above the row and
        /// its last row is not above it. An element at Row 2 with Height 3 covers rows 2 to 4.
        /// </summary>
        public bool IsAtLeastOneItemOverTheRow(int row)
        {
            return _fbDecomposition.AllLadderViewModel.Any(e => e.Row <= row && !(e.Row + e.Height - 1 < row));
        }

        public void AddChild(IFunctionBlockTreeNode child)
        {
            if (!ChildrenNodes.Contains(child)) ChildrenNodes.Add(child);
        }

        public void AddParent(IFunctionBlockTreeNode parent)
        {
            if (!ParentNodes.Contains(parent)) ParentNodes.Add(parent);
        }

        /// <summary>
        /// Rebuilds the children in output-constraint order and the parents in input-constraint
        /// order, matching nodes by decomposition number. Nodes that no constraint names are
        /// dropped. Single requires exactly one constraint entry for this decomposition.
        /// </summary>
        public void SortParentsAndChildren(FunctionBlockIoConstraints functionBlockIoConstraints)
        {
            var fbIoConstraint = functionBlockIoConstraints.FunctionBlockIoConstraintss.Single(fb => fb.DecompositionNumber == FbDecomposition.DecompositionNumber);

            if (ChildrenNodes.Any())
            {
                var defaultChildrenSorting = ChildrenNodes.ToList();
                ChildrenNodes.Clear();
                // For example, children numbered 4 and 2 with output constraints [2, 5, 4] become
                // [2, 4], because 5 matches no child and is skipped.
                foreach (var outputConstraint in fbIoConstraint.OutputConstraintsList)
                {
                    var sortedChildren = defaultChildrenSorting.SingleOrDefault(c => c.FbDecomposition.DecompositionNumber == outputConstraint);
                    if (sortedChildren != null) ChildrenNodes.Add(sortedChildren);
                }
            }

            if (ParentNodes.Any())
            {
                var defaultParentSorting = ParentNodes.ToList();
                ParentNodes.Clear();
                foreach (int inputConstraint in fbIoConstraint.InputConstraintsList)
                {
                    var sortedParent = defaultParentSorting.SingleOrDefault(c => c.FbDecomposition.DecompositionNumber == inputConstraint);
                    if (sortedParent != null) ParentNodes.Add(sortedParent);
                }
            }
        }

        public void SetHorizontalLevel(int level)
        {
            _horizontalLevel = level;
        }

        public void SetVerticalLevel(int level)
        {
            _verticalLevel = level;
        }

        public void MoveTo(int xDelta, int yDelta)
        {
            _fbDecomposition.MoveTo(xDelta, yDelta);
        }

        /// <summary>
        /// Two nodes are equal when their decompositions are equal, whatever their levels or links.
        /// </summary>
        public bool Equals(IFunctionBlockTreeNode otherNode)
        {
            return _fbDecomposition.Equals(otherNode.FbDecomposition);
        }
    }
}
