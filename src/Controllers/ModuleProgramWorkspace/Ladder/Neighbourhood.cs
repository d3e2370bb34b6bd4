/*
 * Works out and checks the connection flags of one ladder cell against its four neighbours. A
 * caller builds a Neighbourhood from a center element or a bare row and column, then assigns the
 * up, down, left and right neighbours. Each non-null assignment copies that neighbour's current
 * Connections into a working property. ApplyNewConnections adjusts those working flags, writes
 * them back to the center, up and left elements, and stores the result of IsCenterElementValid on
 * the center element. IsConnectionValid separately judges a proposed flag combination without
 * writing anything, and the resolved workspace controller is read only to find the current POU's
 * column count.
 */
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder
{
    /// <summary>
    /// Implements a Ladder neighborhood.
    /// </summary>
    public class Neighbourhood
    {
        /// <summary>
        /// Null when the neighbourhood is built from a row and column; ApplyNewConnections and
        /// ValidateConnections then write nothing to any element.
        /// </summary>
        private readonly LadderElementViewModel _centerElement;
        /// <summary>
        /// Null when the element constructor receives a null element.
        /// </summary>
        private readonly LadderCell _centerCell;
        /// <summary>
        /// The four neighbour fields stay null until assigned; a null neighbour is left out of
        /// GetNeighbours and fails every check that needs that direction.
        /// </summary>
        private LadderElementViewModel _upNeighbour;
        private LadderElementViewModel _downNeighbour;
        private LadderElementViewModel _leftNeighbour;
        private LadderElementViewModel _rightNeighbour;
        /// <summary>
        /// Resolved once in the protected constructor and read only by RightPartIsNotEmpty to find
        /// the column count of the selected POU.
        /// </summary>
        private readonly IProgramWorkspaceController _programController;

        /// <summary>
        /// Gets the center element.
        /// </summary>
        public LadderElementViewModel CenterElement
        {
            get { return _centerElement; }
        }

        /// <summary>
        /// Gets the center cell.
        /// </summary>
        public LadderCell CenterCell
        {
            get { return _centerCell; }
        }

        /// <summary>
        /// Gets or sets the "Up" neighbour.
        /// </summary>
        public LadderElementViewModel UpNeighbour
        {
            get
            {
                return this._upNeighbour;
            }

            set
            {
                this._upNeighbour = value;
                // Only a non-null neighbour refreshes UpElementConnections; assigning null keeps
                // whatever flags were copied before, though ApplyNewConnections then skips writing
                // them back.
                if (this._upNeighbour != null)
                {
                    this.UpElementConnections = this._upNeighbour.Connections;
                }
            }
        }

        /// <summary>
        /// Gets or sets the "Down" Neighbour.
        /// </summary>
        public LadderElementViewModel DownNeighbour
        {
            get
            {
                return this._downNeighbour;
            }

            set
            {
                this._downNeighbour = value;
                // As with UpNeighbour, null leaves DownElementConnections unchanged;
                // ApplyNewConnections never writes these flags back to the down neighbour.
                if (this._downNeighbour != null)
                {
                    this.DownElementConnections = this._downNeighbour.Connections;
                }
            }
        }

        /// <summary>
        /// Gets or sets the "Left" neighbour.
        /// </summary>
        public LadderElementViewModel LeftNeighbour
        {
            get
            {
                return this._leftNeighbour;
            }

            set
            {
                this._leftNeighbour = value;
                // Null leaves LeftElementConnections unchanged; these are the flags
                // FinalizeConnections edits and ApplyNewConnections writes back to the left
                // neighbour.
                if (this._leftNeighbour != null)
                {
                    this.LeftElementConnections = this._leftNeighbour.Connections;
                }
            }
        }

        /// <summary>
        /// Gets or sets the "Right" neighbour.
        /// </summary>
        public LadderElementViewModel RightNeighbour
        {
            get
            {
                return this._rightNeighbour;
            }

            set
            {
                this._rightNeighbour = value;
                // As with DownNeighbour, these copied flags are never written back;
                // FinalizeConnections reads the right neighbour's own IsLeftConnected instead.
                if (this._rightNeighbour != null)
                {
                    this.RightElementConnections = this._rightNeighbour.Connections;
                }
            }
        }

        /// <summary>
        /// CenterElement connections
        /// </summary>
        public Connections CenterElementConnections { get; set; }

        /// <summary>
        /// UpElement connections
        /// </summary>
        public Connections UpElementConnections { get; set; }

        /// <summary>
        /// LeftElement connections
        /// </summary>
        public Connections LeftElementConnections { get; set; }

        /// <summary>
        /// DownElement connections
        /// </summary>
        public Connections DownElementConnections { get; set; }

        /// <summary>
        /// RightElement connections
        /// </summary>
        public Connections RightElementConnections { get; set; }

        /// <summary>
        /// Class Constructor
        /// </summary>
        public Neighbourhood(LadderElementViewModel element) : this()
        {
            this._centerElement = element;

            // A null element leaves CenterElementConnections at the enum's default value and
            // CenterCell null.
            if (this._centerElement != null)
            {
                this.CenterElementConnections = this._centerElement.Connections;
                // The cell records only the position; its program element and connection stay
                // unset.
                this._centerCell = new LadderCell
                {
                    Row = element.Row,
                    Column = element.Column
                };
            }
        }

        protected Neighbourhood()
        {
            // Both public constructors chain here first, so a service locator with
            // IProgramWorkspaceController registered must be in place before any Neighbourhood is
            // built.
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
        }

        /// <summary>
        /// Alternative Class Constructor
        /// </summary>
        public Neighbourhood(int row, int column) : this()
        {
            // No center element exists in this form, so CenterElement stays null and
            // CenterElementConnections starts at the enum default.
            this._centerCell = new LadderCell
            {
                Row = row,
                Column = column
            };
        }

        /// <summary>
        /// Gets the neighbours of the selected element.
        /// </summary>
        public IEnumerable<LadderElementViewModel> GetNeighbours()
        {
            // Builds a fresh list on each call in the order left, up, right, down, skipping unset
            // neighbours; with none set it returns an empty list.
            List<LadderElementViewModel> neighbours = new List<LadderElementViewModel>();

            if (this._leftNeighbour != null)
            {
                neighbours.Add(this._leftNeighbour);
            }

            if (this._upNeighbour != null)
            {
                neighbours.Add(this._upNeighbour);
            }

            if (this._rightNeighbour != null)
            {
                neighbours.Add(this._rightNeighbour);
            }

            if (this._downNeighbour != null)
            {
                neighbours.Add(this._downNeighbour);
            }

            return neighbours;
        }

        /// <summary>
        /// Apply the new connections.
        /// </summary>
        public void ApplyNewConnections()
        {
            // Runs first so the working flags are complete before they are copied onto the
            // elements.
            this.FinalizeConnections();

            // Without a center element nothing is written back, and ValidateConnections below also
            // does nothing.
            if (this.CenterElement != null)
            {
                // Update the embedded elements.
                if (!this.CenterElement.IsStacked)
                {
                    // A stacked center keeps its own connections even though
                    // CenterElementConnections may have gained Down or Right.
                    this.CenterElement.Connections = this.CenterElementConnections;
                }

                // Update the neighbours
                if (this.UpNeighbour != null)
                {
                    // Only the up and left neighbours are written; the down and right neighbours
                    // are read in FinalizeConnections, but their connections are never changed
                    // here.
                    this.UpNeighbour.Connections = this.UpElementConnections;
                }

                if (this.LeftNeighbour != null)
                {
                    this.LeftNeighbour.Connections = this.LeftElementConnections;
                }
            }

            // Validation comes last so IsCenterElementValid sees any connections just assigned to
            // the center element.
            this.ValidateConnections();
        }

        /// <summary>
        /// Let the element known it has final or not connection
        /// </summary>
        private void FinalizeConnections()
        {
            //Set the final down and right connection if needed
            if (this.DownNeighbour != null && this.DownNeighbour.IsUpConnected)
            {
                // Flags are only added to the center here, never removed: a down neighbour that
                // already reaches up gives the center Down, and a right neighbour reaching left
                // gives it Right.
                this.CenterElementConnections |= Connections.Down;
            }

            if (this.RightNeighbour != null && this.RightNeighbour.IsLeftConnected)
            {
                this.CenterElementConnections |= Connections.Right;
            }

            if (this.UpNeighbour != null)
            {
                //Need to alter Connection of Up Neighbour
                if ((this.CenterElementConnections & Connections.Up) == Connections.Up)
                {
                    // The up neighbour gains Down in its working flags only when the center
                    // reaches up and that neighbour is neither final nor already down-connected,
                    // so a final up neighbour is never extended downward.
                    if (!this.UpNeighbour.IsFinal && !this.UpNeighbour.IsDownConnected)
                    {
                        this.UpElementConnections |= Connections.Down;
                    }
                }
                else
                {
                    // When the center does not reach up, Down is cleared from the up neighbour's
                    // working flags; for example, Up|Down|Left masked with Up|Left|Right leaves
                    // Up|Left.
                    this.UpElementConnections &= Connections.Up | Connections.Left | Connections.Right; //(1101)
                }
            }

            if (this.LeftNeighbour != null)
            {
                //Need to alter Connection of Left Neighbour
                if ((this.CenterElementConnections & Connections.Left) == Connections.Left)
                {
                    // Mirrors the up case horizontally: a center reaching left makes the left
                    // neighbour reach right, with no exception for final elements.
                    if (!this.LeftNeighbour.IsRightConnected)
                    {
                        LeftElementConnections |= Connections.Right;
                    }
                }
                else
                {
                    // Otherwise Right is cleared from the left neighbour, so Left|Right|Down
                    // becomes Left|Down.
                    this.LeftElementConnections &= Connections.Up | Connections.Down | Connections.Left; //(0111)
                }
            }
        }

        /// <summary>
        /// Check if connection is valid.
        /// </summary>
        /// <param name="connections">Specified connection.</param>
        public bool IsConnectionValid(Connections connections)
        {
            // Judges the passed combination, not CenterElement.Connections, and requires only that
            // the needed vertical neighbours exist, not that they connect back. Every
            // LeftPartIsNotEmpty call here passes true, so the left side always counts as
            // satisfied.
            switch (connections)
            {                
                case Connections.None:                    
                    // None and Up|Down are allowed only for connectors with nothing to their
                    // right; Up|Down also needs both vertical neighbours present.
                    return this.CenterElement.IsConnector && this.RightPartIsEmpty();
                case Connections.Up | Connections.Down://3
                    return this.CenterElement.IsConnector && UpNeighbour != null && DownNeighbour != null && RightPartIsEmpty();
                case Connections.Up | Connections.Left://5
                    return this.UpNeighbour != null && this.LeftPartIsNotEmpty(true) && this.RightPartIsEmpty();
                case Connections.Down | Connections.Left://6
                    return this.DownNeighbour != null && this.LeftPartIsNotEmpty(true) && RightPartIsEmpty();
                case Connections.Up | Connections.Left | Connections.Down://7
                    return this.DownNeighbour != null && LeftPartIsNotEmpty(true) && this.UpNeighbour != null && RightPartIsEmpty();
                case Connections.Up | Connections.Right://9
                    // Combinations with Right require RightPartIsNotEmpty and those without it
                    // require RightPartIsEmpty; a center in the last column with no right
                    // neighbour passes both tests.
                    return this.CenterElement.IsConnector && this.UpNeighbour != null && RightPartIsNotEmpty();
                case Connections.Down | Connections.Right:// R+D
                    // Down|Right tests IsVertical, whereas Up|Right and Up|Right|Down test
                    // IsConnector.
                    return this.CenterElement.IsVertical && this.RightPartIsNotEmpty() && this.DownNeighbour != null;
                case Connections.Up | Connections.Right | Connections.Down://11
                    return this.CenterElement.IsConnector && this.DownNeighbour != null && this.UpNeighbour != null && this.RightPartIsNotEmpty();
                case Connections.Left | Connections.Right:// L+R
                    // With the left side ignored, Left|Right reduces to RightPartIsNotEmpty and
                    // needs no vertical neighbour.
                    return LeftPartIsNotEmpty(true) && RightPartIsNotEmpty();
                case Connections.Up | Connections.Right | Connections.Left://13
                    return this.UpNeighbour != null && RightPartIsNotEmpty() && this.LeftPartIsNotEmpty(true);
                case Connections.Down | Connections.Right | Connections.Left://14
                    return this.DownNeighbour != null && this.RightPartIsNotEmpty() && this.LeftPartIsNotEmpty(true);
                case Connections.Up | Connections.Right | Connections.Left | Connections.Down://15
                    return this.UpNeighbour != null && this.DownNeighbour != null && this.RightPartIsNotEmpty() && this.LeftPartIsNotEmpty(true);
                default:
                    // Any combination not listed, including each single flag, is rejected.
                    return false;
            }
        }

        /// <summary>
        /// Validates, if the connections of the neighbours are correct.
        /// </summary>
        public void ValidateConnections()
        {
            if (this.CenterElement != null)
            {                
                // Stores the verdict on the element itself; nothing happens when there is no
                // center element.
                this.CenterElement.IsConnectionValid = this.IsCenterElementValid();
            }
        }

        #region Private methods

        /// <summary>
        /// Check if left part of element and neighbours is not empty.
        /// </summary>
        /// <param name="ignoreNeighbourConnections">Specified if function ignore neighbour connections.</param>
        private bool LeftPartIsNotEmpty(bool ignoreNeighbourConnections = false)
        {
            // IsConnectionValid always passes true and IsCenterElementValid always passes false,
            // so the check below runs only when validating the center's actual connections.
            if (ignoreNeighbourConnections)
            {
                return true;
            }

            var isLeftOutputFb = false;

            // A function-block left neighbour feeds the center when the center's row falls within
            // the rows its outputs span: a block at row 2 with 3 outputs covers rows 2, 3 and 4,
            // since 4 < 2 + 3. The cast requires any element reporting IsFunctionBlock to be a
            // LadderFunctionBlockViewModel.
            if (this.LeftNeighbour != null && this.LeftNeighbour.IsFunctionBlock && this.CenterElement.Row < this.LeftNeighbour.Row + ((LadderFunctionBlockViewModel)this.LeftNeighbour).Outputs.Count)
            {
                isLeftOutputFb = true;
            }

            // A vertical center never passes; otherwise the left is satisfied by such a block, by
            // a right-connected left neighbour, or by the center sitting in column 0 with no
            // neighbour needed.
            return !this.CenterElement.IsVertical &&
                   ((this.LeftNeighbour != null && (isLeftOutputFb || this.LeftNeighbour.IsRightConnected)) ||
                    this.CenterElement.Column == 0);
        }

        /// <summary>
        /// Check if right part of element and neighbours is not empty.
        /// </summary>
        private bool RightPartIsNotEmpty()
        {
            // Mirrors the output check on the left: a center at or below the last input row of a
            // right-hand function block is not fed into it. For example, a block at row 2 with 2
            // inputs accepts rows 2 and 3 and rejects row 4.
            if (this.RightNeighbour != null && this.RightNeighbour.IsFunctionBlock && this.CenterElement.Row >= this.RightNeighbour.Row + ((LadderFunctionBlockViewModel)this.RightNeighbour).Inputs.Count)
            {
                return false;
            }
            // Falls back to 11 columns when no POU is selected or the selected one is not an
            // IlLadderPou; the last column is then index 10.
            var columnCount = 11;

            var projectContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            if (_programController.SelectedPouController != null)
            {
                var currentPou = _programController.SelectedPouController.Pou;
                if (currentPou != null && currentPou is IlLadderPou)
                {
                    columnCount = ((IlLadderPou)currentPou).ColumnCount;
                }
            }

            // Satisfied by any non-vertical right neighbour, or by the center being in the last
            // column even with nothing to its right.
            return (this.RightNeighbour != null && !this.RightNeighbour.IsVertical) ||
                   this.CenterElement.Column == (columnCount - 1);
        }

        /// <summary>
        /// Check if right part of element and neighbours is empty.
        /// </summary>
        private bool RightPartIsEmpty()
        {
            // This is not the negation of RightPartIsNotEmpty: a non-vertical, non-block right
            // neighbour makes this false, but an absent one makes it true even in the last column,
            // where RightPartIsNotEmpty is also true.
            if (this.RightNeighbour == null || this.RightNeighbour.IsVertical)
            {
                return true;
            }
            else if (this.RightNeighbour.IsFunctionBlock && this.CenterElement.Row >= this.RightNeighbour.Row + ((LadderFunctionBlockViewModel)this.RightNeighbour).Inputs.Count )
            {
                // A function block whose inputs end above the center's row leaves the right side
                // empty for this row.
                return true;                
            }

            return false;
        }

        /// <summary>
        /// Judges the center's current Connections. Unlike IsConnectionValid, it demands that each
        /// involved vertical neighbour connects back and that the left side is really fed.
        /// </summary>
        private bool IsCenterElementValid()
        {
            // Function blocks and empty cells are accepted without looking at any neighbour.
            if (this.CenterElement.IsFunctionBlock || this.CenterElement.IsEmpty)
            {
                return true;
            }
            else if (this.CenterElement.IsFinal)
            {
                // A final element needs a feed from the left: its row must lie within a left
                // function block's output rows, or else the left neighbour must be
                // right-connected. Its own flags are not examined.
                if (this.LeftNeighbour != null && this.LeftNeighbour.IsFunctionBlock)
                {
                    if (CenterElement.Row < this.LeftNeighbour.Row + ((LadderFunctionBlockViewModel)this.LeftNeighbour).Outputs.Count)
                    {
                        return true;
                    }   
                    return false;                 
                }
                return this.LeftNeighbour != null && this.LeftNeighbour.IsRightConnected;
            }
            else if ((this.CenterElement.IsVertical && this.CenterElement.IsLeftConnected) ||
                (!this.CenterElement.IsVertical && !this.CenterElement.IsLeftConnected))
            {
                // Horizontal elements must carry Left and vertical ones must not. After this
                // point, only cases containing Left can match for a non-vertical center, and only
                // cases without Left for a vertical one.
                return false;
            }

            switch (this.CenterElement.Connections)
            {
                case Connections.None://0
                    return this.CenterElement.IsVertical;
                case Connections.Up | Connections.Down://3
                    // Each vertical direction counts only when the neighbour there exists and
                    // reaches back: Up needs the up neighbour's Down flag, and Down needs the down
                    // neighbour's Up flag.
                    return this.CenterElement.IsVertical && this.UpNeighbour != null && this.UpNeighbour.IsDownConnected
                        && this.DownNeighbour != null && this.DownNeighbour.IsUpConnected;
                case Connections.Up | Connections.Left:
                    // Combinations with Left but no Right check the left feed and the vertical
                    // links only; the right side is not consulted.
                    return this.UpNeighbour != null && this.UpNeighbour.IsDownConnected && this.LeftPartIsNotEmpty(false);
                case Connections.Down | Connections.Left:
                    return this.DownNeighbour != null && this.DownNeighbour.IsUpConnected && this.LeftPartIsNotEmpty(false);
                case Connections.Up | Connections.Left | Connections.Down:
                    return this.DownNeighbour != null && this.DownNeighbour.IsUpConnected && this.LeftPartIsNotEmpty(false) &&
                           this.UpNeighbour != null && this.UpNeighbour.IsDownConnected; //7
                case Connections.Up | Connections.Right:
                    // Up|Right, Down|Right and Up|Right|Down require a vertical center, while the
                    // Right cases that also contain Left need the left feed instead.
                    return this.CenterElement.IsVertical && this.UpNeighbour != null && this.UpNeighbour.IsDownConnected && this.RightPartIsNotEmpty();
                case Connections.Down | Connections.Right:
                    return this.CenterElement.IsVertical && this.RightPartIsNotEmpty() && this.DownNeighbour != null && this.DownNeighbour.IsUpConnected;
                case Connections.Up | Connections.Right | Connections.Down:
                    return this.CenterElement.IsVertical && this.DownNeighbour != null && DownNeighbour.IsUpConnected &&
                           this.UpNeighbour != null && this.UpNeighbour.IsDownConnected && this.RightPartIsNotEmpty(); //11
                case Connections.Left | Connections.Right:
                    // A horizontal pass-through must be fed from the left and continue to the
                    // right.
                    return this.LeftPartIsNotEmpty(false) && this.RightPartIsNotEmpty();
                case Connections.Up | Connections.Right | Connections.Left:
                    return this.UpNeighbour != null && UpNeighbour.IsDownConnected && RightPartIsNotEmpty() &&
                           this.LeftPartIsNotEmpty(false); //13
                case Connections.Down | Connections.Right | Connections.Left://14
                    return this.DownNeighbour != null && this.DownNeighbour.IsUpConnected &&
                        this.RightPartIsNotEmpty() && this.LeftPartIsNotEmpty(false);
                case Connections.Up | Connections.Right | Connections.Left | Connections.Down://15  
                    return this.UpNeighbour != null && this.UpNeighbour.IsDownConnected && this.DownNeighbour != null &&
                           this.DownNeighbour.IsUpConnected && this.RightPartIsNotEmpty() && this.LeftPartIsNotEmpty(false);
                default:
                    // Any combination not listed, such as a single Up, Down, Left or Right flag,
                    // is invalid.
                    return false;
            }
        }

        #endregion
    }
}
