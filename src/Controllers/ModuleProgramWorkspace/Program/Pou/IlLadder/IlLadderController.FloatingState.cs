/*
 * Handles copying selected ladder elements to the clipboard, pasting a cloned rung, deleting every
 * rung, and the floating state in which selected elements are picked up, moved with the arrow keys
 * and dropped again. SwitchFloatingState toggles that state: the first call marks the selection
 * floating, and the next call validates and places the floating elements. Most members work on
 * SelectedRung. Keyboard navigation also reads and writes _lastSelectedCell, so the cursor moves
 * relative to the last cell it selected. While floating elements are selected, arrow keys move
 * those elements instead of moving the cursor.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Security;
using System.Windows.Input;

using Elau.Netmanage.Core;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    public partial class IlLadderController: PouController
    {
        #region Copy

        /// <summary>
        /// Collects the entities behind the selected elements and, for each selected output, the
        /// labels of the selected rungs, then hands the list to ClipboardHelper.
        /// </summary>
        private void PrepareSelectedLadderItemsCopy()
        {
            List<LadderEntity> ladderEntitiesToCopy = new List<LadderEntity>();

            foreach (LadderElementViewModel elementToCopy in this.GetAllSelectedLadderItems())
            {
                //never copy from a coil or a contact the rung positions
                if (elementToCopy.Connections == Connections.NONE && elementToCopy.IsVertical)
                {
                    // The skip happens before the output check, so a vertical unconnected output
                    // never pulls labels onto the clipboard.
                    continue;
                }

                ladderEntitiesToCopy.Add(elementToCopy.Entity);

                // When an output is copied, every label on every selected rung is copied with it,
                // except vertical unconnected ones. A label reached more than once is kept only
                // once on the clipboard.
                if (elementToCopy.ElementType == ProgramElementTypes.KEYWORD_OUTPUT)
                {
                    var labelsOfSelectedOutputs = Rungs.Where(r => r.IsRungSelected).SelectMany(rung => rung.LadderElements.Where(l => l.ElementType == ProgramElementTypes.INSTRUCTION_LABEL));
                    foreach (var label in labelsOfSelectedOutputs)
                    {
                        // This test is the exact negation of the skip rule above, so labels follow
                        // the same exclusion as other copied elements.
                        if (label.Connections != Connections.NONE || !label.IsVertical)
                        {
                            ladderEntitiesToCopy.Add(label.Entity);
                        }
                    }
                }
            }

            // Distinct matters because every copied output adds the same labels again. With two
            // outputs and one label, the list holds that label twice before this call.
            ClipboardHelper.SetDataFromClipboard(ladderEntitiesToCopy.Distinct().ToList());
        }
        #endregion

        #region Paste

        /// <summary>
        /// Inserts a clone of the given rung rather than the rung itself. A negative index appends
        /// it at the next rung index. Returns what AddNewRung produced, which can be null.
        /// </summary>
        private RungEntity PasteRung(RungEntity rung, int index)
        {
            var clonedRung = rung.Clone() as RungEntity;

            // The transaction manager is switched off only around the insertion and switched back
            // on right after it.
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
            // For example, index -1 takes GetNextRungIndex() and index 3 places the rung at
            // position 3. The index is written on the clone before AddNewRung receives it.
            int rungIndex = index < 0 ? GetNextRungIndex() : index;
            clonedRung.RungIndex = rungIndex;
            // The rung returned by AddNewRung replaces the clone, and it can be null; the
            // program-tree notification below is guarded for that case.
            clonedRung = AddNewRung(clonedRung, rungIndex, true, false);
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

            // Only for a Subroutine does every rung controller refresh its position in the POU
            // after the insertion.
            if (this._pou is Subroutine)
            {
                foreach (var ladderViewModel in this._rungControllers)
                {
                    ladderViewModel.UpdatePositionInPou();
                }
            }

            if (clonedRung != null)
            {
                // The status notification and the program-tree update run only when a rung was
                // actually added.
                clonedRung.RaisePropertyChanged("RungStatus");
                ProgramTreeControllerChanges.PasteRung(_pou.Id, clonedRung);
            }

            return clonedRung;
        }
        #endregion

        #region delete all rungs

        /// <summary>
        /// Deletes the controllers from last to first. Validation runs once after all deletions,
        /// and only when doValidation is true.
        /// </summary>
        public void DeleteAllRungs(bool doValidation)
        {
            // ToList takes a snapshot, so the loop stays valid even if a deletion removes
            // controllers from _rungControllers.
            foreach (var rungController in _rungControllers.Reverse().ToList())
            {
                DeleteRungCommandExecute(rungController, false);
            }

            if (doValidation)
            {
                _programValidationService.RunMainValidation();
            }
        }
        #endregion

        #region can delete
        /// <summary>
        /// Returns true only when a rung is selected, it has selected elements, its ladder is
        /// selected, and no element anywhere in that rung is floating, not just among the selected
        /// ones.
        /// </summary>
        public bool CanDeleteSelectedLadderItems()
        {
            if (SelectedRung != null)
            {
                if (SelectedRung.SelectedElements.Any())
                {
                    //the selected element must be not floating
                    if (!SelectedRung.LadderElements.Any(e => e.IsFloating))
                    {
                        return SelectedRung.IsLadderSelected;
                    }
                }
            }

            return false;
        }

        #endregion

        #region FloatingState

        /// <summary>
        /// Toggles the floating state for the selected rung. If any element floats, every floating
        /// element is dropped. Otherwise the current selection becomes floating. Dropping validates
        /// all floating items together, then snaps final and start elements to the rung edges and
        /// rebuilds branches and horizontal connectors for each moved element.
        /// </summary>
        public void SwitchFloatingState(bool enterInEdition)
        {
            if (SelectedRung != null)
            {
                if (SelectedRung.LadderElements.Any(e => e.IsFloating))
                {
                    var floatingItems = SelectedRung.LadderElements.Where(e => e.IsFloating).ToList();

                    // This group validation result later decides whether editing may start.
                    bool isSelection = SelectedRung.ValidateItemsPosition(floatingItems, true, true);

                    //the last (final) element must be on the right of the rung (only if the colide with other elements)
                    foreach (LadderElementViewModel floatingElement in floatingItems)
                    {
                        // Example: with ColumnCount 11, a final element of width 2 at column 5
                        // ends at 7, not 11, so it is moved to column 9. Function blocks are never
                        // snapped.
                        if (floatingElement.IsFinal && !floatingElement.IsFunctionBlock && floatingElement.Column + floatingElement.Width != Pou.ColumnCount)
                        {
                            LadderCell ladderCell = new LadderCell
                            {
                                Column = Pou.ColumnCount - floatingElement.Width,
                                Row = floatingElement.Row,
                                LadderProgramElement = new LadderProgramElement(floatingElement.ElementType)
                            };

                            // Outputs and jump targets are forced onto row 0. Other final types
                            // keep their own row unless they are RETURN.
                            if (floatingElement.ElementType == ProgramElementTypes.KEYWORD_OUTPUT)
                            {
                                ladderCell.Row = 0;
                            }
                            else if (floatingElement.ElementType == ProgramElementTypes.JUMP_TARGET)
                            {
                                ladderCell.Row = 0;
                            }
                            else if (floatingElement.ElementType == ProgramElementTypes.RETURN)
                            {
                                // RETURN goes just below the lowest other final element. For
                                // example, finals at row 0 with height 1 and at row 2 with height
                                // 2 give bottoms 1 and 4, so RETURN lands on row 4. With no other
                                // finals it uses row 0.
                                var elements = SelectedRung.LadderElements.Where(ladderElt => ladderElt != floatingElement && ladderElt.IsFinal);
                                var rows = elements.Select(ladderElt => ladderElt.Row + ladderElt.Height).OrderByDescending(rowIndex => rowIndex);
                                if (rows.Any())
                                {
                                    ladderCell.Row = rows.First();
                                }
                                else
                                {
                                    ladderCell.Row = 0;
                                }
                            }

                            //this is used to remove any reference to a branching
                            SelectedRung.RemoveBranch();

                            // After the move, only this element is validated again. The branch is
                            // rebuilt only when branching is enabled, and connectors are completed
                            // last.
                            SelectedRung.MoveElement(floatingElement, ladderCell, true);
                            
                            SelectedRung.ValidateItemsPosition(new List<LadderElementViewModel>() { floatingElement }, true, true);

                            if (IsBranchingEnabled())
                            {
                                SelectedRung.UpdateBranch(floatingElement);
                                SelectedRung.ValidateBranchingItem();
                            }
                            //This is used to check horizontal connectors
                            SelectedRung.CompleteLadder(floatingElement);
                        }
                        else if (floatingElement.IsStartElement && !floatingElement.IsFunctionBlock)
                        {
                            // A start element that is not a function block is snapped to column 0
                            // and keeps its row.
                            LadderCell ladderCell = new LadderCell
                            {
                                Column = 0,
                                Row = floatingElement.Row,
                                LadderProgramElement = new LadderProgramElement(floatingElement.ElementType)
                            };

                            //this is used to remove any reference to a branching
                            SelectedRung.RemoveBranch();

                            SelectedRung.MoveElement(floatingElement, ladderCell, true);
                            
                            SelectedRung.ValidateItemsPosition(new List<LadderElementViewModel>() { floatingElement }, true, true);

                            if (IsBranchingEnabled())
                            {
                                SelectedRung.UpdateBranch(floatingElement);
                                SelectedRung.ValidateBranchingItem();
                            }
                            //This is used to check horizontal connectors
                            SelectedRung.CompleteLadder(floatingElement);
                        }

                        // Every floating element is dropped and selected, whether or not it was
                        // snapped. IsMultiSelected is set when more than one element was floating.
                        floatingElement.IsFloating = false;
                        floatingElement.IsSelected = true;
                        floatingElement.IsMultiSelected = floatingItems.Count > 1;

                        if (enterInEdition)
                        {
                            //we enter in edition mode only if there isn't any conflict
                            if (isSelection && floatingItems.Count == 1)
                            {
                                // Editing starts only when enterInEdition is set, group validation
                                // passed and exactly one element was floating. The element must
                                // also be unconfigured or be a coil, since coils enter editing
                                // even when configured. Setting EditionIndex 1 goes together with
                                // clearing the tool.
                                if (!floatingElement.IsConfigured || floatingElement.ElementType == ProgramElementTypes.INSTRUCTION_COIL)
                                {
                                    floatingElement.EditionIndex = 1;
                                    SelectedTool = new LadderProgramElement(ProgramElementTypes.NOPROGRAMELEMENT);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With nothing floating, the selected elements become floating, so repeated
                    // calls alternate between picking up and dropping.
                    if (SelectedRung.SelectedElements.Any())
                    {
                        foreach (var ladderElt in SelectedRung.SelectedElements)
                        {
                            ladderElt.IsFloating = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region Tool

        public void ResetSelectedTool()
        {
            SelectedTool = new LadderProgramElement(ProgramElementTypes.NOPROGRAMELEMENT);
        }
        #endregion

        #region Selection

        /// <summary>
        /// Clears the current tool and every selection first. Then, only if the rung's ladder is
        /// selected, it selects every element of SelectedRung, marked multi-selected when the rung
        /// has more than one element.
        /// </summary>
        public void SelectAllSelectedRungItems()
        {
            SelectedTool = new LadderProgramElement(ProgramElementTypes.NOPROGRAMELEMENT);

            UnselectAllLadderItems();

            if (SelectedRung != null && SelectedRung.IsLadderSelected)
            {
                foreach (LadderElementViewModel ladderElement in SelectedRung.LadderElements)
                {
                    ladderElement.IsSelected = true;
                    ladderElement.IsMultiSelected = SelectedRung.LadderElements.Count > 1;
                }
            }
        }

        /// <summary>
        /// Handles an arrow key. With nothing selected, it selects a starting cell. With a
        /// non-floating selection, it moves the cursor from _lastSelectedCell. With a floating
        /// selection, it shifts the floating elements by one cell. Stack deactivation is undone on
        /// both exits.
        /// </summary>
        public void UpdateLadderSelection(Key direction)
        {
            _dirtyService.StackDeactivation(); // Performance: prevent stack change

            if (SelectedRung != null)
            {
                int row;
                int column;

                LadderElementViewModel selectedElement = null;
                //if nothing was selected
                if (!SelectedRung.SelectedElements.Any())
                {
                    // A floating element takes priority. Otherwise only Right selects the cell at
                    // row 0, column 0. For other keys selectedElement stays null and is passed on
                    // as null.
                    var floatingElement = SelectedRung.LadderElements.FirstOrDefault(e => e.IsFloating);
                    if (floatingElement != null)
                    {
                        selectedElement = floatingElement;
                    }
                    else if (direction == Key.Right)
                    {
                        selectedElement = SelectedRung.LadderElements.FirstOrDefault(e => e.Row == 0 && e.Column == 0);
                        if (selectedElement == null)
                        {
                            // An empty placeholder cell is created so the cursor has something to
                            // select when (0,0) holds no element.
                            selectedElement = SelectedRung.AddNewElement(new LadderCell
                            {
                                Row = 0,
                                Column = 0,
                                LadderProgramElement = new LadderProgramElement(ProgramElementTypes.NOPROGRAMELEMENT),
                                Connection = Connections.NONE
                            });
                            selectedElement.IsFloating = false;
                        }
                    }

                    _lastSelectedCell = selectedElement;
                    UpdateLadderSelection(selectedElement);
                }
                else
                {
                    //we do not allow movement for floating elements because in some cases collisions can bconflicts
                    if (SelectedRung.SelectedElements.All(e => !e.IsFloating))
                    {
                        // Up and Left step by one cell, while Down and Right step by the element's
                        // height or width. For example, an element at column 3 with width 2 moves
                        // the cursor to column 5, provided 5 is less than ColumnCount.
                        row = _lastSelectedCell.Row;
                        column = _lastSelectedCell.Column;

                        switch (direction)
                        {
                            case Key.Up:
                                if (_lastSelectedCell.Row > 0)
                                {
                                    row--;
                                }
                                break;
                            case Key.Down:
                                // Down is refused once the row reaches 254. The other edges use
                                // row 0, column 0 and ColumnCount.
                                if (_lastSelectedCell.Row < 254)
                                {
                                    row += _lastSelectedCell.Height;
                                }
                                break;
                            case Key.Right:
                                if (_lastSelectedCell.Column + _lastSelectedCell.Width < Pou.ColumnCount)
                                {
                                    column += _lastSelectedCell.Width;
                                }
                                break;
                            case Key.Left:
                                if (_lastSelectedCell.Column > 0)
                                {
                                    column--;
                                }
                                break;
                        }

                        selectedElement = SelectedRung.LadderElements.GetItemFromCell(row, column);
                        var move = true;

                        if (selectedElement == null)
                        {
                            //we add a new row, necessary only for down case
                            //we need to check if there isn't a ladder element (element != nothing) beyond (row + 1)
                            var maxRow = SelectedRung.LadderElements.Where(ladderElt => ladderElt.ElementType != ProgramElementTypes.NOPROGRAMELEMENT).Select(ladderElt => ladderElt.Row + ladderElt.Height + 1).DefaultIfEmpty(1).Max();
                            move = (row <= maxRow - 1);
                            if (move)
                            {
                                selectedElement = SelectedRung.AddNewElement(new LadderCell
                                {
                                    Row = row,
                                    Column = column,
                                    LadderProgramElement = new LadderProgramElement(ProgramElementTypes.NOPROGRAMELEMENT),
                                    Connection = Connections.NONE
                                });

                                selectedElement.IsFloating = false;
                            }
                        }

                        // When the move is refused, _lastSelectedCell and the selection stay as
                        // they were.
                        if (move)
                        {
                            _lastSelectedCell = selectedElement;
                            UpdateLadderSelection(selectedElement);                            
                        }
                    }
                    else if (SelectedRung.SelectedElements.All(e => e.IsFloating))
                    {
                        // A floating selection moves by exactly one cell per key, regardless of
                        // element size. A selection that mixes floating and non-floating elements
                        // matches neither branch, and the key does nothing.
                        int rowShift = 0;
                        int columnShift = 0;

                        switch (direction)
                        {
                            case Key.Right:
                                columnShift = 1;
                                break;
                            case Key.Left:
                                columnShift = -1;
                                break;
                            case Key.Up:
                                rowShift = -1;
                                break;
                            case Key.Down:
                                rowShift = 1;
                                break;
                        }

                        // Without an attached view the row limit defaults to 255.
                        int maxRowsCount = 255;
                        if (SelectedRung.AttachedView != null)
                        {
                            maxRowsCount = SelectedRung.AttachedView.LadderRowsCount;
                        }

                        foreach (var floatingElement in SelectedRung.SelectedElements)
                        {
                            // Every element is checked before any of them moves, so one invalid
                            // move cancels the whole shift. The stack is restored before the early
                            // return.
                            if (!LadderHelper.IsMoveValid(floatingElement, columnShift, rowShift, maxRowsCount, Pou.ColumnCount))
                            {
                                _dirtyService.UnStackDeactivation(); // Performance: restart stack change
                                return;
                            }
                        }

                        //this is used to remove any reference to a branching
                        SelectedRung.RemoveBranch();

                        // The branch references are removed before the move. They are rebuilt
                        // afterwards only for a single moved element while branching is enabled.
                        SelectedRung.MoveElements(SelectedRung.SelectedElements, rowShift, columnShift, true);

                        //update the branching
                        if (SelectedRung.SelectedElements.Count() == 1 && IsBranchingEnabled())
                        {
                            var ladderElt = SelectedRung.SelectedElements.First();
                            SelectedRung.UpdateBranch(ladderElt);
                        }
                    }
                }
            }

            _dirtyService.UnStackDeactivation(); // Performance: restart stack change
        }

        /// <summary>
        /// Branching counts as enabled in branch mode, or when the editor context's tool is one of
        /// the four connection-link element types.
        /// </summary>
        public bool IsBranchingEnabled()
        {
            if (IsBranchMode)
            {
                return true;
            }
            switch (ProgramEditorContext.SelectedTool.ElementType)
            {
                case ProgramElementTypes.CONNECTION_LINK_START:
                case ProgramElementTypes.CONNECTION_LINK_END:
                case ProgramElementTypes.CONNECTION_LINK_STARTCHILD:
                case ProgramElementTypes.CONNECTION_LINK_ENDCHILD:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selects the cell at row and column in the given rung controller, or in SelectedRung when
        /// none is passed. If the cell is empty, a non-floating placeholder is created there. Does
        /// nothing when neither rung exists.
        /// </summary>
        public void SelectLadderCell(int row, int column, RungController rungController = null)
        {
            var selectedRung = rungController ?? this.SelectedRung;

            if (selectedRung == null)
            {
                return;
            }

            var selectedElement = selectedRung.LadderElements.GetItemFromCell(row, column);

            if (selectedElement == null)
            {
                selectedElement = selectedRung.AddNewElement(new LadderCell
                {
                    Row = row,
                    Column = column,
                    LadderProgramElement = new LadderProgramElement(ProgramElementTypes.NOPROGRAMELEMENT),
                    Connection = Connections.NONE
                });

                selectedElement.IsFloating = false;
            }

            // Unlike the key-driven path, this call leaves _lastSelectedCell unchanged and passes
            // false to the selection overload.
            UpdateLadderSelection(selectedElement, false);
        }

        #endregion
    }
}
