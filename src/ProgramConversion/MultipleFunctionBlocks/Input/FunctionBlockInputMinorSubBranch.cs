/*
 * Wraps the ladder elements of one lower sub-branch that feeds a function block input as view
 * models, and sorts them into groups. The leftmost element with an output is the main input, and
 * the element ending on the rightmost column is the connector. Elements above the connector on
 * that column are vertical connectors, an element whose descriptor is an internal connection
 * address is the merge connector, and the rest form the sub-branch body. Later calls shift these
 * groups down a row, pull the main input to a given column, or delete a row or column, all by
 * changing the shared view models in place. The groups are fixed at construction, and removals
 * only touch LadderElementsViewModel, so the group lists can still hold removed elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    public class FunctionBlockInputMinorSubBranch : IFunctionBlockInputMinorSubBranch
    {
        public LadderElementViewModel MinorSubBranchConnector { get; private set; }

        /// <summary>
        /// Elements on the connector's rightmost column that sit in rows above it, plus any right
        /// vertical connector added by ShiftVerticalBranchActiveAction.
        /// </summary>
        public IList<LadderElementViewModel> MinorSubBranchVerticalConnectors { get; private set; }

        public FunctionBlockJunction MainInput { get; private set; }

        /// <summary>
        /// Null when no element's descriptor is an internal connection address;
        /// ShiftFixedMainInputInNewColumnAndComplete branches on this.
        /// </summary>
        public LadderElementViewModel MergeConnector { get; private set; }

        public IList<LadderElementViewModel> LadderElementsViewModel { get; private set; }

        /// <summary>
        /// Every element except the connector, the main input and the vertical connectors; these
        /// are moved together by the shift methods.
        /// </summary>
        public IList<LadderElementViewModel> SubBranchLaddersViewModel { get; private set; }

        /// <summary>
        /// The last column the connector covers; for example, Column 5 with Width 2 gives 6.
        /// </summary>
        public int ConnectionColumn
        {
            get { return MinorSubBranchConnector.Column + MinorSubBranchConnector.Width - 1; }
        }

        public int SubBranchIndex { get; private set; }

        public FunctionBlockInputMinorSubBranch(int subBranchIndex, IEnumerable<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects)
        {
            SubBranchIndex = subBranchIndex;
            // Each entity gets its own view model with no rung controller, and every later step
            // mutates these view models.
            LadderElementsViewModel = new List<LadderElementViewModel>(ladderEntities.Select(l => new LadderElementViewModel(l, (IRungController)null, false)));
            MinorSubBranchVerticalConnectors = new List<LadderElementViewModel>();
            SubBranchLaddersViewModel = new List<LadderElementViewModel>();

            // Min and Max throw on an empty sequence, so ladderEntities must hold at least one
            // element; maxColumn is the rightmost occupied cell, not a start column.
            var minColumn = LadderElementsViewModel.Min(l => l.Column);
            var maxColumn = LadderElementsViewModel.Max(l => l.Column + l.Width - 1);
            // The junction gets the first leftmost element that has an output, plus a flag telling
            // whether its descriptor is one of the temporary addresses; First throws if no
            // leftmost element has an output.
            MainInput = new FunctionBlockJunction(LadderElementsViewModel.First(l => l.Column == minColumn && (l.Connections & Connections.Output) == Connections.Output), multiFbInternalObjects.TempAddresses.Contains(LadderElementsViewModel.First(l => l.Column == minColumn && (l.Connections & Connections.Output) == Connections.Output).Entity.Descriptor));
            // Internal descriptors are both the keys and every value listed under them, so an
            // element on either end of an internal connection can become the merge connector.
            var internalDescriptors = multiFbInternalObjects.InternalConnectionAddresses.Keys.Concat(multiFbInternalObjects.InternalConnectionAddresses.Values.SelectMany(v => v));
            MergeConnector = LadderElementsViewModel.FirstOrDefault(l => internalDescriptors.Contains(l.Entity.Descriptor));
            // The connector is the element with an input connection whose type width ends on the
            // rightmost column and that goes on to the right or, closing an OR branch, up (as the
            // editor and IL to ladder draw the last cell of a lower branch); First throws if none matches.
            MinorSubBranchConnector = LadderElementsViewModel.First(l => l.Column + l.ElementType.GetWidth() - 1 == maxColumn && (l.Connections & (Connections.Output | Connections.Up)) != 0 && (l.Connections & Connections.Input) == Connections.Input);
            // The query runs in the loop below, after the connector is known; a smaller Row means
            // higher on the rung, so these are the cells above the connector on its last column.
            var vConnectors = LadderElementsViewModel.Where(l => l.Column + l.Width - 1 == maxColumn && l.Row < MinorSubBranchConnector.Row);
            foreach (var vConnector in vConnectors)
            {
                MinorSubBranchVerticalConnectors.Add(vConnector);
            }

            foreach (var ladderViewModel in LadderElementsViewModel)
            {
                // Elements are matched by entity, so an element lands in the body only if it is
                // none of the three special groups. For example, with a main input, two contacts,
                // a connector and one vertical connector, the body holds the two contacts.
                if ((MinorSubBranchConnector == null || !ladderViewModel.Entity.Equals(MinorSubBranchConnector.Entity, false)) && (MainInput == null || !ladderViewModel.Entity.Equals(MainInput.Entity, false)) && MinorSubBranchVerticalConnectors.All(v => !v.Entity.Equals(ladderViewModel.Entity, false)))
                {
                    SubBranchLaddersViewModel.Add(ladderViewModel);
                }
            }
        }

        /// <summary>
        /// Makes room for a new branch above. A right vertical connector is left at the connector's
        /// old cell, taking input and sending output left, so the rung stays joined there. The
        /// connector, main input and body then move down one row, while the existing vertical
        /// connectors stay put.
        /// </summary>
        public void ShiftVerticalBranchActiveAction()
        {
            var minorConnector = new LadderEntity
            {
                Row = MinorSubBranchConnector.Row,
                Column = MinorSubBranchConnector.Column + MinorSubBranchConnector.Width - 1,
                ElementType = ProgramElementTypes.RightVerticalConnector,
                ElementName = ProgramElementTypes.RightVerticalConnector.ToString().ToUpperInvariant(),
                ChosenConnection = Connections.Input | Connections.OutputLeft
            };
            LadderElementsViewModel.Add(new LadderConnectorViewModel(minorConnector, null, false));
            MinorSubBranchVerticalConnectors.Add(LadderElementsViewModel.Last());

            MinorSubBranchConnector.Row += 1;
            // When the main input and the connector are the same view model, it has already moved,
            // and moving it again would put it two rows down.
            if (MainInput.ViewModel != MinorSubBranchConnector)
            {
                MainInput.ViewModel.Row += 1;
            }

            foreach (var subBranchLaddersViewModel in SubBranchLaddersViewModel)
            {
                subBranchLaddersViewModel.Row += 1;
            }
        }

        /// <summary>
        /// Moves the whole sub-branch down one row, vertical connectors included, and adds no
        /// element; used when the shift is not anchored on this branch.
        /// </summary>
        public void ShiftVerticalBranchPassiveAction()
        {
            MinorSubBranchConnector.Row += 1;
            if (MainInput.ViewModel != MinorSubBranchConnector)
            {
                MainInput.ViewModel.Row += 1;
            }

            foreach (var subBranchLaddersViewModel in SubBranchLaddersViewModel)
            {
                subBranchLaddersViewModel.Row += 1;
            }

            foreach (var minorSubBranchVerticalConnector in MinorSubBranchVerticalConnectors)
            {
                minorSubBranchVerticalConnector.Row += 1;
            }
        }

        public void ShiftHorizontalBranchActiveAction()
        {
        }

        public void ShiftHorizontalBranchPassiveAction()
        {
        }

        /// <summary>
        /// Does nothing unless the main input lies right of minColumn. Otherwise it moves the main
        /// input to minColumn and fills the gap with horizontal connectors on the row of the merge
        /// connector, if there is one, else on the main input's row. A copy of the moved element,
        /// with its old connections, is left at its old cell.
        /// </summary>
        public void ShiftFixedMainInputInNewColumnAndComplete(int minColumn)
        {
            var mainInputColumn = MainInput.ViewModel.Column;

            if (mainInputColumn > minColumn)
            {
                if (MergeConnector != null)
                {
                    // The copy keeps the merge connector's old connections at its old cell, so
                    // vertical links into that column remain.
                    var mergeConnector = new LadderEntity
                    {
                        Row = MergeConnector.Row,
                        Column = MergeConnector.Column,
                        ElementType = ProgramElementTypes.LeftRightVerticalConnector,
                        ElementName = ProgramElementTypes.LeftRightVerticalConnector.ToString().ToUpperInvariant(),
                        ChosenConnection = MergeConnector.Connections
                    };
                    LadderElementsViewModel.Add(new LadderConnectorViewModel(mergeConnector, null, false));
                    SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());

                    // lastColumn is the merge connector's old column, because the copy was just
                    // appended there.
                    var lastColumn = LadderElementsViewModel.Last().Column;

                    // The merge connector is placed right after where the main input will end up.
                    // For example, with minColumn 0, main input width 1 and the merge connector at
                    // 4, it moves to 1, connectors fill columns 2 and 3, and the copy stays at 4.
                    MergeConnector.Column = minColumn + MainInput.ViewModel.Width;
                    // Each &= clears one vertical flag, as in the major sub-branch, so Top and
                    // Bottom are removed before Right is added and the other flags are kept.
                    MergeConnector.Connections &= ~Connections.Top;
                    MergeConnector.Connections &= ~Connections.Bottom;
                    MergeConnector.Connections |= Connections.Right;

                    for (int i = MergeConnector.Column + MergeConnector.Width; i < lastColumn; i++)
                    {
                        var horizontalConnector = new LadderEntity
                        {
                            Row = MergeConnector.Row,
                            Column = i,
                            ElementType = ProgramElementTypes.LeftRightVerticalConnector,
                            ElementName = ProgramElementTypes.LeftRightVerticalConnector.ToString().ToUpperInvariant(),
                            ChosenConnection = Connections.Horizontal
                        };
                        LadderElementsViewModel.Add(new LadderConnectorViewModel(horizontalConnector, null, false));
                        SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());
                    }
                }
                else
                {
                    // Without a merge connector, the placeholder copy stays in the main input's
                    // old cell with its old connections.
                    var temp = new LadderEntity
                    {
                        Row = MainInput.ViewModel.Row,
                        Column = mainInputColumn,
                        ElementType = ProgramElementTypes.LeftRightVerticalConnector,
                        ElementName = ProgramElementTypes.LeftRightVerticalConnector.ToString().ToUpperInvariant(),
                        ChosenConnection = MainInput.ViewModel.Connections
                    };
                    LadderElementsViewModel.Add(new LadderConnectorViewModel(temp, null, false));
                    SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());

                    var lastColumn = LadderElementsViewModel.Last().Column;
                    // This fills from the main input's new right edge up to, but not including,
                    // its old column. For example, with minColumn 0, width 1 and old column 3,
                    // columns 1 and 2 get horizontal connectors.
                    for (int i = minColumn + MainInput.ViewModel.Width; i < lastColumn; i++)
                    {
                        var horizontalConnector = new LadderEntity
                        {
                            Row = MainInput.ViewModel.Row,
                            Column = i,
                            ElementType = ProgramElementTypes.LeftRightVerticalConnector,
                            ElementName = ProgramElementTypes.LeftRightVerticalConnector.ToString().ToUpperInvariant(),
                            ChosenConnection = Connections.Horizontal
                        };
                        LadderElementsViewModel.Add(new LadderConnectorViewModel(horizontalConnector, null, false));
                        SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());
                    }
                }

                MainInput.ViewModel.Column = minColumn;
                // The main input drops its vertical links and gains Right, so it only feeds the
                // new horizontal run.
                MainInput.ViewModel.Connections &= ~Connections.Top;
                MainInput.ViewModel.Connections &= ~Connections.Bottom;
                MainInput.ViewModel.Connections |= Connections.Right;
            }
        }

        /// <summary>
        /// Replaces the main input in LadderElementsViewModel with a left-right vertical connector
        /// in the same cell with the same connections. MainInput still refers to the old view
        /// model, which is no longer in the list.
        /// </summary>
        public void ConvertInputJunction()
        {
            var input = new LadderEntity
            {
                Row = MainInput.ViewModel.Row,
                Column = MainInput.ViewModel.Column,
                ElementType = ProgramElementTypes.LeftRightVerticalConnector,
                ElementName = ProgramElementTypes.LeftRightVerticalConnector.ToString().ToUpperInvariant(),
                ChosenConnection = MainInput.ViewModel.Connections
            };
            LadderElementsViewModel.Add(new LadderConnectorViewModel(input, null, false));
            LadderElementsViewModel.Remove(MainInput.ViewModel);
        }

        /// <summary>
        /// The connector is only added to LadderElementsViewModel, not to any group, so the shift
        /// methods will not move it.
        /// </summary>
        public void AddConnector(LadderEntity connector)
        {
            LadderElementsViewModel.Add(new LadderConnectorViewModel(connector, null, false));
        }

        /// <summary>
        /// Only elements that start on the column are removed, so a wide element starting further
        /// left that spans it stays. For example, removing column 2 deletes the element at 2 and
        /// moves one at 5 to 4.
        /// </summary>
        public void RemoveColumn(int columnNumber)
        {
            // ToList takes a snapshot first, because removing from the list while its query is
            // being enumerated would throw.
            var nonMergedLadders = LadderElementsViewModel.Where(l => l.Column == columnNumber).ToList();
            foreach (var ladderViewModel in nonMergedLadders)
            {
                LadderElementsViewModel.Remove(ladderViewModel);
            }

            var laddersAfterColumn = LadderElementsViewModel.Where(l => l.Column > columnNumber).ToList();
            foreach (var ladderViewModel in laddersAfterColumn)
            {
                ladderViewModel.Column -= 1;
            }
        }

        /// <summary>
        /// Works like RemoveColumn on rows: elements on the row are dropped and every element below
        /// moves up one row.
        /// </summary>
        public void RemoveRow(int rowNumber)
        {
            var nonMergedLadders = LadderElementsViewModel.Where(l => l.Row == rowNumber).ToList();
            foreach (var ladderViewModel in nonMergedLadders)
            {
                LadderElementsViewModel.Remove(ladderViewModel);
            }

            var laddersBelowRow = LadderElementsViewModel.Where(l => l.Row > rowNumber).ToList();
            foreach (var ladderViewModel in laddersBelowRow)
            {
                ladderViewModel.Row -= 1;
            }
        }
    }
}
