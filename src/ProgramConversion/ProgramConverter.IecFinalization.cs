/*
 * Reshapes a ladder network's elements so that no element keeps exactly the Right|Down or
 * Left|Down connections, as part of the program conversion's IEC finalization.
 * FinalizeIecCompliancy repeatedly takes the first element with one of those two exact patterns
 * from a column-sorted list and hands it to one of two routines, chosen by whether the element
 * links left. Each routine finds a partner element and measures the block of linked rows around
 * it. It then moves whole groups of elements up or down and adds vertical connectors through
 * CreateAndAddConnectorViewModel to rejoin the parts it moved. After the loop, unlinked vertical
 * elements are dropped, rows are renumbered to start at zero and, if asked, the result is checked
 * through LadderElementsCollection; a missing partner or a failed check yields an empty list
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        /// <summary>
        /// Works on a sorted copy of the sequence, but the view models themselves are edited in
        /// place. Rows and Connections change on the same objects the caller passed in, and new
        /// connector view models are added only to the local list.
        /// </summary>
        private static IEnumerable<LadderElementViewModel> FinalizeIecCompliancy(IEnumerable<LadderElementViewModel> items, bool validate = false, bool useGraph = false)
        {
            // A stable sort by column, so elements sharing a column keep their input order. Every
            // FirstOrDefault search below therefore takes the first match in this order.
            List<LadderElementViewModel> ladderItems = items.OrderBy(i => i.Column).ToList();

            #region OneSinkTransform

            // The match is on exact equality, so an element with a third bit, such as
            // Left|Right|Down after a pass, is no longer picked. This is what lets the loop end.
            LadderElementViewModel connectionToTransform = ladderItems.FirstOrDefault(item =>
            item.Connections == (Connections.Right | Connections.Down) || item.Connections == (Connections.Left | Connections.Down));

            // Each pass reshapes one matched element and may move, remove or add many others
            // before the next lookup.
            while (connectionToTransform != null)
            {
                // Last column the element covers: Column 2 with Width 3 gives 4. Elements starting
                // before this column form the left side; elements ending after it form the right
                // side.
                int firstOutputColumn = connectionToTransform.Column + connectionToTransform.Width - 1;
                int outputConnectionRow = connectionToTransform.Row;

                // Since only the two exact patterns match, a left link here means Left|Down,
                // handled with two sources; otherwise the element is Right|Down, handled with one
                // source.
                if (connectionToTransform.IsLeftConnected)
                {
                    #region OneSinkTransformWithTwoSources

                    LadderElementViewModel firstUpConnector = null;

                    // Walks the output column in ascending row order and stops at the first
                    // element without an Up link. The first Right-linked element met before that
                    // becomes the partner.
                    foreach (LadderElementViewModel currentConnector in ladderItems.Where(i => i.Column == firstOutputColumn).OrderBy(i => i.Row))
                    {
                        if (!currentConnector.IsUpConnected)
                        {
                            break;
                        }

                        if (currentConnector.IsRightConnected)
                        {
                            firstUpConnector = currentConnector;
                            break;
                        }
                    }

                    if (firstUpConnector == null)
                    {
                        // With no partner the layout can't be reshaped, so every item is discarded
                        // and an empty list is returned, as on a failed validation.
                        return new List<LadderElementViewModel>();
                    }

                    // The element now passes straight through. Down is put back only if the
                    // partner itself continues downward.
                    connectionToTransform.Connections = Connections.Left | Connections.Right;

                    // Rows the right-hand block must rise to line up with the element: a partner
                    // on row 6 and the element on row 4 give 2.
                    int deltaRow = firstUpConnector.Row - outputConnectionRow;

                    int upLimitRow = firstUpConnector.Row;
                    int downLimitRow = firstUpConnector.Row;

                    if (firstUpConnector.IsDownConnected)
                    {
                        connectionToTransform.Connections |= Connections.Down;
                        // The partner's own row is already part of the block, so the downward scan
                        // starts one row lower.
                        downLimitRow++;
                    }
                    else
                    {
                        // With no downward continuation, every element that starts left of the
                        // output column is dropped.
                        foreach (LadderElementViewModel toRemove in ladderItems.Where(i => i.Column < firstOutputColumn).ToList())
                        {
                            ladderItems.Remove(toRemove);
                        }
                    }

                    // Finds the block's top. A row stays in the block if it has an Up-linked
                    // element, or one not overlapped by a longer left-side element on the same
                    // row. upLimitRow is set before the test, so it ends on the first failing row,
                    // or on 0: if rows 6 and 5 pass and row 4 fails, it is 4. An empty row fails
                    // at once.
                    for (int rowIndex = firstUpConnector.Row; rowIndex >= 0; rowIndex--)
                    {
                        upLimitRow = rowIndex;

                        bool result = false;
                        foreach (LadderElementViewModel rowItem in ladderItems.Where(i => i.Row == rowIndex))
                        {
                            if (!rowItem.IsUpConnected)
                            {
                                if (ladderItems.Any(i => i.Column < firstOutputColumn && i.Row == rowItem.Row && i.Column + i.Width - 1 > rowItem.Column))
                                {
                                    continue;
                                }
                            }
                            result = true;
                            break;
                        }

                        if (!result)
                        {
                            break;
                        }
                    }

                    int maxRow = ladderItems.Max(i => i.Row);

                    // Same scan downward using Down links. It ends on the first failing row, or on
                    // maxRow if none fails.
                    for (int rowIndex = downLimitRow; rowIndex <= maxRow; rowIndex++)
                    {
                        downLimitRow = rowIndex;

                        bool result = false;
                        foreach (LadderElementViewModel rowItem in ladderItems.Where(i => i.Row == rowIndex))
                        {
                            if (!rowItem.IsDownConnected)
                            {
                                if (ladderItems.Any(i => i.Column < firstOutputColumn && i.Row == rowItem.Row && i.Column + i.Width - 1 > rowItem.Column))
                                {
                                    continue;
                                }
                            }
                            result = true;
                            break;
                        }

                        if (!result)
                        {
                            break;
                        }
                    }

                    // Right-side elements lying on upLimitRow. All of them have that row, so
                    // maxSecondRightRow equals upLimitRow and secondTotalByDelta equals deltaRow +
                    // 1; for example, deltaRow 2 gives a lift of 3.
                    List<LadderElementViewModel> secondRightConnectors = ladderItems.Where(i => i.Row == upLimitRow && i.Column + i.Width - 1 > firstOutputColumn).ToList();

                    if (secondRightConnectors.Any())
                    {
                        int maxSecondRightRow = secondRightConnectors.Max(i => i.Row);
                        int secondTotalByDelta = maxSecondRightRow - upLimitRow + deltaRow + 1;
                        int currentRowIndex = connectionToTransform.Row;
                        int firstColumnIndex = currentRowIndex - 1;

                        List<int> lstConnectorsToAdd = new List<int>();
                        // Lifts two groups by secondTotalByDelta: left-side elements above the
                        // transformed row, and right-side elements up to upLimitRow.
                        foreach (var item in ladderItems)
                        {
                            if ((item.Row < currentRowIndex && item.Column + item.Width - 1 <= firstOutputColumn) || (item.Row <= maxSecondRightRow && item.Column + item.Width - 1 > firstOutputColumn))
                            {
                                // A left element on the row just above the transformed one that
                                // links Down would lose that link when lifted. Its end column is
                                // recorded so filler connectors can bridge the gap.
                                if (item.Row == firstColumnIndex && item.Column + item.Width - 1 <= firstOutputColumn && item.IsDownConnected)
                                {
                                    lstConnectorsToAdd.Add(item.Column + item.Width - 1);
                                }
                                item.Row -= secondTotalByDelta;
                            }
                        }

                        foreach (var column in lstConnectorsToAdd)
                        {
                            int row = firstColumnIndex;
                            for (int x = 0; x < secondTotalByDelta; x++)
                            {
                                // The cell was lifted, so the fillers go up one row each from
                                // firstColumnIndex and bridge the rows it left.
                                row = firstColumnIndex - x;
                                var connector = new LadderEntity() { ElementType = ProgramElementTypes.Connector, ElementName = ProgramElementTypes.Connector.ToString().ToUpperInvariant(), Row = row, Column = column, ChosenConnection = Connections.Up | Connections.Down };
                                CreateAndAddConnectorViewModel(connector, ladderItems);
                            }
                        }
                    }

                    // Moves the right-side block found by the scans up by deltaRow. With deltaRow
                    // 2, a right element on row 6 lands on row 4, level with the transformed
                    // element.
                    foreach (var item in ladderItems)
                    {
                        if (item.Row >= upLimitRow && item.Row <= downLimitRow && item.Column + item.Width - 1 > firstOutputColumn)
                        {
                            item.Row -= deltaRow;
                        }
                    }

                    #region RightConnectorsUpdate

                    // Uses the limits measured before the shift. Working from the largest row
                    // down, each element's Right link is made to match whether some element starts
                    // at Column + Width on the same row.
                    List<LadderElementViewModel> rightConnectors = ladderItems.Where(i => i.Row >= upLimitRow && i.Row <= downLimitRow && i.Column >= firstOutputColumn).ToList();
                    
                    foreach (LadderElementViewModel connector in rightConnectors.OrderByDescending(c => c.Row))
                    {
                        var connectorOnRight = ladderItems.FirstOrDefault(c => c.Column == connector.Column + connector.Width && c.Row == connector.Row);
                        if (connectorOnRight == null)
                        {
                            var previousConnectorOnRight = ladderItems.FirstOrDefault(c => c.Column == connector.Column + connector.Width && c.Row == connector.Row - 1);
                            // An element with no left link, nothing to its right and nothing to
                            // its right one row up is removed instead of being trimmed.
                            if (!connector.IsLeftConnected)
                            {
                                if (previousConnectorOnRight == null || !ladderItems.Contains(previousConnectorOnRight))
                                {
                                    ladderItems.Remove(connector);

                                    LadderElementViewModel secondConnectorOnRight = ladderItems.FirstOrDefault(c => c.Column == connector.Column + connector.Width && c.Row == connector.Row - 1);
                                    if (secondConnectorOnRight != null)
                                    {
                                        secondConnectorOnRight.Connections = secondConnectorOnRight.Connections & ~Connections.Down;
                                    }

                                    continue;
                                }
                            }

                            // The element is kept, but it no longer points right into an empty
                            // cell.
                            connector.Connections = connector.Connections & ~Connections.Right;
                        }
                        else if (!connector.IsRightConnected)
                        {
                            // A neighbour starts right after this element, so the missing Right
                            // link is added.
                            connector.Connections = connector.Connections | Connections.Right;
                        }
                    }

                    #endregion

                    #endregion
                }
                else
                {
                    #region OneSinkTransformWithOneSource

                    LadderElementViewModel firstLeftConnector = null;

                    // Searches elements that start left of the output column in ascending row
                    // order. It stops at the first without an Up link and takes the first
                    // non-vertical element as the partner.
                    foreach (LadderElementViewModel currentConnector in ladderItems.Where(i => i.Column < firstOutputColumn).OrderBy(i => i.Row))
                    {
                        if (!currentConnector.IsUpConnected)
                        {
                            break;
                        }

                        if (!currentConnector.IsVertical)
                        {
                            firstLeftConnector = currentConnector;
                            break;
                        }
                    }

                    if (firstLeftConnector == null)
                    {
                        return new List<LadderElementViewModel>();
                    }

                    // Rows the right side must drop to reach the partner's row: a partner on row 5
                    // and the element on row 3 give 2.
                    int deltaRow = firstLeftConnector.Row - outputConnectionRow;

                    foreach (LadderElementViewModel toRemove in ladderItems.Where(i => i.Column < firstOutputColumn).ToList())
                    {
                        ladderItems.Remove(toRemove);
                    }

                    int upLimitRow = connectionToTransform.Row;
                    
                    // Same top-of-block scan as in the two-source case, but it starts at the
                    // transformed element's row.
                    for (int rowIndex = connectionToTransform.Row; rowIndex >= 0; rowIndex--)
                    {
                        upLimitRow = rowIndex;

                        bool result = false;
                        foreach (var rowItem in ladderItems.Where(i => i.Row == rowIndex))
                        {
                            if (!rowItem.IsUpConnected)
                            {
                                if (ladderItems.Any(i => i.Column < firstOutputColumn && i.Row == rowItem.Row && i.Column + i.Width - 1 > rowItem.Column))
                                {
                                    continue;
                                }
                            }
                            result = true;
                            break;
                        }

                        if (!result)
                        {
                            break;
                        }
                    }

                    int downLimitRow = connectionToTransform.Row;
                    // maxRow is taken after the removal above, so it reflects only the remaining
                    // elements.
                    int maxRow = ladderItems.Max(i => i.Row);

                    // Same scan downward, up to and including the last row.
                    for (int rowIndex = connectionToTransform.Row; rowIndex <= maxRow; rowIndex++)
                    {
                        downLimitRow = rowIndex;

                        bool result = false;

                        foreach (var rowItem in ladderItems.Where(i => i.Row == rowIndex))
                        {
                            if (!rowItem.IsDownConnected)
                            {
                                if (ladderItems.Any(i => i.Column < firstOutputColumn && i.Row == rowItem.Row && i.Column + i.Width - 1 > rowItem.Column))
                                {
                                    continue;
                                }
                            }
                            result = true;
                            break;
                        }

                        if (!result)
                        {
                            break;
                        }
                    }

                    List<LadderElementViewModel> secondLeftConnectors = ladderItems.Where(i => i.Column < firstOutputColumn).ToList();

                    if (secondLeftConnectors.Any())
                    {
                        int baseRow = -1;
                        int minLeftConnectorRow = secondLeftConnectors.Min(i => i.Row);
                        int totalByDelta = downLimitRow + deltaRow - minLeftConnectorRow + 1;

                        foreach (var item in ladderItems.Where(i => i.Column < firstOutputColumn).OrderBy(i => i.Row))
                        {
                            if (item.IsLeftConnected && !item.IsDownConnected)
                            {
                                baseRow = item.Row;
                                break;
                            }
                        }

                        int firstUpRow = -1;

                        var secondRightConnectors = ladderItems.Where(i => i.Row > baseRow && i.Column + i.Width - 1 == firstOutputColumn);
                        if (secondRightConnectors.Any())
                        {
                            firstUpRow = secondRightConnectors.Min(i => i.Row);
                        }

                        List<int> lstConnectorsToAdd = new List<int>();

                        foreach (var item in ladderItems)
                        {
                            if ((item.Row > baseRow && item.Column + item.Width - 1 <= firstOutputColumn) || (item.Row >= minLeftConnectorRow && item.Column + item.Width - 1 > firstOutputColumn))
                            {
                                if (item.Row == firstUpRow && item.Column + item.Width - 1 <= firstOutputColumn && item.IsUpConnected)
                                {
                                    lstConnectorsToAdd.Add(item.Column + item.Width - 1);
                                }
                                item.Row += totalByDelta;
                            }
                        }

                        foreach (var column in lstConnectorsToAdd)
                        {
                            int row = firstUpRow;
                            for (int x = 0; x < totalByDelta; x++)
                            {
                                // Row grows by one per filler, so the filler rows are consecutive
                                // from firstUpRow, as in the two-source case.
                                row = firstUpRow + x;
                                var connector = new LadderEntity() { ElementType = ProgramElementTypes.Connector, ElementName = ProgramElementTypes.Connector.ToString().ToUpperInvariant(), Row = row, Column = column, ChosenConnection = Connections.Up | Connections.Down };
                                CreateAndAddConnectorViewModel(connector, ladderItems);
                            }
                        }
                    }

                    // Within the measured rows, elements right of the output column or above the
                    // transformed row move down by deltaRow to meet the partner's row.
                    foreach (var item in ladderItems)
                    {
                        if (item.Row >= upLimitRow && item.Row <= downLimitRow)
                        {
                            if (item.Column + item.Width - 1 > firstOutputColumn || item.Row < connectionToTransform.Row)
                            {
                                item.Row += deltaRow;
                            }
                        }
                    }

                    firstLeftConnector.Connections = firstLeftConnector.Connections | Connections.Right;
                    firstLeftConnector.Connections = firstLeftConnector.Connections & (Connections.Left | Connections.Down | Connections.Right);

                    // The right-side element with the largest Row, which is where the new vertical
                    // run below ends.
                    LadderElementViewModel topRightConnector = ladderItems.Where(i => i.Column > firstOutputColumn).OrderByDescending(i => i.Row).FirstOrDefault();

                    if (topRightConnector != null)
                    {
                        // Builds a vertical run in the output column from just below the partner's
                        // row down to that element's row. Each connector links Up, all but the
                        // last also link Down, and those sharing a row with a right-side element
                        // link Right. A partner on row 2 and an element on row 5 give connectors
                        // on rows 3, 4 and 5, with Down on 3 and 4.
                        for (int r = firstLeftConnector.Row + 1; r <= topRightConnector.Row; r++)
                        {
                            var newLeft = new LadderEntity() { ElementType = ProgramElementTypes.Connector, ElementName = ProgramElementTypes.Connector.ToString().ToUpperInvariant(), Row = r, Column = firstOutputColumn, ChosenConnection = Connections.Up };

                            if (r < topRightConnector.Row)
                            {
                                newLeft.ChosenConnection |= Connections.Down;
                            }

                            var currentRightWithSameRow = ladderItems.FirstOrDefault(i => i.Column > firstOutputColumn && i.Row == r);

                            if (currentRightWithSameRow != null)
                            {
                                newLeft.ChosenConnection |= Connections.Right;
                            }

                            CreateAndAddConnectorViewModel(newLeft, ladderItems);
                        }

                        firstLeftConnector.Connections = firstLeftConnector.Connections | Connections.Down;
                    }

                    List<LadderElementViewModel> unusedConnectors = ladderItems.Where(i => i.Column < firstOutputColumn).ToList();

                    foreach (LadderElementViewModel connector in unusedConnectors)
                    {
                        for (int i = 1; i <= deltaRow; i++)
                        {
                            var newLeft = new LadderEntity() { ElementType = ProgramElementTypes.Connector, ElementName = ProgramElementTypes.Connector.ToString().ToUpperInvariant(), Row = connector.Row - i, Column = connector.Column + connector.Width - 1, ChosenConnection = Connections.Up | Connections.Down };
                            CreateAndAddConnectorViewModel(newLeft, ladderItems);
                        }
                    }

                    #endregion
                }

                // Searched again after each pass, because the pass has moved, removed and added
                // elements.
                connectionToTransform = ladderItems.FirstOrDefault(item =>
                item.Connections == (Connections.Right | Connections.Down) || item.Connections == (Connections.Left | Connections.Down));
            }
            #endregion

            if (ladderItems.Any())
            {
                // Vertical elements left with no connections join nothing, so they are dropped.
                List<LadderElementViewModel> useless = ladderItems.Where(i => i.IsVertical && i.Connections == Connections.None).ToList();

                foreach (var item in useless)
                {
                    ladderItems.Remove(item);
                }
                // Checked again because removing the unlinked verticals may empty the list, and
                // Min throws on an empty sequence.
                if(ladderItems.Any())
                {
                    // Lifts can push rows below zero, so rows are renumbered to start at 0: a
                    // minimum of -3 adds 3 to every row.
                    int lowestRow = ladderItems.Min(i => i.Row);

                    if (lowestRow != 0)
                    {
                        foreach (LadderElementViewModel item in ladderItems)
                        {
                            item.Row -= lowestRow;
                        }
                    }

                    #region test
                    if (validate)
                    {
                        // The collection is sized by the first column past the rightmost element
                        // (Column + Width) and filled with all items. Any element reporting an
                        // invalid connection turns the whole result into an empty list.
                        var mem = new LadderElementsCollection(ladderItems.Max(i => i.Column + i.Width)) { ladderItems };
                        if (mem.Any(e => e.IsConnectionValid == false))
                        {
                            return new List<LadderElementViewModel>();
                        }
                    }
                    #endregion
                }
            }

            // On success the reshaped, renumbered local list is returned, including connectors
            // created during the passes.
            return ladderItems;
        }
    }
}
