/*
 * Keeps a grid of ladder elements, each placed by Row, Column, Width and Height, with every
 * element's Connections flags consistent with its neighbours as elements are added, removed or
 * moved. Add and Remove change the underlying collection, then call InsertInNeighbourhood or
 * RemoveFromNeighbourhood. Those find left, right, up and down neighbours through
 * ConstructNeighbourhood, adjust flags, and revalidate through ValidateConnections and
 * UpdateNeighbourhood. A move needs PrepareMove before the elements are repositioned and
 * CompleteMove afterwards; in between, _movingElements holds the moving group, and several methods
 * check it to decide whether a neighbour counts. Function blocks get extra handling for the
 * elements on their input and output sides and for elements just below their bottom edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// Collection of ladder elements
    /// </summary>
    public class LadderElementsCollection : ObservableCollectionExtended<LadderElementViewModel>
    {
        #region Fields

        /// <summary>
        /// The group of elements being added or moved. It is non-null during Add (only when the
        /// collection already holds items) and from PrepareMove until CompleteMove, and null
        /// otherwise. Insert and remove logic use Contains on it to treat neighbours inside the
        /// same group differently from stationary ones.
        /// </summary>
        private IEnumerable<LadderElementViewModel> _movingElements;
        /// <summary>
        /// Maps a function block to the elements in the row just below it whose Up flag was cleared
        /// when the block was inserted. RemoveFromNeighbourhood gives them back their stored
        /// connection and drops a key once its list is empty.
        /// </summary>
        private readonly IDictionary<LadderElementViewModel, IList<LadderElementViewModel>> _itemsToRestore = new Dictionary<LadderElementViewModel, IList<LadderElementViewModel>>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the column count.
        /// </summary>
        /// <value>
        /// The column count.
        /// </value>
        public int ColumnCount { get; set; }

        /// <summary>
        /// Gets the row count.
        /// </summary>
        /// <value>
        /// The row count.
        /// </value>
        public int RowCount
        {
            // One past the lowest occupied row, skipping elements whose type is None. For example,
            // an element at Row 3 with Height 2 gives 5. An empty collection gives 0.
            get
            {
                var result = 0;
                foreach (var item in this.Where(e => e.ElementType != ProgramElementTypes.None))
                {
                    var itemMaxRow = item.Row + item.Height;
                    if (itemMaxRow > result)
                    {
                        result = itemMaxRow;
                    }
                }
                return result;
            }
        }
        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderElementsCollection"/> class.
        /// </summary>
        /// <param name="columnCount">The column count.</param>
        public LadderElementsCollection(int columnCount)
        {
            // ColumnCount is what UpdateNeighbourhood passes to IsMoveValid as the grid width.
            this.ColumnCount = columnCount;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the intersecting items with the specified a zone.
        /// </summary>
        /// <param name="firstRow">The first row.</param>
        /// <param name="lastRow">The last row.</param>
        /// <param name="firstColumn">The first column.</param>
        /// <param name="lastColumn">The last column.</param>
        /// <returns></returns>
        public IEnumerable<LadderElementViewModel> GetIntersectingItems(int firstRow, int lastRow, int firstColumn, int lastColumn)
        {
            // Bounds are inclusive, and only each element's top-left cell (Row, Column) is tested,
            // not its full extent. A wide element that starts left of firstColumn is therefore not
            // returned even if it reaches into the zone. The result is a list snapshot.
            return this.Where(e => e.Row >= firstRow && e.Row <= lastRow && e.Column >= firstColumn && e.Column <= lastColumn).ToList();
        }

        /// <summary>
        /// Gets the intersecting items with the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public IEnumerable<LadderElementViewModel> GetIntersectingItems(LadderElementViewModel item)
        {
            // A null item yields an empty list rather than an exception.
            if (item == null)
            {
                return new List<LadderElementViewModel>();
            }
            // Rectangle overlap on half-open ranges: rows overlap when either element's top row
            // lies in the other's [Row, Row + Height), and columns likewise with Width. For
            // example, an item at Row 2, Height 2 covers rows 2 to 3. An element at Row 3 overlaps
            // (3 - 2 = 1 < 2), but one at Row 4 does not. The item itself is excluded by
            // reference.
            return this.Where(e => e != item &&
                                   ((e.Row - item.Row >= 0 && e.Row - item.Row < item.Height) ||
                                    (item.Row - e.Row < e.Height && item.Row - e.Row >= 0)) &&
                                   ((e.Column - item.Column < item.Width && e.Column - item.Column >= 0) ||
                                    (item.Column - e.Column < e.Width && item.Column - e.Column >= 0))).ToList();
        }

        /// <summary>
        /// Gets the item from cell.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        public LadderElementViewModel GetItemFromCell(int row, int column)
        {
            // Returns the first element, in collection order, whose rectangle contains the cell,
            // or null when none does. When elements overlap, collection order decides which one is
            // returned.
            return this.FirstOrDefault(item => row - item.Row >= 0 && row - item.Row < item.Height
                                   && column - item.Column >= 0 && column - item.Column < item.Width);
        }

        /// <summary>
        /// Determines whether [is move valid] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="deltaColumn">The delta column.</param>
        /// <param name="deltaRow">The delta row.</param>
        /// <param name="maxRow">The max row.</param>
        /// <param name="columnCount">The column count.</param>
        /// <returns>
        ///   <c>true</c> if [is move valid] [the specified element]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMoveValid(LadderElementViewModel element, int deltaColumn = 0, int deltaRow = 0, int maxRow = LadderConstants.MaxRowCount, int columnCount = 11)
        {
            // A null element is reported as a valid move.
            if (element == null)
            {
                return true;
            }
            // moveColumn is the column just past the element's right edge after the move. For
            // example, Column 8, Width 2 and deltaColumn 1 give 11, which equals the default
            // columnCount, so the element would touch the right border.
            int moveColumn = element.Column + element.Width + deltaColumn;
            if (moveColumn == columnCount)
            {
                if (element.IsFinal || element.IsFunctionBlock)
                {
                    // A final or function-block element may not end at the right border while the
                    // collection holds any read-only item, unless the element itself is read-only.
                    // Every other case is decided by LadderHelper.IsMoveValid with the same
                    // arguments.
                    if (this.Any(e => e.IsReadOnlyItem) && !element.IsReadOnlyItem)
                    {
                        return false;
                    }
                }
            }
            return LadderHelper.IsMoveValid(element, deltaColumn, deltaRow, maxRow, columnCount);
        }

        /// <summary>
        /// Validates the connections.
        /// </summary>
        /// <param name="item">The item.</param>
        public void ValidateConnections(LadderElementViewModel item)
        {
            // Null is ignored, so callers can pass neighbour slots that may be empty without
            // checking them first.
            if (item == null)
            {
                return;
            }
            // Neighbours are looked up from the current collection, so this reflects positions and
            // stacking flags as they are at the time of the call.
            var neighbourhood = this.ConstructNeighbourhood(item);
            neighbourhood.ValidateConnections();
        }

        /// <summary>
        /// Adds the specified element to add.
        /// </summary>
        /// <param name="elementToAdd">The element to add.</param>
        public new void Add(LadderElementViewModel elementToAdd)
        {
            // A single element goes through the list overload so it takes the same neighbourhood
            // path.
            this.Add(new List<LadderElementViewModel> { elementToAdd });
        }

        /// <summary>
        /// Adds the specified elements to add.
        /// </summary>
        /// <param name="elementsToAdd">The elements to add.</param>
        public void Add(List<LadderElementViewModel> elementsToAdd)
        {
            // using Any() instead of .Count() proposed by Resharper
            bool existingItems = this.Any(e => !e.IsEmpty) ||
                                 elementsToAdd.Any(e => e.IsUpConnected && e.Row == 0);

            // existingItems was computed before anything was added. It is true when the collection
            // already had a non-empty element, or when a new element sits on row 0 with an Up
            // connection. Elements are added before any neighbourhood work because
            // ConstructNeighbourhood and GetIntersectingItems scan this collection.
            foreach (var element in elementsToAdd)
            {
                // base.Add is required: calling this.Add here would resolve to the hidden
                // single-element overload and recurse back into this method.
                base.Add(element);
            }

            if (existingItems)
            {
                // Treating the new elements as a moving group means InsertInNeighbourhood only
                // adds Down or Right links towards fellow new elements. The field is cleared right
                // after the call.
                this._movingElements = elementsToAdd;
                this.InsertInNeighbourhood(elementsToAdd);
                this._movingElements = null;
            }
            else
            {
                // empty networks, force the standalone display 
                // (if only one element at 0,0 that was standalone, it did not refresh before)
                foreach (var item in this)
                {
                    // Every element is revalidated on its own because no neighbour propagation
                    // ran.
                    this.ValidateConnections(item);
                }
            }
        }

        /// <summary>
        /// Removes the specified first row.
        /// </summary>
        /// <param name="elementToRemove">The element to remove.</param>
        public new void Remove(LadderElementViewModel elementToRemove)
        {
            // Removing the element from the collection first keeps it out of neighbour and
            // intersection queries. Its own flags and position are still read by
            // RemoveFromNeighbourhood.
            base.Remove(elementToRemove);
            this.RemoveFromNeighbourhood(elementToRemove);
        }

        /// <summary>
        /// Prepares the move.
        /// </summary>
        public void PrepareMove(IEnumerable<LadderElementViewModel> elements)
        {
            // Must run while the elements are still at their old positions. CompleteMove with the
            // same group must follow once they have been repositioned.
            this._movingElements = elements;

            foreach (var element in elements)
            {
                // While flagged invisible, ConstructNeighbourhood skips these elements. Detaching
                // one element therefore does not treat the others in the group as its neighbours.
                element.IsInvisibleNeighbour = true;
            }

            // The loop walks a list copy of the sequence, so the group is enumerated once no
            // matter what the removal changes.
            foreach (var element in elements.ToList())
            {
                this.RemoveFromNeighbourhood(element);
            }

            foreach (var element in elements)
            {
                // The flags are reset so the group is visible again for CompleteMove.
                // _movingElements stays set until then.
                element.IsInvisibleNeighbour = false;
            }

        }

        /// <summary>
        /// Completes the move.
        /// </summary>
        public void CompleteMove(IEnumerable<LadderElementViewModel> movedElements)
        {
            // Elements are reinserted at their new positions while still marked as moving. After
            // the field is cleared, the collection behaves as if no move were in progress.
            this.InsertInNeighbourhood(movedElements);
            this._movingElements = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs three passes over the added elements. The first derives each one's connection mask,
        /// the second resolves overlaps into stacking flags, and the third propagates through
        /// UpdateNeighbourhood. The last pass runs after stacking because ConstructNeighbourhood
        /// skips stacked elements.
        /// </summary>
        private void InsertInNeighbourhood(IEnumerable<LadderElementViewModel> addedElements)
        {
            foreach (var item in addedElements)
            {
                //backup function block elements
                if (item.IsFunctionBlock)
                {
                    // Looks in the row just below the block, from its first column to its
                    // second-to-last column. For example, a block at Row 0, Height 3, Column 4,
                    // Width 3 scans row 3, columns 4 to 5.
                    var stacked = this.GetIntersectingItems(item.Row + item.Height, item.Row + item.Height, item.Column, item.Column + item.Width - 2);
                    foreach (var stackedItem in stacked)
                    {
                        // Only up-connected, unstacked elements outside the added group are
                        // detached. Each one has its connection stored and Up cleared, and is
                        // recorded once under this block for RemoveFromNeighbourhood to restore.
                        if (stackedItem.IsUpConnected && !stackedItem.IsStacked && !addedElements.Contains(stackedItem))
                        {
                            stackedItem.StoreTemporaryConnection();
                            stackedItem.Connections &= ~Connections.Up;
                            if (!this._itemsToRestore.ContainsKey(item))
                            {
                                this._itemsToRestore.Add(item, new List<LadderElementViewModel>());
                            }
                            if (!this._itemsToRestore[item].Contains(stackedItem))
                            {
                                this._itemsToRestore[item].Add(stackedItem);
                            }
                        }
                    }
                }

                // Final elements that are not function blocks connect only to the left, which
                // overwrites whatever flags they had.
                if (item.IsFinal && !item.IsFunctionBlock)
                {
                    item.Connections = Connections.Left;
                }
                else
                {
                    //start with (Up + Left)
                    var connection = Connections.Up | Connections.Left;
                    // if new added element is on the first row, we override Up by Left,
                    // thus ignoring everything that is on the upper row
                    // if it is floating we need to keep the bottom connection
                    if (item.Row == 0)
                    {
                        // Row 0 has nothing above it, so Up is dropped from the mask. A floating,
                        // up-connected element stores its connection first so the stored value is
                        // still available for the floating branch below.
                        if (item.IsUpConnected && item.IsFloating)
                        {
                            item.StoreTemporaryConnection();
                        }
                        //just ignore upper row
                        connection = Connections.Left;
                    }

                    // Retrieve bottom and right neighbors
                    var neighbourhood = this.ConstructNeighbourhood(item);

                    // We only add the Down block if the element if moving-up.
                    if (neighbourhood.DownNeighbour != null)
                    {
                        // Down is allowed only when the element below belongs to the moving group.
                        if (this._movingElements != null && (this._movingElements.Contains(neighbourhood.DownNeighbour)))
                        {
                            connection |= Connections.Down;
                        }
                    }

                    // Right is allowed when the right neighbour is a function block or belongs to
                    // the moving group.
                    if (neighbourhood.RightNeighbour != null)
                    {
                        //Solves IAGG-265 : Function block with connections on left
                        if (neighbourhood.RightNeighbour.IsFunctionBlock || (this._movingElements != null && this._movingElements.Contains(neighbourhood.RightNeighbour)))
                        {
                            connection |= Connections.Right;
                        }
                    }

                    // The mask can only remove flags. For example, existing Up|Right intersected
                    // with Up|Left leaves Up. A floating non-empty element intersects its stored
                    // connection instead of its current one. A floating empty element keeps its
                    // flags unchanged.
                    if (item.IsFloating)
                    {
                        if (!item.IsEmpty)
                        {
                            var connectionBackUp = item.GetStoredConnection();
                            item.Connections = connectionBackUp & connection;
                        }
                    }
                    else
                    {
                        item.Connections &= connection;
                    }
                }
            }

            // now update stacked elements
            foreach (var item in addedElements)
            {
                // Second pass: each added element is compared with every element whose rectangle
                // overlaps it.
                var stackedItems = this.GetIntersectingItems(item);
                foreach (var stackedItem in stackedItems)
                {
                    // An added empty element that overlaps anything becomes stacked itself. A
                    // non-empty one marks each non-floating element it covers as stacked. Floating
                    // covered elements are left as they are.
                    if (item.IsEmpty)
                    {
                        item.IsStacked = true;
                    }
                    else if (!stackedItem.IsFloating)
                    {
                        stackedItem.IsStacked = true;

                        if (stackedItem.Connections != Connections.None && !item.IsVertical && !item.IsFinal)
                        {
                            // The added element inherits the covered element's connections when
                            // both end at the same right edge. For example, Column 3, Width 2 and
                            // Column 4, Width 1 both end at 5. Otherwise, if the covered element
                            // was up-connected, the element directly above it with that same right
                            // edge loses its Down flag.
                            var itemRightSideIsStacked = item.Column + item.Width == stackedItem.Column + stackedItem.Width;

                            if (itemRightSideIsStacked)
                            {
                                item.Connections |= stackedItem.Connections;
                            }
                            else if (stackedItem.IsUpConnected)
                            {
                                var aboveCells = this.FirstOrDefault(e => e.Row == stackedItem.Row - 1 && e.Column + e.Width == stackedItem.Column + stackedItem.Width);
                                if (aboveCells != null)
                                {
                                    aboveCells.Connections &= ~Connections.Down;
                                }
                            }
                        }
                    }
                }
            }

            // now update neighborhood
            foreach (var item in addedElements)
            {
                // Empty elements are skipped because they carry no links to propagate.
                if (!item.IsEmpty)
                {
                    this.UpdateNeighbourhood(item);
                }
            }
        }

        /// <summary>
        /// Empty elements only lose their stacked flag. Stacked elements return early because
        /// ConstructNeighbourhood never counted them as anyone's neighbour.
        /// </summary>
        private void RemoveFromNeighbourhood(LadderElementViewModel element)
        {
            if (element.IsEmpty)
            {
                element.IsStacked = false;
                return;
            }

            if (element.IsStacked)
            {
                return;
            }

            //If the element is a stacked connector, the right and up neighbours do not need to be updated
            if (!(element.IsConnector && element.Connections == Connections.None))
            {
                //restore function block
                if (element.Width >= 2)
                {
                    // Mirrors the backup in InsertInNeighbourhood over the same row-below range.
                    // Only elements recorded under this element get their stored connection back,
                    // and each is then removed from its list.
                    var stacked = this.GetIntersectingItems(element.Row + element.Height,
                                                            element.Row + element.Height,
                                                            element.Column,
                                                            element.Column + element.Width - 2);
                    foreach (var stackedItem in stacked)
                    {
                        if (this._itemsToRestore.ContainsKey(element) && this._itemsToRestore[element].Contains(stackedItem))
                        {
                            stackedItem.Connections = stackedItem.GetStoredConnection();
                            this._itemsToRestore[element].Remove(stackedItem);
                            if (!this._itemsToRestore[element].Any())
                            {
                                this._itemsToRestore.Remove(element);
                            }
                        }
                    }
                }

                // For functions block, simply remove foreach input
                if (element.IsFunctionBlock)
                {
                    // Each input (an element whose right edge meets the block's left column on a
                    // row the block spans) loses Right, then is revalidated. Inputs that move
                    // along with the block are left alone.
                    var inputs = this.GetFunctionBlockInputs(element as LadderFunctionBlockViewModel);
                    foreach (var item in inputs)
                    {
                        if (this._movingElements == null || !this._movingElements.Contains(item))
                        {
                            item.Connections &= Connections.Up | Connections.Down | Connections.Left;
                            this.ValidateConnections(item);
                        }
                    }
                }
                else
                {
                    // This neighbourhood is built while the element is still described by its
                    // current flags. In PrepareMove the other moving elements are invisible at
                    // this point.
                    var neighbourhood = this.ConstructNeighbourhood(element);

                    // test if the element has any remaining neighbour
                    var shoudUpdateNeighboorhood = true;
                    if (this._movingElements != null && this._movingElements.Contains(element))
                    {
                        // Update only if at least one neighbour is not moving. Moving neighbours
                        // are then cleared from the slots so only stationary ones are touched. For
                        // example, if two adjacent elements move together with nothing else around
                        // them, nothing is updated.
                        shoudUpdateNeighboorhood = neighbourhood.GetNeighbours().Any(n => !this._movingElements.Contains(n));
                        // if any neighbour is moved but not as a whole do not update the ladder element initial connectivity
                        if (shoudUpdateNeighboorhood)
                        {
                            if (neighbourhood.LeftNeighbour != null && this._movingElements.Contains(neighbourhood.LeftNeighbour))
                            {
                                neighbourhood.LeftNeighbour = null;
                            }
                            if (neighbourhood.UpNeighbour != null && this._movingElements.Contains(neighbourhood.UpNeighbour))
                            {
                                neighbourhood.UpNeighbour = null;
                            }
                            if (neighbourhood.RightNeighbour != null && this._movingElements.Contains(neighbourhood.RightNeighbour))
                            {
                                neighbourhood.RightNeighbour = null;
                            }
                            if (neighbourhood.DownNeighbour != null && this._movingElements.Contains(neighbourhood.DownNeighbour))
                            {
                                neighbourhood.DownNeighbour = null;
                            }
                        }
                    }

                    if (shoudUpdateNeighboorhood)
                    {
                        // A validated element is compared using its BackupPosition, otherwise its
                        // current cell.
                        var position = element.IsValidated ? element.BackupPosition : new LadderCell { Column = element.Column, Row = element.Row };

                        // update the left neighbour if there was one
                        if (neighbourhood.LeftNeighbour != null)
                        {
                            // The left neighbour returns to its initial connection. If the element
                            // is floating, sat one row below, and ended at the same right edge,
                            // the left neighbour's Down flag is also removed.
                            neighbourhood.LeftNeighbour.RestoreInitialConnection();
                            //check validity of should know if we remove vertical bar
                            var left = GetItemFromCell(neighbourhood.LeftNeighbour.Row,
                                                                neighbourhood.LeftNeighbour.Column + 1);

                            if (element.IsFloating && position.Row == (neighbourhood.LeftNeighbour.Row + 1)
                               && position.Column + element.Width == neighbourhood.LeftNeighbour.Column + neighbourhood.LeftNeighbour.Width)
                            {
                                neighbourhood.LeftNeighbour.Connections &= ~Connections.Down;
                            }
                        }

                        // update the up neighbour if there was one
                        if (neighbourhood.UpNeighbour != null)
                        {
                            // The up neighbour returns to its initial connection. Its Down flag is
                            // cleared unless the element is floating and its compared position
                            // differs from its current cell.
                            neighbourhood.UpNeighbour.RestoreInitialConnection();
                            if (!element.IsFloating || (position.Row == element.Row && position.Column == element.Column))
                            {
                                neighbourhood.UpNeighbour.Connections &= ~Connections.Down;
                            }
                        }

                        //update neighborhood after delete 
                        this.ValidateConnections(neighbourhood.UpNeighbour);
                        // ValidateConnections ignores null, so all four slots are revalidated
                        // without checks.
                        this.ValidateConnections(neighbourhood.DownNeighbour);
                        this.ValidateConnections(neighbourhood.LeftNeighbour);
                        this.ValidateConnections(neighbourhood.RightNeighbour);
                    }
                }
            }

            //process stacking elements
            {
                // Elements overlapping the removed one are unstacked and reconnected, because they
                // are now visible to neighbour searches again.
                var stackedItems = this.GetIntersectingItems(element);
                foreach (var item in stackedItems)
                {
                    item.IsStacked = false;
                    this.UpdateNeighbourhood(item);
                }
            }

        }


        /// <summary>
        /// Updates the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        public void UpdateNeighbourhood(LadderElementViewModel element)
        {
            // Null is a no-op.
            if (element == null)
            {
                return;
            }
            // For a function block, inputs on rows within its first Inputs.Count rows are updated
            // recursively, and inputs further down lose Right. For example, Row 2 with
            // Inputs.Count 2 updates rows 2 to 3 and clears rows 4 and beyond. Outputs within the
            // first Outputs.Count rows are revalidated.
            if (element.IsFunctionBlock)
            {
                // If this cast yields null, both helper methods return empty lists, so the loops
                // below never dereference it.
                var functionBlock = element as LadderFunctionBlockViewModel;
                // For functions block, simply update foreach input
                var inputs = this.GetFunctionBlockInputs(functionBlock);
                foreach (var item in inputs)
                {
                    if (item.Row < functionBlock.Row + functionBlock.Inputs.Count)
                    {
                        this.UpdateNeighbourhood(item);
                    }
                    else
                    {
                        item.Connections &= Connections.Up | Connections.Down | Connections.Left;
                    }
                }

                //validate output lines
                var outputs = this.GetFunctionBlockOutputs(functionBlock);
                foreach (var item in outputs)
                {
                    if (item.Row < functionBlock.Row + functionBlock.Outputs.Count)
                    {
                        this.ValidateConnections(item);
                    }
                }
                return;
            }

            // The check matters only if the element has already been tested valid once. Otherwise it should not
            // be tested to be valid since there is a requirement that a new added element should not have same position.
            if (this.IsMoveValid(element, 0, 0, LadderConstants.MaxRowCount, this.ColumnCount))
            {
                // This runs only when the element passes IsMoveValid at its current position, with
                // zero deltas and this collection's ColumnCount.
                var neighbourhood = this.ConstructNeighbourhood(element);

                // test if the element has any remaining neighbour, this is important since IsMoveValid may do strange thing
                var shoudUpdateNeighboorhood = true;
                // Same moving-group rule as in removal: skip when every neighbour is moving along
                // with the element.
                if (this._movingElements != null && this._movingElements.Contains(element))
                {
                    shoudUpdateNeighboorhood = neighbourhood.GetNeighbours().Any(n => !this._movingElements.Contains(n));
                }
                if (shoudUpdateNeighboorhood)
                {
                    // The neighbourhood applies the new links first, and each neighbour is
                    // revalidated afterwards.
                    neighbourhood.ApplyNewConnections();
                    this.ValidateConnections(neighbourhood.UpNeighbour);
                    this.ValidateConnections(neighbourhood.DownNeighbour);
                    this.ValidateConnections(neighbourhood.LeftNeighbour);
                    this.ValidateConnections(neighbourhood.RightNeighbour);
                }
            }
        }

        /// <summary>
        /// For each row the block spans, takes the first element in collection order whose right
        /// edge equals the block's left column. For example, a block at Column 5, Row 1, Height 2
        /// finds elements with Column + Width == 5 on rows 1 and 2. Stacked elements are not
        /// filtered out.
        /// </summary>
        private IEnumerable<LadderElementViewModel> GetFunctionBlockInputs(LadderFunctionBlockViewModel functionBlock)
        {
            var result = new List<LadderElementViewModel>();
            if (functionBlock == null)
            {
                return result;
            }

            for (var row = functionBlock.Row; row < functionBlock.Row + functionBlock.Height; row++)
            {
                var temp = row;
                var left = this.FirstOrDefault(i => i.Row == temp && i.Column + i.Width == functionBlock.Column);

                if (left != null)
                {
                    result.Add(left);
                }
            }
            return result;
        }

        /// <summary>
        /// Same row scan as for inputs, but matches elements starting at the column just past the
        /// block's right edge.
        /// </summary>
        private IEnumerable<LadderElementViewModel> GetFunctionBlockOutputs(LadderFunctionBlockViewModel functionBlock)
        {
            var result = new List<LadderElementViewModel>();
            if (functionBlock == null)
            {
                return result;
            }

            for (var row = functionBlock.Row; row < functionBlock.Row + functionBlock.Height; row++)
            {
                var temp = row;
                var right = this.FirstOrDefault(i => i.Row == temp && i.Column == functionBlock.Column + functionBlock.Width);
                if (right != null)
                {
                    result.Add(right);
                }
            }
            return result;
        }

        /// <summary>
        /// Constructs the neighbourhood.
        /// </summary>
        /// <param name="element">The item.</param>
        /// <returns></returns>
        private Neighbourhood ConstructNeighbourhood(LadderElementViewModel element)
        {
            // Scans the whole collection, skipping stacked, invisible and empty elements. A later
            // match overwrites an earlier one, so the last match in collection order fills each
            // slot.
            var result = new Neighbourhood(element);

            foreach (var current in this)
            {
                if (current.IsStacked || current.IsInvisibleNeighbour || current.IsEmpty)
                {
                    continue;
                }
                // can be only above or below
                if (!current.IsFunctionBlock
                    && current.Column + current.Width == element.Column + element.Width)
                {
                    // A non-function-block element sharing the right edge can only be vertical. It
                    // is below if it starts at the element's bottom, and above if it ends at the
                    // element's top. For example, an element at Row 2, Height 1 has Row 3 below it
                    // and a Height-1 element at Row 1 above it. Any other element sharing that
                    // edge is ignored.
                    if (current.Row - element.Row == element.Height) //below
                    {
                        result.DownNeighbour = current;
                    }
                    else if (element.Row - current.Row == current.Height) //above
                    {
                        result.UpNeighbour = current;
                    }
                    continue; // no need to go further
                }

                // can be only on the right, or an input of a function block
                if (current.Column - element.Column == element.Width)
                {
                    // An element starting just past the right edge is the right neighbour on the
                    // same row. A function block starting higher up also counts if its first
                    // Inputs.Count rows cover this row. For example, Row 1 with 3 inputs covers an
                    // element at Row 3, since 3 < 4.
                    if (current.Row == element.Row) //right
                    {
                        result.RightNeighbour = current;
                    }
                    else if (element.Row > current.Row && current.IsFunctionBlock)
                    {
                        var functionBlockOut = current as LadderFunctionBlockViewModel;
                        if (functionBlockOut != null && element.Row < functionBlockOut.Row + functionBlockOut.Inputs.Count)
                        {
                            result.RightNeighbour = current;
                        }
                    }
                    continue;
                }

                if (element.Column - current.Column == current.Width)
                {
                    // An element ending just before the left column is the left neighbour on the
                    // same row. A function block starting higher up also counts if its first
                    // Outputs.Count rows cover this row.
                    if (current.Row == element.Row) //left
                    {
                        result.LeftNeighbour = current;
                    }
                    else if (element.Row > current.Row && current.IsFunctionBlock)
                    {
                        var functionBlockIn = current as LadderFunctionBlockViewModel;
                        if (functionBlockIn != null && element.Row < functionBlockIn.Row + functionBlockIn.Outputs.Count)
                        {
                            result.LeftNeighbour = current;
                        }
                    }
                }
            }

            return result;
        }

        #endregion

    }
}
