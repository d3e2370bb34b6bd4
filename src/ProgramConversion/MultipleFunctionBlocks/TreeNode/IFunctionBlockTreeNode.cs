namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.TreeNode
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Node of the graph of function blocks in a rung. A node can have several parents and several
    /// children.
    /// </summary>
    public interface IFunctionBlockTreeNode : IEquatable<IFunctionBlockTreeNode>
    {
        /// <summary>
        /// The function block layout that this node places.
        /// </summary>
        IFunctionBlockDecomposition FbDecomposition { get; }

        IList<IFunctionBlockTreeNode> ParentNodes { get; }

        IList<IFunctionBlockTreeNode> ChildrenNodes { get; }

        /// <summary>
        /// Column level of the node in the graph.
        /// </summary>
        int HorizontalLevel { get; }

        /// <summary>
        /// Row level of the node in the graph.
        /// </summary>
        int VerticalLevel { get; }

        /// <summary>
        /// Links in one direction only. Call AddParent on the child as well so that both lists
        /// agree.
        /// </summary>
        void AddChild(IFunctionBlockTreeNode child);

        void AddParent(IFunctionBlockTreeNode parent);

        /// <summary>
        /// Sorting follows the I/O constraints, so call it before levels are set.
        /// </summary>
        void SortParentsAndChildren(FunctionBlockIoConstraints functionBlockIoConstraints);

        void SetHorizontalLevel(int level);

        void SetVerticalLevel(int level);

        void MoveTo(int xDelta, int yDelta);

        /// <summary>
        /// Puts the final elements of the node into the given column.
        /// </summary>
        void SetFinalElementsInColumn(int newColumn);

        // The following properties is accessed by the TMU-1702 algorithm
        bool IsPlaced { get; }

        /// <summary>
        /// The placement pass sets this flag and then reads it.
        /// </summary>
        bool OutputBranchesPlaced { get; set; }

        /// <summary>
        /// The placement pass sets this flag and then reads it.
        /// </summary>
        bool InputBranchesPlaced { get; set; }

        // NPI TMU-3146
        /// <summary>
        /// Check if a least one element is above the row
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        bool IsAtLeastOneItemOverTheRow(int row);
    }
}
