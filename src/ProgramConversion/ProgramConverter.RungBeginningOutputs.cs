/*
 * Groups the final elements of each ladder row that starts in column 0 into
 * FinalElementsDecomposition entries, keyed by the ordered function-block ids found before and
 * after them. A right search from each first-column element fills a row list. When
 * writeTempAddress is set and the management level allows parallel function blocks, the row is
 * grouped in one of two ways. Rows holding function blocks use each final element's position in
 * that list. Rows without them use a left search plus a column sweep over the row's row span.
 * Matching entries in the caller's shared list are extended, and new keys add new entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        private static void GetRungBeginningOutputRowItems(IEnumerable<LadderElementViewModel> items, List<FinalElementsDecomposition> finalElementsDecomposition, bool writeTempAddress)
        {
            // Materialized once so the column filter and both searches read the same list; the
            // column sweep further down enumerates items again instead.
            List<LadderElementViewModel> allItems = items.ToList();
            // Each column-0 element is processed on its own, so a row reachable from two
            // first-column elements is grouped twice.
            foreach (var elementInFirstColumn in allItems.Where(i => i.Column == 0))
            {
                // Seeded with the start element; the row is read back from this list after the
                // search, so the seed stays at index 0.
                var outputRowItems = new List<LadderElementViewModel>() { elementInFirstColumn };
                IncrementalRightSearch(allItems, outputRowItems, elementInFirstColumn, JaldeMex.Automation.SoMachineBasic.Entities.Program.Connections.ExecutionControlFlow, false, writeTempAddress);
                // The right search runs even when writeTempAddress is false, but then nothing is
                // grouped.
                if (writeTempAddress && Supports.SupportsMultiFbInParallal(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                {
                    if (outputRowItems.Any(o => o != null && o.IsFunctionBlock))
                    {
                        if (outputRowItems.Any(o => o.IsFinal && !o.IsFunctionBlock))
                        {
                            foreach (var finalElementInFunctionBlock in outputRowItems.Where(o => o.IsFinal && !o.IsFunctionBlock))
                            {
                                // IndexOf gives the first position, so an item listed twice is
                                // measured from its earliest occurrence.
                                var indexOfFinalItem = outputRowItems.IndexOf(finalElementInFunctionBlock);

                                // Key order follows list order: for [contact, FB1, coil, FB2], the
                                // coil sits at index 2, giving before [FB1] and after [FB2].
                                var functionBlockDecompositionsBefore = outputRowItems.OfType<LadderFunctionBlockViewModel>().Where(fb => outputRowItems.IndexOf(fb) < indexOfFinalItem).Select(fb => fb.Entity.Id).ToList();
                                var functionBlockDecompositionsAfter = outputRowItems.OfType<LadderFunctionBlockViewModel>().Where(fb => outputRowItems.IndexOf(fb) > indexOfFinalItem).Select(fb => fb.Entity.Id).ToList();

                                // SequenceEqual is order-sensitive, so before [A, B] and before
                                // [B, A] are different keys.
                                var itemsToExtendExistingFinalElementDecomposition = finalElementsDecomposition.FirstOrDefault(item => item.FunctionBlockDecompositionJustBefore.SequenceEqual(functionBlockDecompositionsBefore) && item.FunctionBlockDecompositionJustAfter.SequenceEqual(functionBlockDecompositionsAfter));
                                if (itemsToExtendExistingFinalElementDecomposition != null)
                                {
                                    // When the matching entry refuses the element, it is neither
                                    // added nor placed in a new entry.
                                    if (itemsToExtendExistingFinalElementDecomposition.CanFinalElementBeAdded(finalElementInFunctionBlock))
                                    {
                                        itemsToExtendExistingFinalElementDecomposition.AddFinalElement(finalElementInFunctionBlock);
                                    }
                                }
                                else
                                {
                                    var finalElementDecomposition = new FinalElementsDecomposition(functionBlockDecompositionsBefore, functionBlockDecompositionsAfter);
                                    finalElementDecomposition.AddFinalElement(finalElementInFunctionBlock);
                                    finalElementsDecomposition.Add(finalElementDecomposition);
                                }
                            }
                        }
                    }
                    else if (outputRowItems.Any(o => o != null && o.IsFinal)) // normal rung exist in Multiple FB
                    {
                        // Only the first final item drives the left search; every final item in
                        // the row later shares the key it produces.
                        var firstFinalItem = outputRowItems.First(o => o.IsFinal);
                        var rungBody = new List<LadderElementViewModel>() { firstFinalItem };
                        IncrementalLeftSearch(allItems, rungBody, firstFinalItem, JaldeMex.Automation.SoMachineBasic.Entities.Program.Connections.SignalFlow, false, false);
                        // Duplicates are removed so the function-block count below counts each
                        // block once.
                        rungBody = rungBody.Distinct().ToList();

                        if (!Supports.SupportsAlwaysMultiFbConversion(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                        {
                            // Unless always-convert is supported, a body with zero or one function
                            // block is skipped, and continue moves on to the next column-0
                            // element.
                            if (rungBody.Count(item => item.IsFunctionBlock) <= 1)
                            {
                                continue;
                            }
                        }

                        var functionBlockDecompositionsBefore = rungBody.OfType<LadderFunctionBlockViewModel>().Select(fb => fb.Entity.Id).ToList();
                        var functionBlockDecompositionsAfter = new List<Guid>();

                        int minRow, maxRow;
                        int minColumn = 0;
                        // Bounding box of the row: an item at column 3 with width 2 gives
                        // maxColumn 4, and rows run from the top item to the bottom of the tallest
                        // one.
                        int maxColumn = outputRowItems.Max(o => o.Column + o.Width - 1);
                        minRow = outputRowItems.Min(o => o.Row);
                        maxRow = outputRowItems.Max(o => o.Row + o.Height - 1);
                        // The sweep runs left to right. A block is added to after at its start
                        // column and moved to before at its end column. For example, a block at
                        // column 2 with width 3 joins after at i=2 and moves to before at i=4.
                        // Blocks that end past maxColumn stay in after.
                        for (int i = minColumn; i <= maxColumn; i++)
                        {
                            // Selects blocks whose row span overlaps [minRow, maxRow] and whose
                            // rightmost column is i.
                            var firstMultipleFBBeforeFinalItem = items.OfType<LadderFunctionBlockViewModel>().Where(fb => fb.Row <= maxRow && fb.Row + fb.Height - 1 >= minRow && fb.Column + fb.Width - 1 == i);
                            foreach (var id in firstMultipleFBBeforeFinalItem.Select(fb => fb.Entity.Id))
                            {
                                functionBlockDecompositionsAfter.Remove(id);
                                if (!functionBlockDecompositionsBefore.Contains(id))
                                    functionBlockDecompositionsBefore.Add(id);
                            }

                            var firstMultipleFBAfterFinalItem = items.OfType<LadderFunctionBlockViewModel>().Where(fb => (fb.Row <= maxRow && fb.Row + fb.Height - 1 >= minRow && fb.Column == i));
                            foreach (var id in firstMultipleFBAfterFinalItem.Select(fb => fb.Entity.Id))
                            {
                                // A block already placed in before is never put back into after.
                                if (!functionBlockDecompositionsBefore.Contains(id) && !functionBlockDecompositionsAfter.Contains(id))
                                    functionBlockDecompositionsAfter.Add(id);
                            }
                        }

                        // The same before and after lists serve as the key for every final element
                        // in this row.
                        foreach (var finalElement in outputRowItems.Where(o => o != null && o.IsFinal))
                        {
                            var itemsToExtendExistingFinalElementDecomposition = finalElementsDecomposition.FirstOrDefault(item => item.FunctionBlockDecompositionJustBefore.SequenceEqual(functionBlockDecompositionsBefore) && item.FunctionBlockDecompositionJustAfter.SequenceEqual(functionBlockDecompositionsAfter));
                            if (itemsToExtendExistingFinalElementDecomposition != null)
                            {
                                if (itemsToExtendExistingFinalElementDecomposition.CanFinalElementBeAdded(finalElement))
                                {
                                    itemsToExtendExistingFinalElementDecomposition.AddFinalElement(finalElement);
                                }
                            }
                            else
                            {
                                var finalElementDecomposition = new FinalElementsDecomposition(functionBlockDecompositionsBefore, functionBlockDecompositionsAfter);
                                finalElementDecomposition.AddFinalElement(finalElement);
                                finalElementsDecomposition.Add(finalElementDecomposition);
                            }
                        }
                    }
                }
            }
        }
    }
}
