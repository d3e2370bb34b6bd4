/*
 * Builds and prunes the ladder elements that feed function block inputs and named coils.
 * FixInputItemsConnections edits an input network in place. It drops up-and-right branches that
 * return nowhere, then clears right connections that have no neighbour. The two dictionary
 * builders group elements per block input or per coil, both through
 * GetFunctionBlocksInputRowItems, which starts from the element ending just left of a given column
 * and passes the rest of the work to IncrementalLeftSearch. When that element is another function
 * block, the row resolves to a temporary contact only if the shared _ladderTempAddress and
 * _tempCoilEquivalent tables hold matching entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System.Windows;
using System.Windows.Controls;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        #region ProgramConverter
        /// <summary>
        /// both first time and after existing item modification on program screen.
        /// </summary>
        /// <param name="inputItems"></param>
        public static void FixInputItemsConnections(List<LadderElementViewModel> inputItems)
        {
            // Removals are collected here and applied after the first scan, because removing from
            // inputItems while indexing it would shift the loop.
            List<LadderElementViewModel> toDelete = new List<LadderElementViewModel>();
            // With zero or one element there is nothing to prune, and index 0 is never taken as
            // inputItem in either pass.
            if (inputItems.Count < 2)
            {
                return;
            }

            for (int index = 1; index < inputItems.Count; index++)
            {
                LadderElementViewModel inputItem = inputItems.ElementAt(index);

                // Only an element whose connections are exactly Up and Right, with no other flag
                // set, is checked for a dangling branch.
                if (inputItem.Connections != (Connections.Up | Connections.Right))
                {
                    continue;
                }

                // This is the cell just right of the element's bottom-right cell: Column 3, Width
                // 1, Row 2, Height 1 gives column 4, row 2. The search matches any element whose
                // span covers that cell, so wide or tall neighbours count.
                int expectedRightColumn = inputItem.Column + inputItem.Width - 1 + 1;
                int expectedRightRow = inputItem.Row + inputItem.Height - 1;

                var rightElement = inputItems.FirstOrDefault(i => i.Row <= expectedRightRow
                                                                  && i.Row + i.Height - 1 >= expectedRightRow
                                                                  && i.Column <= expectedRightColumn
                                                                  && i.Column + i.Width - 1 >= expectedRightColumn);
                // An up-and-right element with nothing on its right has no return path, so the
                // walk goes up its right-edge column looking for where the branch rejoins.
                if (rightElement == null)
                {
                    int expectedUpColumn = inputItem.Column + inputItem.Width - 1;
                    // The walk starts one row above the element's bottom row, in its rightmost
                    // column; with the example above that is column 3, row 1.
                    int expectedUpRow = inputItem.Row + inputItem.Height - 1 - 1;
                    bool keepRunning = true;
                    while (keepRunning)
                    {
                        var upItem = inputItems.FirstOrDefault(i => i.Row <= expectedUpRow
                                                                    && i.Row + i.Height - 1 >= expectedUpRow
                                                                    && i.Column <= expectedUpColumn
                                                                    && i.Column + i.Width - 1 >= expectedUpColumn);

                        // If nothing is found above, the walk ends without deleting inputItem, but
                        // any upItems already queued are still removed.
                        if (upItem == null)
                        {
                            break;
                        }

                        expectedRightColumn = upItem.Column + upItem.Width - 1 + 1;
                        expectedRightRow = upItem.Row + upItem.Height - 1;

                        rightElement = inputItems.FirstOrDefault(i => i.Row <= expectedRightRow
                                                                      && i.Row + i.Height - 1 >= expectedRightRow
                                                                      && i.Column <= expectedRightColumn
                                                                      && i.Column + i.Width - 1 >= expectedRightColumn);

                        int expectedLeftColumn = upItem.Column - 1;
                        int expectedLeftRow = upItem.Row + upItem.Height - 1;

                        var leftElement = inputItems.FirstOrDefault(i => i.Row <= expectedLeftRow
                                                                         && i.Row + i.Height - 1 >= expectedLeftRow
                                                                         && i.Column <= expectedLeftColumn
                                                                         && i.Column + i.Width - 1 >= expectedLeftColumn);

                        // The walk stops at the first element above that has a real neighbour on a
                        // connected side, or at the anchor at index 0. That element loses its Down
                        // link and the dangling inputItem is removed. Otherwise the element above
                        // belongs to the dead branch and is queued for removal.
                        if ((upItem.IsRightConnected && rightElement != null)
                            || (upItem.IsLeftConnected && leftElement != null)
                            || upItem == inputItems.ElementAt(0))
                        {
                            upItem.Connections &= ~Connections.Down;
                            keepRunning = false;
                            toDelete.Add(inputItem);
                        }
                        else
                        {
                            toDelete.Add(upItem);
                        }

                        // The column stays fixed while the row moves up by one each step.
                        expectedUpRow--;
                    }
                }
            }

            foreach (LadderElementViewModel item in toDelete)
            {
                inputItems.Remove(item);
            }

            toDelete.Clear();

            // Pruning may have left fewer than two elements, so the guard is repeated.
            if (inputItems.Count < 2)
            {
                return;
            }

            // This pass runs over the pruned list, so neighbours removed in the first pass now
            // count as missing.
            for (int index = 1; index < inputItems.Count; index++)
            {
                LadderElementViewModel inputItem = inputItems.ElementAt(index);

                // If it is right connected but it is the last element to the right in the block, need to remove the right connection.
                if (inputItem.IsRightConnected)
                {
                    int expectedRightColumn = inputItem.Column + inputItem.Width - 1 + 1;
                    int expectedRightRow = inputItem.Row + inputItem.Height - 1;

                    var actualRightItem = inputItems.FirstOrDefault(i => i.Row <= expectedRightRow
                                                                            && expectedRightRow <= i.Row + i.Height - 1
                                                                            && i.Column <= expectedRightColumn
                                                                            && expectedRightColumn <= i.Column + i.Width - 1);

                    if (actualRightItem == null)
                    {
                        // Remove the right connection of the most right element.
                        inputItem.Entity.ChosenConnection &= ~Connections.Right;
                        // Both the entity's ChosenConnection and the view model's Connections are
                        // cleared, so the stored entity and the view model carry the same flags.
                        inputItem.Connections &= ~Connections.Right;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each input name of the block to the elements wired into that input, searched at the
        /// block's own column on the row given by the block's Row plus the input's index.
        /// </summary>
        private static Dictionary<string, List<LadderElementViewModel>> GetFunctionBlocksInputItems(List<LadderElementViewModel> items, LadderFunctionBlockViewModel functionBlock)
        {
            Dictionary<string, List<LadderElementViewModel>> res = new Dictionary<string, List<LadderElementViewModel>>();
            List<LadderElementViewModel> allItems = items;
            int blockColumn = functionBlock.Column;
            int blockRow = functionBlock.Row;

            List<LadderElementViewModel> blockInputItems = new List<LadderElementViewModel>();
            // Inputs are visited from last to first, so insertion order starts with the bottom
            // input. Input names must be distinct, because Dictionary.Add throws on a repeated
            // key.
            for (int inputIndex = functionBlock.Inputs.Count - 1; inputIndex >= 0; inputIndex--)
            {
                List<LadderElementViewModel> temp = GetFunctionBlocksInputRowItems(allItems, blockColumn, blockRow + inputIndex, true);
                blockInputItems.AddRange(temp);
                // When the row search returns nothing, for instance because the element before the
                // input is not right connected, a lone element exactly one column left of the
                // block on that row is taken instead.
                if (!temp.Any())
                {
                    // TriggerEN Option : not have the input connection
                    var singleElement = items.FirstOrDefault(it => it.Row == blockRow + inputIndex && it.Column == blockColumn - 1);
                    if (singleElement != null)
                    {
                        temp.Add(singleElement);
                    }
                }
                res.Add(functionBlock.Inputs[inputIndex], temp);
            }

            return res;
        }

        /// <summary>
        /// For calling FUNCTION BLOCK.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private static Dictionary<string, List<LadderElementViewModel>> GetFunctionBlocksInputCompliantItems(IEnumerable<LadderElementViewModel> items)
        {
            // Collects, for each coil with a non-empty descriptor, the elements feeding its row
            // from the cell just left of the coil, keyed by that descriptor.
            var singleCoilConnection = new Dictionary<string, List<LadderElementViewModel>>();
            var allItems = items.ToList();
            List<LadderElementViewModel> coils = items.Where(i => i.IsCoil && !string.IsNullOrEmpty(i.Entity.Descriptor)).ToList();
            // Coils are handled from the bottom row upward, and claimed elements are removed from
            // allItems, so an element reached from a lower coil is not handed to a coil above it.
            // Coils are read from items rather than allItems, so every coil is still visited.
            foreach (var coil in coils.OrderByDescending(i => i.Row))
            {
                var blockInputItems = GetFunctionBlocksInputRowItems(allItems, coil.Column, coil.Row, true);
                blockInputItems.Add(coil);
                foreach (var blockInputItem in blockInputItems)
                {
                    allItems.Remove(blockInputItem);
                }
                // A repeated descriptor makes Dictionary.Add throw, so coil descriptors have to be
                // unique.
                singleCoilConnection.Add(coil.Entity.Descriptor, blockInputItems);
            }
            return singleCoilConnection;
        }
        #endregion

        #region Private Method

        /// <summary>
        /// And call function for each row
        /// </summary>
        /// <param name="items"></param>
        /// <param name="blockColumn"></param>
        /// <param name="inputRow"></param>
        /// <param name="readTempAddress"></param>
        /// <returns></returns>
        private static List<LadderElementViewModel> GetFunctionBlocksInputRowItems(IEnumerable<LadderElementViewModel> items, int blockColumn, int inputRow, bool readTempAddress)
        {
            List<LadderElementViewModel> allItems = items.ToList();

            // Picks the first element that spans inputRow and whose right edge ends one column
            // before blockColumn; for blockColumn 5 this matches Column 4 with Width 1, or Column
            // 3 with Width 2.
            LadderElementViewModel leftmostItem = allItems.FirstOrDefault(
                i => i.Row <= inputRow
                     && i.Row + i.Height > inputRow
                     && i.Column + i.Width == blockColumn);

            LadderFunctionBlockViewModel function = leftmostItem as LadderFunctionBlockViewModel;
            if (function != null)
            {
                // This is the row's offset inside the feeding block. A block at Row 2 fed on
                // inputRow 3 gives 1, which must be a valid index into its Outputs, otherwise the
                // row is empty.
                int internalRow = inputRow - function.Row;
                if (internalRow > function.Outputs.Count() - 1)
                {
                    return new List<LadderElementViewModel>();
                }
                else
                {
                    if (function.IsFloating)
                    {
                        return new List<LadderElementViewModel>();
                    }

                    string coilDescriptor = function.Outputs[internalRow];
                    // The temporary address is looked up by the block entity's Id, then by the key
                    // formed as descriptor, a dot, then output name. If either level is missing,
                    // the row counts as having no input.
                    if (!_ladderTempAddress.ContainsKey(function.Entity.Id) || !_ladderTempAddress[function.Entity.Id].ContainsKey(string.Format("{0}.{1}", function.Descriptor, coilDescriptor)))
                    {
                        return new List<LadderElementViewModel>();
                    }

                    string tempAddress = _ladderTempAddress[function.Entity.Id][string.Format("{0}.{1}", function.Descriptor, coilDescriptor)];
                    // First throws if no temporary coil carries that address, so every address in
                    // _ladderTempAddress needs a matching entry in _tempCoilEquivalent.
                    LadderEntity coilEntity = _tempCoilEquivalent.First(t => t.Descriptor == tempAddress);
                    // The copy keeps the coil's Id but is placed one column left of the block on
                    // inputRow, wired left and right and typed Empty. It represents the feeding
                    // block's output in this row.
                    LadderEntity inputTempCoil = new LadderEntity(coilEntity, coilEntity.Id)
                    {
                        Column = blockColumn - 1,
                        Row = inputRow,
                        ChosenConnection = Connections.Left | Connections.Right,
                        ElementType = ProgramElementTypes.Empty,
                        ElementName = ProgramElementTypes.Empty.ToString().ToUpperInvariant()
                    };

                    return new List<LadderElementViewModel> { new TempLadderContactOrCoilViewModel(inputTempCoil, null, false) };
                }
            }

            // An element that is missing or not right connected cannot feed the input, so the row
            // yields no items.
            if (leftmostItem == null || !leftmostItem.IsRightConnected)
            {
                return new List<LadderElementViewModel>();
            }

            List<LadderElementViewModel> res = new List<LadderElementViewModel> { leftmostItem };
            // res starts with the element next to the input and is passed to IncrementalLeftSearch
            // with Connections.Left. The same list object is returned afterwards, so whatever that
            // call adds is part of the result.
            IncrementalLeftSearch(allItems, res, leftmostItem, Connections.Left, false, readTempAddress);

            return res;
        }
        #endregion
    }
}
