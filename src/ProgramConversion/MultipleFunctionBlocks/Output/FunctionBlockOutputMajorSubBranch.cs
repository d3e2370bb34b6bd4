/*
 * Holds one output sub-branch of a ladder rung as grid view models and re-lays it out by moving
 * cells and inserting connectors. The constructor sorts the elements into the action output, the
 * elbow parts (a top run of horizontal connectors, a top corner, a vertical run and a bottom
 * corner) and the remaining sub-branch elements. The add-column and shift methods then move these
 * groups by row or column and insert connectors to fill the cells they leave. All lists share the
 * same view model objects, so a cell moved through one list also moves in LadderElementsViewModel.
 * HasElbow chooses the path, and SetExpectingElbowLevel must be called before
 * ShiftVerticalBranchActiveAction builds an elbow where there is none.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    public class FunctionBlockOutputMajorSubBranch : IFunctionBlockOutputMajorSubBranch
    {
        /// <summary>
        /// Wraps each entity in a new view model, then sorts those view models into groups. Needs
        /// at least one action element and a left-connected element in the leftmost column, because
        /// Min and First throw on empty input.
        /// </summary>
        public FunctionBlockOutputMajorSubBranch(int subBranchIndex, IEnumerable<LadderEntity> ladderEntities, IEnumerable<string> tempAddresses)
        {
            SubBranchIndex = subBranchIndex;

            LadderElementsViewModel = new List<LadderElementViewModel>(from l in ladderEntities
                                                                       select new LadderElementViewModel(l, null, false));

            SubBranchVerticalConnectors = new List<LadderElementViewModel>();
            SubBranchHorizontalConnectors = new List<LadderElementViewModel>();
            SubBranchLaddersViewModel = new List<LadderElementViewModel>();

            // The leftmost column of the sub-branch, used to find where the branch starts.
            var minColumn = LadderElementsViewModel.Min(l => l.Column);
            var maxColumn = LadderElementsViewModel.Max(l => l.Column + l.Width - 1);

            // The output is the first action-type element in input order.
            var mainOutput = LadderElementsViewModel.First(l => ProgramElementTypeHelper.IsAction(l.ElementType));
            // The flag is set by exact string comparison of the output's descriptor against the
            // given temporary addresses.
            MainOutput = new FunctionBlockJunction(mainOutput, tempAddresses.Contains(mainOutput.Entity.Descriptor)); //permet de différencier les FB à sorties dynamiques

            // The topmost left-connected element in the leftmost column is where the sub-branch
            // starts. If it sits above the output row, the branch has to step down to the output
            // through an elbow.
            var branchJunction = LadderElementsViewModel.Where(l => l.Column == minColumn && l.Connections.HasFlag(Connections.LEFT)).OrderBy(l => l.Row).First();

            // Example: a junction on row 0 and an output on row 2 take this path. A junction on
            // the output row leaves all elbow fields empty, so HasElbow is false.
            if (branchJunction.Row < MainOutput.ViewModel.Row)
            {
                // Bottom corner: the last element on the output row that connects right and up.
                // Last throws if the output row has none.
                BottomSubBranchConnector = LadderElementsViewModel.Last(l => l.Row == MainOutput.ViewModel.Row && l.Connections.HasFlag(Connections.RIGHT) && l.Connections.HasFlag(Connections.TOP));
                // Vertical run: the elements in the bottom corner's column that connect both up
                // and down.
                var listOfVertPower = from LadderElementViewModel l in LadderElementsViewModel
                                      where l.Column == BottomSubBranchConnector.Column && l.Connections.HasFlag(Connections.TOP) && l.Connections.HasFlag(Connections.BOTTOM)
                                      select l;
                foreach (var l in listOfVertPower)
                {
                    SubBranchVerticalConnectors.Add(l);
                }
                // Top corner: the first element in that column that connects left and down. The
                // horizontal run is every element on its row to its left.
                var lv = LadderElementsViewModel.Where(l => l.Column == BottomSubBranchConnector.Column && l.Connections.HasFlag(Connections.LEFT) && l.Connections.HasFlag(Connections.BOTTOM)).First(); TopSubBranchConnector = lv;
                var listOfHorPower = from LadderElementViewModel l in LadderElementsViewModel
                                     where l.Row == TopSubBranchConnector.Row && l.Column < TopSubBranchConnector.Column
                                     select l;
                foreach (var l in listOfHorPower)
                {
                    SubBranchHorizontalConnectors.Add(l);
                }

            }

            // Everything not claimed above goes into the sub-branch list. Matching uses
            // Entity.Equals with the false argument.
            foreach (var ladderViewModel in LadderElementsViewModel)
            {
                if (SubBranchHorizontalConnectors.All(con => !con.Entity.Equals(ladderViewModel.Entity, false)) &&//If the element is not a Connector
                    (TopSubBranchConnector == null || !ladderViewModel.Entity.Equals(TopSubBranchConnector.Entity, false)) &&
                    SubBranchVerticalConnectors.All(con => !con.Entity.Equals(ladderViewModel.Entity, false)) &&//If the element is not a Connector
                    (BottomSubBranchConnector == null || !ladderViewModel.Entity.Equals(BottomSubBranchConnector.Entity, false)) &&
                    (MainOutput == null || !ladderViewModel.Entity.Equals(MainOutput.Entity, false)))//If the element is not the Output
                {
                    SubBranchLaddersViewModel.Add(ladderViewModel);
                }
            }
        }

        public LadderElementViewModel BottomSubBranchConnector { get; private set; }

        public LadderElementViewModel TopSubBranchConnector { get; private set; }

        /// <summary>
        /// True once a bottom corner exists, set either by the constructor or by the no-elbow path
        /// of ShiftVerticalBranchActiveAction.
        /// </summary>
        public bool HasElbow
        {
            get { return (BottomSubBranchConnector != null); }
        }

        /// <summary>
        /// The elbow width as the number of horizontal connectors. For example, three connectors
        /// left of the top corner give 3, and each AddColumnInTopBranch adds one.
        /// </summary>
        public int ElbowLevel
        {
            get { return HasElbow ? SubBranchHorizontalConnectors.Count : 0; }
        }

        /// <summary>
        /// Within this class, set only through SetExpectingElbowLevel. It is read when
        /// ShiftVerticalBranchActiveAction builds an elbow, as the number of sub-branch columns
        /// that become the top run.
        /// </summary>
        public int ExpectedElbowLevel { get; protected set; }

        public IList<LadderElementViewModel> SubBranchVerticalConnectors { get; private set; }

        public IList<LadderElementViewModel> SubBranchHorizontalConnectors { get; private set; }

        public FunctionBlockJunction MainOutput { get; private set; }

        public IList<LadderElementViewModel> LadderElementsViewModel { get; private set; }

        public IList<LadderElementViewModel> SubBranchLaddersViewModel { get; private set; }

        public int SubBranchIndex { get; private set; }

        /// <summary>
        /// Widens the top run by one column. A new connector takes the top corner's current cell,
        /// then the corner, the vertical run, the bottom corner, the sub-branch and the output move
        /// one column right. The horizontal run stays in place because it lies left of the corner.
        /// Throws InvalidOperationException without an elbow.
        /// </summary>
        public void AddColumnInTopBranch()
        {
            if (HasElbow)
            {
                var connectorEntity = new LadderEntity()
                {
                    Row = TopSubBranchConnector.Row,
                    Column = TopSubBranchConnector.Column,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.RIGHT | Connections.LEFT
                };
                LadderElementsViewModel.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                // Counting the new connector as horizontal raises ElbowLevel by one.
                SubBranchHorizontalConnectors.Add(LadderElementsViewModel.Last());

                TopSubBranchConnector.Column += 1;

                foreach (var v in SubBranchVerticalConnectors)
                {
                    v.Column += 1;
                }

                BottomSubBranchConnector.Column += 1;

                foreach (var c in SubBranchLaddersViewModel)
                {
                    c.Column += 1;
                }

                MainOutput.ViewModel.Column += 1;
            }
            else
            {
                throw new InvalidOperationException("mauvais appel de méthode");
            }
        }

        /// <summary>
        /// Lengthens the bottom branch. The sub-branch elements and the output move right, then a
        /// connector goes in the cell just right of the bottom corner, which itself does not move.
        /// Example: with the corner at column 4, the connector goes to 5. Throws without an elbow.
        /// </summary>
        public void AddColumnInBottomBranch()
        {
            if (HasElbow)
            {
                foreach (var c in SubBranchLaddersViewModel)
                {
                    c.Column += 1;
                }
                MainOutput.ViewModel.Column += 1;

                var connectorEntity = new LadderEntity()
                {
                    Row = BottomSubBranchConnector.Row,
                    Column = BottomSubBranchConnector.Column + 1,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.RIGHT | Connections.LEFT
                };
                LadderElementsViewModel.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                // Added to the sub-branch list so that later shifts move it with the rest.
                SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());
            }
            else
            {
                throw new InvalidOperationException("mauvais appel de méthode");
            }
        }

        /// <summary>
        /// Adds one column to a branch that has no elbow; ShiftHorizontalBranchActiveAction uses it
        /// in that case. The output moves right by one on both paths.
        /// </summary>
        public void AddColumnInNeutralBranch()
        {
            MainOutput.ViewModel.Column += 1;
            if (SubBranchLaddersViewModel.Any())
            {
                // The second orderby replaces the first as the main key. Because LINQ sorting is
                // stable, the order is row, then column, which gives the topmost and then leftmost
                // left-connected element. First throws if none has a LEFT connection.
                var l = (from v in SubBranchLaddersViewModel
                        orderby v.Column
                        orderby v.Row
                        where v.Connections.HasFlag(Connections.LEFT)
                        select v).First();

                var connectorEntity = new LadderEntity()
                {
                    Row = l.Row,
                    Column = l.Column,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.RIGHT | Connections.LEFT
                };
                LadderElementsViewModel.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                // The existing elements shift before the new connector joins the list, so the
                // connector keeps the cell that element left.
                foreach (var c in SubBranchLaddersViewModel)
                {
                    c.Column += 1;
                }

                SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());
            }
            else
            {
                // With no sub-branch elements, the connector fills the output's former cell.
                // Example: an output moved from column 3 to 4 gets a connector at 3.
                var connectorEntity = new LadderEntity()
                {
                    Row = MainOutput.ViewModel.Row,
                    Column = MainOutput.ViewModel.Column - 1,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.RIGHT | Connections.LEFT
                };
                LadderElementsViewModel.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());
            }
        }

        /// <summary>
        /// Moves the bottom of the branch down one row. With an elbow, the vertical run grows: a
        /// connector with up and down links takes the bottom corner's cell before the corner moves.
        /// Without an elbow, one is first built from the sub-branch.
        /// </summary>
        public void ShiftVerticalBranchActiveAction()
        {
            if (HasElbow)
            {
                var connectorEntity = new LadderEntity()
                {
                    Row = BottomSubBranchConnector.Row,
                    Column = BottomSubBranchConnector.Column,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.TOP | Connections.BOTTOM
                };
                LadderElementsViewModel.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                SubBranchVerticalConnectors.Add(LadderElementsViewModel.Last());
            }
            else
            {
                // Needs at least one sub-branch element, because Min throws on an empty list. The
                // first ExpectedElbowLevel columns, counted from the leftmost, become the top run.
                // Example: minColumn 1 and level 2 take columns 1 and 2.
                var topBranchFuturConnectorsColumn = new List<int>();
                var minColumn = (from LadderElementViewModel l in SubBranchLaddersViewModel
                                 select l.Column).Min();

                for (int i = minColumn; i < minColumn + ExpectedElbowLevel; i++)
                {
                    topBranchFuturConnectorsColumn.Add(i);
                }

                var lavm =
                    (from LadderElementViewModel l in SubBranchLaddersViewModel
                     where topBranchFuturConnectorsColumn.Contains(l.Column)
                     select l).ToList();


                foreach (var lvm in lavm)
                {
                    SubBranchHorizontalConnectors.Add(lvm);
                    SubBranchLaddersViewModel.Remove(lvm);
                }
                // The topmost element in the next column (3 in that example) becomes the bottom
                // corner, with its left link swapped for an upward one. First throws if that
                // column is empty.
                var row =
                    (from LadderElementViewModel l in SubBranchLaddersViewModel
                     where l.Column == minColumn + ExpectedElbowLevel
                     orderby l.Row
                     select l).First();

                SubBranchLaddersViewModel.Remove(row);

                BottomSubBranchConnector = row;
                BottomSubBranchConnector.Connections &= ~Connections.LEFT;
                BottomSubBranchConnector.Connections |= Connections.TOP;

                // A new left-and-down connector in the corner's cell becomes the top corner. It
                // keeps this row while the bottom corner moves below it.
                var ladderEntity = new LadderEntity()
                {
                    Row = BottomSubBranchConnector.Row,
                    Column = BottomSubBranchConnector.Column,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.LEFT | Connections.BOTTOM
                };
                LadderElementsViewModel.Add(new LadderConnectorViewModel(ladderEntity, null, false));
                TopSubBranchConnector = LadderElementsViewModel.Last();
            }

            // Shared by both paths: the bottom corner, the output and the remaining sub-branch
            // elements go down one row. The top run and the top corner keep their row, which opens
            // the vertical gap.
            BottomSubBranchConnector.Row += 1;
            if(BottomSubBranchConnector != MainOutput.ViewModel) //prevents from double-shifting the output
            {
                MainOutput.ViewModel.Row += 1;
            }

            foreach (var c in SubBranchLaddersViewModel)
            {
                c.Row += 1;
            }
        }

        public void ShiftVerticalBranchPassiveAction()
        {
        }

        /// <summary>
        /// Adds one column at the bottom branch when there is an elbow, or at the neutral branch
        /// otherwise. It never widens the top run.
        /// </summary>
        public void ShiftHorizontalBranchActiveAction()
        {
            if (HasElbow)
            {
                AddColumnInBottomBranch();
            }
            else
            {
                AddColumnInNeutralBranch();
            }
        }

        public void ShiftHorizontalBranchPassiveAction()
        {
        }

        /// <summary>
        /// Moves the output right so that its last column lands on maxColumn, then fills the gap
        /// with connectors. Nothing changes if the output already reaches maxColumn. Example: an
        /// output at column 2 with width 3 and maxColumn 7 leaves a connector at 2, moves to 5, and
        /// columns 3 and 4 are filled.
        /// </summary>
        public void ShiftFixedMainOutputInNewColumnAndComplete(int maxColumn)
        {
            var column = MainOutput.ViewModel.Column;
            var width = MainOutput.ViewModel.Width;
            if (column + width - 1 < maxColumn)
            {
                //Ajout d'une liaison au fb courant
                var ladderEntity = new LadderEntity()
                {
                    Row = MainOutput.ViewModel.Row,
                    Column = column,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = MainOutput.ViewModel.Connections
                };
                // Keeps the output's own connections and adds RIGHT so that it links to the fill
                // connectors.
                ladderEntity.ChosenConnection |= Connections.RIGHT;
                LadderElementsViewModel.Add(new LadderConnectorViewModel(ladderEntity, null, false));
                SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());

                //On décale le FB en dernière position
                MainOutput.ViewModel.Column = maxColumn - width + 1;

                //On ajoute des liaisons pour rejoindre le FB
                var startColumn = LadderElementsViewModel.Last().Column + 1;

                // The connector just added is Last, so the fill starts at the output's old column
                // plus one. If the gap is a single cell, the loop adds nothing.
                for (var i = startColumn; i < MainOutput.ViewModel.Column; i++)
                {
                    ladderEntity = new LadderEntity()
                    {
                        Row = MainOutput.ViewModel.Row,
                        Column = i,
                        ElementType = ProgramElementTypes.HorizontalConnector,
                        ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                        ChosenConnection = Connections.LEFT | Connections.RIGHT
                    };
                    LadderElementsViewModel.Add(new LadderConnectorViewModel(ladderEntity, null, false));
                    SubBranchLaddersViewModel.Add(LadderElementsViewModel.Last());
                }
            }
        }
        /// <summary>
        /// Replaces the output with a connector in its cell, keeping its connections and adding
        /// RIGHT. The view model leaves LadderElementsViewModel, but MainOutput still refers to it.
        /// </summary>
        public void ConvertOutputJunction()
        {
            var ladderEntity = new LadderEntity()
            {
                Row = MainOutput.ViewModel.Row,
                Column = MainOutput.ViewModel.Column,
                ElementType = ProgramElementTypes.HorizontalConnector,
                ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                ChosenConnection = MainOutput.ViewModel.Connections | Connections.RIGHT
            };

            LadderElementsViewModel.Add(new LadderConnectorViewModel(ladderEntity, null, false));
            LadderElementsViewModel.Remove(MainOutput.ViewModel);
        }

        /// <summary>
        /// Deletes each element whose Column equals columnNumber and moves elements to its right
        /// one column left. Only LadderElementsViewModel is edited. An element wider than one
        /// column that starts earlier is neither removed nor moved.
        /// </summary>
        public void RemoveColumn(int columnNumber)
        {
            // Matches are copied with ToList before removing, because changing a List while
            // enumerating a query over it throws.
            var elems = (from LadderElementViewModel l in LadderElementsViewModel
                         where l.Column == columnNumber
                         select l).ToList();

            foreach (var l in elems)
            {
                LadderElementsViewModel.Remove(l);
            }

            var others = (from LadderElementViewModel l in LadderElementsViewModel
                          where l.Column > columnNumber
                          select l).ToList();

            foreach (var l in others)
            {
                l.Column--;
            }
        }

        /// <summary>
        /// Works like RemoveColumn for rows: elements on rowNumber are removed and those below move
        /// up one row.
        /// </summary>
        public void RemoveRow(int rowNumber)
        {
            var elems = (from LadderElementViewModel l in LadderElementsViewModel
                         where l.Row == rowNumber
                         select l).ToList();

            foreach (var l in elems)
            {
                LadderElementsViewModel.Remove(l);
            }

            var others = (from LadderElementViewModel l in LadderElementsViewModel
                          where l.Row > rowNumber
                          select l).ToList();

            foreach (var l in others)
            {
                l.Row--;
            }
        }

        /// <summary>
        /// Call before ShiftVerticalBranchActiveAction on a branch without an elbow. If left at 0,
        /// no columns become the top run and the leftmost sub-branch column supplies the bottom
        /// corner.
        /// </summary>
        public void SetExpectingElbowLevel(int elbowLevel)
        {
            ExpectedElbowLevel = elbowLevel;
        }
    }
}
