/*
 * Enumerates the ladder editor's actions: inserting, adding and deleting rungs, lines and columns;
 * placing contacts, coils, blocks, branches, wires and jumps; opening menus; and switching
 * selection or branching mode.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder
{
    public enum LadderAction
    {
        /// <summary>
        /// No member has an explicit value, so each number follows declaration order from zero;
        /// inserting a member mid-list shifts every later value.
        /// </summary>
        InsertRung,
        DeleteRung,
        AddRung,
        SelectionMode,
        AddContact,
        AddNegatedContact,
        AddFallingEdge,
        AddRisingEdge,
        AddCoil,
        AddNegativeCoil,
        AddSetCoil,
        AddResetCoil,
        AddHorizontalLine,
        AddVerticalLine,
        DeleteHorizontalLine,
        DeleteVerticalLine,
        AddOperationBlock,
        AddComparisonBlock,
        AddEmptyBox,
        ReverseOperationResults,
        AddOpenBranch,
        AddCloseBranch,
        AddRisingPulseOpenBranch,
        AddFallingPulseOpenBranch,
        OpenFunctionBlocksMenu,
        OpenXorMenu,
        OpenOtherItemsMenu,
        AddActivationCoil,
        AddDeactivationCoil,
        AddEnd,
        AddJump,
        DrawWire,
        EraseWire,
        /// <summary>
        /// Branching mode is driven by separate on and off members rather than a single toggle.
        /// </summary>
        BranchingModeOn,
        BranchingModeOff,
        AddRisingEdgeBlock,
        AddFallingEdgeBlock,
        AddCondition,
        AddLoop,
        InsertLadderLine,
        DeleteLadderLine,
        InsertLadderColumn,
        DeleteLadderColumn
    }
}
