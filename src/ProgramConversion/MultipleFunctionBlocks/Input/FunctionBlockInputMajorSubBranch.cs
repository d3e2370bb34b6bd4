/*
 * Models one function block input sub-branch of a ladder rung as a list of cell view models. It
 * splits that list into structural parts and changes the layout by moving cells and adding
 * connector cells. The constructor wraps the entities and finds the main input at the leftmost
 * column and an optional merge connector tied to internal connection addresses. When the topmost
 * right-edge cell sits above the main input, it also finds an elbow: bottom, vertical, top and
 * horizontal connectors; every other cell goes to SubBranchLaddersViewModel. The no-elbow vertical
 * shift needs SetExpectingElbowLevel first, and all edits change Row and Column on view model
 * objects that the sub-lists share.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;

    public class FunctionBlockInputMajorSubBranch : IFunctionBlockInputMajorSubBranch
    {
        /// <summary>
        /// Null until an elbow is found in the constructor or built by
        /// ShiftVerticalBranchActiveAction, so a null value is what HasElbow reports as no elbow.
        /// </summary>
        public LadderElementViewModel BottomSubBranchConnector { get; private set; }

        /// <summary>
        /// Sits in the same column as the bottom connector but on a higher row, and links down and
        /// right; the horizontal connectors run to its right.
        /// </summary>
        public LadderElementViewModel TopSubBranchConnector { get; private set; }

        public bool HasElbow
        {
            get
            {
                return this.BottomSubBranchConnector != null;
            }
        }

        /// <summary>
        /// Counts the horizontal connectors to the right of the top connector, so
        /// AddColumnInTopBranch raises it by one and AddColumnInBottomBranch leaves it unchanged;
        /// it is 0 whenever there is no elbow.
        /// </summary>
        public int ElbowLevel
        {
            get
            {
                if (!this.HasElbow)
                {
                    return 0;
                }

                return this.SubBranchHorizontalConnectors.Count;
            }
        }

        /// <summary>
        /// Sets how many rightmost columns the no-elbow path of ShiftVerticalBranchActiveAction
        /// lifts onto the top branch; it is only changed through SetExpectingElbowLevel.
        /// </summary>
        public int ExpectedElbowLevel { get; protected set; }

        /// <summary>
        /// Gets a reference to all the connectors of the branch which are vertical
        /// </summary>
        public IList<LadderElementViewModel> SubBranchVerticalConnectors { get; private set; }

        /// <summary>
        /// Gets a reference to all the connectors of the branch which are horizontal
        /// </summary>
        public IList<LadderElementViewModel> SubBranchHorizontalConnectors { get; private set; }

        /// <summary>
        /// Gets the input junction of the FB
        /// </summary>
        public FunctionBlockJunction MainInput { get; private set; }

        /// <summary>
        /// Gets the connector where the Merge input is located
        /// </summary>
        public LadderElementViewModel MergeConnector { get; private set; }

        /// <summary>
        /// Gets or sets the derived list of LadderElementViewModel
        /// </summary>
        public IList<LadderElementViewModel> LadderElementsViewModel { get; private set; }

        /// <summary>
        /// Gets or sets a subset of LadderElementsViewModel regarding to FB connectors present in the sub-Branch
        /// </summary>
        public IList<LadderElementViewModel> SubBranchLaddersViewModel { get; private set; }
        
        /// <summary>
        /// Stored as given; no method here reads it.
        /// </summary>
        public int SubBranchIndex { get; private set; }

        //- Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlockInputMajorSubBranch" /> class.
        /// </summary>
        /// <param name="subBranchIndex">The sub branch index</param>
        /// <param name="ladderEntities">The ladder entities</param>
        public FunctionBlockInputMajorSubBranch(int subBranchIndex, IEnumerable<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects)
        {
            this.SubBranchIndex = subBranchIndex;
            // Each entity gets a new view model with no rung controller, so later edits only
            // change these view models and the entities they wrap.
            this.LadderElementsViewModel = new List<LadderElementViewModel>(ladderEntities.Select(l => new LadderElementViewModel(l, (IRungController)null, false)));

            this.SubBranchVerticalConnectors = new List<LadderElementViewModel>();
            this.SubBranchHorizontalConnectors = new List<LadderElementViewModel>();
            this.SubBranchLaddersViewModel = new List<LadderElementViewModel>();

            //Initialisation of the main input
            var minColumn = this.LadderElementsViewModel.Min(l => l.Column);

            // Takes the rightmost cell any element covers, so an element at column 2 with width 3
            // counts as reaching column 4; Min and Max throw on an empty entity list.
            var maxColumn = this.LadderElementsViewModel.Max(l => l.Column + l.Width - 1);

            // The main input is the first cell at the leftmost column that links to the left;
            // First throws if no such cell exists.
            LadderElementViewModel firstInputVm = this.LadderElementsViewModel.First(l => l.Column == minColumn
                                                                                          && (l.Connections & Connections.Left) == Connections.Left);

            // The junction is flagged when the input cell's descriptor is one of the temporary
            // addresses.
            this.MainInput = new FunctionBlockJunction(firstInputVm, multiFbInternalObjects.TempAddresses.Contains(firstInputVm.Entity.Descriptor));

            //Initialisation of the merge connector
            var internalDescriptors = multiFbInternalObjects.InternalConnectionAddresses.Keys.Concat(multiFbInternalObjects.InternalConnectionAddresses.Values.SelectMany(v => v));

            // Takes the first cell whose descriptor appears either as a key or inside any value
            // list of the internal connection map, and stays null when none matches.
            this.MergeConnector = this.LadderElementsViewModel.FirstOrDefault(l => internalDescriptors.Contains(l.Entity.Descriptor));

            //Initialisation of the bottom elbow
            var bottomMostColumnConnection = this.LadderElementsViewModel
                .Where(l => l.Column + l.Width - 1 == maxColumn && (l.Connections & Connections.Right) == Connections.Right)
                .OrderBy(l => l.Row).First();

            // The cell checked here is the topmost cell whose right edge reaches maxColumn and
            // links right. When it lies above the main input row, the branch already rises before
            // it reaches the right side, so the elbow parts are collected.
            if (bottomMostColumnConnection.Row < MainInput.ViewModel.Row)
            {
                // The bottom corner is the last cell on the main input row that links both left
                // and up; Last throws if the row has none.
                this.BottomSubBranchConnector = this.LadderElementsViewModel.Last(l => l.Row == this.MainInput.ViewModel.Row
                                                                                       && (l.Connections & Connections.Left) == Connections.Left
                                                                                       && ((l.Connections & Connections.Top) == Connections.Top));

                // Every cell in the bottom corner's column that links both up and down counts as
                // part of the vertical leg, whatever its row.
                var connectorSubset = this.LadderElementsViewModel.Where(l => l.Column == this.BottomSubBranchConnector.Column 
                                                                              && ((l.Connections & Connections.Top) == Connections.Top)
                                                                              && ((l.Connections & Connections.Bottom) == Connections.Bottom));
                foreach (var c in connectorSubset)
                {
                    this.SubBranchVerticalConnectors.Add(c);
                }
                
                // The top corner is the first cell in that column that links down and right.
                this.TopSubBranchConnector = this.LadderElementsViewModel.First(l => l.Column == this.BottomSubBranchConnector.Column && (l.Connections & Connections.Bottom) == Connections.Bottom
                                                                                     && (l.Connections & Connections.Right) == Connections.Right);

                // Every cell on the top corner's row to its right belongs to the top branch.
                var connectorRowSubset = this.LadderElementsViewModel.Where(l => l.Row == this.TopSubBranchConnector.Row && l.Column > this.TopSubBranchConnector.Column);
                foreach (var c in connectorRowSubset)
                {
                    this.SubBranchHorizontalConnectors.Add(c);
                }
            }

            //Initialization of the subset of LadderElementsViewModel regarding to FB connectors present in the sub-Branch
            foreach (var ladderViewModel in this.LadderElementsViewModel)
            {
                // Entity equality uses the overload with false, so cells match by that comparison,
                // not by view model reference; a cell lands here only if it is none of the main
                // input, the elbow corners, the vertical leg or the top branch.
                if ((this.MainInput == null || !ladderViewModel.Entity.Equals(this.MainInput.Entity, false))
                    && (this.BottomSubBranchConnector == null || !ladderViewModel.Entity.Equals(this.BottomSubBranchConnector.Entity, false)))
                {
                    if (this.SubBranchVerticalConnectors.All(con => !con.Entity.Equals(ladderViewModel.Entity, false))
                        && (this.TopSubBranchConnector == null || !ladderViewModel.Entity.Equals(this.TopSubBranchConnector.Entity, false))
                        && this.SubBranchHorizontalConnectors.All(con => !con.Entity.Equals(ladderViewModel.Entity, false)))
                    {
                        this.SubBranchLaddersViewModel.Add(ladderViewModel);
                    }
                }
            }
        }

        //----Public methods
        /// <summary>
        /// Add a column by adding a connector in the top branch
        /// </summary>
        /// <exception cref="InvalidOperationException">If the bottom branch doesn't exist, the method is not defined</exception>
        public void AddColumnInTopBranch()
        {
            // Without an elbow there is no top row to widen, so the call throws.
            if (this.HasElbow)
            {
                foreach (var c in this.SubBranchHorizontalConnectors)
                {
                    // Each top branch connector moves one column right before the new connector is
                    // placed on the top connector's row.
                    c.Column += 1;
                }

                // The new cell takes the column right after the top corner, which the loop above
                // has just cleared by shifting the top branch.
                LadderEntity le = new LadderEntity
                {
                    Row = this.TopSubBranchConnector.Row,
                    Column = this.TopSubBranchConnector.Column + 1,
                    ElementType = ProgramElementTypes.Move,
                    ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Horizontal
                };
                this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                // Registered as a horizontal connector, so ElbowLevel goes up by one.
                this.SubBranchHorizontalConnectors.Add(this.LadderElementsViewModel.Last());
            }
            else
            {
                throw new InvalidOperationException("mauvais appel de méthode");
            }
        }

        /// <summary>
        /// Add a column adding a connector in the bottom branch
        /// </summary>
        /// <exception cref="InvalidOperationException">If the bottom branch doesn't exist, the method is not defined</exception>
        public void AddColumnInBottomBranch()
        {
            // Like AddColumnInTopBranch, this needs an existing elbow and throws otherwise.
            if (this.HasElbow)
            {
                foreach (var c in this.SubBranchHorizontalConnectors)
                {
                    c.Column += 1;
                }

                // The whole elbow moves one column right: the top branch, the top corner and the
                // vertical leg, then the bottom corner after the new cell is built.
                this.TopSubBranchConnector.Column += 1;
                foreach (var c in this.SubBranchVerticalConnectors)
                {
                    c.Column += 1;
                }

                // The filler cell takes the bottom corner's column before that corner moves, so it
                // closes the gap left behind; for a corner at column 3, the filler sits at 3 and
                // the corner ends at 4.
                LadderEntity le = new LadderEntity
                {
                    Row = this.BottomSubBranchConnector.Row,
                    Column = this.BottomSubBranchConnector.Column,
                    ElementType = ProgramElementTypes.Move,
                    ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Horizontal
                };
                this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                // The filler counts as an ordinary sub-branch cell, not as an elbow part.
                this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());
                this.BottomSubBranchConnector.Column += 1;
            }
            else
            {
                throw new InvalidOperationException("mauvais appel de méthode");
            }
        }

        /// <summary>
        /// Add a column in the neutral branch by adding a FB connector
        /// </summary>
        public void AddColumnInNeutralBranch()
        {
            // Used when the branch has no elbow, so widening means adding one horizontal cell on
            // the neutral path.
            if (this.SubBranchLaddersViewModel.Any())
            {
                // The second OrderBy re-sorts by row alone, and its stable sort keeps the
                // descending column order within each row. The pick is therefore the rightmost
                // right-linking cell on the topmost row that has one, and First throws if no cell
                // links right.
                var rightMostElementFromTopLeft = this.SubBranchLaddersViewModel.OrderByDescending(l => l.Column).OrderBy(l => l.Row).First(l => (l.Connections & Connections.Right) == Connections.Right);
                // The new cell goes just past the chosen cell's right edge; a cell at column 3
                // with width 2 ends at 4, so the connector lands at 5.
                LadderEntity le = new LadderEntity
                {
                    Row = rightMostElementFromTopLeft.Row,
                    Column = rightMostElementFromTopLeft.Column + rightMostElementFromTopLeft.Width - 1 + 1,
                    ElementType = ProgramElementTypes.Move,
                    ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Horizontal
                };
                this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());
            }
            else
            {
                // With no sub-branch cells yet, the connector goes directly after the main input
                // on its row.
                LadderEntity le = new LadderEntity
                {
                    Row = this.MainInput.ViewModel.Row,
                    Column = this.MainInput.ViewModel.Column + 1,
                    ElementType = ProgramElementTypes.Move,
                    ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Horizontal
                };

                this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());
            }
            
        }

        /// <summary>
        /// Lowers the bottom of the branch by one row, first building an elbow if there is none.
        /// </summary>
        public void ShiftVerticalBranchActiveAction()
        {
            // With an elbow, a new vertical cell fills the bottom corner's current spot, so the
            // vertical leg grows by one row when the corner drops below.
            if (this.HasElbow)
            {
                LadderEntity le = new LadderEntity
                {
                    Row = this.BottomSubBranchConnector.Row,
                    Column = this.BottomSubBranchConnector.Column + this.BottomSubBranchConnector.Width - 1,
                    ElementType = ProgramElementTypes.FunctionBlockJunctionOrConnectorVertical,
                    ElementName = ProgramElementTypes.FunctionBlockJunctionOrConnectorVertical.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Top | Connections.Bottom
                };
                this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                this.SubBranchVerticalConnectors.Add(this.LadderElementsViewModel.Last());
            }
            else
            {
                // Without an elbow, the columns that will form the top branch are chosen first.
                List<int> topBranchFuturConnectorsColumn = new List<int>();

                var maxColumn = this.SubBranchLaddersViewModel.Max(l => l.Column + l.Width - 1);
                // Takes ExpectedElbowLevel columns ending at the right edge; with maxColumn 7 and
                // level 2 they are 7 and 6, and a level of 0 selects none. Max throws when the
                // sub-branch is empty.
                for (int i = maxColumn; i > maxColumn - this.ExpectedElbowLevel; i--)
                {
                    topBranchFuturConnectorsColumn.Add(i);
                }

                // A cell joins the top branch when its right edge falls in one of those columns,
                // and it leaves the neutral list so it is not lowered with the others.
                var topBranchElements = this.SubBranchLaddersViewModel.Where(l => topBranchFuturConnectorsColumn.Contains(l.Column + l.Width - 1)).ToList();
                foreach (var e in topBranchElements)
                {
                    this.SubBranchHorizontalConnectors.Add(e);
                    this.SubBranchLaddersViewModel.Remove(e);
                }

                // The topmost cell in the column just left of the top branch (column 5 in the
                // example) becomes the bottom corner; First throws if that column has no
                // sub-branch cell.
                var lastOfTopBranchFuturConnectors = this.SubBranchLaddersViewModel.Where(l => l.Column == maxColumn - this.ExpectedElbowLevel).OrderBy(l => l.Row).First();
                this.SubBranchLaddersViewModel.Remove(lastOfTopBranchFuturConnectors);

                this.BottomSubBranchConnector = lastOfTopBranchFuturConnectors;
                // The corner stops linking right and links up instead, since the top branch now
                // continues on the row above.
                this.BottomSubBranchConnector.Connections &= ~Connections.Right;
                this.BottomSubBranchConnector.Connections |= Connections.Top;


                // The new top corner starts on the same row and column as the bottom corner; only
                // the bottom corner moves down below, which puts the top corner one row above it.
                var le = new LadderEntity
                {
                    Row = this.BottomSubBranchConnector.Row,
                    Column = this.BottomSubBranchConnector.Column + this.BottomSubBranchConnector.Width - 1,
                    ElementType = ProgramElementTypes.Move,
                    ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Bottom | Connections.Right
                };

                this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                this.TopSubBranchConnector = this.LadderElementsViewModel.Last();
            }

            // The bottom corner, main input and remaining neutral cells drop one row together,
            // while the top corner, top branch and vertical leg stay where they are.
            this.BottomSubBranchConnector.Row += 1;

            this.MainInput.ViewModel.Row += 1;

            foreach (var element in this.SubBranchLaddersViewModel)
            {
                element.Row += 1;
            }
        }

        public void ShiftVerticalBranchPassiveAction()
        {

        }

        /// <summary>
        /// With an elbow the whole elbow moves right and a bottom filler is added; otherwise one
        /// connector is appended to the neutral path.
        /// </summary>
        public void ShiftHorizontalBranchActiveAction()
        {
            if (this.HasElbow)
            {
                this.AddColumnInBottomBranch();
            }
            else
            {
                this.AddColumnInNeutralBranch();
            }
        }

        public void ShiftHorizontalBranchPassiveAction()
        {
        }

        /// <summary>
        /// Moves the main input left to minColumn and fills the space it leaves with connector
        /// cells; nothing changes when the input is already at or left of minColumn.
        /// </summary>
        public void ShiftFixedMainInputInNewColumnAndComplete(int minColumn)
        {
            var initialMainInputColumn = this.MainInput.ViewModel.Column;

            if (initialMainInputColumn > minColumn)
            {
                // When a merge connector exists, the merge point moves next to the input instead
                // of the input's old spot being kept.
                if (this.MergeConnector != null)
                {
                    // A copy of the merge connector with its current links is left at its old spot
                    // so the branch stays joined there.
                    var lec = new LadderEntity
                    {
                        Row = this.MergeConnector.Row,
                        Column = this.MergeConnector.Column,
                        ElementType = ProgramElementTypes.Move,
                        ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                        ChosenConnection = this.MergeConnector.Connections
                    };
                    this.LadderElementsViewModel.Add(new LadderConnectorViewModel(lec, null, false));
                    this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());

                    var lastColumn = this.LadderElementsViewModel.Last().Column;

                    // The merge cell goes right after the input's new position; with minColumn 0
                    // and input width 1 it lands at column 1.
                    this.MergeConnector.Column = minColumn + this.MainInput.ViewModel.Width;
                    // The two masks are applied one after the other, so Top and Bottom both drop
                    // out while the other links stay, and Right is added afterwards.
                    this.MergeConnector.Connections &= ~Connections.Top;
                    this.MergeConnector.Connections &= ~Connections.Bottom;
                    this.MergeConnector.Connections |= Connections.Right;

                    // Fills the gap between the moved merge cell and the copy left behind; with
                    // the merge at 1 and the copy at 4, fillers go to columns 2 and 3.
                    for (int i = this.MergeConnector.Column + this.MergeConnector.Width; i < lastColumn; i++)
                    {
                        var le = new LadderEntity
                        {
                            Row = this.MergeConnector.Row,
                            Column = i,
                            ElementType = ProgramElementTypes.Move,
                            ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                            ChosenConnection = Connections.Horizontal
                        };
                        this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                        this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());
                    }
                }
                else
                {
                    // Without a merge connector, a copy of the main input with the same links
                    // stays at the input's old column.
                    var le = new LadderEntity
                    {
                        Row = this.MainInput.ViewModel.Row,
                        Column = initialMainInputColumn,
                        ElementType = ProgramElementTypes.Move,
                        ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                        ChosenConnection = this.MainInput.ViewModel.Connections
                    };
                    this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));
                    this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());

                    var lastColumn = this.LadderElementsViewModel.Last().Column;

                    // Fills from just past the input's new position up to the copy; an input
                    // moving from column 3 to 0 with width 1 gets fillers at 1 and 2.
                    for (int i = minColumn + this.MainInput.ViewModel.Width; i < lastColumn; i++)
                    {
                        var le2 = new LadderEntity
                        {
                            Row = this.MainInput.ViewModel.Row,
                            Column = i,
                            ElementType = ProgramElementTypes.Move,
                            ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                            ChosenConnection = Connections.Horizontal
                        };
                        this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le2, null, false));
                        this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());
                    }
                }

                // Only now does the input move, after the old column has been used for the copy
                // and the fillers.
                this.MainInput.ViewModel.Column = minColumn;

                // As with the merge connector, the two masks clear Top and Bottom, leaving the
                // moved main input with its other links plus a Right connection.
                this.MainInput.ViewModel.Connections &= ~Connections.Top;

                this.MainInput.ViewModel.Connections &= ~Connections.Bottom;

                this.MainInput.ViewModel.Connections |= Connections.Right;
            }
        }

        /// <summary>
        /// Replaces the main input cell with a plain connector that keeps its row, column and
        /// links. The main input's view model is removed from the element list, while MainInput
        /// still holds its junction.
        /// </summary>
        public void ConvertInputJunction()
        {
            var le = new LadderEntity
            {
                Row = this.MainInput.ViewModel.Row,
                Column = this.MainInput.ViewModel.Column,
                ElementType = ProgramElementTypes.Move,
                ElementName = ProgramElementTypes.Move.ToString().ToUpperInvariant(),
                ChosenConnection = this.MainInput.ViewModel.Connections
            };
            this.LadderElementsViewModel.Add(new LadderConnectorViewModel(le, null, false));

            this.LadderElementsViewModel.Remove(this.MainInput.ViewModel);
        }

        /// <summary>
        /// The connector is added to the element list only and joins none of the sub-branch lists.
        /// </summary>
        public void AddConnector(LadderEntity connector)
        {
            this.LadderElementsViewModel.Add(new LadderConnectorViewModel(connector, null, false));
        }

        /// <summary>
        /// Drops the cells whose start column equals the given number, then pulls every cell to its
        /// right one column left. Only the element list is searched; the sub-lists keep their
        /// entries, though shifted cells move in them too because the objects are shared.
        /// </summary>
        public void RemoveColumn(int columnNumber)
        {
            var columnElements = this.LadderElementsViewModel.Where(l => l.Column == columnNumber).ToList();
            foreach (var ce in columnElements)
            {
                this.LadderElementsViewModel.Remove(ce);
            }

            var leftBranchConnectors = this.LadderElementsViewModel.Where(l => l.Column > columnNumber).ToList();
            foreach (var lbc in leftBranchConnectors)
            {
                lbc.Column -= 1;
            }
        }

        /// <summary>
        /// Works like RemoveColumn on rows: removes the row's cells and lifts every lower cell by
        /// one.
        /// </summary>
        public void RemoveRow(int rowNumber)
        {
            var rowElements = this.LadderElementsViewModel.Where(l => l.Row == rowNumber).ToList();
            foreach (var ce in rowElements)
            {
                this.LadderElementsViewModel.Remove(ce);
            }

            var bottomBranchConnectors = this.LadderElementsViewModel.Where(l => l.Row > rowNumber).ToList();
            foreach (var bbc in bottomBranchConnectors)
            {
                bbc.Row -= 1;
            }
        }

        /// <summary>
        /// Must be called before ShiftVerticalBranchActiveAction on a branch without an elbow,
        /// since that path reads ExpectedElbowLevel to size the top branch.
        /// </summary>
        public void SetExpectingElbowLevel(int elbowLevel)
        {
            this.ExpectedElbowLevel = elbowLevel;
        }
    }
}
