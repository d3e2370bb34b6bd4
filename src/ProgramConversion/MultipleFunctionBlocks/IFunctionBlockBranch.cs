namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    /// <summary>
    /// A branch of a function block decomposition. Positions are grid columns and rows, so every
    /// move or removal shifts all of its ladder elements together.
    /// </summary>
    public interface IFunctionBlockBranch
    {
        /// <summary>
        /// Position of this branch within its owning decomposition's branch list.
        /// </summary>
        int IndexInParent { get; }

        /// <summary>
        /// Every ladder element this branch owns. Moving or extending the branch acts on these.
        /// </summary>
        IEnumerable<LadderElementViewModel> LadderElementsViewModel { get; }

        /// <summary>
        /// Offsets are relative deltas, not absolute positions.
        /// </summary>
        void MoveTo(int xDelta, int yDelta);

        /// <summary>
        /// Adds the given number of columns to the branch's length.
        /// </summary>
        void ExtendBranch(int columnAddedCount);

        /// <summary>
        /// Passes the target elbow level down to the major sub branch.
        /// </summary>
        void SetExpectingElbowLevel(int elbowLevel);

        // NPI TMU-3146
        /// <summary>
        /// Return if the column can be removed from the decomposition
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <returns></returns>
        bool CanRemoveColumn(int columnNumber);

        /// <summary>
        /// Return if the row can be removed from the decomposition
        /// </summary>
        /// <param name="rowNumber"></param>
        /// <returns></returns>
        bool CanRemoveRow(int rowNumber);

        /// <summary>
        /// Call only after CanRemoveColumn has returned true for the same column.
        /// </summary>
        void RemoveColumn(int columnNumber);
        /// <summary>
        /// Call only after CanRemoveRow has returned true for the same row.
        /// </summary>
        void RemoveRow(int rowNumber);
    }
}
