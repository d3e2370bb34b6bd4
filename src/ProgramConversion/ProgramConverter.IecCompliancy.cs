/*
 * Rewrites a ladder layout by inserting one empty column after each cell that has both UP and LEFT
 * connections in one of the shapes picked below, and filling those new columns with wire cells.
 * MakeLadderIECCompliant works only on clones of the input. Each clone is stored against its
 * original in the shared Clones dictionary, and the previous call's clones are disposed first, so
 * clones from one call stay usable only until the next call. The method finds those cells, sorts
 * the other items that end in the same columns into groups, and shifts everything to their right.
 * It then adds connectors through CreateAndAddConnectorViewModel and patches UP/DOWN flags so that
 * cells stacked vertically agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        /// <summary>
        /// Returns the rewritten clone list, or the clones unchanged (after the multi-line pass)
        /// when no cell qualifies as a left end; the input items are only read and cloned.
        /// </summary>
        private static IEnumerable<LadderElementViewModel> MakeLadderIECCompliant(IEnumerable<LadderElementViewModel> items)
        {
            // Clones maps each clone to its original and holds only the latest call's batch, so
            // those clones are disposed before the dictionary is reused.
            foreach (var keyValuePair in Clones)
            {
                keyValuePair.Key.Dispose();
            }
            Clones.Clear();

            List<LadderElementViewModel> cpy = new List<LadderElementViewModel>();
            // The second OrderBy replaces the first key, but LINQ sorting is stable, so cpy ends
            // up ordered by column with rows ascending inside each column; later scans that filter
            // one row therefore see items left to right.
            foreach (var item in items.OrderBy(i => i.Row).OrderBy(i => i.Column))
            {
                var clone = item.Clone();
                cpy.Add(clone);
                Clones.Add(clone, item);
            }

            //Multi lines of functions blocks must be treated differently
            if (!items.Any(i => i.IsFunctionBlock))
            {
                // The multi-line pass is skipped when any input item is a function block.
                ProcessMultiLine(cpy);
            }

            // Collects the cells that get a new column inserted right after them.
            List<LadderElementViewModel> topologicalLeftEnd = new List<LadderElementViewModel>();
            foreach (var item in cpy)
            {
                if (item.Connections == (Connections.UP | Connections.LEFT | Connections.RIGHT) || item.Connections == (Connections.UP | Connections.DOWN | Connections.LEFT | Connections.RIGHT))
                {
                    topologicalLeftEnd.Add(item);
                }
                else if (item.Connections == (Connections.UP | Connections.DOWN | Connections.LEFT))
                {
                    // All candidates share one row, so OrderBy(Row) keeps cpy's left-to-right
                    // order; the leftmost cell without DOWN decides, and only a row that starts
                    // unconnected on the left makes this UP|DOWN|LEFT cell a left end.
                    var connectionAtLeft = cpy.Where(i => i.Row == item.Row).OrderBy(i => i.Row).FirstOrDefault(i => !i.IsDownConnected);
                    if (connectionAtLeft != null && !connectionAtLeft.IsLeftConnected)
                        topologicalLeftEnd.Add(item);
                }
            }
            if (!topologicalLeftEnd.Any())
                return cpy;

            // Right-edge columns of the left ends, ascending and without duplicates. Example: a
            // cell at column 2 with width 1 and a block at column 4 with width 2 give [2, 5]; a
            // new column is inserted after each entry.
            List<int> columns = topologicalLeftEnd.OrderBy(c => c.Column + c.Width).Select(c => c.Column + c.Width - 1).Distinct().ToList();

            List<LadderElementViewModel> impactedItems = new List<LadderElementViewModel>();
            List<LadderElementViewModel> itemsThatNeedAConnectorOnTop = new List<LadderElementViewModel>();
            List<LadderElementViewModel> impactedBlocks = new List<LadderElementViewModel>();
            List<LadderEntity> entitiesThatNeedAConnectorAfter = new List<LadderEntity>();
            // Rows are walked bottom-up so that, when a cell is handled, cells below it in
            // impactedItems are already known; the DOWN-stripping checks below rely on this.
            foreach (var item in cpy.OrderByDescending(i => i.Row))
            {
                if (!topologicalLeftEnd.Contains(item) && columns.Contains(item.Column + item.Width - 1))
                {
                    // A cell going only down and left gets a WIRE_RIGHT in the inserted column
                    // that keeps its old flags, and gains RIGHT itself; DOWN is dropped when the
                    // cell directly below already receives its own connector.
                    if (item.Connections == (Connections.DOWN | Connections.LEFT))
                    {
                        entitiesThatNeedAConnectorAfter.Add(new LadderEntity() { Column = item.Column + item.Width, Row = item.Row, ElementType = ProgramElementTypes.WIRE_RIGHT, ElementName = ProgramElementTypes.WIRE_RIGHT.ToString().ToUpperInvariant(), ChosenConnection = item.Connections });
                        item.Connections |= Connections.RIGHT;
                        if (item.IsDownConnected && impactedItems.Any(i => i.Column == item.Column && i.Row == item.Row + item.Height))
                        {
                            item.Connections &= Connections.UP | Connections.LEFT | Connections.RIGHT;
                        }
                    }
                    else if (item.Connections == (Connections.DOWN | Connections.RIGHT))
                    {
                        // A DOWN|RIGHT cell keeps its flags and a WIRE_RIGHT with DOWN|RIGHT|LEFT
                        // is queued in the inserted column.
                        entitiesThatNeedAConnectorAfter.Add(new LadderEntity() { Column = item.Column + item.Width, Row = item.Row, ElementType = ProgramElementTypes.WIRE_RIGHT, ElementName = ProgramElementTypes.WIRE_RIGHT.ToString().ToUpperInvariant(), ChosenConnection = item.Connections | Connections.LEFT });
                    }
                    else if (item.IsRightConnected || !item.IsLeftConnected)
                    {
                        // Cells that pass power right or start unconnected on the left normally
                        // get a wire after them; a cell linked both up and down may also need a
                        // DOWN_UP connector on top.
                        bool needAConnectorAfterItem = true;
                        bool needAConnectorOnTopOfItem = item.IsUpConnected && item.IsDownConnected;

                        if (item.IsVertical)
                        {
                            if (item.IsUpConnected && item.IsDownConnected)
                            {
                                needAConnectorAfterItem = false;

                                // A vertical link needs a wire after it only if, climbing its
                                // column while cells stay UP-connected, one cell above sends power
                                // right.
                                foreach (var itemAbove in cpy.Where(i => i.Column == item.Column && i.Row < item.Row).OrderByDescending(i => i.Row))
                                {
                                    if (!itemAbove.IsUpConnected)
                                        break;

                                    if (itemAbove.IsRightConnected)
                                    {
                                        needAConnectorAfterItem = true;
                                        break;
                                    }
                                }
                                if (needAConnectorAfterItem)
                                {
                                    needAConnectorOnTopOfItem = false;
                                    // Same-row cells to the left, leftmost first; the scan stops
                                    // at the first cell without UP, and an UP|LEFT cell before
                                    // that restores the need for a connector on top.
                                    foreach (var itemLeft in cpy.Where(i => i.Row == item.Row && i.Column < item.Column).OrderBy(i => i.Row))
                                    {
                                        if (!itemLeft.IsUpConnected)
                                            break;

                                        if (itemLeft.IsLeftConnected)
                                        {
                                            needAConnectorOnTopOfItem = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (item.IsDownConnected)
                        {
                            // A horizontal cell loses DOWN when the cell directly below, at Row +
                            // Height, already gets its own connector, so the two do not link
                            // twice.
                            if (impactedItems.Any(i => i.Column == item.Column && i.Row == item.Row + item.Height))
                            {
                                item.Connections &= Connections.UP | Connections.LEFT | Connections.RIGHT;
                            }
                        }

                        if (needAConnectorAfterItem)
                        {
                            impactedItems.Add(item);
                            if (needAConnectorOnTopOfItem)
                            {
                                itemsThatNeedAConnectorOnTop.Add(item);
                            }
                        }
                    }
                    else if (item.IsUpConnected && item.IsDownConnected)
                    {
                        // Left-connected cells that go nowhere right: walk down the column while
                        // cells stay UP-connected; the first one sending power right queues a
                        // DOWN_UP WIRE_AFTER beside this cell.
                        int maxRow = item.Row;
                        foreach (var itemBelow in cpy.Where(i => i.Column == item.Column && i.Row > item.Row).OrderBy(i => i.Row))
                        {
                            if (!itemBelow.IsUpConnected)
                                break;

                            maxRow = itemBelow.Row;

                            if (itemBelow.IsRightConnected)
                            {
                                entitiesThatNeedAConnectorAfter.Add(new LadderEntity() { Column = item.Column + item.Width, Row = item.Row, ElementType = ProgramElementTypes.WIRE_AFTER, ElementName = ProgramElementTypes.WIRE_AFTER.ToString().ToUpperInvariant(), ChosenConnection = Connections.DOWN_UP });
                                break;
                            }
                        }

                        if (!cpy.Any(i => i.Row == maxRow))
                        {
                            item.Connections = Connections.UP | Connections.LEFT;
                        }
                    }
                }

                // Multi-column items that cover any split column are kept so the gap on their left
                // can be filled at the end.
                if (item.Width > 1)
                {
                    for (int x = 0; x < item.Width; ++x)
                    {
                        if (columns.Contains(item.Column + x))
                        {
                            impactedBlocks.Add(item);
                            break;
                        }
                    }
                }
            }

            foreach (var item in cpy)
            {
                // Each item moves right by the number of split columns lying fully left of its
                // right edge. With [2, 5]: right edge 2 stays, right edge 4 moves by 1, right edge
                // 6 moves by 2. Items ending exactly on a split column stay, so the new column
                // opens right after them.
                for (int i = columns.Count; i > 0; --i)
                {
                    var col = columns[i - 1];
                    if (item.Column + item.Width - 1 > col)
                    {
                        item.Column += i;
                        break;
                    }
                }
            }

            foreach (var entity in entitiesThatNeedAConnectorAfter)
            {
                for (int i = columns.Count; i > 0; --i)
                {
                    var col = columns[i - 1];
                    // Queued entities sit at right edge + 1, which is col + 1 for the cells that
                    // queued them. They move by the same count as the cells that queued them, so
                    // each lands in its new column: for [2, 5], column 3 stays and column 6
                    // becomes 7.
                    if (entity.Column > col + 1)
                    {
                        entity.Column += i;
                        break;
                    }
                }
            }

            List<LadderEntity> entitiesEndingBranches = new List<LadderEntity>();
            foreach (var item in topologicalLeftEnd)
            {
                // Each left end gets a WIRE_AFTER in the new column right after it, which takes
                // over the RIGHT link.
                LadderEntity connectorEntity = new LadderEntity() { Row = item.Row, Column = item.Column + item.Width, ElementType = ProgramElementTypes.WIRE_AFTER, ElementName = ProgramElementTypes.WIRE_AFTER.ToString().ToUpperInvariant() };
                if (item.Connections == (Connections.UP | Connections.LEFT | Connections.RIGHT))
                {
                    // UP|LEFT|RIGHT becomes UP|LEFT and hands the rightward and upward links to an
                    // UP|RIGHT connector.
                    item.Connections = Connections.UP | Connections.LEFT;
                    connectorEntity.ChosenConnection = Connections.UP | Connections.RIGHT;
                }
                else if (item.Connections == (Connections.UP | Connections.DOWN | Connections.LEFT | Connections.RIGHT))
                {
                    // The four-way cell keeps DOWN only if some item exists one row higher. Its
                    // UP|DOWN|RIGHT connector is recorded so the cell above can be rewired once
                    // all connectors exist.
                    item.Connections = Connections.UP | Connections.DOWN | Connections.LEFT;
                    if (!cpy.Any(i => i.Row == item.Row - 1))
                        item.Connections = Connections.UP | Connections.LEFT;

                    connectorEntity.ChosenConnection = Connections.UP | Connections.DOWN | Connections.RIGHT;
                    entitiesEndingBranches.Add(connectorEntity);
                }
                else if (item.Connections == (Connections.UP | Connections.DOWN | Connections.LEFT))
                {
                    // The UP|DOWN|LEFT case gets a DOWN_UP connector, and loses DOWN when nothing
                    // sits one row higher.
                    if (!cpy.Any(i => i.Row == item.Row - 1))
                        item.Connections = Connections.UP | Connections.LEFT;

                    connectorEntity.ChosenConnection = Connections.DOWN_UP;
                }
                CreateAndAddConnectorViewModel(connectorEntity, cpy);
            }

            // Stable sorting again: the final order is by right edge ascending, with lower rows
            // first among equals.
            foreach (var item in impactedItems.OrderByDescending(i => i.Row).OrderBy(i => i.Column + i.Width))
            {
                if (item.IsVertical)
                {
                    int formerColumn = item.Column;
                    // A vertical link ending on a split column was not moved by the shift, so one
                    // step right puts it into the new column.
                    item.Column += 1;

                    if (itemsThatNeedAConnectorOnTop.Contains(item))
                    {
                        // The cell that ended where the link used to be gains DOWN, and a DOWN_UP
                        // connector fills the link's former cell so the branch still closes there.
                        var itemOnLeft = cpy.FirstOrDefault(i => i.Row == item.Row && i.Column + i.Width == formerColumn);
                        if (itemOnLeft != null)
                        {
                            itemOnLeft.Connections |= Connections.DOWN;
                        }

                        LadderEntity connectorEntity = new LadderEntity() { Row = item.Row, Column = formerColumn, ElementType = ProgramElementTypes.WIRE_AFTER, ElementName = ProgramElementTypes.WIRE_AFTER.ToString().ToUpperInvariant(), ChosenConnection = Connections.DOWN_UP };
                        CreateAndAddConnectorViewModel(connectorEntity, cpy);

                        if (item.IsDownConnected)
                        {
                            var itemBelow = cpy.FirstOrDefault(i => i.Row == item.Row + item.Height && i.Column == item.Column);
                            if (itemBelow == null)
                            {
                                // After the move, a link with no cell directly below must not
                                // point down.
                                item.Connections &= ~Connections.DOWN;
                            }
                        }
                    }
                }
                else
                {
                    Connections connection = Connections.LEFT_RIGHT;
                    // If the cell ending just left of this one does not pass power right, the new
                    // wire also carries DOWN.
                    if (cpy.Any(i => i.Column + i.Width == item.Column && i.Row == item.Row && !i.IsRightConnected))
                    {
                        connection = Connections.DOWN | Connections.LEFT | Connections.RIGHT;
                    }

                    LadderFunctionBlockViewModel fb = item as LadderFunctionBlockViewModel;
                    if (fb != null)
                    {
                        // A function block gets one wire per output row, from Row to Row +
                        // Outputs.Count - 1, but only on rows where another cell ends directly to
                        // its left.
                        for (int row = fb.Row; row < fb.Row + fb.Outputs.Count; ++row)
                        {
                            if (cpy.Any(i => i.Column + i.Width == item.Column && i.Row == row))
                            {
                                LadderEntity connectorEntity = new LadderEntity() { Row = row, Column = item.Column + item.Width, ElementType = ProgramElementTypes.WIRE_RIGHT, ElementName = ProgramElementTypes.WIRE_RIGHT.ToString().ToUpperInvariant(), ChosenConnection = connection };
                                CreateAndAddConnectorViewModel(connectorEntity, cpy);
                            }
                        }
                    }
                    else
                    {
                        LadderEntity connectorEntity = new LadderEntity() { Row = item.Row, Column = item.Column + item.Width, ElementType = ProgramElementTypes.WIRE_RIGHT, ElementName = ProgramElementTypes.WIRE_RIGHT.ToString().ToUpperInvariant(), ChosenConnection = connection };
                        CreateAndAddConnectorViewModel(connectorEntity, cpy);
                    }
                }
            }

            foreach (var entity in entitiesThatNeedAConnectorAfter)
            {
                // Queued entities are created last, after all columns are final. A null result
                // adds nothing; otherwise the vertical neighbour gains the matching DOWN or UP
                // flag so the links on both sides agree.
                var newItem = CreateAndAddConnectorViewModel(entity, cpy);
                if (newItem != null)
                {
                    if (newItem.IsUpConnected)
                    {
                        var itemAbove = cpy.FirstOrDefault(i => i.Column == newItem.Column && i.Row == newItem.Row - 1);
                        if (itemAbove != null && !itemAbove.IsDownConnected)
                        {
                            itemAbove.Connections |= Connections.DOWN;
                        }
                    }
                    if (newItem.IsDownConnected)
                    {
                        var itemBelow = cpy.FirstOrDefault(i => i.Column == newItem.Column && i.Row == newItem.Row + 1);
                        if (itemBelow != null && !itemBelow.IsUpConnected)
                        {
                            itemBelow.Connections |= Connections.UP;
                        }
                    }
                }
            }

            foreach (var itemThatMustBeReversed in entitiesEndingBranches)
            {
                // When nothing sits left of an UP|DOWN|RIGHT connector, the cell directly above it
                // is rewired to UP|RIGHT to close the branch there.
                if (!cpy.Any(i => i.Column == itemThatMustBeReversed.Column - 1 && i.Row == itemThatMustBeReversed.Row))
                {
                    var itemOnTop = cpy.FirstOrDefault(i => i.Column == itemThatMustBeReversed.Column && i.Row == itemThatMustBeReversed.Row - 1);
                    if (itemOnTop != null)
                    {
                        itemOnTop.Connections = Connections.UP | Connections.RIGHT;
                    }
                }
            }

            foreach (var impactedBlock in impactedBlocks)
            {
                // A multi-column item spanning a split column with an empty cell directly to its
                // left, and not in column 0, gets a LEFT_RIGHT wire there to bridge the gap.
                if (!cpy.Any(i => i.Row == impactedBlock.Row && i.Column == impactedBlock.Column - 1) && impactedBlock.Column > 0)
                {
                    Connections connection = Connections.LEFT_RIGHT;
                    LadderEntity connectorEntity = new LadderEntity() { Row = impactedBlock.Row, Column = impactedBlock.Column - 1, ElementType = ProgramElementTypes.WIRE_RIGHT, ElementName = ProgramElementTypes.WIRE_RIGHT.ToString().ToUpperInvariant(), ChosenConnection = connection };
                    CreateAndAddConnectorViewModel(connectorEntity, cpy);
                }
            }

            return cpy;
        }
    }
}
