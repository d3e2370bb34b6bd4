/*
 * Turns ladder grid elements into connected groups for program conversion. IncrementalLeftSearch
 * walks a rung recursively from one element and collects everything joined to its left side.
 * FixOutputItemsConnections trims dangling vertical links in a function block output branch.
 * GetFunctionBlocksOutputItems splits a block's outputs into per-row item lists. The static maps
 * _ladderTempAddress and _tempCoilEquivalent are shared state. GetFunctionBlocksOutputItems fills
 * them when an output gets a temp address, and IncrementalLeftSearch reads them when
 * readTempAddress is true, so outputs must be registered before that search runs.
 */
#pragma warning disable 0028
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    #endregion

    #region #region ProgramConverter

    public static partial class ProgramConverter
    {
        #region Ladder

        /// <summary>
        /// Recursively collects into linkedItems the elements reachable from currentLadderElement
        /// through its Up, Left, Down and (only when discoverAll) Right connections. connectionFrom
        /// is the direction just moved, and the search never steps straight back along it.
        /// linkedItems doubles as the visited set, so cycles stop at the Contains checks. Function
        /// blocks end the walk: they are added but never searched from. Blocks found above or below
        /// are not added at all.
        /// </summary>
        internal static void IncrementalLeftSearch(IEnumerable<LadderElementViewModel> allItems, IList<LadderElementViewModel> linkedItems, LadderElementViewModel currentLadderElement, Connections connectionFrom, bool discoverAll, bool readTempAddress)
        {
            // Moving up stops the next element from searching down again, which would return to
            // this one.
            if (currentLadderElement.IsUpConnected && connectionFrom != Connections.Down)
            {
                // Vertical links sit on the element's bottom-right cell. For Row 2, Column 3,
                // Height 1, Width 1, the up probe is (row 1, column 3) and the down probe is (row
                // 3, column 3).
                var nextColumn = currentLadderElement.Column + currentLadderElement.Width - 1;
                var nextRow = currentLadderElement.Row + currentLadderElement.Height - 1 - 1;

                // Hit test: picks the first element whose Row..Row+Height-1 and
                // Column..Column+Width-1 span covers the probe cell, so multi-cell blocks are
                // found from any of their cells.
                var nextUp = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= i.Row + i.Height - 1 && i.Column <= nextColumn && nextColumn <= i.Column + i.Width - 1);
                if (nextUp != null)
                {
                    var isNextUpDownLinked = nextUp.IsDownConnected;
                    var upFunctionBlock = nextUp as LadderFunctionBlockViewModel;
                    // A function block reached vertically is neither added nor crossed.
                    if (upFunctionBlock == null && !linkedItems.Contains(nextUp))
                    {
                        linkedItems.Add(nextUp);
                        IncrementalLeftSearch(allItems, linkedItems, nextUp, Connections.Up, discoverAll, readTempAddress);
                    }
                }
            }

            if (currentLadderElement.IsLeftConnected && connectionFrom != Connections.Right)
            {
                // The left probe is the cell just left of the element's bottom row. For Row 2,
                // Height 3, Column 5 that is (row 4, column 4).
                var nextColumn = currentLadderElement.Column - 1;
                var nextRow = currentLadderElement.Row + currentLadderElement.Height - 1;

                var leftElement = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= i.Row + i.Height - 1 && i.Column <= nextColumn && nextColumn <= i.Column + i.Width - 1);
                if (leftElement != null)
                {
                    var isLeftLinked = leftElement.IsRightConnected;
                    var leftFunctionBlock = leftElement as LadderFunctionBlockViewModel;
                    if (leftFunctionBlock != null)
                    {
                        // taking left output
                        var outputIndex = nextRow - leftFunctionBlock.Row;
                        // The probe row gives the output index. A block at Row 2 with two outputs
                        // maps row 3 to index 1, and row 4 (index 2) is skipped. Floating blocks
                        // are skipped too.
                        if (outputIndex <= leftFunctionBlock.Outputs.Count() - 1 && !leftFunctionBlock.IsFloating)
                        {
                            // In this mode the block itself is not added. Its output is replaced
                            // by a contact that reads the temp address stored for that output, or
                            // is skipped if the output has no temp address.
                            if (readTempAddress)
                            {
                                var outputName = leftFunctionBlock.Outputs[outputIndex];
                                // The key is the descriptor and output name, such as
                                // "<descriptor>.<output>". It is per block entity id and must
                                // match the key written in GetFunctionBlocksOutputItems.
                                // while getting temp address we only want connected FBs; the walk
                                // still goes on through the element's other links.
                                if (_ladderTempAddress.ContainsKey(leftFunctionBlock.Entity.Id)
                                    && _ladderTempAddress[leftFunctionBlock.Entity.Id].ContainsKey(string.Format("{0}.{1}", leftFunctionBlock.Descriptor, outputName)))
                                {
                                    var tempAddress = _ladderTempAddress[leftFunctionBlock.Entity.Id][string.Format("{0}.{1}", leftFunctionBlock.Descriptor, outputName)];
                                    // First throws if no temp coil has this descriptor.
                                    // GetFunctionBlocksOutputItems adds the coil in the same step
                                    // as the map entry.
                                    var tempCameEquivalent = _tempCoilEquivalent.First(t => t.Descriptor == tempAddress);

                                    // The contact is placed on the probe cell, wired left and
                                    // right, and reuses the temp coil's id.
                                    var tempCoil = new LadderEntity(
                                        tempCameEquivalent,
                                        tempCameEquivalent.Id)
                                    {
                                        Column = nextColumn,
                                        Row = nextRow,
                                        ChosenConnection = Connections.Left | Connections.Right,
                                        ElementType = ProgramElementTypes.Contact,
                                        ElementName = ProgramElementTypes.Contact.ToString().ToUpperInvariant()
                                    };

                                    // No Contains check here, so each visit that reaches this
                                    // output adds another contact.
                                    linkedItems.Add(new TempLadderContactOrCoilViewModel(tempCoil, null, false));
                                }
                            }
                            else if (!linkedItems.Contains(leftFunctionBlock))
                            {
                                // The block is recorded but not searched from, so the walk stops
                                // at the block's output.
                                linkedItems.Add(leftFunctionBlock);
                            }
                        }
                    }
                    else if (!linkedItems.Contains(leftElement))
                    {
                        linkedItems.Add(leftElement);
                        // Passing Left stops the neighbour from searching right, back into this
                        // element.
                        IncrementalLeftSearch(allItems, linkedItems, leftElement, Connections.Left, discoverAll, readTempAddress);
                    }
                }
            }

            if (currentLadderElement.IsDownConnected && connectionFrom != Connections.Up)
            {
                var nextColumn = currentLadderElement.Column + currentLadderElement.Width - 1;
                // The down probe is one row below the bottom row, in the rightmost column.
                var nextRow = currentLadderElement.Row + currentLadderElement.Height - 1 + 1;

                var downElement = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= i.Row + i.Height - 1 && i.Column <= nextColumn && nextColumn <= i.Column + i.Width - 1);
                if (downElement != null)
                {
                    var isDownLinked = downElement.IsUpConnected;
                    var downFunctionBlock = downElement as LadderFunctionBlockViewModel;
                    if (downFunctionBlock == null && !linkedItems.Contains(downElement))
                    {
                        linkedItems.Add(downElement);
                        IncrementalLeftSearch(allItems, linkedItems, downElement, Connections.Down, discoverAll, readTempAddress);
                    }
                }
            }

            // The right side is only followed when discoverAll is set. A right-hand recursion
            // always passes true, so once the walk turns right it keeps following right links.
            if (discoverAll && currentLadderElement.IsRightConnected && connectionFrom != Connections.Left)
            {
                var nextColumn = currentLadderElement.Column + currentLadderElement.Width - 1 + 1;
                var nextRow = currentLadderElement.Row + currentLadderElement.Height - 1;

                var rightElement = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= i.Row + i.Height - 1 && i.Column <= nextColumn && nextColumn <= i.Column + i.Width - 1);

                if (rightElement != null)
                {
                    var isRightLinked = rightElement.IsLeftConnected;
                    var rightFunctionBlock = rightElement as LadderFunctionBlockViewModel;
                    if (rightFunctionBlock != null)
                    {

                        // taking right input
                        var inputIndex = nextRow - rightFunctionBlock.Row;
                        // An input index past the block's inputs ends the method. This is the last
                        // direction, so nothing else is skipped.
                        if (inputIndex > rightFunctionBlock.Inputs.Count() - 1)
                        {
                            return;
                        }

                        if (rightFunctionBlock.IsFloating)
                        {
                            return;
                        }

                        if (readTempAddress)
                        {
                            // In temp-address mode the block is added even if already present.
                            linkedItems.Add(rightFunctionBlock);
                            return;
                        }

                        if (!linkedItems.Contains(rightFunctionBlock))
                        {
                            linkedItems.Add(rightFunctionBlock);
                        }
                    }
                    else if (!linkedItems.Contains(rightElement))
                    {
                        linkedItems.Add(rightElement);
                        // Passing Right stops the neighbour from searching back to the left.
                        IncrementalLeftSearch(allItems, linkedItems, rightElement, Connections.Right, true, readTempAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Cleans an output branch in two passes, changing the list in place. Item 0 is never
        /// examined and serves as the anchor. Pass one drops vertical chains that end nowhere. Pass
        /// two makes sure every remaining left link has a neighbour in the list.
        /// </summary>
        public static void FixOutputItemsConnections(List<LadderElementViewModel> outputItems)
        {
            var docsToRemove = new List<LadderElementViewModel>();
            var docsToAdd = new List<LadderElementViewModel>();
            // With fewer than two items there is nothing besides the anchor to check.
            if (outputItems.Count < 2)
            {
                return;
            }

            for (int i = 1; i < outputItems.Count; i++)
            {
                var contactOrComparatorOrCoilItem = outputItems.ElementAt(i);
                // Exact match: only items connected left and up, and nothing else, are treated as
                // joining from above.
                if (contactOrComparatorOrCoilItem.Connections == (Connections.Left | Connections.Up))
                {
                    var lookupLeftColumn = contactOrComparatorOrCoilItem.Column - 1;
                    var lookupLeftRow = contactOrComparatorOrCoilItem.Row + contactOrComparatorOrCoilItem.Height - 1;

                    var leftElement = outputItems.FirstOrDefault(j => j.Row <= lookupLeftRow && lookupLeftRow <= j.Row + j.Height - 1 && j.Column <= lookupLeftColumn && lookupLeftColumn <= j.Column + j.Width - 1);
                    if (leftElement == null)
                    {
                        // With nothing on its left, the item hangs from the element above it. This
                        // loop climbs that column one row at a time to find what holds it.
                        var upColumn = contactOrComparatorOrCoilItem.Column + contactOrComparatorOrCoilItem.Width - 1;
                        var upRow = contactOrComparatorOrCoilItem.Row + contactOrComparatorOrCoilItem.Height - 1 - 1;
                        while (true)
                        {
                            var upItem = outputItems.FirstOrDefault(j => j.Row <= upRow && upRow <= j.Row + j.Height - 1 && j.Column <= upColumn && upColumn <= j.Column + j.Width - 1);
                            if (upItem == null)
                            {
                                break;
                            }

                            lookupLeftColumn = upItem.Column - 1;
                            lookupLeftRow = upItem.Row + upItem.Height - 1;
                            var upLeftItem = outputItems.FirstOrDefault(j => j.Row <= lookupLeftRow && lookupLeftRow <= j.Row + j.Height - 1 && j.Column <= lookupLeftColumn && lookupLeftColumn <= j.Column + j.Width - 1);

                            var rightColumn = upItem.Column + upItem.Width - 1 + 1;
                            var rightRow = upItem.Row + upItem.Height - 1;
                            var rightItem = outputItems.FirstOrDefault(j => j.Row <= rightRow && rightRow <= j.Row + j.Height - 1 && j.Column <= rightColumn && rightColumn <= j.Column + j.Width - 1);

                            // An element above is anchored if it has a left or right neighbour in
                            // the list, or if it is item 0. Its Down link is then cleared and the
                            // hanging item dropped. If the column runs out first, the item stays,
                            // but every element climbed past is removed.
                            if ((upItem.IsLeftConnected && upLeftItem != null)
                                || upItem.IsRightConnected && rightItem != null
                                || upItem == outputItems.ElementAt(0))
                            {
                                upItem.Connections &= ~Connections.Down;
                                docsToRemove.Add(contactOrComparatorOrCoilItem);
                                break;
                            }
                            else
                            {
                                // Elements with no anchor are scheduled for removal and the climb
                                // goes on.
                                docsToRemove.Add(upItem);
                            }

                            upRow--;
                        }
                    }
                }
            }

            // Removal waits until after the loop, because the loop indexes outputItems. Removing a
            // duplicate entry twice is harmless: List.Remove just returns false.
            foreach (var contactOrComparatorOrCoilItem in docsToRemove)
            {
                outputItems.Remove(contactOrComparatorOrCoilItem);
            }

            docsToRemove.Clear();

            // Pass one may have left only the anchor.
            if (outputItems.Count < 2)
            {
                return;
            }

            for (int i = 1; i < outputItems.Count; i++)
            {
                var contactOrComparatorOrCoilItem = outputItems.ElementAt(i);
                if (contactOrComparatorOrCoilItem.IsLeftConnected)
                {
                    var leftColumn = contactOrComparatorOrCoilItem.Column - 1;
                    var leftRow = contactOrComparatorOrCoilItem.Row + contactOrComparatorOrCoilItem.Height - 1;
                    var element = outputItems.FirstOrDefault(j => j.Row <= leftRow && leftRow <= j.Row + j.Height - 1 && j.Column <= leftColumn && leftColumn <= j.Column + j.Width - 1);

                    if (element == null)
                    {
                        var entity = contactOrComparatorOrCoilItem.Entity;
                        // Connection and falling-edge items just lose their Left flag, on both the
                        // entity and the view model. Any other item is swapped for a connector.
                        if (entity.ElementType == ProgramElementTypes.Connection || entity.ElementType == ProgramElementTypes.FallingEdgeComparator)
                        {
                            entity.ChosenConnection &= ~Connections.Left;
                            contactOrComparatorOrCoilItem.Connections &= ~Connections.Left;
                        }
                        else
                        {
                            // The connector takes the item's row and rightmost column and copies
                            // its ChosenConnection. Only the view model's Connections has Left
                            // cleared on the next line.
                            var connector = new LadderConnectorViewModel(new LadderEntity { Row = contactOrComparatorOrCoilItem.Row, Column = contactOrComparatorOrCoilItem.Column + contactOrComparatorOrCoilItem.Width - 1, ElementType = ProgramElementTypes.Connection, ElementName = ProgramElementTypes.Connection.ToString().ToUpperInvariant(), ChosenConnection = entity.ChosenConnection }, contactOrComparatorOrCoilItem.ParentRung, false);
                            connector.Connections &= ~Connections.Left;
                            docsToAdd.Add(connector);
                            docsToRemove.Add(contactOrComparatorOrCoilItem);
                        }
                    }
                }
            }

            foreach (var contactOrComparatorOrCoilItem in docsToRemove)
            {
                outputItems.Remove(contactOrComparatorOrCoilItem);
            }

            docsToRemove.Clear();

            // Replacements go to the end of the list, not to the removed item's position.
            foreach (var contactOrComparatorOrCoilItem in docsToAdd)
            {
                outputItems.Add(contactOrComparatorOrCoilItem);
            }

            docsToAdd.Clear();
        }

        /// <summary>
        /// Returns one item list per output of functionBlock, indexed like Outputs. Outputs moved
        /// away from the block get a free temp descriptor and a temp coil. On error it returns the
        /// rows gathered so far, with errorMessage set.
        /// </summary>
        private static List<List<LadderElementViewModel>> GetFunctionBlocksOutputItems(IRungController rungController, List<LadderElementViewModel> items, List<FinalElementsDecomposition> finalElements, LadderFunctionBlockViewModel functionBlock, out string errorMessage)
        {
            var outputRowsItems = new List<List<LadderElementViewModel>>();
            errorMessage = null;
            var movedFbOutput = false;
            // This is the same list object as items, so the caller's list loses every item taken
            // for an output.
            var modifiedItems = items;
            // Output rows start in the first column right of the block.
            var outputColumn = functionBlock.Column + functionBlock.Width;
            var outputsRow = functionBlock.Row;
            // Outputs are processed last to first, and Insert(0, …) puts each row in front. With
            // three outputs, i = 2, 1, 0 yields [row 0, row 1, row 2].
            for (var i = functionBlock.Outputs.Count - 1; i >= 0; i--)
            {
                // loop output
                var outputItems = GetFunctionBlocksOutputRowItems(functionBlock, modifiedItems, finalElements, outputColumn, outputsRow + i, true, out errorMessage, out movedFbOutput);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return outputRowsItems;
                }

                // When the row helper reports the output as moved, a temp address is allocated for
                // it.
                if (movedFbOutput)
                {

                    // The key must match the lookup in IncrementalLeftSearch. Dictionary.Add below
                    // throws if this block output already has an entry in _ladderTempAddress.
                    var functionBlockOutputKey = string.Format("{0}.{1}", functionBlock.Descriptor, functionBlock.Outputs[i]);
                    if (!_ladderTempAddress.ContainsKey(functionBlock.Entity.Id))
                    {
                        _ladderTempAddress.Add(functionBlock.Entity.Id, new Dictionary<string, string>());
                    }

                    // Get free temp address
                    var ruleType99H = rungController == null ? null : Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                    var freeDescriptor = ruleType99H?.GetFreeDescriptor();

                    if (string.IsNullOrEmpty(freeDescriptor))
                    {
                        errorMessage = CommonResources.LocalizationResources.MultiOperandNotEnoughMemoryWordFL6;
                        return outputRowsItems;
                    }

                    // add it to hash of temp addresses for future use
                    _ladderTempAddress[functionBlock.Entity.Id].Add(functionBlockOutputKey, freeDescriptor);

                    // The temp coil is placed one column right of the output start and is wired
                    // only on its left.
                    var tempCoilEquivalent = new LadderEntity
                    {
                        Column = outputColumn + 1,
                        Row = outputsRow + i,
                        ChosenConnection = Connections.Left,
                        Descriptor = _ladderTempAddress[functionBlock.Entity.Id][functionBlockOutputKey],
                        ElementType = ProgramElementTypes.Coil,
                        ElementName = ProgramElementTypes.Coil.ToString().ToUpperInvariant()
                    };

                    // Registering the coil here lets IncrementalLeftSearch find it by descriptor
                    // later.
                    _tempCoilEquivalent.Add(tempCoilEquivalent);
                    outputItems.Add(new TempLadderContactOrCoilViewModel(tempCoilEquivalent, null, false));
                }

                // remove output elements from every item
                foreach (var outputItem in outputItems)
                {
                    // Taking this row's items out of the shared list stops the next output row
                    // from picking them up again.
                    if (modifiedItems.Contains(outputItem))
                    {
                        modifiedItems.Remove(outputItem);
                    }
                }

                outputRowsItems.Insert(0, outputItems);
            }

            return outputRowsItems;
        }

        #endregion
    }

    #endregion
}
