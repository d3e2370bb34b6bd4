namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    /// <summary>
    /// Common part of major and minor sub branches.
    /// </summary>
    public interface IFunctionBlockSubBranch
    {
        /// <summary>
        /// Position of this sub branch within its parent branch.
        /// </summary>
        int SubBranchIndex { get; }

        /// <summary>
        /// Active actions move the sub branch's own elements. Passive actions react when a
        /// neighbouring sub branch moves. Keep the two paired so that sub branches stay aligned.
        /// </summary>
        void ShiftVerticalBranchActiveAction();
        void ShiftVerticalBranchPassiveAction();
        void ShiftHorizontalBranchActiveAction();
        void ShiftHorizontalBranchPassiveAction();

        // NPI TMU-3146
        /// <summary>
        /// Removed the column in parameter. Change subBranches accordingly
        /// </summary>
        /// <param name="columnNumber">column to remove</param>
        void RemoveColumn(int columnNumber);

        // NPI TMU-3146
        /// <summary>
        /// Removed the row in parameter. Change subBranches accordingly
        /// </summary>
        /// <param name="rowNumber">Row to remove</param>
        void RemoveRow(int rowNumber);
    }
}
