namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder
{
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Entities.Program;

    /// <summary>
    /// Contains helper methods to use with ladder elements.
    /// </summary>
    public static class LadderHelper
    {
        /// <summary>
        /// Indicates if the element can be moved with the specified delta column and row.
        /// </summary>
        /// <param name="element">Element to move.</param>
        /// <param name="deltaColumn">Delta column.</param>
        /// <param name="deltaRow">Delta row.</param>
        /// <param name="maxRow">Max number of rows.</param>
        /// <param name="columnCount">Column's count.</param>
        /// <returns>True if element can be moved.</returns>
        public static bool IsMoveValid(LadderElementViewModel element, int deltaColumn = 0, int deltaRow = 0, int maxRow = LadderConstants.MaxRowCount, int columnCount = 11)
        {
            // This is the column just past the element's right edge after the move; for example
            // column 3, width 2 and delta 1 give 6.
            var numberOfColumns = element.Column + element.Width + deltaColumn;

            // A function block whose end would equal its width would start at column 0, so it is
            // refused there.
            if (element.IsFunctionBlock && (numberOfColumns == element.Width))
            {
                return false;
            }

            // Only final elements, function blocks and comparators may end exactly at the last
            // column.
            if (!element.IsFinal && !element.IsFunctionBlock && !element.IsComparator
                && (numberOfColumns == columnCount))
            {
                return false;
            }

            // These element types accept a move on any row, as long as they stay inside the grid.
            if (element.ElementType == ProgramElementTypes.DirectContact
                || element.ElementType == ProgramElementTypes.Coil
                || element.ElementType == ProgramElementTypes.LClosedHorizontalButton)
            {
                return numberOfColumns <= columnCount
                       && (element.Column + deltaColumn) >= 0 && ((element.Row + deltaRow) >= 0)
                       && (((element.Row + element.Height) + deltaRow) <= maxRow);
            }
            if (element.ElementType == ProgramElementTypes.Jump
                || element.ElementType == ProgramElementTypes.ReturnPou)
            {
                return (element.Row + deltaRow) == 0;
            }
            // The element must stay between column 0 and columnCount, and its rows from Row to Row
            // + Height must stay between 0 and maxRow.
            var isValidMove = numberOfColumns <= columnCount
                              && (element.Column + deltaColumn) >= 0 && ((element.Row + deltaRow) >= 0)
                              && (((element.Row + element.Height) + deltaRow) <= maxRow);

            if (!isValidMove)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if delta column is equal to column.
        /// </summary>
        /// <param name="element">The ladder element.</param>
        /// <param name="deltaColumn">The delta column to compare.</param>
        /// <param name="column">The column.</param>
        /// <returns>True if delta column is equal to column otherwise false.</returns>
        public static bool IsMoveInColumn(LadderElementViewModel element, int deltaColumn, int column)
        {
            // This compares the element's new right edge, not its left column, with the given
            // column.
            var numberOfColumns = element.Column + element.Width + deltaColumn;
            return numberOfColumns == column;
        }
    }
}
