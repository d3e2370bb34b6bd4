using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// The ladder part of the rung controller: element view models, placement, rows, columns,
    /// branches, copy/paste and removal.
    /// </summary>
    public partial class RungController
    {
        #region Fields

        /// <summary>Most rows a rung can hold.</summary>
        private const int MaxRowCount = 255;

        private BranchingElement _branchingElement;
        private List<LadderElementViewModel> _rememberedSelection = new List<LadderElementViewModel>();

        #endregion

        #region Building

        /// <summary>
        /// Builds the element view models again from the ladder entities of the rung.
        /// </summary>
        /// <param name="validate">Whether the elements are told to the listeners as added (the POU validates them).</param>
        /// <param name="raiseEvents">Whether <see cref="ElementAdded"/> is raised for the built elements.</param>
        public void BuildLadder(bool validate, bool raiseEvents)
        {
            ClearLadderCollection();
            if (_entity.IsLadderSelected)
            {
                LoadLadderEntities(!_isStaticController, validate || raiseEvents);
            }
        }

        /// <summary>
        /// Removes the element view models of the rung; its ladder entities stay.
        /// </summary>
        public void ClearLadderCollection()
        {
            foreach (LadderElementViewModel element in _ladderElements.ToList())
            {
                UnregisterLadderElement(element);
                element.Dispose();
            }
            _ladderElements.Clear();
            _branchingElement = null;
        }

        /// <summary>
        /// Creates the view models of the ladder entities of the rung and adds them to the rung.
        /// </summary>
        /// <param name="register">Whether the view models register themselves in the services.</param>
        /// <param name="raiseEvents">Whether <see cref="ElementAdded"/> is raised for them.</param>
        public void LoadLadderEntities(bool register, bool raiseEvents)
        {
            List<LadderElementViewModel> elements = GenerateViewModels(_entity.LadderElements.ToList(), register, true);
            if (elements.Count > 0)
            {
                _ladderElements.Add(elements);
            }
            foreach (LadderElementViewModel element in elements)
            {
                RegisterLadderElement(element);
            }
            UpdateRungHeight(true, _isRungSelected, false);

            if (raiseEvents && elements.Count > 0 && ElementAdded != null)
            {
                ElementAdded(this, new LadderElementEventArgs(elements));
            }
        }

        /// <summary>
        /// Validates the connections of every element and keeps them as their initial wiring.
        /// </summary>
        public void ComputeElementsForViewModel()
        {
            foreach (LadderElementViewModel element in _ladderElements.ToList())
            {
                _ladderElements.ValidateConnections(element);
            }
            foreach (LadderElementViewModel element in _ladderElements)
            {
                element.StoreInitialConnection();
            }
        }

        /// <summary>
        /// Creates the view model matching the element type of a ladder entity.
        /// </summary>
        /// <param name="entity">The ladder entity.</param>
        /// <param name="register">Whether the view model registers itself in the services.</param>
        /// <param name="isPlaced">Whether the element is dropped at once (not floating).</param>
        /// <param name="isSelected">Whether the element is selected once created.</param>
        /// <returns>The view model.</returns>
        public LadderElementViewModel CreateLadderElementViewModel(LadderEntity entity, bool register, bool isPlaced, bool isSelected)
        {
            LadderElementViewModel element;
            ProgramElementTypes type = entity.ElementType;
            switch (type)
            {
                case ProgramElementTypes.NormallyOpenContact:
                case ProgramElementTypes.NormallyOpenedContact:
                case ProgramElementTypes.NormallyClosedContact:
                case ProgramElementTypes.NegatedContact:
                case ProgramElementTypes.RisingEdgeContact:
                case ProgramElementTypes.AscendingEdgeDetectionContact:
                case ProgramElementTypes.FallingEdgeContact:
                case ProgramElementTypes.DescendingEdgeDetectionContact:
                case ProgramElementTypes.Coil:
                case ProgramElementTypes.NegatedCoil:
                case ProgramElementTypes.SetCoil:
                case ProgramElementTypes.ResetCoil:
                case ProgramElementTypes.Xor:
                case ProgramElementTypes.Xorr:
                case ProgramElementTypes.Xorf:
                case ProgramElementTypes.ExclusifOrEdgeDetectionBoth:
                case ProgramElementTypes.GrafcetTransitionCoil:
                case ProgramElementTypes.GrafcetDiagnosisTransitionCoil:
                    element = new LadderContactOrCoilViewModel(entity, this, register);
                    break;
                case ProgramElementTypes.CompareBlock:
                    element = new LadderComparatorViewModel(entity, this, register);
                    break;
                case ProgramElementTypes.OperateBlock:
                    element = new LadderOperatorViewModel(entity, this, register);
                    break;
                case ProgramElementTypes.For:
                    element = new LadderForViewModel(entity, this, register);
                    break;
                case ProgramElementTypes.EndFor:
                case ProgramElementTypes.If:
                case ProgramElementTypes.Then:
                case ProgramElementTypes.Else:
                case ProgramElementTypes.EndIf:
                    element = new LadderEndforOrConditionsViewModel(entity, this, register);
                    break;
                case ProgramElementTypes.Rising:
                case ProgramElementTypes.Falling:
                    element = new LadderRisingOrFallingViewModel(entity, this, register);
                    break;
                case ProgramElementTypes.JumpCN:
                case ProgramElementTypes.JumpCNC:
                case ProgramElementTypes.Call:
                case ProgramElementTypes.SubRoutine:
                    element = new LadderJumpOrCallViewModel(entity, this, register);
                    break;
                case ProgramElementTypes.HorizontalConnector:
                case ProgramElementTypes.VerticalConnector:
                case ProgramElementTypes.Empty:
                case ProgramElementTypes.Virtual:
                    element = new LadderConnectorViewModel(entity, this, register);
                    break;
                default:
                    element = type.IsFunctionBlock()
                        ? new LadderFunctionBlockViewModel(entity, this, register)
                        : new LadderElementViewModel(entity, this, register);
                    break;
            }

            if (isPlaced)
            {
                element.IsFloating = false;
            }
            if (isSelected)
            {
                element.IsSelected = true;
            }
            return element;
        }

        /// <summary>
        /// Creates the view models of ladder entities without adding them to the rung.
        /// </summary>
        /// <param name="ladderEntities">The ladder entities.</param>
        /// <param name="register">Whether the view models register themselves in the services.</param>
        /// <param name="isPlaced">Whether the elements are dropped at once.</param>
        /// <returns>The view models.</returns>
        public List<LadderElementViewModel> GenerateViewModels(IEnumerable<LadderEntity> ladderEntities, bool register, bool isPlaced)
        {
            return ladderEntities.Select(e => CreateLadderElementViewModel(e, register, isPlaced, false)).ToList();
        }

        /// <summary>
        /// Replaces the ladder of the rung by the elements of a conversion.
        /// </summary>
        /// <param name="ladderEntities">The ladder entities.</param>
        public void UpdateLadder(IEnumerable<LadderEntity> ladderEntities)
        {
            List<LadderEntity> entities = ladderEntities.ToList();
            foreach (LadderEntity entity in entities.Where(e => !_entity.LadderElements.Any(l => ReferenceEquals(l, e))))
            {
                _entity.LadderElements.Add(entity);
            }

            List<LadderElementViewModel> elements = GenerateViewModels(entities, !_isStaticController, true);
            if (elements.Count > 0)
            {
                _ladderElements.Add(elements);
            }
            foreach (LadderElementViewModel element in elements)
            {
                RegisterLadderElement(element);
            }
            UpdateRungHeight(true, _isRungSelected, true);
        }

        /// <summary>
        /// Removes every ladder element of the rung.
        /// </summary>
        /// <param name="raiseEvents">Whether <see cref="ElementRemoved"/> is raised for the removed elements.</param>
        public void ClearLadder(bool raiseEvents = false)
        {
            List<LadderElementViewModel> removed = _ladderElements.ToList();
            foreach (LadderElementViewModel element in removed)
            {
                UnregisterLadderElement(element);
            }
            _ladderElements.Clear();
            _entity.LadderElements.Clear();
            _branchingElement = null;
            _rememberedSelection.Clear();

            if (raiseEvents && removed.Count > 0 && ElementRemoved != null)
            {
                ElementRemoved(this, new LadderElementEventArgs(removed));
            }
            foreach (LadderElementViewModel element in removed)
            {
                element.Dispose();
            }
        }

        #endregion

        #region Adding and removing elements

        /// <summary>
        /// Adds an element view model to the rung and its entity to the rung entity.
        /// </summary>
        /// <param name="element">The element.</param>
        public void AddLadderElement(LadderElementViewModel element)
        {
            if (!_ladderElements.Contains(element))
            {
                _ladderElements.Add(element);
            }
            if (!_entity.LadderElements.Any(e => ReferenceEquals(e, element.Entity)))
            {
                _entity.LadderElements.Add(element.Entity);
            }
            RegisterLadderElement(element);
            RequestColumnsFor(element);

            if (ElementAdded != null)
            {
                ElementAdded(this, new LadderElementEventArgs(element));
            }
        }

        /// <summary>
        /// Creates an element in a cell of the rung; it stays floating until it is dropped.
        /// </summary>
        /// <param name="cell">The cell and its element.</param>
        /// <param name="recordUndo">Whether the addition is recorded for undo.</param>
        /// <returns>The new element.</returns>
        public LadderElementViewModel AddNewElement(LadderCell cell, bool recordUndo = true)
        {
            ILadderProgramElement programElement = cell.LadderProgramElement ?? new LadderProgramElement(ProgramElementTypes.None);
            var entity = new LadderEntity
            {
                Row = cell.Row,
                Column = cell.Column,
                ElementType = programElement.ElementType,
                ElementName = programElement.ElementName,
                ChosenConnection = cell.Connection
            };
            return AddNewEntity(entity, recordUndo);
        }

        /// <summary>
        /// Creates a tool element at the selected cell (or the first free cell of the first row); it stays floating until it is dropped.
        /// </summary>
        /// <param name="programElement">The element to create.</param>
        /// <param name="connections">Its connections.</param>
        /// <param name="recordUndo">Whether the addition is recorded for undo.</param>
        /// <returns>The new element.</returns>
        public LadderElementViewModel AddNewElement(ILadderProgramElement programElement, Connections connections, bool recordUndo = true)
        {
            LadderElementViewModel selected = SelectedElements.LastOrDefault();
            bool selectedIsCursor = selected != null && (selected.IsEmpty || selected.IsConnector || selected.ElementType == ProgramElementTypes.None);
            int row = selected != null ? selected.Row : 0;
            int column = selected == null ? 0 : selectedIsCursor ? selected.Column : selected.Column + selected.Width;
            if (selected == null)
            {
                while (column < _ladderElements.ColumnCount && _ladderElements.GetItemFromCell(row, column) != null)
                {
                    column++;
                }
            }

            var entity = new LadderEntity
            {
                Row = row,
                Column = column,
                ElementType = programElement.ElementType,
                ElementName = programElement.ElementName,
                ChosenConnection = connections
            };
            if (selectedIsCursor)
            {
                RemoveCell(selected);
            }
            return AddNewEntity(entity, recordUndo);
        }

        /// <summary>
        /// Removes an element from the rung and records it for undo.
        /// </summary>
        /// <param name="element">The element.</param>
        public void RemoveElement(LadderElementViewModel element)
        {
            RemoveElements(new List<LadderElementViewModel> { element }, true);
        }

        /// <summary>
        /// Removes elements from the rung.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <param name="recordUndo">Whether the removal is recorded for undo.</param>
        /// <param name="bIsPrivate">Whether the removal is the editor's own cleanup (placeholders): neither recorded nor told to the listeners.</param>
        public void RemoveElements(IEnumerable<LadderElementViewModel> elements, bool recordUndo = true, bool bIsPrivate = false)
        {
            List<LadderElementViewModel> removed = elements.Where(e => e != null && !e.IsReadOnlyItem && _ladderElements.Contains(e)).ToList();
            if (removed.Count == 0)
            {
                return;
            }

            if (recordUndo && !bIsPrivate)
            {
                RungControllerChanges.RemoveLadderElements(_entity.Id, removed.Where(e => !e.IsEmpty).ToList(), new List<LadderElementViewModel>());
            }

            foreach (LadderElementViewModel element in removed)
            {
                if (bIsPrivate)
                {
                    UnregisterLadderElement(element);
                    _ladderElements.Remove(element);
                    RemoveEntityOf(element);
                    element.Dispose();
                }
                else
                {
                    DoRemove(element);
                }
            }
            RemoveEmptyCells();
            UpdateRungHeight(true, _isRungSelected, false);
        }

        /// <summary>
        /// Removes an element from the rung without recording it.
        /// </summary>
        /// <param name="element">The element.</param>
        public void DoRemove(LadderElementViewModel element)
        {
            if (element == null)
            {
                return;
            }

            UnregisterLadderElement(element);
            _ladderElements.Remove(element);
            RemoveEntityOf(element);
            if (_branchingElement != null && _branchingElement.LadderItem == element)
            {
                _branchingElement = null;
            }

            if (ElementRemoved != null)
            {
                ElementRemoved(this, new LadderElementEventArgs(element));
            }
            element.Dispose();
        }

        /// <summary>
        /// Removes the empty cells (no element, no wiring) that are not selected, and so the empty rows at the bottom.
        /// </summary>
        public void RemoveEmptyCells()
        {
            foreach (LadderElementViewModel element in _ladderElements.Where(IsEmptyCell).ToList())
            {
                UnregisterLadderElement(element);
                _ladderElements.Remove(element);
                RemoveEntityOf(element);
                element.Dispose();
            }
        }

        /// <summary>
        /// Removes a cell covered by a new element: an empty cursor cell goes silently, anything else as a removal.
        /// </summary>
        private void RemoveCell(LadderElementViewModel cell)
        {
            if (cell.ElementType == ProgramElementTypes.None && cell.Connections == Connections.None)
            {
                UnregisterLadderElement(cell);
                _ladderElements.Remove(cell);
                RemoveEntityOf(cell);
                cell.Dispose();
            }
            else
            {
                DoRemove(cell);
            }
        }

        /// <summary>
        /// Removes the entity of an element from the rung entity (found by reference, else by id).
        /// </summary>
        private void RemoveEntityOf(LadderElementViewModel element)
        {
            int index = -1;
            for (int i = 0; i < _entity.LadderElements.Count; i++)
            {
                if (ReferenceEquals(_entity.LadderElements[i], element.Entity))
                {
                    index = i;
                    break;
                }
            }
            if (index < 0)
            {
                LadderEntity sameId = _entity.LadderElements.FirstOrDefault(e => e.Id == element.Entity.Id);
                index = sameId != null ? _entity.LadderElements.IndexOf(sameId) : -1;
            }
            if (index >= 0)
            {
                _entity.LadderElements.RemoveAt(index);
            }
        }

        private static bool IsEmptyCell(LadderElementViewModel element)
        {
            return !element.IsSelected && !element.IsFloating && element.Connections == Connections.None
                   && (element.IsEmpty || element.ElementType == ProgramElementTypes.None || element.ElementType == ProgramElementTypes.NoRepresentation);
        }

        private LadderElementViewModel AddNewEntity(LadderEntity entity, bool recordUndo)
        {
            if (recordUndo)
            {
                RungControllerChanges.BeginAddingLadderElements();
            }

            LadderElementViewModel element = CreateLadderElementViewModel(entity, !_isStaticController, false, false);
            List<LadderElementViewModel> replaced = _ladderElements.GetIntersectingItems(element).Where(e => e.IsConnector || e.IsEmpty || e.ElementType == ProgramElementTypes.None).ToList();
            foreach (LadderElementViewModel cell in replaced)
            {
                RemoveCell(cell);
            }
            AddLadderElement(element);

            if (recordUndo)
            {
                RungControllerChanges.EndAddingLadderElements(_entity.Id,
                    element.ElementType == ProgramElementTypes.None ? new List<LadderElementViewModel>() : new List<LadderElementViewModel> { element },
                    replaced.Where(e => !e.IsEmpty && e.ElementType != ProgramElementTypes.None).ToList());
            }
            return element;
        }

        #endregion

        #region Position of elements

        /// <summary>
        /// Checks that elements lie inside the rung and removes the connectors and empty cells they cover.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <param name="replaceConnectors">Whether the covered connectors are removed.</param>
        /// <param name="raiseEvents">Whether the listeners are told about the new configuration.</param>
        /// <returns><c>true</c> if no element overlaps another element.</returns>
        public bool ValidateItemsPosition(List<LadderElementViewModel> elements, bool replaceConnectors = true, bool raiseEvents = false)
        {
            bool noConflict = true;
            foreach (LadderElementViewModel element in elements)
            {
                if (element.Row < 0)
                {
                    element.Row = 0;
                }
                if (element.Column < 0)
                {
                    element.Column = 0;
                }
                RequestColumnsFor(element);

                foreach (LadderElementViewModel other in _ladderElements.GetIntersectingItems(element).Where(o => o != element && !elements.Contains(o)).ToList())
                {
                    if (other.IsConnector || other.IsEmpty || other.ElementType == ProgramElementTypes.None)
                    {
                        if (replaceConnectors)
                        {
                            RemoveCell(other);
                        }
                    }
                    else
                    {
                        noConflict = false;
                    }
                }
            }

            if (raiseEvents && ElementConfigurationChanged != null)
            {
                ElementConfigurationChanged(this, new LadderElementEventArgs(elements));
            }
            return noConflict;
        }

        /// <summary>
        /// Moves an element to a cell.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="cell">The target cell.</param>
        /// <param name="recordUndo">Whether the move is recorded for undo.</param>
        public void MoveElement(LadderElementViewModel element, LadderCell cell, bool recordUndo = true)
        {
            MoveElements(new[] { element }, cell.Row - element.Row, cell.Column - element.Column, recordUndo);
        }

        /// <summary>
        /// Moves elements by a number of rows and columns.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <param name="rowShift">Rows to move by.</param>
        /// <param name="columnShift">Columns to move by.</param>
        /// <param name="recordUndo">Whether the move is recorded for undo.</param>
        public void MoveElements(IEnumerable<LadderElementViewModel> elements, int rowShift, int columnShift, bool recordUndo = true)
        {
            List<LadderElementViewModel> moved = elements.ToList();
            if (moved.Count == 0 || (rowShift == 0 && columnShift == 0))
            {
                return;
            }
            if (moved.Any(e => e.Row + rowShift < 0 || e.Row + rowShift + e.Height > MaxRowCount || e.Column + columnShift < 0))
            {
                return;
            }

            List<LadderEntity> before = recordUndo ? Snapshot() : null;
            if (recordUndo)
            {
                RungControllerChanges.BeginMovingLadderElements();
            }

            _ladderElements.PrepareMove(moved);
            foreach (LadderElementViewModel element in moved)
            {
                element.Row += rowShift;
                element.Column += columnShift;
            }
            _ladderElements.CompleteMove(moved);

            if (recordUndo)
            {
                RungControllerChanges.EndMovingLadderElements(_entity.Id, moved, before, Snapshot());
            }
            UpdateRungHeight(true, _isRungSelected, false);
        }

        /// <summary>
        /// Links a dropped element with a horizontal line to the element on its left and to the final element on its right.
        /// </summary>
        /// <param name="element">The dropped element.</param>
        public void CompleteLadder(LadderElementViewModel element)
        {
            var added = new List<LadderElementViewModel>();
            int row = element.Row;

            // Left side: from the right edge of the nearest element on the row (or the left rail) up to the element.
            LadderElementViewModel left = _ladderElements.Where(e => e != element && e.Row == row && e.Column + e.Width <= element.Column && !IsEmptyCell(e))
                                                         .OrderByDescending(e => e.Column).FirstOrDefault();
            int from = left != null ? left.Column + left.Width : (element.IsStartElement ? element.Column : 0);
            if (left != null || row == 0)
            {
                added.AddRange(FillHorizontal(row, from, element.Column));
            }

            // Right side: a final element gets a line from the element before it.
            if (element.IsFinal)
            {
                LadderElementViewModel before = _ladderElements.Where(e => e != element && e.Row == row && e.Column + e.Width <= element.Column && !IsEmptyCell(e))
                                                               .OrderByDescending(e => e.Column).FirstOrDefault();
                if (before != null && before != left)
                {
                    added.AddRange(FillHorizontal(row, before.Column + before.Width, element.Column));
                }
            }

            foreach (LadderElementViewModel connector in added)
            {
                _ladderElements.ValidateConnections(connector);
            }
            _ladderElements.ValidateConnections(element);

            if (added.Count > 0)
            {
                RungControllerChanges.CompleteLadder(_entity.Id, added);
            }
        }

        private IEnumerable<LadderElementViewModel> FillHorizontal(int row, int fromColumn, int toColumn)
        {
            var added = new List<LadderElementViewModel>();
            for (int column = fromColumn; column < toColumn; column++)
            {
                if (_ladderElements.GetItemFromCell(row, column) == null)
                {
                    var entity = new LadderEntity
                    {
                        Row = row,
                        Column = column,
                        ElementType = ProgramElementTypes.HorizontalConnector,
                        ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                        ChosenConnection = Connections.Left | Connections.Right
                    };
                    LadderElementViewModel connector = CreateLadderElementViewModel(entity, !_isStaticController, true, false);
                    _ladderElements.Add(connector);
                    _entity.LadderElements.Add(entity);
                    added.Add(connector);
                }
            }
            return added;
        }

        #endregion

        #region Branches

        /// <summary>
        /// Opens a branch from a dropped element to the element above it (parallel link), until it is validated or removed.
        /// </summary>
        /// <param name="element">The dropped element.</param>
        public void UpdateBranch(LadderElementViewModel element)
        {
            RemoveBranch();
            if (element == null || element.Row == 0 || element.IsFinal)
            {
                return;
            }

            LadderElementViewModel up = _ladderElements.FirstOrDefault(e => e.Row == element.Row - 1 && e.Column == element.Column);
            if (up == null || up.IsEmpty)
            {
                return;
            }

            _branchingElement = new BranchingElement(element, false) { UpNeighbour = up };
            _branchingElement.ApplyConnection(element.Connections | Connections.Up);
        }

        /// <summary>
        /// Drops the open branch and gives its element back its connections.
        /// </summary>
        public void RemoveBranch()
        {
            if (_branchingElement != null)
            {
                _branchingElement.RestoreConnection();
                _branchingElement = null;
            }
        }

        /// <summary>
        /// Keeps the open branch and records it for undo.
        /// </summary>
        public void ValidateBranchingItem()
        {
            if (_branchingElement != null)
            {
                _branchingElement.ValidateConnection();
                _ladderElements.ValidateConnections(_branchingElement.LadderItem);
                RungControllerChanges.AddBranch(_entity.Id, _branchingElement);
                _branchingElement = null;
            }
        }

        #endregion

        #region Rows and columns

        /// <summary>
        /// Inserts an empty row before a row; vertical links crossing it are kept.
        /// </summary>
        /// <param name="row">The row.</param>
        public void AddRow(int row)
        {
            if (_ladderElements.RowCount >= MaxRowCount)
            {
                return;
            }

            List<LadderEntity> before = Snapshot();
            RungControllerChanges.BeginAddLadderRow();

            var crossing = _entity.LadderElements.Where(e => e.Row == row - 1 && e.ChosenConnection.HasFlag(Connections.Down)).Select(e => e.Column).ToList();
            foreach (LadderEntity entity in _entity.LadderElements.Where(e => e.Row >= row))
            {
                entity.Row++;
            }
            foreach (int column in crossing)
            {
                _entity.LadderElements.Add(new LadderEntity
                {
                    Row = row,
                    Column = column,
                    ElementType = ProgramElementTypes.Empty,
                    ElementName = ProgramElementTypes.Empty.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Up | Connections.Down
                });
            }

            RebuildLadder();
            RungControllerChanges.EndAddLadderRow(_entity.Id, before, Snapshot());
        }

        /// <summary>
        /// Deletes a row and moves the rows below it up.
        /// </summary>
        /// <param name="row">The row.</param>
        public void DeleteRow(int row)
        {
            List<LadderEntity> before = Snapshot();
            RungControllerChanges.BeginRemoveLadderRow();

            foreach (LadderEntity entity in _entity.LadderElements.Where(e => e.Row == row).ToList())
            {
                _entity.LadderElements.Remove(entity);
            }
            foreach (LadderEntity entity in _entity.LadderElements.Where(e => e.Row > row).ToList())
            {
                entity.Row--;
            }

            RebuildLadder();
            RungControllerChanges.EndRemoveLadderRow(_entity.Id, before, Snapshot());
        }

        /// <summary>
        /// Inserts an empty column before a column when a free column is left on its right.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns><c>false</c> when the rung has no free column to take.</returns>
        public bool TryInsertColumn(int column)
        {
            int columnCount = _ladderElements.ColumnCount;
            int free = _rungViewModel.ColumnAvailableToRemove(columnCount).Where(c => c >= column).DefaultIfEmpty(-1).First();
            if (free < 0)
            {
                return false;
            }

            RungEntity before = RungSnapshot();
            RungControllerChanges.BeginInsertLadderColumn();

            foreach (LadderEntity entity in _entity.LadderElements.Where(e => e.Column == free).ToList())
            {
                _entity.LadderElements.Remove(entity);
            }
            var linkedRows = _entity.LadderElements.Where(e => e.Column < column && e.Column + ProgramElementTypeHelper.GetWidth(e.ElementType) == column && e.ChosenConnection.HasFlag(Connections.Right))
                                   .Select(e => e.Row).Distinct().ToList();
            foreach (LadderEntity entity in _entity.LadderElements.Where(e => e.Column >= column && e.Column < free))
            {
                entity.Column++;
            }
            foreach (int row in linkedRows)
            {
                _entity.LadderElements.Add(new LadderEntity
                {
                    Row = row,
                    Column = column,
                    ElementType = ProgramElementTypes.HorizontalConnector,
                    ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.Left | Connections.Right
                });
            }

            RebuildLadder();
            RungControllerChanges.EndInsertLadderColumn(before, _entity);
            return true;
        }

        /// <summary>
        /// Deletes a column: the elements on it go, the elements on its right move left, and the rows stay linked to their final element.
        /// </summary>
        /// <param name="column">The column.</param>
        public void RemoveColumn(int column)
        {
            RungEntity before = RungSnapshot();
            RungControllerChanges.BeginRemoveLadderColumn();

            foreach (LadderEntity entity in _entity.LadderElements.Where(e => !e.IsFinalElement && e.Column <= column && column < e.Column + ProgramElementTypeHelper.GetWidth(e.ElementType)).ToList())
            {
                _entity.LadderElements.Remove(entity);
            }
            foreach (LadderEntity entity in _entity.LadderElements.Where(e => !e.IsFinalElement && e.Column > column))
            {
                entity.Column--;
            }
            foreach (LadderEntity final in _entity.LadderElements.Where(e => e.IsFinalElement).ToList())
            {
                int gap = final.Column - 1;
                if (gap >= 0 && !_entity.LadderElements.Any(e => e.Row == final.Row && e.Column <= gap && gap < e.Column + ProgramElementTypeHelper.GetWidth(e.ElementType)))
                {
                    _entity.LadderElements.Add(new LadderEntity
                    {
                        Row = final.Row,
                        Column = gap,
                        ElementType = ProgramElementTypes.HorizontalConnector,
                        ElementName = ProgramElementTypes.HorizontalConnector.ToString().ToUpperInvariant(),
                        ChosenConnection = Connections.Left | Connections.Right
                    });
                }
            }

            RebuildLadder();
            RungControllerChanges.EndRemoveLadderColumn(before, _entity);
        }

        /// <summary>
        /// Widens the rung by columns: final elements move to the new last column, linked by horizontal lines.
        /// </summary>
        /// <param name="columnsToAdd">Number of columns.</param>
        public void AddExtraColumn(int columnsToAdd)
        {
            int columnCount = _ladderElements.ColumnCount + columnsToAdd;
            _rungViewModel.ExtendColumnCount(columnCount);
            _ladderElements.ColumnCount = columnCount;
            RebuildLadder();
        }

        /// <summary>
        /// Narrows the rung by removing free columns.
        /// </summary>
        /// <param name="columnsToRemove">Number of columns to remove.</param>
        /// <param name="columnCount">The column count of the POU.</param>
        public void RemoveColumns(int columnsToRemove, int columnCount)
        {
            _rungViewModel.SombColumns(columnsToRemove, columnCount + columnsToRemove);
            _ladderElements.ColumnCount = columnCount;
            RebuildLadder();
        }

        private void RequestColumnsFor(LadderElementViewModel element)
        {
            int needed = element.Column + element.Width;
            if (needed > _ladderElements.ColumnCount && IncreaseColumnCountRequested != null)
            {
                var args = new IncreaseColumnCountEventArgs(needed);
                IncreaseColumnCountRequested(this, args);
            }
        }

        private void RebuildLadder()
        {
            foreach (LadderElementViewModel element in _ladderElements.ToList())
            {
                UnregisterLadderElement(element);
                element.Dispose();
            }
            _ladderElements.Clear();
            List<LadderElementViewModel> elements = GenerateViewModels(_entity.LadderElements.ToList(), !_isStaticController, true);
            if (elements.Count > 0)
            {
                _ladderElements.Add(elements);
            }
            foreach (LadderElementViewModel element in elements)
            {
                RegisterLadderElement(element);
                element.StoreInitialConnection();
            }
            UpdateRungHeight(true, _isRungSelected, false);

            if (ElementConfigurationChanged != null)
            {
                ElementConfigurationChanged(this, new LadderElementEventArgs(elements));
            }
        }

        /// <summary>
        /// Copy of the rung entity under the same id, for the undo records that swap whole rungs.
        /// </summary>
        private RungEntity RungSnapshot()
        {
            RungEntity copy = _entity.Clone();
            copy.Id = _entity.Id;
            return copy;
        }

        /// <summary>
        /// Copies of the ladder entities (same ids), the final elements last, for the undo records.
        /// </summary>
        private List<LadderEntity> Snapshot()
        {
            return _entity.LadderElements.OrderBy(e => e.IsFinalElement ? 1 : 0).Select(e => new LadderEntity(e.Clone(), e.Id)).ToList();
        }

        #endregion

        #region Selection, copy and paste

        /// <summary>
        /// Keeps the selected elements so that <see cref="ResetTemporaryItems"/> can select them again.
        /// </summary>
        public void RememberSelectedItem()
        {
            List<LadderElementViewModel> selected = SelectedElements.ToList();
            if (selected.Count > 0)
            {
                _rememberedSelection = selected;
            }
        }

        /// <summary>
        /// Removes the elements not dropped yet and the empty cursor cells.
        /// </summary>
        /// <param name="restoreSelection">Whether the remembered selection is selected again.</param>
        public void ResetTemporaryItems(bool restoreSelection = true)
        {
            RemoveBranch();
            foreach (LadderElementViewModel element in _ladderElements.Where(e => e.IsFloating).ToList())
            {
                if (element.BackupPosition != null && element.BackupPosition.Row >= 0)
                {
                    element.Row = element.BackupPosition.Row;
                    element.Column = element.BackupPosition.Column;
                    element.IsFloating = false;
                }
                else
                {
                    DoRemove(element);
                }
            }

            foreach (LadderElementViewModel element in _ladderElements.Where(e => e.ElementType == ProgramElementTypes.None && e.Connections == Connections.None).ToList())
            {
                element.IsSelected = false;
            }
            RemoveEmptyCells();

            if (restoreSelection)
            {
                foreach (LadderElementViewModel element in _rememberedSelection.Where(_ladderElements.Contains))
                {
                    element.IsSelected = true;
                }
            }
            _rememberedSelection = new List<LadderElementViewModel>();
        }

        /// <summary>
        /// Tells whether copied ladder elements fit in the rung at the selected cell.
        /// </summary>
        /// <param name="entities">The copied elements.</param>
        public bool CanPasteEntities(IEnumerable<LadderEntity> entities)
        {
            List<LadderEntity> pasted = entities.ToList();
            if (pasted.Count == 0 || !CanEditRung || !IsLadderSelected)
            {
                return false;
            }

            Tuple<int, int> shift = PasteShift(pasted);
            return pasted.All(e => e.Row + shift.Item1 >= 0
                                   && e.Row + shift.Item1 < MaxRowCount
                                   && e.Column + shift.Item2 >= 0
                                   && e.Column + shift.Item2 + ProgramElementTypeHelper.GetWidth(e.ElementType) <= _ladderElements.ColumnCount);
        }

        /// <summary>
        /// Pastes copies of ladder elements at the selected cell.
        /// </summary>
        /// <param name="entities">The copied elements.</param>
        public void PasteEntities(IEnumerable<LadderEntity> entities)
        {
            List<LadderEntity> pasted = entities.ToList();
            if (!CanPasteEntities(pasted))
            {
                return;
            }

            Tuple<int, int> shift = PasteShift(pasted);
            RungControllerChanges.BeginPasteLadderElements();
            var added = new List<LadderElementViewModel>();
            var removed = new List<LadderElementViewModel>();

            foreach (LadderElementViewModel selected in SelectedElements.ToList())
            {
                selected.IsSelected = false;
            }

            foreach (LadderEntity source in pasted.OrderBy(e => e.IsFinalElement ? 1 : 0))
            {
                LadderEntity entity = source.Clone();
                entity.Row += shift.Item1;
                entity.Column += shift.Item2;
                LadderElementViewModel element = CreateLadderElementViewModel(entity, !_isStaticController, true, true);
                foreach (LadderElementViewModel covered in _ladderElements.GetIntersectingItems(element).ToList())
                {
                    if (!covered.IsEmpty && covered.ElementType != ProgramElementTypes.None)
                    {
                        removed.Add(covered);
                    }
                    DoRemove(covered);
                }
                AddLadderElement(element);
                added.Add(element);
            }

            foreach (LadderElementViewModel element in added)
            {
                _ladderElements.ValidateConnections(element);
                element.StoreInitialConnection();
            }

            RungControllerChanges.EndPasteLadderElements(_entity.Id, added, removed);
            UpdateRungHeight(true, _isRungSelected, false);
        }

        private Tuple<int, int> PasteShift(IList<LadderEntity> pasted)
        {
            LadderElementViewModel target = SelectedElements.FirstOrDefault();
            if (target == null)
            {
                return Tuple.Create(0, 0);
            }
            return Tuple.Create(target.Row - pasted.Min(e => e.Row), target.Column - pasted.Min(e => e.Column));
        }

        #endregion

        #region Checks used by conversion and validation

        /// <summary>Gets a value indicating whether the rung holds more than one function block.</summary>
        public bool HasSeveralFb
        {
            get { return _entity.LadderElements.Count(e => e.ElementType.IsFunctionBlock()) > 1; }
        }

        /// <summary>Gets a value indicating whether the rung holds a user function block.</summary>
        public bool ContainsUdfb
        {
            get { return _entity.LadderElements.Any(e => e.ElementType == ProgramElementTypes.UserFunctionBlock); }
        }

        /// <summary>Gets a value indicating whether a function block of the rung has inputs fed by parallel branches.</summary>
        public bool HasFbInputInParallal
        {
            get
            {
                foreach (LadderEntity block in _entity.LadderElements.Where(e => e.ElementType.IsFunctionBlock()))
                {
                    int height = ProgramElementTypeHelper.GetHeight(block);
                    int fedRows = _entity.LadderElements.Count(e => e.Row >= block.Row && e.Row < block.Row + height
                                                                   && e.Column + ProgramElementTypeHelper.GetWidth(e.ElementType) == block.Column
                                                                   && e.ChosenConnection.HasFlag(Connections.Right)
                                                                   && (e.ChosenConnection.HasFlag(Connections.Up) || e.ChosenConnection.HasFlag(Connections.Down)));
                    if (fedRows > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Tells whether the rung holds grafcet instructions (step marks, grafcet coils).
        /// </summary>
        public bool IsGrafcet()
        {
            string type = LabelType;
            return type == "-*-" || type == "=*=" || type == "POST"
                   || _ladderElements.Any(e => e.IsGrafcet)
                   || _entity.InstructionLines.Any(il => il.InstructionLine != null && il.InstructionLine.TrimStart().StartsWith("#", StringComparison.Ordinal));
        }

        /// <summary>
        /// Links the jumps of the rung to the rungs holding their label.
        /// </summary>
        public void ValidateJumps()
        {
            foreach (LadderJumpOrCallViewModel jump in _ladderElements.OfType<LadderJumpOrCallViewModel>())
            {
                string descriptor = jump.Entity.Descriptor;
                if (!string.IsNullOrEmpty(descriptor) && descriptor.StartsWith("%L", StringComparison.OrdinalIgnoreCase) && _pouController != null)
                {
                    jump.LabeledRung = _pouController.Rungs.FirstOrDefault(r => string.Equals(r.Label, descriptor, StringComparison.OrdinalIgnoreCase));
                }
            }
        }

        /// <summary>
        /// Checks again the wiring of the loop and condition elements.
        /// </summary>
        public void ValidateLoopAndConditions()
        {
            foreach (LadderElementViewModel element in _ladderElements.Where(e => e.IsLoopOrCondition).ToList())
            {
                _ladderElements.ValidateConnections(element);
            }
        }

        /// <summary>
        /// Updates the elements that depend on the configuration (function block sizes).
        /// </summary>
        public void UpdateLadderElementsConfiguration()
        {
            foreach (LadderFunctionBlockViewModel block in _ladderElements.OfType<LadderFunctionBlockViewModel>())
            {
                block.UpdateLadderFunctionBlockSize();
            }
        }

        #endregion

        #region Element events

        private void RegisterLadderElement(LadderElementViewModel element)
        {
            UnregisterLadderElement(element);
            element.PropertyChanged += OnLadderElementPropertyChanged;
            var deviceBased = element as DeviceBasedLadderElementViewModel;
            if (deviceBased != null)
            {
                deviceBased.DescriptorOrSymbolChanging += OnElementDescriptorChanging;
            }
            var comparator = element as LadderComparatorViewModel;
            if (comparator != null)
            {
                comparator.InstructionChanging += OnElementInstructionChanging;
            }
            var operatorElement = element as LadderOperatorViewModel;
            if (operatorElement != null)
            {
                operatorElement.InstructionChanging += OnElementInstructionChanging;
            }
        }

        /// <summary>
        /// Elements put in the collection by any path (undo/redo, conversion) are followed like the ones the controller adds.
        /// </summary>
        private void OnLadderElementsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (LadderElementViewModel element in e.OldItems.OfType<LadderElementViewModel>())
                {
                    UnregisterLadderElement(element);
                }
            }
            if (e.NewItems != null)
            {
                foreach (LadderElementViewModel element in e.NewItems.OfType<LadderElementViewModel>())
                {
                    RegisterLadderElement(element);
                }
            }
        }

        private void UnregisterLadderElement(LadderElementViewModel element)
        {
            element.PropertyChanged -= OnLadderElementPropertyChanged;
            var deviceBased = element as DeviceBasedLadderElementViewModel;
            if (deviceBased != null)
            {
                deviceBased.DescriptorOrSymbolChanging -= OnElementDescriptorChanging;
            }
            var comparator = element as LadderComparatorViewModel;
            if (comparator != null)
            {
                comparator.InstructionChanging -= OnElementInstructionChanging;
            }
            var operatorElement = element as LadderOperatorViewModel;
            if (operatorElement != null)
            {
                operatorElement.InstructionChanging -= OnElementInstructionChanging;
            }
        }

        private void OnLadderElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as LadderElementViewModel;
            if (element == null)
            {
                return;
            }

            if (e.PropertyName == "IsFloating" && !element.IsFloating)
            {
                if (ElementConfigurationChanged != null)
                {
                    ElementConfigurationChanged(this, new LadderElementEventArgs(element));
                }
            }
            else if (e.PropertyName == "Descriptor" || e.PropertyName == "Symbol" || e.PropertyName == "IsConfigured")
            {
                RequestApplyMappingChanges();
                if (!element.IsFloating && ElementConfigurationChanged != null)
                {
                    ElementConfigurationChanged(this, new LadderElementEventArgs(element));
                }
            }
        }

        private void OnElementDescriptorChanging(object sender, EventArgs e)
        {
            var element = sender as DeviceBasedLadderElementViewModel;
            if (element != null && ElementDescriptorChanging != null)
            {
                ElementDescriptorChanging(this, new DescriptorEventArgs(element.Entity.Descriptor));
            }
        }

        private void OnElementInstructionChanging(object sender, EventArgs e)
        {
            var element = sender as LadderBinaryInstructionViewModel;
            if (element != null && ElementInstructionChanging != null)
            {
                ElementInstructionChanging(this, new InstructionEventArgs(element.BinaryInstruction ?? new List<ProgramValidation.Models.BinaryInstruction>()));
            }
        }

        #endregion
    }
}
