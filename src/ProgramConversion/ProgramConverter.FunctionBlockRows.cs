/*
 * Groups the ladder elements around a function block into one branch per pin: elements left of the
 * block for each input, right of it for each output, and coil-ended branches keyed by the coil's
 * descriptor. Each collector works on a private copy of the element list and processes pins or
 * coils from the bottom row upward. Elements claimed by one branch are removed from that copy so
 * that later branches cannot claim them again. The two row walkers trace one pin's row cell by
 * cell, moving by element widths and jumping to other rows where vertical links connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        /// <summary>
        /// Builds a map from input name to that input's branch elements; input i lives on row Row +
        /// i. Dictionary.Add throws if two inputs share a name.
        /// </summary>
        private static Dictionary<string, List<LadderElementViewModel>> GetFunctionBlockInputItems(
            IEnumerable<LadderElementViewModel> items, LadderFunctionBlockViewModel functionBlock)
        {
            var inputsByDescriptor = new Dictionary<string, List<LadderElementViewModel>>();

            var sourceItems = items.ToList();
            var blockColumn = functionBlock.Column;
            var blockRow = functionBlock.Row;

            // Goes from the last input to the first, so with Row 2 and three inputs the rows
            // visited are 4, 3, then 2, and lower inputs claim shared elements first.
            for (var inputIndex = functionBlock.Inputs.Count - 1; inputIndex >= 0; inputIndex--)
            {
                var inputBranchItem = GetFunctionBlocksInputRowItems(sourceItems, blockColumn, blockRow + inputIndex, false);
                foreach (var item in inputBranchItem)
                {
                    sourceItems.Remove(item);
                }

                // If no item has been found, set default one
                if (!inputBranchItem.Any())
                {
                    // The fallback is searched in the full input list, not the shrinking copy, so
                    // the same fallback element can appear under several inputs.
                    var defaultInputItem = items.FirstOrDefault(i => !i.IsCoil && i.Row == 1);
                    if (defaultInputItem != null)
                    {
                        inputBranchItem.Add(defaultInputItem);
                    }
                }

                inputsByDescriptor.Add(functionBlock.Inputs[inputIndex], inputBranchItem);
            }
            return inputsByDescriptor;
        }

        /// <summary>
        /// Maps each coil that has a non-empty descriptor to its branch, with the coil itself added
        /// last. Coils are handled from the highest row number upward, and a repeated descriptor
        /// makes Add throw.
        /// </summary>
        private static Dictionary<string, List<LadderElementViewModel>> GetFunctionBlockInputCompliantItems(
            IEnumerable<LadderElementViewModel> items)
        {
            var inputsByDescriptor = new Dictionary<string, List<LadderElementViewModel>>();

            var sourceItems = items.ToList();

            // Default compliant items
            var compliantItems = items.Where(i => i.IsCoil && !string.IsNullOrEmpty(i.Entity.Descriptor))
                .ToList();

            foreach (var compliantItem in compliantItems.OrderByDescending(i => i.Row))
            {
                // The search starts at the coil's own cell.
                var branchItems = GetFunctionBlocksInputRowItems(sourceItems, compliantItem.Column, compliantItem.Row, false);
                branchItems.Add(compliantItem);
                foreach (var item in branchItems)
                {
                    sourceItems.Remove(item);
                }
                inputsByDescriptor.Add(compliantItem.Entity.Descriptor, branchItems);
            }

            return inputsByDescriptor;
        }

        /// <summary>
        /// Return left items of block from its row
        /// </summary>
        private static List<LadderElementViewModel> GetFunctionBlockInputRowItems(IEnumerable<LadderElementViewModel> items, int blockColumn, int inputRow)
        {
            var result = new List<LadderElementViewModel>();

            // The walk only begins if an element sits directly left of the block on this row and
            // is right-connected.
            var inputItem = items.FirstOrDefault(i => i.Row == inputRow && i.Column == blockColumn - 1);
            if (inputItem == null || !inputItem.IsRightConnected)
            {
                return result;
            }

            var row = inputRow;
            // The walk starts in the column just left of the block and moves left by element widths. It stops
            // at column 0 or at the first empty cell.
            var col = blockColumn - 1;
            // Column 0 is never visited, so an element there is not collected.
            while (col > 0)
            {
                var currentItem = items.FirstOrDefault(i => i.Row == row && i.Column == col);
                if (currentItem == null)
                {
                    break;
                }

                // An up-connected cell means the path joins from another row. The walk switches to
                // the lowest left-connected, non-up-connected element in this column and takes
                // every connected element on that row at or left of this column.
                if (currentItem.IsUpConnected)
                {
                    var leftConnectedItem = items
                        .Where(i => i.IsLeftConnected && !i.IsUpConnected && i.Column == col)
                        .OrderByDescending(i => i.Row).FirstOrDefault();
                    if (leftConnectedItem != null)
                    {
                        var branchItems = items.Where(i => i.Row == leftConnectedItem.Row && i.Column <= col && (i.IsRightConnected || i.IsLeftConnected)).ToList();
                        foreach (var item in branchItems)
                        {
                            if (!result.Contains(item))
                            {
                                result.Add(item);
                            }
                        }
                        row = leftConnectedItem.Row;
                        // Subtracting the element's width lands on the cell just left of it: an
                        // element at column 5 with width 2 moves the walk to column 3.
                        col -= leftConnectedItem.Width;
                    }
                    else
                    {
                        // With no row to switch to, this cell is skipped without being added to
                        // the result.
                        col -= currentItem.Width;
                    }
                }
                else
                {
                    // All elements sharing this cell are collected, not only the first match.
                    var currentItems = items.Where(i => i.Row == row && i.Column == col).ToList();
                    foreach (var item in currentItems)
                    {
                        if (!result.Contains(item))
                        {
                            result.Add(item);
                        }
                    }

                    // A down-connected element that has no left link needs a lower row to
                    // continue. The walk picks the topmost left-connected, non-down-connected
                    // element in this column.
                    if (currentItem.IsDownConnected && !currentItem.IsLeftConnected)
                    {
                        var downConnectedItem = items.Where(i => i.IsLeftConnected && !i.IsDownConnected && i.Column == col).OrderBy(i => i.Row).FirstOrDefault(i => i.IsLeftConnected);

                        if (downConnectedItem != null)
                        {
                            row = downConnectedItem.Row;
                            col -= downConnectedItem.Width;
                        }
                        else
                        {
                            // If there is no such row, the branch is treated as broken and the
                            // whole result is discarded.
                            return new List<LadderElementViewModel>();
                        }
                    }
                    else
                    {
                        col -= currentItem.Width;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one branch per output in the same order as Outputs, with no names attached.
        /// </summary>
        private static List<List<LadderElementViewModel>> GetFunctionBlockOutputItems(IEnumerable<LadderElementViewModel> items, LadderFunctionBlockViewModel functionBlock, int columnCount)
        {
            var outputsByDescriptor = new List<List<LadderElementViewModel>>();

            var sourceItems = items.ToList();
            // Outputs start in the first column after the block, for example column 5 for a block
            // at column 3 with width 2.
            var blockColumn = functionBlock.Column + functionBlock.Width;
            var blockRow = functionBlock.Row;

            for (var outputIndex = functionBlock.Outputs.Count - 1; outputIndex >= 0; outputIndex--)
            {
                var outputBranchItem = GetFunctionBlockOutputRowItems(sourceItems, blockColumn, blockRow + outputIndex, columnCount);
                foreach (var item in outputBranchItem)
                {
                    sourceItems.Remove(item);
                }

                // Because outputs are handled bottom-up, inserting at the front restores the order
                // of the output indices.
                outputsByDescriptor.Insert(0, outputBranchItem);
            }
            return outputsByDescriptor;
        }

        /// <summary>
        /// Return right items of block from its row
        /// </summary>
        private static List<LadderElementViewModel> GetFunctionBlockOutputRowItems(IEnumerable<LadderElementViewModel> items, int blockColumn, int outputRow,int columnCount)
        {
            var result = new List<LadderElementViewModel>();

            var outputItem = items.FirstOrDefault(i => i.Row == outputRow && i.Column == blockColumn);
            // The walk is skipped when the first cell is a vertical element that has no left link.
            if (outputItem == null || (outputItem.IsVertical && !outputItem.IsLeftConnected))
            {
                return result;
            }

            var row = outputRow;
            var col = blockColumn;
            // The walk is bounded by the grid width, so it ends at the last column even when cells
            // keep matching.
            while (col < columnCount)
            {
                var currentItem = items.FirstOrDefault(i => i.Row == row && i.Column == col);
                if (currentItem == null)
                {
                    break;
                }

                // This mirrors the input side: it takes the lowest right-connected,
                // non-up-connected element in this column and collects connected elements on its
                // row at or right of this column. The column is not moved here; it advances below
                // by the current cell's width.
                if (currentItem.IsUpConnected)
                {
                    var rightConnectedItem = items
                        .Where(i => i.IsRightConnected && !i.IsUpConnected && i.Column == col)
                        .OrderByDescending(i => i.Row).FirstOrDefault();
                    if (rightConnectedItem != null)
                    {
                        var branchItems = items.Where(i => i.Row == rightConnectedItem.Row && i.Column >= col && (i.IsRightConnected || i.IsLeftConnected)).ToList();
                        foreach (var item in branchItems)
                        {
                            if (!result.Contains(item))
                            {
                                result.Add(item);
                            }
                        }
                        row = rightConnectedItem.Row;
                    }
                }
                else
                {
                    var currentItems = items.Where(i => i.Row == row && i.Column == col).ToList();
                    foreach (var item in currentItems)
                    {
                        if (!result.Contains(item))
                        {
                            result.Add(item);
                        }

                    }
                    // Unlike the input walker, a missing lower row leaves the row unchanged, and
                    // the walk continues instead of discarding the result.
                    if (currentItem.IsDownConnected && !currentItem.IsRightConnected)
                    {
                        var downConnectedItem = items.Where(i => i.IsRightConnected && !i.IsDownConnected && i.Column == col).OrderBy(i => i.Row).FirstOrDefault(i => i.IsRightConnected);

                        if (downConnectedItem != null)
                        {
                            row = downConnectedItem.Row;
                        }
                    }
                }
                // The column always advances by the width of the cell found on the previous row,
                // even when the row has just switched.
                col += currentItem.Width;
            }

            return result;
        }
    }
}
