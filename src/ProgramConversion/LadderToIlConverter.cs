/*
 * Turns a grid of ladder elements into IL text held in a SimpleILConversionResult; each element
 * carries a row, column, width, height and four connection flags. The public Convert clears the
 * shared open-parenthesis stack and hands the full element list to the private recursive Convert.
 * That method first reads the top row up to the first vertical drop as a series path. It then
 * splits branches that rejoin there into OR sub-blocks, and converts what lies to the right either
 * as an ANDed continuation or as branches driven by MPS/MRD/MPP. Nested calls push and pop (row,
 * column) cells on the static OpenParenthesisCells list to decide where an "AND(" opened for a
 * right branch is closed, and FindSingleClosingParenthesis locates that closing ")" in an
 * instruction list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Microsoft.Practices.ServiceLocation;


namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    ///     Class LadderToIlConverter.
    /// </summary>
    public static class LadderToIlConverter
    {
        /// <summary>
        /// The open parenthesis cells
        /// </summary>
        private static readonly List<Tuple<int, int>> OpenParenthesisCells = new List<Tuple<int, int>>();

        /// <summary>
        ///     Converts the specified items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="columnCount">The column count.</param>
        /// <param name="isLoadRequired">if set to <c>true</c> [is load required].</param>
        /// <param name="isSeveralFunctionBlocks">if set to <c>true</c> [is several function blocks].</param>
        /// <returns><see cref="SimpleILConversionResult" />.</returns>
        public static SimpleILConversionResult Convert(IEnumerable<LadderElementViewModel> items, int columnCount, bool isLoadRequired, bool isSeveralFunctionBlocks)
        {
            // The static list is shared by every recursive call of the private Convert. It has to
            // start empty for each top-level conversion, because a cell left over from an earlier
            // rung would wrongly close a parenthesis in this one.
            OpenParenthesisCells.Clear();
            // The full element list is materialized once and passed as allItems. Nested calls
            // receive only a subset as items, but they still need to inspect cells outside their
            // block, such as the vertical wire below an opening cell.
            return Convert(items, items.ToList(), columnCount, isLoadRequired, isSeveralFunctionBlocks);
        }

        /// <summary>
        ///     Converts the specified items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="allItems">All items.</param>
        /// <param name="columnCount">The column count.</param>
        /// <param name="isLoadRequired">if set to <c>true</c> [is load required].</param>
        /// <param name="isSeveralFunctionBlocks">if set to <c>true</c> [is several function blocks].</param>
        /// <returns><see cref="SimpleILConversionResult" />.</returns>
        private static SimpleILConversionResult Convert(IEnumerable<LadderElementViewModel> items,
            IEnumerable<LadderElementViewModel> allItems,
            int columnCount,
            bool isLoadRequired,
            bool isSeveralFunctionBlocks)
        {
            // An empty block yields an empty result. Callers treat a sub-block with no main
            // instructions as a short circuit and report it as such.
            var result = new SimpleILConversionResult();
            if (!items.Any())
            {
                return result;
            }

            // The block's series path is read along its topmost row; lower rows only matter as
            // parallel branches hanging from it.
            var firstRow = items.Min(i => i.Row);

            // minCol is the leftmost column on the top row. It feeds the multi-FB test for a "LD
            // 1" start and the short-circuit check when a branch would have to be loaded first.
            var minCol = items.Where(i => i.Row == firstRow).Min(i => i.Column);

            // Sorting by right edge (Column + Width) makes the walk along a row follow the order
            // in which elements end. For example, an element at Column 2 with Width 2 sorts with
            // key 4, after a one-wide element at Column 2 (key 3).
            var sortedListOfItems = items.OrderBy(i => i.Column + i.Width).ToList();
            // orItem is the first top-row node that is fed from the left and has a vertical link
            // going down. It marks the column where parallel branches below rejoin or split off,
            // so the series path on the top row stops there.
            var orItem =
                    sortedListOfItems.FirstOrDefault(i => i.Row == firstRow && i.IsDownConnected && i.IsLeftConnected);

            // Without such a node the series path runs to the last column. With one, it stops at
            // the node's right edge: Column 3 with Width 2 gives maxCol 4.
            var maxCol = columnCount;
            if (orItem != null)
            {
                maxCol = orItem.Column + orItem.Width - 1;
            }

            // topLeft is the first real element of the series path, skipping wires and outputs. It
            // decides how the accumulator is first loaded.
            LadderElementViewModel topLeft = sortedListOfItems.FirstOrDefault(i => i.Row == firstRow && i.Column <= maxCol && !i.IsConnector && !i.IsFinal);

            if (null == topLeft)
            {
                // isLoadRequired is true only when the public entry asks for it, because every
                // nested call passes false. Nested blocks therefore emit bare operands, and the
                // caller joins them with AND or OR.
                if (isLoadRequired)
                {
                    // A path holding only wires still needs a value to drive its outputs or
                    // branches, so a constant "LD 1" is loaded. It is tagged with the connector's
                    // id when the first element is a connector, so the instruction maps back to
                    // that cell.
                    var connector = sortedListOfItems.FirstOrDefault(i => i.Row == firstRow && i.Column <= maxCol && !i.IsFinal);
                    if (connector != null && connector.IsConnector)
                    {
                        result.AddMainInstruction(new LadderInstruction(connector.Entity.Id, string.Format(CultureInfo.InvariantCulture, "{0} 1", "LD")));
                    }
                    else
                    {
                        result.AddMainInstruction(new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} 1", "LD"), false));
                    }
                }

                // With no drop to lower rows, the rung is just a wire to an output. The first
                // non-connector element on the top row is emitted as the output, and nothing else
                // is examined.
                if (orItem == null)
                {
                    var final = items.FirstOrDefault(i => i.Row == firstRow && !i.IsConnector);
                    if (final != null)
                    {
                        result.AddOutputInstruction(new LadderInstruction(final.Entity.Id, final.ToIL(false)));
                    }

                    return result;
                }
            }
            else
            {
                if (topLeft.ElementType != ProgramElementTypes.Connector)
                {
                    if (isLoadRequired)
                    {
                        // Any IF, ELSE or FOR condition other than topLeft makes the rung invalid.
                        // Each one is reported with its descriptor, or its symbol when the
                        // descriptor is null, and conversion stops before any other element is
                        // read.
                        var otherTopLefts = sortedListOfItems.Where(e => e.Entity.Id != topLeft.Entity.Id
                                && (e.ElementType == ProgramElementTypes.IfCondition || e.ElementType == ProgramElementTypes.ElseCondition || e.ElementType == ProgramElementTypes.ForCondition));
                        if (otherTopLefts.Any())
                        {
                            foreach (var otherTopLeft in otherTopLefts)
                            {
                                var error = string.Format(CultureInfo.CurrentCulture,
                                        LocalizationResources.LadderToIlConversionError_InvalidIfElseForPosition,
                                        ProgramElementTypeFormatter.ToString(otherTopLeft.ElementType),
                                        otherTopLeft.Entity.Descriptor ?? otherTopLeft.Entity.Symbol);
                                result.AddLadderError(error, otherTopLeft, true);
                            }

                            return result;
                        }
                    }
                }

                if (isLoadRequired)
                {
                    // The temporary memory addresses reserved for several function blocks come
                    // from the instruction parser engine through the service locator. They are
                    // used only by the multi-FB test that follows.
                    var tempMultiFbAddresses = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFbTempMemoryAddresses;
                    // The multi-FB case forces a "LD 1" start only when the project's management
                    // level supports it, several function blocks are present, the first element is
                    // not the short path that a part's own "LD 1" is drawn as, and no left-column normal
                    // contact already uses one of the temporary multi-FB addresses.
                    var hasMultiFbInParallel =
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel.SupportsMultiFbInParallal() &&
                            isSeveralFunctionBlocks &&
                            topLeft.ElementType != ProgramElementTypes.ShortPath &&
                            allItems.OfType<DeviceBasedLadderElementViewModel>().Count(it => it.Column == minCol && it.ElementType == ProgramElementTypes.NormalContact && tempMultiFbAddresses.Contains(it.Descriptor)) == 0;
                    // These elements modify or combine an accumulator that must already hold a
                    // value, so a constant "LD 1" is loaded first and the element is applied to
                    // it. For example, a NOT operator first on the path yields "LD 1" then "N".
                    if (topLeft.ElementType == ProgramElementTypes.NotOperator || topLeft.IsRisingFalling || hasMultiFbInParallel || topLeft.IsXor || (topLeft.IsComparator && ((LadderComparatorViewModel)topLeft).IsMultiOperand))
                    {
                        result.AddMainInstruction(new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} 1", "LD"), false));

                        switch (topLeft.ElementType)
                        {
                            // A leading NOT inverts the loaded constant with a bare "N" that
                            // carries the element id.
                            case ProgramElementTypes.NotOperator:
                                result.AddMainInstruction(new LadderInstruction(topLeft.Entity.Id, "N"));
                                break;
                            case ProgramElementTypes.RisingOperator:
                            case ProgramElementTypes.FallingOperator:
                            case ProgramElementTypes.XorOperator:
                            case ProgramElementTypes.SimpleComparator:
                            case ProgramElementTypes.ExtendedComparator:
                                // For these types ToIL already begins with the element's own IL
                                // keyword, so no prefix is added here.
                                result.AddMainInstruction(new LadderInstruction(topLeft.Entity.Id, topLeft.ToIL(false)));
                                break;
                            case ProgramElementTypes.FunctionBlock:
                                // Function blocks, and any type not listed above, are chained onto
                                // the "LD 1" with AND (a ladder comparison block too: its ToIL is
                                // the bare bracket), while operators carry their own IL keyword from ToIL.
                                result.AddMainInstruction(new LadderInstruction(topLeft.Entity.Id, string.Format(CultureInfo.InvariantCulture, "{0}{1}", "AND", topLeft.ToIL(false))));
                                break;
                            default:
                                result.AddMainInstruction(new LadderInstruction(topLeft.Entity.Id, string.Format(CultureInfo.InvariantCulture, "{0}{1}", "AND", topLeft.ToIL(false))));
                                break;
                        }
                    }
                    else if (topLeft.ElementType == ProgramElementTypes.IfCondition || topLeft.ElementType == ProgramElementTypes.ElseCondition || topLeft.ElementType == ProgramElementTypes.ForCondition)
                    {
                        // IF, ELSE and FOR conditions produce their complete instruction from ToIL
                        // and are emitted without an LD prefix.
                        result.AddMainInstruction(new LadderInstruction(topLeft.Entity.Id, topLeft.ToIL(false)));
                    }
                    else
                    {
                        // An ordinary first element is loaded with "LD" written directly before
                        // the ToIL text, with no separator added. Whatever follows the keyword
                        // therefore comes entirely from ToIL, as with the AND prefix used further
                        // along the row.
                        result.AddMainInstruction(new LadderInstruction(topLeft.Entity.Id, string.Format(CultureInfo.InvariantCulture, "{0}{1}", "LD", topLeft.ToIL(false))));
                    }
                }
                else
                {
                    if (topLeft.IsContact)
                    {
                        // In a nested block (no load required) a contact whose operand is a
                        // step-counter function block bit is rejected. The error message restricts
                        // such bits to the first contact, and only a top-level load can place one
                        // there.
                        var ot = OperandTypeHelpers.ItsOperandType(topLeft.Entity.Descriptor);
                        if (ot == SimpleOperandType.StepCounterFunctionBlock)
                        {
                            var error = string.Format(CultureInfo.CurrentCulture,
                                                    LocalizationResources.LadderStepCounterInternalBitOnlyForFirstContact,
                                                    ProgramElementTypeFormatter.ToString(topLeft.ElementType),
                                                    topLeft.Entity.Descriptor);
                            result.AddLadderError(error, topLeft, true);
                            return result;
                        }
                    }

                    // Inside a nested block the first element is emitted as its bare ToIL text.
                    // The caller decides whether it is joined with OR, OR( or AND.
                    result.AddMainInstruction(new LadderInstruction(topLeft.Entity.Id, topLeft.ToIL(false)));
                }

                // Process rest of Main Block from left to right
                var restMainItems = sortedListOfItems.Where(i => i.Row == firstRow && i.Column > topLeft.Column && !(i.Column > maxCol));
                // The rest of the top row is walked in right-edge order up to maxCol. Wires emit
                // nothing, outputs and conditions go to the output list, and every other element
                // is chained onto the accumulator.
                foreach (var item in restMainItems)
                {
                    if (item.ElementType == ProgramElementTypes.NotOperator)
                    {
                        // A NOT later in the series inverts the current accumulator in place, so
                        // it is written as "N" with no AND.
                        result.AddMainInstruction(new LadderInstruction(item.Entity.Id, "N"));
                    }
                    else if ((item.ElementType == ProgramElementTypes.RisingOperator) || (item.ElementType == ProgramElementTypes.FallingOperator))
                    {
                        // Rising and falling operators act on the accumulator as it stands, and
                        // their ToIL text carries the keyword.
                        result.AddMainInstruction(new LadderInstruction(item.Entity.Id, item.ToIL(false)));
                    }
                    else if (item.IsFinal)
                    {
                        result.AddOutputInstruction(new LadderInstruction(item.Entity.Id, item.ToIL(false)));
                    }
                    else if (item.IsCondition || item.IsEndFor || item.IsFor)
                    {
                        // Conditions, FOR and END-FOR elements placed after the first position are
                        // treated like outputs. They are collected separately and are not chained
                        // with AND.
                        result.AddOutputInstruction(new LadderInstruction(item.Entity.Id, item.ToIL(false)));
                    }
                    else if (item.IsXor)
                    {
                        result.AddMainInstruction(new LadderInstruction(item.Entity.Id, item.ToIL(false)));
                    }
                    else if (!item.IsConnector)
                    {
                        if (item.IsContact)
                        {
                            // This step-counter check runs for every non-first contact, including
                            // in the top-level call, so such a bit is accepted only as topLeft of
                            // a load.
                            var ot = OperandTypeHelpers.ItsOperandType(item.Entity.Descriptor);
                            if (ot == SimpleOperandType.StepCounterFunctionBlock)
                            {
                                var error = string.Format(CultureInfo.CurrentCulture,
                                                        LocalizationResources.LadderStepCounterInternalBitOnlyForFirstContact,
                                                        ProgramElementTypeFormatter.ToString(item.ElementType),
                                                        item.Entity.Descriptor);
                                result.AddLadderError(error, item, true);
                                return result;
                            }
                        }

                        // A plain series element is ANDed onto the accumulator, with AND written
                        // directly before the ToIL text.
                        result.AddMainInstruction(new LadderInstruction(item.Entity.Id, string.Format(CultureInfo.InvariantCulture, "{0}{1}", "AND", item.ToIL(false))));
                    }
                }

                // Without a vertical drop the whole block was the top-row series, so the result is
                // complete.
                if (null == orItem)
                {
                    return result;
                }
            }

            // orColumn is the grid column where the vertical link runs. orLastRow starts just
            // below the OR node and grows as linked rows are found underneath.
            var orColumn = orItem.Column + orItem.Width - 1;
            var orLastRow = firstRow + orItem.Height;
            var hasParallelItemsRight = false;
            var hasParallelItemsLeft = false;
            var orParallelLeftItems = new List<LadderElementViewModel>();

            // Walk down the column whose right edge matches the OR node, top to bottom, stopping
            // at the first element not linked from above. A right link means a branch leaves
            // toward the right, and a left link means a branch rejoins from the left.
            foreach (var currItem in items.OrderBy(i => i.Row).Where(i => i.Row > firstRow && i.Column + i.Width == orColumn + 1))
            {
                if (!currItem.IsUpConnected)
                {
                    break;
                }

                // Each linked element pushes the bottom of the OR area just past itself. For
                // example, an element at row 2 with height 1 sets orLastRow to 3.
                orLastRow = currItem.Row + currItem.Height;

                if (currItem.IsRightConnected)
                {
                    hasParallelItemsRight = true;
                }

                if (currItem.IsLeftConnected)
                {
                    hasParallelItemsLeft = true;
                    orParallelLeftItems.Add(currItem);
                }
            }

            // A downward link with nothing attached on either side adds no logic, so only the
            // series result is returned.
            if (!hasParallelItemsRight && !hasParallelItemsLeft)
            {
                return result;
            }

            var orBlocks = new List<List<LadderElementViewModel>>();

            // This is a work list: each left-joining end point is popped, and its row is scanned
            // leftwards while wired. A nested OR node found there can lead to another end point
            // lower in its own column, which is queued so that orLastRow covers nested branches
            // too.
            if (hasParallelItemsLeft)
            {
                // Use left to find out all of the areas bordered by row start, row end
                while (orParallelLeftItems.Any())
                {
                    var lastUpConnection = orParallelLeftItems.First();
                    orParallelLeftItems.Remove(lastUpConnection);

                    // The area is extended only when the queued end point lies at or below the
                    // current bottom; points already inside leave it unchanged.
                    if (lastUpConnection.Row >= orLastRow)
                    {
                        orLastRow = lastUpConnection.Row + lastUpConnection.Height;
                    }

                    foreach (var itemInOrLastRow in
                        items.OrderByDescending(i => i.Column)
                            .Where(i => i.Column < lastUpConnection.Column && i.Row == lastUpConnection.Row))
                    {
                        if (!itemInOrLastRow.IsRightConnected)
                        {
                            break;
                        }

                        if (itemInOrLastRow.IsDownConnected && itemInOrLastRow.IsLeftConnected)
                        {
                            // notUpConnectedBelow is the first break in the nested node's column.
                            // The nested end point below is queued only when it comes before that
                            // break, so it is actually reached by the vertical wire.
                            var notUpConnectedBelow = items.Where(i => i.Row > lastUpConnection.Row
                                    && i.Column + i.Width == itemInOrLastRow.Column + itemInOrLastRow.Width)
                                    .OrderBy(i => i.Row).FirstOrDefault(i => !i.IsUpConnected);
                            var itemBelow = items.Where(i => i.Row > lastUpConnection.Row
                                    && i.Column + i.Width == itemInOrLastRow.Column + itemInOrLastRow.Width)
                                    .OrderBy(i => i.Row).FirstOrDefault(i => i.IsLeftConnected && i.IsUpConnected && !i.IsDownConnected);
                            if (itemBelow != null)
                            {
                                if (notUpConnectedBelow == null || notUpConnectedBelow.Row > itemBelow.Row)
                                {
                                    orParallelLeftItems.Add(itemBelow);
                                }
                            }
                        }
                    }
                }

                // orAreaItems are the cells strictly between the top row and orLastRow that end no
                // further right than the OR node. The set holds at least the left-joining end
                // point found above, so the Min that follows has a value.
                var orAreaItems = items.Where(i => i.Row > firstRow && i.Row < orLastRow && !(i.Column + i.Width > orItem.Column + orItem.Width));
                var limitCol = orAreaItems.Min(i => i.Column);
                var topBlock = orAreaItems.Where(i => i.Column == limitCol);
                // hasInvalid is set when the area's leftmost column is not a plain vertical wire,
                // meaning some element there is not a connector, is not linked from above, or is
                // fed from the left.
                var hasInvalid = topBlock.Any(i => !i.IsConnector || !i.IsUpConnected || i.IsLeftConnected);
                // Each left-joining end point in the OR column starts a sub-block. A sub-block
                // spans rows from that point down to the next end point, or to orLastRow for the
                // last one.
                var orderedItems = orAreaItems.Where(i => i.IsLeftConnected && i.Column + i.Width == orItem.Column + orItem.Width).OrderBy(c => c.Row).ToList();
                var rows = new List<int>();
                for (var index = 0; index < orderedItems.Count; index++)
                {
                    var curItem = orderedItems[index];
                    var topRow = curItem.Row;
                    var bottomRow = orLastRow;
                    if (index < orderedItems.Count - 1)
                    {
                        bottomRow = orderedItems[index + 1].Row;
                    }

                    // blockItems holds every element of those rows up to the OR column, including
                    // cells left of the area's leftmost column.
                    var blockItems = items.Where(e => e.Column <= orColumn && e.Row >= topRow && e.Row < bottomRow).ToList();
                    var isValidBlockItem = false;
                    // startItems are top-row elements hanging from an upward link that end left of
                    // the OR column. Their presence means this branch starts from a node inside
                    // the area, not from the left edge.
                    var startItems = blockItems.Where(e => e.Row == topRow && e.IsUpConnected && e.Column + e.Width - 1 < orColumn);

                    if (startItems.Any())
                    {
                        // An inner start is merged into the previous sub-block when one exists.
                        // The exception is a previous block recorded in rows whose leftmost
                        // non-fed column lies right of every start, which becomes a separate
                        // block. rows holds the indices of blocks opened by such inner starts, and
                        // index 0 is recorded when no block exists yet.
                        if (hasInvalid || startItems.Any(e => e.Column > limitCol))
                        {
                            if (orBlocks.Any())
                            {
                                isValidBlockItem = true;
                                var lastOrRow = orBlocks.Count - 1;
                                if (rows.Contains(lastOrRow))
                                {
                                    var previousSubBlock = orBlocks.Last();
                                    var minColOfPreviousSubBlock = 0;
                                    // Scanning right to left, this finds the first element of the
                                    // previous block that is not fed from the left and shares its
                                    // right edge with no left-fed element. Its column is where
                                    // that block's own path begins, and it stays 0 when none
                                    // qualifies.
                                    foreach (var subBlockItem in previousSubBlock.OrderByDescending(s => s.Column))
                                    {
                                        if (!subBlockItem.IsLeftConnected && !previousSubBlock.Any(s => s.Column + s.Width == subBlockItem.Column + subBlockItem.Width && s.IsLeftConnected))
                                        {
                                            minColOfPreviousSubBlock = subBlockItem.Column;
                                            break;
                                        }
                                    }

                                    if (!startItems.Any(e => e.Column >= minColOfPreviousSubBlock))
                                    {
                                        isValidBlockItem = false;
                                        rows.Add(lastOrRow + 1);
                                    }
                                }
                            }
                            else
                            {
                                rows.Add(0);
                            }
                        }
                    }

                    if (isValidBlockItem)
                    {
                        foreach (LadderElementViewModel element in blockItems)
                        {
                            orBlocks.Last().Add(element);
                        }
                    }
                    else
                    {
                        if (index == orderedItems.Count - 1)
                        {
                            // The last sub-block is stretched downward while the row just above
                            // its bottom holds a node linking left and down. A nested branch
                            // hanging below therefore stays in the same block, and orLastRow moves
                            // one row per pass.
                            while (items.Any(e => e.Column < orColumn && e.Row == orLastRow - 1 && e.IsDownConnected && e.IsLeftConnected))
                            {
                                foreach (var element in items.Where(e => e.Column <= orColumn && e.Row == orLastRow))
                                {
                                    blockItems.Add(element);
                                }

                                orLastRow++;
                            }
                        }

                        if (blockItems.Any())
                        {
                            orBlocks.Add(blockItems);
                        }
                        else
                        {
                            // A branch with no elements would connect the rail straight to the OR
                            // node, so it is reported as a short circuit using bottomRow.
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_ShortCircuit, bottomRow), orItem, true);
                            return result;
                        }
                    }
                }

                // Each sub-block first checks whether it ends the "AND(" opened by an enclosing
                // right branch, whose (row, column) is the top of OpenParenthesisCells.
                foreach (var orBlock in orBlocks)
                {
                    var closeParenthesis = false;
                    if (OpenParenthesisCells.Any())
                    {
                        var lastOpenParenthesisRow = OpenParenthesisCells[OpenParenthesisCells.Count - 1].Item1;
                        var lastOpenParenthesisCol = OpenParenthesisCells[OpenParenthesisCells.Count - 1].Item2;
                        // Among this block's cells ending in the opening column, the lowest one
                        // that continues to the right is taken as the branch's bottom-left
                        // element.
                        var parenthesisColumnItems = orBlock.Where(i => lastOpenParenthesisCol == i.Column + i.Width - 1);
                        LadderElementViewModel bottomLeftItem = null;
                        foreach (var columnItem in parenthesisColumnItems.OrderByDescending(i => i.Row))
                        {
                            if (columnItem.IsRightConnected)
                            {
                                bottomLeftItem = columnItem;
                                break;
                            }
                        }

                        if (bottomLeftItem != null && bottomLeftItem.IsRightConnected && bottomLeftItem.IsUpConnected)
                        {
                            // The parenthesis can only close here if every cell in the opening
                            // column between the opening row and that element is linked both up
                            // and down, forming one unbroken vertical wire.
                            if (allItems.Where(i => lastOpenParenthesisCol == i.Column + i.Width - 1 && i.Row < bottomLeftItem.Row && i.Row > lastOpenParenthesisRow)
                                    .All(i => i.IsUpConnected && i.IsDownConnected))
                            {
                                if (!bottomLeftItem.IsDownConnected)
                                {
                                    closeParenthesis = true;
                                }
                                else
                                {
                                    // When the element also continues downward, the column below
                                    // is followed. At the first right-going element, its row is
                                    // scanned rightwards to an output, and any element there that
                                    // is not linked to the right cancels the close.
                                    var itemsBelow = allItems.Where(i => i.Column + i.Width == bottomLeftItem.Column + bottomLeftItem.Width && i.Row > bottomLeftItem.Row);
                                    closeParenthesis = true;
                                    foreach (var itemBelow in itemsBelow.OrderBy(i => i.Row))
                                    {
                                        if (!itemBelow.IsUpConnected)
                                        {
                                            break;
                                        }

                                        if (itemBelow.IsRightConnected)
                                        {
                                            foreach (var rowItem in allItems.Where(i => i.Row == itemBelow.Row && i.Column > itemBelow.Column).OrderBy(i => i.Column))
                                            {
                                                if (rowItem.IsFinal)
                                                {
                                                    break;
                                                }

                                                if (!rowItem.IsRightConnected)
                                                {
                                                    closeParenthesis = false;
                                                    break;
                                                }
                                            }

                                            break;
                                        }

                                        if (!itemBelow.IsDownConnected)
                                        {
                                            break;
                                        }
                                    }
                                }

                                if (closeParenthesis)
                                {
                                    var blockIndex = orBlocks.IndexOf(orBlock);
                                    if (blockIndex < orBlocks.Count - 1)
                                    {
                                        // Before closing while later sub-blocks remain, the OR
                                        // column from the opening row down to the next block's top
                                        // row must be continuous. A break there cannot be
                                        // expressed with the parentheses already emitted, so
                                        // conversion stops with a not-reversible error.
                                        var nextSubBlockTopRow = orBlocks[blockIndex + 1].Min(i => i.Row);
                                        var orColumnItems = allItems.Where(i => i.Column + i.Width - 1 == orColumn && i.Row >= lastOpenParenthesisRow && i.Row < nextSubBlockTopRow);
                                        foreach (var orColumnItem in orColumnItems.OrderBy(i => i.Row))
                                        {
                                            if (!orColumnItem.IsDownConnected)
                                            {
                                                result.AddLadderError(LocalizationResources.LadderToIlConversionError_NotReversible, orItem, true);
                                                return result;
                                            }
                                        }
                                    }

                                    // The opening cell is popped. The caller that pushed it sees
                                    // the count drop and knows the bracket is closed by this
                                    // block.
                                    OpenParenthesisCells.RemoveAt(OpenParenthesisCells.Count - 1);
                                }
                            }
                        }
                    }

                    // Sub-blocks are converted without a load, and a failed nested result is
                    // returned unchanged as this call's result.
                    var convertOrBlock = Convert(orBlock, allItems, columnCount, false, isSeveralFunctionBlocks);
                    if (!convertOrBlock.Success)
                    {
                        return convertOrBlock;
                    }

                    if (!result.MainInstructions.Any())
                    {
                        // When the main list is still empty, the branch itself would provide the
                        // first value. Its effective left edge is taken as one column right of the
                        // last element on its top row that is not fed from the left.
                        var minSubBlockCol = orBlock.Min(i => i.Column);
                        var minSubBlockRow = orBlock.Min(i => i.Row);
                        foreach (var rowItem in orBlock.Where(i => i.Row == minSubBlockRow).OrderByDescending(i => i.Column))
                        {
                            if (!rowItem.IsLeftConnected)
                            {
                                minSubBlockCol = rowItem.Column + 1;
                                break;
                            }
                        }

                        // If the branch does not start left of the top row's first column, it is
                        // not really parallel to anything. It is reported as a short circuit at
                        // firstRow + 1.
                        if (minSubBlockCol >= minCol)
                        {
                            var shortCircuitError = string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_ShortCircuit, firstRow + 1);
                            result.AddLadderError(shortCircuitError, orItem, true);
                            return result;
                        }
                    }

                    // A branch made only of wires produces no main instructions and would force
                    // the rung true, so it is reported as a short circuit.
                    if (!convertOrBlock.MainInstructions.Any())
                    {
                        var emptyError = string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_ShortCircuit, orBlock.Min(e => e.Row) + 1);
                        result.AddLadderError(emptyError, orItem, true);
                        return result;
                    }

                    // An OR branch cannot begin with an operator that modifies the accumulator or
                    // with a condition. Each case reports the first matching element in the block,
                    // which may be null, with its descriptor or an empty text.
                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.Equals("N"))
                    {
                        var invalidItem = orBlock.FirstOrDefault(i => i.ElementType == ProgramElementTypes.NotOperator);
                        result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                    ProgramElementTypeFormatter.ToString(ProgramElementTypes.NotOperator),
                                    invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                        return result;
                    }

                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("RISING"))
                    {
                        var invalidItem = orBlock.FirstOrDefault(i => i.ElementType == ProgramElementTypes.RisingOperator);
                        result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                    ProgramElementTypeFormatter.ToString(ProgramElementTypes.RisingOperator),
                                    invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                        return result;
                    }

                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("FALLING"))
                    {
                        var invalidItem = orBlock.FirstOrDefault(i => i.ElementType == ProgramElementTypes.FallingOperator);
                        result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                    ProgramElementTypeFormatter.ToString(ProgramElementTypes.FallingOperator),
                                    invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                        return result;
                    }

                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("XOR"))
                    {
                        var invalidItem = orBlock.FirstOrDefault(i => i.IsXor);
                        result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                    ProgramElementTypeFormatter.ToString(ProgramElementTypes.XorOperator),
                                    invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                        return result;
                    }

                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("IF"))
                    {
                        var invalidItem = orBlock.FirstOrDefault(i => i.ElementType == ProgramElementTypes.IfCondition);
                        result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                    ProgramElementTypeFormatter.ToString(ProgramElementTypes.IfCondition),
                                    invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                        return result;
                    }

                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("ELSE"))
                    {
                        var invalidItem = orBlock.FirstOrDefault(i => i.ElementType == ProgramElementTypes.ElseCondition);
                        result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                    ProgramElementTypeFormatter.ToString(ProgramElementTypes.ElseCondition),
                                    invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                        return result;
                    }

                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("FOR"))
                    {
                        var invalidItem = orBlock.FirstOrDefault(i => i.ElementType == ProgramElementTypes.ForCondition);
                        result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                    ProgramElementTypeFormatter.ToString(ProgramElementTypes.ForCondition),
                                    invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                        return result;
                    }

                    // Outputs and errors from the branch are merged before its main instructions
                    // are joined, so they keep their order relative to this block's own outputs.
                    result.AppendOutputsAndErrors(convertOrBlock);
                    if (convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("AND"))
                    {
                        var cmd = convertOrBlock.MainInstructions.ElementAt(0);
                        // The leading AND text is stripped so the OR joining keyword can take its
                        // place.
                        var cmdNoAnd = new LadderInstruction(cmd.LadderEntityId, cmd.Instruction.Replace("AND", string.Empty));
                        convertOrBlock.ReplaceMainInstruction(0, cmdNoAnd);
                    }

                    // A one-instruction branch is joined directly with OR. Longer branches are
                    // wrapped in "OR(" and ")" so they are evaluated as one term.
                    if (convertOrBlock.MainInstructions.Count() == 1)
                    {
                        result.Concat(convertOrBlock, "OR");
                    }
                    else
                    {
                        // A bracketed branch starting with a constant 1 or 0 means an open or
                        // short path sits at its front. The reported element is the open or short
                        // path sorted by column first and by row as a tie-break, because the
                        // second OrderBy is stable.
                        if (convertOrBlock.Instructions.ElementAt(0).Instruction.Trim().Equals("1") || convertOrBlock.Instructions.ElementAt(0).Instruction.Trim().Equals("0"))
                        {
                            result.AddLadderError(LocalizationResources.LadderToIlConversionError_InvalidOpenOrShortPosition, orBlock.OrderBy(e => e.Row).OrderBy(e => e.Column)
                                .FirstOrDefault(e => e.ElementType == ProgramElementTypes.OpenPath || e.ElementType == ProgramElementTypes.ShortPath), true);
                            return result;
                        }

                        result.Concat(convertOrBlock, "OR(");
                        result.AddMainInstruction(new LadderInstruction(")", false));
                    }

                    if (closeParenthesis)
                    {
                        // This ")" closes the "AND(" that the enclosing right-branch conversion
                        // opened at the cell popped above.
                        result.AddMainInstruction(new LadderInstruction(")", false));
                    }
                }

                if (!hasParallelItemsRight)
                {
                    // With no branch to the right, everything right of the OR column or at and
                    // below orLastRow continues the series. It is converted as one block and ANDed
                    // on.
                    var restItems = items.Where(i => i.Column > orColumn || !(i.Row < orLastRow));
                    var convertRestBlock = Convert(restItems, allItems, columnCount, false, isSeveralFunctionBlocks);
                    result.AppendOutputsAndErrors(convertRestBlock);
                    if (convertRestBlock.MainInstructions.Any())
                    {
                        var prefix = "AND";
                        // The AND prefix is dropped when the continuation already begins with its
                        // own joining keyword or with a modifier that acts on the accumulator.
                        if (convertRestBlock.MainInstructions.First().Instruction.StartsWith("AND")
                                || convertRestBlock.MainInstructions.First().Instruction.Equals("N")
                                || convertRestBlock.MainInstructions.First().Instruction.StartsWith("RISING")
                                || convertRestBlock.MainInstructions.First().Instruction.StartsWith("FALLING")
                                || convertRestBlock.MainInstructions.First().Instruction.StartsWith("XOR")
                                || convertRestBlock.MainInstructions.First().Instruction.StartsWith("OR"))
                        {
                            prefix = string.Empty;
                        }

                        result.Concat(convertRestBlock, prefix);
                    }
                }
            }

            if (hasParallelItemsRight)
            {
                // Right-side candidates are everything right of the OR column or below the top
                // row. Cells already used by an OR sub-block are removed so nothing is emitted
                // twice.
                var rightItems = items.Where(i => i.Column > orColumn || i.Row > firstRow).ToList();
                if (orBlocks.Any())
                {
                    foreach (var block in orBlocks)
                    {
                        foreach (var element in block)
                        {
                            if (rightItems.Contains(element))
                            {
                                rightItems.Remove(element);
                            }
                        }
                    }
                }

                // Only outputs follow when the OR column lies within the last two columns (for
                // example, column 9 or later when columnCount is 11) or when every candidate is an
                // output or wire.
                var onlyOutputs = orColumn >= columnCount - 2 || rightItems.All(i => i.IsFinal || i.IsConnector);
                if (orColumn < columnCount - 2)
                {
                    // When the area right of the column holds only outputs and wires, rows below
                    // orLastRow are followed downward while they stay so, and the area grows over
                    // each linked row. Any real element found instead cancels the outputs-only
                    // case.
                    if (rightItems.Where(i => i.Row >= firstRow && i.Column > orColumn).All(i => i.IsFinal || i.IsConnector))
                    {
                        onlyOutputs = true;
                        foreach (var item in rightItems.OrderBy(i => i.Row).Where(i => i.Row >= orLastRow && !(i.Column < orColumn)))
                        {
                            if (item.IsUpConnected)
                            {
                                if (rightItems.Where(i => i.Row == orLastRow && !(i.Column < orColumn)).All(i => i.IsFinal || i.IsConnector))
                                {
                                    orLastRow = item.Row + item.Height;
                                    continue;
                                }

                                onlyOutputs = false;
                                break;
                            }

                            if (item.Row >= orLastRow)
                            {
                                break;
                            }

                            if (!item.IsFinal && !item.IsConnector)
                            {
                                onlyOutputs = false;
                                break;
                            }
                        }
                    }
                }

                if (onlyOutputs)
                {
                    // In the outputs-only case, every output in the area reads the same
                    // accumulator, so each is added as a plain output with no stack handling.
                    foreach (var item in rightItems.OrderBy(i => i.Row).Where(i => i.Row < orLastRow))
                    {
                        if (item.IsFinal)
                        {
                            result.AddOutputInstruction(new LadderInstruction(item.Entity.Id, item.ToIL(false)));
                        }
                    }

                    return result;
                }

                // The OR node's cell is pushed before converting the right side, and the count is
                // recorded. A drop after the nested call shows that some sub-block closed the
                // bracket.
                OpenParenthesisCells.Add(new Tuple<int, int>(orItem.Row, orColumn));
                var openParenthesisCount = OpenParenthesisCells.Count;
                var convertRightBlock = Convert(rightItems, allItems, columnCount, false, isSeveralFunctionBlocks);
                // An empty right-side conversion returns its own errors when it failed, or an
                // empty-block error at the OR node when it succeeded with nothing.
                if (convertRightBlock.Instructions.Count() == 0)
                {
                    if (!convertRightBlock.Success)
                    {
                        result.AppendOutputsAndErrors(convertRightBlock);
                    }
                    else
                    {
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_EmptyBlock, orItem, true);
                    }

                    return result;
                }

                var hasOutputBlocks = false;
                var isNotReversible = false;
                // Stack handling is needed when the right side already uses the stack, or when it
                // emits some but not all of the right-side outputs, meaning other outputs sit on
                // separate branches that need the saved value.
                if (convertRightBlock.StackInstructions.Count() > 0
                        || (convertRightBlock.OutputInstructions.Count() > 0 && convertRightBlock.OutputInstructions.Count() < rightItems.Count(i => i.IsFinal)))
                {
                    var stackInstructions = new List<LadderInstruction>();
                    var prefix = string.Empty;
                    // Unless the right block already starts with MPS, the accumulator is saved
                    // with MPS, or read with MRD when this result already holds stack
                    // instructions. The block's first instruction gets AND only if it carries no
                    // joining keyword or modifier of its own.
                    if (!string.Equals("MPS", convertRightBlock.Instructions.First().Instruction))
                    {
                        var cpu = "MRD";
                        if (!result.StackInstructions.Any())
                        {
                            cpu = "MPS";
                        }

                        stackInstructions.Add(new LadderInstruction(cpu, false));
                        if (convertRightBlock.MainInstructions.Count() > 0
                                && !convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("OR")
                                && !convertRightBlock.MainInstructions.ElementAt(0).Instruction.Equals("N")
                                && !convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("RISING")
                                && !convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("FALLING")
                                && !convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("AND")
                                && !convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("XOR"))
                        {
                            prefix = "AND";
                        }
                    }

                    // An unchanged count means no sub-block closed the pushed cell. The cell is
                    // popped here and isNotReversible is set, which is reported later only if no
                    // output branch is found.
                    if (OpenParenthesisCells.Count == openParenthesisCount)
                    {
                        OpenParenthesisCells.RemoveAt(OpenParenthesisCells.Count - 1);
                        isNotReversible = true;
                    }
                    else if (OpenParenthesisCells.Count < openParenthesisCount && !string.IsNullOrEmpty(prefix))
                    {
                        // When the bracket was closed inside the right block, its first term opens
                        // with "AND(". A constant 1 or 0 there is rejected as a misplaced open or
                        // short path.
                        prefix += "(";
                        if (convertRightBlock.Instructions.ElementAt(0).Instruction.Trim().Equals("1") || convertRightBlock.Instructions.ElementAt(0).Instruction.Trim().Equals("0"))
                        {
                            result.AddLadderError(LocalizationResources.LadderToIlConversionError_InvalidOpenOrShortPosition, rightItems.OrderBy(e => e.Row).OrderBy(e => e.Column)
                                .FirstOrDefault(e => e.ElementType == ProgramElementTypes.OpenPath || e.ElementType == ProgramElementTypes.ShortPath), true);
                            return result;
                        }
                    }

                    stackInstructions.Add(new LadderInstruction(convertRightBlock.Instructions.First().LadderEntityId, string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, convertRightBlock.Instructions.First().Instruction)));
                    for (var j = 1; j < convertRightBlock.Instructions.Count(); j++)
                    {
                        stackInstructions.Add(convertRightBlock.Instructions.ElementAt(j));
                    }

                    var bentItems = new List<LadderElementViewModel>();
                    // bentItems are the cells down the OR column, continuous from the top, that
                    // branch off to the right. Each marks the top of a right-hand output branch.
                    foreach (var columnItem in items.Where(i => i.Column + i.Width - 1 == orColumn && i.Row > firstRow).OrderBy(c => c.Row))
                    {
                        if (!columnItem.IsUpConnected)
                        {
                            break;
                        }

                        if (columnItem.IsRightConnected && columnItem.IsUpConnected)
                        {
                            bentItems.Add(columnItem);
                        }
                    }

                    foreach (var bentItem in bentItems.ToList())
                    {
                        var bentRow = bentItem.Row;
                        // A bent cell is dropped when its row already has an upward link right of
                        // the column, because that row is then part of a branch joined higher up.
                        if (items.Any(e => e.Column > orColumn && e.Row == bentRow && e.IsUpConnected))
                        {
                            bentItems.Remove(bentItem);
                        }
                    }

                    for (var bentIndex = 0; bentIndex < bentItems.Count; bentIndex++)
                    {
                        var topRow = bentItems[bentIndex].Row;
                        int bottomRow;
                        if (bentIndex < bentItems.Count - 1)
                        {
                            bottomRow = bentItems[bentIndex + 1].Row;
                        }
                        else
                        {
                            // The last branch is extended while the row above its bottom has a
                            // downward link, so outputs stacked below it stay in the same branch.
                            while (rightItems.Any(e => e.Row == orLastRow - 1 && e.IsDownConnected))
                            {
                                orLastRow++;
                            }

                            bottomRow = orLastRow;
                        }

                        if (rightItems.Any(e => e.Row >= topRow && e.Row < bottomRow))
                        {
                            orBlocks.Add(rightItems.Where(e => e.Row >= topRow && e.Row < bottomRow).ToList());
                        }
                    }

                    // orBlocks now holds any left OR blocks followed by the right branches. Only
                    // blocks that contain an output become stack branches.
                    for (var orBlockIndex = 0; orBlockIndex < orBlocks.Count; orBlockIndex++)
                    {
                        var orBlock = orBlocks[orBlockIndex];

                        if (orBlock.Any(e => e.IsFinal))
                        {
                            hasOutputBlocks = true;
                            // Each output branch pushes its own top row as an opening cell, so a
                            // nested close inside it can be detected the same way as for the main
                            // right block.
                            OpenParenthesisCells.Add(new Tuple<int, int>(orBlock.Min(i1 => i1.Row), orColumn));
                            openParenthesisCount = OpenParenthesisCells.Count;
                            var convertOrBlock = Convert(orBlock, allItems, columnCount, false, isSeveralFunctionBlocks);
                            if (!convertOrBlock.Success)
                            {
                                result.AppendOutputsAndErrors(convertOrBlock);
                                return result;
                            }

                            if (!convertOrBlock.Instructions.Any())
                            {
                                result.AddLadderError(LocalizationResources.LadderToIlConversionError_EmptyBlock, orBlock.FirstOrDefault(), true);
                                return result;
                            }

                            // Middle branches read the saved value with MRD, and the last one pops
                            // it with MPP. If the final block has no output and will not be
                            // emitted, the one before it takes MPP. For example, with three blocks
                            // where only the first two have outputs, they get MRD then MPP.
                            var cpu = "MRD";
                            if (orBlockIndex == (orBlocks.Count - 1))
                            {
                                cpu = "MPP";
                            }
                            else if (orBlockIndex == (orBlocks.Count - 2) && !orBlocks[orBlockIndex + 1].Any(e => e.IsFinal))
                            {
                                cpu = "MPP";
                            }

                            var containsBrackets = false;
                            if (OpenParenthesisCells.Count == openParenthesisCount)
                            {
                                OpenParenthesisCells.RemoveAt(OpenParenthesisCells.Count - 1);
                            }
                            else if (OpenParenthesisCells.Count < openParenthesisCount)
                            {
                                // check it is really closed shorted element from left
                                var closeShortItem = true;
                                // When the nested call closed the bracket, this checks whether the
                                // branch's first left-fed cell in the OR column runs right without
                                // meeting an upward link. In that case the closing ")" belongs to
                                // a real bracket.
                                var firstLeftConnectedItemInOrColumn = orBlock.Where(i => i.Column + i.Width == orColumn + 1 && i.IsLeftConnected).OrderBy(i => i.Row).FirstOrDefault();

                                if (firstLeftConnectedItemInOrColumn != null)
                                {
                                    foreach (var currItem in orBlock.Where(i => i.Row == firstLeftConnectedItemInOrColumn.Row && i.Column + i.Width > orColumn + 1).OrderBy(i => i.Column))
                                    {
                                        if (currItem.IsUpConnected)
                                        {
                                            closeShortItem = false;
                                            break;
                                        }

                                        if (!currItem.IsRightConnected)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // Brackets are kept when the check above holds or the unmatched
                                // ")" is not the last main instruction. Otherwise that ")" is
                                // removed, since no "AND(" is emitted for it.
                                var closeParenthesisIndex = FindSingleClosingParenthesis(convertOrBlock.MainInstructions);
                                if (closeShortItem || closeParenthesisIndex != convertOrBlock.MainInstructions.Count() - 1)
                                {
                                    containsBrackets = true;
                                }
                                else
                                {
                                    convertOrBlock.RemoveMainInstruction(closeParenthesisIndex);
                                }
                            }

                            stackInstructions.Add(new LadderInstruction(cpu, false));
                            // A branch of one instruction is copied as is after the stack
                            // operation.
                            if (convertOrBlock.Instructions.Count() <= 1)
                            {
                                stackInstructions.Add(convertOrBlock.Instructions.First());
                            }
                            else
                            {
                                prefix = "AND";
                                if (!convertOrBlock.MainInstructions.Any()
                                        || convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("XOR")
                                        || convertOrBlock.MainInstructions.ElementAt(0).Instruction.Equals("N")
                                        || convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("RISING")
                                        || convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("FALLING")
                                        || convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("AND")
                                        || convertOrBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("OR"))
                                {
                                    prefix = string.Empty;
                                }
                                else if (containsBrackets)
                                {
                                    prefix += "(";
                                    if (convertOrBlock.Instructions.ElementAt(0).Instruction.Trim().Equals("1") || convertOrBlock.Instructions.ElementAt(0).Instruction.Trim().Equals("0"))
                                    {
                                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_InvalidOpenOrShortPosition, orBlock.OrderBy(e => e.Row).OrderBy(e => e.Column)
                                            .FirstOrDefault(e => e.ElementType == ProgramElementTypes.OpenPath || e.ElementType == ProgramElementTypes.ShortPath), true);
                                        return result;
                                    }
                                }

                                // A branch that starts with its own MPS drops that MPS. The stack
                                // operation just added becomes MRD, so the saved value is read
                                // without pushing it twice.
                                if (convertOrBlock.Instructions.First().Instruction == "MPS")
                                {
                                    stackInstructions[stackInstructions.Count - 1] = new LadderInstruction("MRD", false);
                                }
                                else
                                {
                                    stackInstructions.Add(new LadderInstruction(convertOrBlock.Instructions.First().LadderEntityId, string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, convertOrBlock.Instructions.First().Instruction)));
                                }

                                for (var j = 1; j < convertOrBlock.Instructions.Count(); j++)
                                {
                                    stackInstructions.Add(convertOrBlock.Instructions.ElementAt(j));
                                }
                            }
                        }
                    }

                    if (hasOutputBlocks)
                    {
                        // The stack instructions are copied while push and pop pairing is tracked.
                        // unpairedMps counts MPS not yet popped, firstMpsIndex holds the result
                        // index of the first MPP since the last MPS (or -1), and lastMrdIndex
                        // holds the last MRD.
                        var firstMpsIndex = -1;
                        var lastMrdIndex = -1;
                        var hasMrdWithoutMps = false;
                        var unpairedMps = 0;

                        foreach (var item in stackInstructions)
                        {
                            result.AddStackInstruction(item);

                            if (item.Instruction == "MPS")
                            {
                                unpairedMps++;
                                firstMpsIndex = -1;
                            }
                            else if (item.Instruction == "MRD")
                            {
                                lastMrdIndex = result.StackInstructions.Count() - 1;
                                if (unpairedMps <= 0 && firstMpsIndex != -1)
                                {
                                    hasMrdWithoutMps = true;
                                }
                            }
                            else if (item.Instruction == "MPP")
                            {
                                if (firstMpsIndex == -1)
                                {
                                    firstMpsIndex = result.IndexOfFirstInstruction("MPP");
                                }
                                else if (unpairedMps <= 0)
                                {
                                    hasMrdWithoutMps = true;
                                }

                                if (unpairedMps > 0)
                                {
                                    unpairedMps--;
                                }
                            }
                        }

                        // A push never popped is closed by turning the last MRD into MPP. For
                        // example, MPS, MRD, MRD becomes MPS, MRD, MPP.
                        if (firstMpsIndex == -1 && unpairedMps > 0 && lastMrdIndex != -1)
                        {
                            result.ReplaceStackInstruction(lastMrdIndex, new LadderInstruction("MPP", false));
                        }
                        else if (hasMrdWithoutMps && firstMpsIndex >= 0)
                        {
                            result.ReplaceStackInstruction(firstMpsIndex, new LadderInstruction("MRD", false));
                        }
                    }
                }

                if (!hasOutputBlocks)
                {
                    // An unclosed bracket with no output branches cannot be expressed as IL, so
                    // conversion stops with a not-reversible error at the OR node.
                    if (isNotReversible)
                    {
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_NotReversible, orItem, true);
                        return result;
                    }
                }

                if (!hasOutputBlocks)
                {
                    result.AppendOutputsAndErrors(convertRightBlock);
                    if (convertRightBlock.MainInstructions.Any())
                    {
                        // A series right block cannot begin with a modifier or a condition,
                        // because it is joined to what lies left of the OR. Each case reports the
                        // first matching right-side element.
                        if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.Equals("N"))
                        {
                            var invalidItem = rightItems.FirstOrDefault(i => i.ElementType == ProgramElementTypes.NotOperator);
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                        ProgramElementTypeFormatter.ToString(ProgramElementTypes.NotOperator),
                                        invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                            return result;
                        }

                        if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("RISING"))
                        {
                            var invalidItem = rightItems.FirstOrDefault(i => i.ElementType == ProgramElementTypes.RisingOperator);
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                        ProgramElementTypeFormatter.ToString(ProgramElementTypes.RisingOperator),
                                        invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                            return result;
                        }

                        if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("FALLING"))
                        {
                            var invalidItem = rightItems.FirstOrDefault(i => i.ElementType == ProgramElementTypes.FallingOperator);
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                        ProgramElementTypeFormatter.ToString(ProgramElementTypes.FallingOperator),
                                        invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                            return result;
                        }

                        if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("XOR"))
                        {
                            var invalidItem = rightItems.FirstOrDefault(i => i.IsXor);
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                        ProgramElementTypeFormatter.ToString(ProgramElementTypes.XorOperator),
                                        invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                            return result;
                        }

                        if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("IF"))
                        {
                            var invalidItem = rightItems.FirstOrDefault(i => i.ElementType == ProgramElementTypes.IfCondition);
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                        ProgramElementTypeFormatter.ToString(ProgramElementTypes.IfCondition),
                                        invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                            return result;
                        }

                        if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("ELSE"))
                        {
                            var invalidItem = rightItems.FirstOrDefault(i => i.ElementType == ProgramElementTypes.ElseCondition);
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                        ProgramElementTypeFormatter.ToString(ProgramElementTypes.ElseCondition),
                                        invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                            return result;
                        }

                        if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("FOR"))
                        {
                            var invalidItem = rightItems.FirstOrDefault(i => i.ElementType == ProgramElementTypes.ForCondition);
                            result.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderToIlConversionError_InvalidNotXorRisingFallingPosition,
                                        ProgramElementTypeFormatter.ToString(ProgramElementTypes.ForCondition),
                                        invalidItem != null ? invalidItem.Entity.Descriptor : string.Empty), invalidItem, true);
                            return result;
                        }

                        // By default the right block is joined as "AND(". isNotFirst stays true
                        // while some main instruction precedes it and the banner still opens a
                        // bracket.
                        var banner = "AND(";
                        var isNotFirst = true;
                        // When the only main instruction so far is the constant load, the right
                        // block can be loaded directly in its place.
                        if (result.MainInstructions.Count() == 1)
                        {
                            var item = result.MainInstructions.ElementAt(0);
                            if (item.Equals(string.Format(CultureInfo.InvariantCulture, "{0} 1", "LD")))
                            {
                                // replace "LD 1 AND(" as "LD"
                                banner = "LD";
                                isNotFirst = false;
                                result.ClearMainInstructions();

                                // neary parallel can be with ld. then remove the OR at the beginning
                                var cmd = convertRightBlock.MainInstructions.ElementAt(0);
                                if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("OR"))
                                {
                                    var cmdNoOr = new LadderInstruction(cmd.LadderEntityId, cmd.Instruction.Substring("OR".Length));
                                    convertRightBlock.ReplaceMainInstruction(0, cmdNoOr);
                                }

                                // neary parallel can be with ld 1 and. then remove and
                                if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("AND"))
                                {
                                    var cmdNoAnd = new LadderInstruction(cmd.LadderEntityId,
                                            cmd.Instruction.Substring("AND".Length));
                                    convertRightBlock.ReplaceMainInstruction(0, cmdNoAnd);
                                }
                            }
                        }

                        if (isNotFirst)
                        {
                            // A right block that starts with a joining keyword or modifier is
                            // appended without a banner. Opening a bracket is then not needed.
                            if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("XOR")
                                || convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("OR")
                                || convertRightBlock.MainInstructions.ElementAt(0).Instruction.Equals("N")
                                || convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("RISING")
                                || convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("FALLING")
                                || convertRightBlock.MainInstructions.ElementAt(0).Instruction.StartsWith("AND"))
                            {
                                banner = string.Empty;
                                isNotFirst = false;
                            }
                            else if (convertRightBlock.MainInstructions.ElementAt(0).Instruction.Trim().Equals("1")
                                    || convertRightBlock.MainInstructions.ElementAt(0).Instruction.Trim().Equals("0"))
                            {
                                // A bracketed right block starting with a constant 1 or 0 has an
                                // open or short path at its front and is rejected.
                                result.AddLadderError(LocalizationResources.LadderToIlConversionError_InvalidOpenOrShortPosition, rightItems.OrderBy(e => e.Row).OrderBy(e => e.Column)
                                    .FirstOrDefault(e => e.ElementType == ProgramElementTypes.OpenPath || e.ElementType == ProgramElementTypes.ShortPath), true);
                                return result;
                            }
                        }

                        if (!isNotFirst)
                        {
                            // No bracket is opened when the block is loaded directly or joined
                            // without a banner. Its unmatched ")", if present, is removed to keep
                            // the parentheses balanced.
                            var lastCloseParenthesisIndex = FindSingleClosingParenthesis(convertRightBlock.MainInstructions);
                            if (lastCloseParenthesisIndex >= 0 && lastCloseParenthesisIndex < convertRightBlock.MainInstructions.Count())
                            {
                                convertRightBlock.RemoveMainInstruction(lastCloseParenthesisIndex);
                            }
                        }

                        // With the "AND(" banner, the right block's own unmatched ")" (added when
                        // a sub-block closed the pushed cell) closes the bracket.
                        result.Concat(convertRightBlock, banner);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the closing parenthesis.
        /// </summary>
        /// <param name="instructions">The instructions.</param>
        /// <returns>System.Int32.</returns>
        private static int FindSingleClosingParenthesis(IEnumerable<LadderInstruction> instructions)
        {
            // Depth counts "AND(" and "OR(" openings against ")" closings, and currParenthCount is
            // simply the index of the current instruction. The first ")" that takes the depth
            // below zero is unmatched within the list, and its index is returned, or -1 if none
            // exists. For example, A, OR(, B, ), ) has depth 1, then 0, then -1, so it returns 4.
            var pastParenthCount = 0;
            var currParenthCount = 0;
            foreach (var instruction in instructions)
            {
                var ins = instruction.Instruction;

                if (ins.StartsWith("AND(") ||
                    ins.StartsWith("OR("))
                {
                    pastParenthCount++;
                }
                else if (ins.Equals(")"))
                {
                    pastParenthCount--;

                    if (pastParenthCount < 0)
                    {
                        return currParenthCount;
                    }
                }

                currParenthCount++;
            }

            return -1;
        }
    }
}
