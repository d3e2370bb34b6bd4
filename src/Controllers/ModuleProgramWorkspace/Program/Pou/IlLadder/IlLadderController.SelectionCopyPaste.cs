/*
 * Manages ladder cell selection, IL line selection and rung selection, and routes copy, cut and
 * paste to either the selected ladder items or the selected rung's IL instructions.
 * UpdateLadderSelection handles single, multi and extended (rectangle) selection. It suspends undo
 * recording and dirty tracking while it adds placeholder cells and removes unselected empty ones.
 * The anchor fields _firstSelectedCell and _lastSelectedCell are shared between
 * UpdateLadderSelection and ActivateLadderExtendedSelection. The GetHighest* properties rank
 * clipboard types in the same order as Copy, Cut and Paste, so they report which action would run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    public partial class IlLadderController : PouController
    {
        #region ILadderController Members

        #region Methods

        /// <summary>
        /// Called with the clicked element, or null for a click on an empty area. In extended mode
        /// it selects the rectangle between _firstSelectedCell and the current cell. Otherwise it
        /// clears other selections and toggles the clicked element. It always ends by pruning
        /// unselected, unconnected placeholder or connector cells.
        /// </summary>
        public void UpdateLadderSelection(LadderElementViewModel clickedElement, bool bringIntoView = false)
        {
            // Undo recording is switched off so that creating and removing placeholder cells does
            // not become an undoable step. The previous flag is restored at the end of the method.
            var transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            var backupTransactionFlag = transactionManager.IsEnable;
            transactionManager.IsEnable = false;

            if (clickedElement != null)
            {
                // Resets the clicked element's selection position markers before any selection is
                // recomputed.
                clickedElement.SelectionPositionColumn = -1;
                clickedElement.SelectionPositionRow = -1;
            }
            // Dirty tracking is deactivated for the duration of the method; this is paired with
            // UnStackDeactivation at the end.
            _dirtyService.StackDeactivation(false);
            // When the current rung has nothing selected, the clicked element becomes the anchor
            // for any later extended selection.
            if (SelectedRung != null && !SelectedRung.SelectedElements.Any())
            {
                _firstSelectedCell = clickedElement;
                _lastSelectedCell = clickedElement;
            }

            if (!IsExtendedSelectionActivated)
            {
                foreach (RungController rung in _rungControllers)
                {
                    // In multi-selection mode the current rung keeps its selection so the click
                    // adds to it; other rungs are cleared in every case.
                    if (!IsMultiSelectionActivated || rung != SelectedRung)
                    {
                        // Works on a snapshot so the loop is not affected if clearing IsSelected
                        // changes the SelectedElements sequence.
                        foreach (LadderElementViewModel elem in rung.SelectedElements.ToList())
                        {
                            // Deselect element not clicked
                            if (elem != clickedElement)
                            {
                                elem.IsSelected = false;
                                elem.SelectionPositionColumn = -1;
                                elem.SelectionPositionRow = -1;
                            }
                        }
                    }
                }
            }
            else
            {
                if (IsExtendedSelectionActivated && SelectedRung != null)
                {
                    // Click on empty area : existing element stay selected
                    var lastElement = SelectedRung.SelectedElements.LastOrDefault();
                    // The rectangle is built only when something is already selected in the
                    // current rung.
                    if (lastElement != null)
                    {
                        LadderCell currentCell;
                        // The clicked element gives the opposite corner; for an empty-area click,
                        // the view's current cell is used instead.
                        if (clickedElement != null)
                            currentCell = new LadderCell { Row = clickedElement.Row, Column = clickedElement.Column };

                        else
                            currentCell = SelectedRung.AttachedView.GetCurrentCell();

                        if (currentCell != null && _firstSelectedCell != null)
                        {
                            // For example, an anchor at row 1, column 3 and a current cell at row
                            // 4, column 0 give top 1, left 0, bottom 4, right 3. That selects rows
                            // 1–4 across columns 0–3, which is 16 cells.
                            var rectangleTop = Math.Min(_firstSelectedCell.Row, currentCell.Row);
                            var rectangleLeft = Math.Min(_firstSelectedCell.Column, currentCell.Column);
                            var rectangleBottom = Math.Max(_firstSelectedCell.Row, currentCell.Row);
                            var rectangleRight = Math.Max(_firstSelectedCell.Column, currentCell.Column);

                            for (int row = rectangleTop; row <= rectangleBottom; row++)
                            {
                                for (int col = rectangleLeft; col <= rectangleRight; col++)
                                {
                                    var element = SelectedRung.LadderElements.GetItemFromCell(row, col);
                                    // Empty positions get a NoType placeholder with no
                                    // connections, so every cell in the rectangle can be marked
                                    // selected.
                                    if (element == null)
                                    {
                                        element = SelectedRung.AddNewElement(new LadderCell
                                        {
                                            Row = row,
                                            Column = col,
                                            LadderProgramElement = new LadderProgramElement(ProgramElementTypes.NoType),
                                            Connection = Connections.None
                                        }, false);
                                        // The placeholder is fixed in the grid with cleared
                                        // position markers, matching other non-floating selected
                                        // cells.
                                        element.IsFloating = false;
                                        element.SelectionPositionColumn = -1;
                                        element.SelectionPositionRow = -1;
                                    }
                                    element.IsSelected = true;
                                }
                            }
                            // On remove les éléments qui ne sont plus sélectionnés
                            foreach (var element in SelectedRung.SelectedElements.ToList())
                            {
                                if (element.Row > rectangleBottom || element.Row < rectangleTop || element.Column > rectangleRight || element.Column < rectangleLeft)
                                {
                                    element.IsSelected = false;
                                    element.IsMultiSelected = false;
                                    element.SelectionPositionColumn = -1;
                                    element.SelectionPositionRow = -1;
                                }
                            }
                        }
                    }

                    // Removes elements from the selected set that are neither anchor nor last
                    // cell, are no longer selected and have no connections.
                    foreach (var element in SelectedRung.SelectedElements)
                    {
                        if (element != _firstSelectedCell
                            && element != _lastSelectedCell
                            && element.IsSelected == false
                            && element.Connections == Connections.None
                            )
                        {
                            SelectedRung.RemoveElement(element);
                        }
                    }
                }
            }

            if (!IsExtendedSelectionActivated && clickedElement != null)
            {
                // When the element is not selected, the click selects it. When it is selected, it
                // stays selected in single mode and is deselected in multi mode. So a click always
                // selects in single mode and toggles in multi mode.
                clickedElement.IsSelected = !clickedElement.IsSelected
                                               || (clickedElement.IsSelected && !IsMultiSelectionActivated);
                if (clickedElement.IsSelected)
                {
                    // The flag is true only when more than one ladder item is selected, as counted
                    // by GetAllSelectedLadderItems.
                    clickedElement.IsMultiSelected = GetAllSelectedLadderItems().Count() > 1;
                }
            }

            var programView = AttachedView as IProgramWorkspaceView;
            if (bringIntoView && SelectedRung != null && clickedElement != null && programView != null)
            {
                // The scroll offset is the row times the cell height; for example, row 5 scrolls
                // to 5 × CellHeight.
                programView.BringIntoView(clickedElement.Row * LadderSettings.CellHeight);
            }

            // Suppression des éléments overlap ou contact/coil qui auraient pu être créés mais non sélectionnes
            if (SelectedRung != null)
            {
                // Final cleanup of any unselected, unconnected placeholder or connector cells in
                // the rung, whichever branch ran above.
                SelectedRung.RemoveElements(SelectedRung.LadderElements.
                    Where(e => (!e.IsSelected &&
                                e.Connections == Connections.None &&
                                (e.ElementType == ProgramElementTypes.NoType || e.IsConnector))),
                                bIsPrivate: true);
            }


            // The last clicked element is recorded even when it is null, as happens for an
            // empty-area click.
            _lastSelectedCell = clickedElement;

            transactionManager.IsEnable = backupTransactionFlag;
            _dirtyService.UnStackDeactivation(false);
        }

        /// <summary>
        /// Makes the given IL line the only selected line of the current rung and scrolls to it.
        /// The scroll offset is line × InstructionLineHeight. Nothing happens without a selected
        /// rung or a program workspace view.
        /// </summary>
        public void UpdateIlSelection(int line)
        {
            var programView = AttachedView as IProgramWorkspaceView;

            if (SelectedRung != null && programView != null)
            {
                // Il est necessaire de laisser une ligne selectionnee au niveau du modele meme si c'est 
                // la ligne deja selectionnee. En effet l'editeur ne detecte pas que la selection a ete 
                // remise a null sur son composant et ne remet pas la selection : le focus n'est plus rendu sur l'editeur
                SelectedRung.UnSelectAllInstructionsLines();
                SelectedRung.SelectIlLine(line, true);

                programView.BringIntoView(line * ILEditorSettings.InstructionLineHeight);
            }
        }

        /// <summary>
        /// The flag set here is read by UpdateLadderSelection through IsMultiSelectionActivated.
        /// </summary>
        public void ActivateLadderMultiSelection()
        {
            _isMultiSelectionActivated = true;
        }

        public void DesactivateLadderMultiSelection()
        {
            _isMultiSelectionActivated = false;
        }

        /// <summary>
        /// Adds the rung to the multi-rung selection through SelectRung, or removes it if it is
        /// already in the selection. The last remaining rung cannot be removed, because removal
        /// needs at least two selected rungs.
        /// </summary>
        public void ToggleSelectionOnRung(RungController rung)
        {
            if (_selectedRungs.Contains(rung))
            {
                if (_selectedRungs.Count > 1)
                {
                    // When the removed rung is the current one, the second-to-last entry in
                    // _selectedRungs becomes current before the removal.
                    if (rung == SelectedRung)
                    {
                        SelectRung(_selectedRungs.Count > 1 ? _selectedRungs[_selectedRungs.Count - 2] : null, false, true);
                    }
                    _selectedRungs.Remove(rung);
                    // Notifies listeners of SelectedRung because the rung selection list has
                    // changed.
                    RaisePropertyChanged("SelectedRung");
                }
            }
            else
            {
                SelectRung(rung, false, true);
            }
        }

        /// <summary>
        /// On activation, the first selected element of the current rung becomes both anchors, so
        /// the extended rectangle starts from the existing selection.
        /// </summary>
        public void ActivateLadderExtendedSelection()
        {
            _isExtendedSelectionActivated = true;
            if (SelectedRung != null)
            {
                if (SelectedRung.SelectedElements.Any())
                {
                    _firstSelectedCell = SelectedRung.SelectedElements.FirstOrDefault();
                    _lastSelectedCell = _firstSelectedCell;
                }
            }
        }

        public void DesactivateLadderExtendedSelection()
        {
            _isExtendedSelectionActivated = false;
        }

        /// <summary>
        /// Builds a rung named INIT_INSTANCES holding a normally-open contact followed by an SR
        /// element. While it does so, undo recording and undo-stack clearing are both disabled, so
        /// the template leaves no undo history. Both flags are restored at the end.
        /// </summary>
        public void AddInitTemplateFunctionBlockRung()
        {
            //Erase a track of this action to prevent issue when Undo/Redo after
            bool clearUndoFlag = ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack;
            bool backupTransactionFlag = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
            ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = false;

            AddNewRung(null, 0, false, true);
            SelectedRung.Entity.Name = string.Format("INIT_INSTANCES");

            // first add initial left contact
            var contactInitElement = SelectedRung.AddNewElement(new LadderProgramElement(ProgramElementTypes.ContactNo), Connections.RightStype, false);

            //next move to the bottom left corner
            SwitchFloatingState(false);

            // add subroutine contact
            SelectedRung.AddNewElement(new LadderProgramElement(ProgramElementTypes.SR), Connections.TypeForAll, false);
            // SwitchFloatingState(false) runs after each added element, before the next element is
            // placed or the links are refreshed.
            SwitchFloatingState(false);

            // update the spare links (impacting symbol display)
            SelectedRung.LadderElements.UpdateNeighbourhood(contactInitElement);

            // force unselect all ladder items
            UnselectAllLadderItems();

            //Ensure that any information that was remove earlier is enable back
            ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = clearUndoFlag;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = backupTransactionFlag;
        }

        /// <summary>
        /// Deletes the first rung while undo recording and stack clearing are disabled. Rungs must
        /// hold at least one rung, since First throws on an empty sequence.
        /// </summary>
        public void DeleteInitTemplateFunctionBlockRung()
        {
            //Erase a track of this action to prevent issue when Undo/Redo after
            bool clearUndoFlag = ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack;
            bool backupTransactionFlag = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
            ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = false;

            DeleteRung(Rungs.First(), true);

            //Ensure that any information that was remove earlier is enable back
            ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = clearUndoFlag;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = backupTransactionFlag;
        }

        /// <summary>
        /// Detaches every handler this controller attached, then tears down the rung controllers
        /// and the rung selection.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            LadderSettings.ShortcutSetChanged -= OnLadderSettingsChanged;

            // Unsubscribe events on ApplicationContext
            ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;

            //Unsubscribe event on CurrentProject
            CurrentProject.PropertyChanged -= ProjectOnPropertyChanged;

            // Unsubscribe events on PouViewModel
            PouViewModel.Renaming -= PouViewModelOnRenaming;
            PouViewModel.RenamingComment -= PouViewModelOnRenamingComment;
            PouViewModel.SubroutineNumberChanging -= PouViewModelOnSubroutineNumberChanging;
            PouViewModel.SubroutineNumberChanged -= PouViewModelOnSubroutineNumberChanged;
            PouViewModel.UnsubscribeEvent();

            _pou.PropertyChanged -= PouOnPropertyChanged;

            Pou.RungEntities.CollectionChanged -= OnRungEntitiesCollectionChanged;

            _selectedRungs.Clear();
            // The collection handler is detached before Clear, so clearing the list does not run
            // OnCollectionChangedRungControllers.
            _rungControllers.CollectionChanged -= OnCollectionChangedRungControllers;
            foreach (RungController rungController in _rungControllers)
            {
                rungController.UnsubscribeEvent();
            }
            _rungControllers.Clear();
            // SelectedRung is set to null after the list is emptied, leaving no current rung.
            SelectedRung = null;

            PropertyChanged -= OnPropertyChanged;
        }

        /// <summary>
        /// Disposes each rung controller in _rungControllers. UnsubscribeEvent empties that list,
        /// so rungs are disposed here only if Disposing runs first.
        /// </summary>
        public override void Disposing()
        {
            base.Disposing();

            foreach (RungController rungController in _rungControllers)
            {
                rungController.Disposing();
            }
        }

        #endregion

        #endregion

        #region ICopyPastable Members

        /// <summary>
        /// The controller always reports itself as active, and the setter ignores any value.
        /// </summary>
        public override bool IsActive { get { return true; } set { } }

        /// <summary>
        /// Ladder items take priority over IL instructions when both could be copied.
        /// </summary>
        public override void Copy()
        {
            if (CanCopy(CopyType.LadderItems))
            {
                CopySelectedLadderItems();
            }
            else if (CanCopy(CopyType.IlInstructions))
            {
                SelectedRung.CopyCommand.Execute(null);
            }
        }

        /// <summary>
        /// Returns false while the project is password locked, whatever is selected.
        /// </summary>
        public override bool CanCopy()
        {
            return IsActive && !CurrentProject.IsPasswordLocked && (
                CanCopy(CopyType.LadderItems) || CanCopy(CopyType.IlInstructions));
        }

        /// <summary>
        /// Returns false unless the attached view has focus for the requested clipboard type. Only
        /// then is the type-specific check consulted.
        /// </summary>
        bool CanCopy(CopyType type)
        {
            bool canCopy = false;

            if (AttachedView.HasFocus(type))
            {
                switch (type)
                {
                    case CopyType.Rungs:
                        canCopy = CopySelectedRungsCommandCanExecute();
                        break;
                    case CopyType.LadderItems:
                        canCopy = CanCopyCutSelectedLadderItems();
                        break;
                    case CopyType.IlInstructions:
                        canCopy = SelectedRung != null && SelectedRung.CopyCommand.CanExecute(null);
                        break;
                }
            }

            return canCopy;
        }


        /// <summary>
        /// Unlike Copy, IL instructions take priority here over ladder items.
        /// </summary>
        public override void Cut()
        {
            if (CanCut(CopyType.IlInstructions))
            {
                // The lowest serial number among the selected instructions is captured before the
                // cut removes them. Focus is then returned to that line.
                int focusIndex = SelectedRung.SelectedInstructions.OrderBy(instr => instr.SerialNumber).First().SerialNumber;
                SelectedRung.CutCommand.Execute(null);
                SelectedRung.SetFocusInInstructionLine(focusIndex);
            }
            else if (CanCut(CopyType.LadderItems))
            {
                CutSelectedLadderItems();
            }
        }

        public override bool CanCut()
        {
            return IsActive && !CurrentProject.IsPasswordLocked && (
                CanCut(CopyType.LadderItems) || CanCut(CopyType.IlInstructions));
        }

        bool CanCut(CopyType type)
        {
            bool canCut = false;

            if (AttachedView.HasFocus(type))
            {
                switch (type)
                {
                    case CopyType.Rungs:
                        canCut = CopySelectedRungsCommandCanExecute();
                        break;
                    case CopyType.LadderItems:
                        canCut = CanCopyCutSelectedLadderItems();
                        break;
                    case CopyType.IlInstructions:
                        canCut = SelectedRung != null && SelectedRung.CutCommand.CanExecute(null);
                        break;
                }
            }

            return canCut;
        }

        /// <summary>
        /// IL instructions are pasted before ladder items, the same order as Cut.
        /// </summary>
        public override void Paste()
        {
            if (CanPaste(CopyType.IlInstructions))
            {
                SelectedRung.PasteCommand.Execute(null);
            }
            else if (CanPaste(CopyType.LadderItems))
            {
                PasteLadderItems();
            }
        }

        public override bool CanPaste()
        {
            return IsActive && !CurrentProject.IsPasswordLocked && (
                CanPaste(CopyType.LadderItems) || CanPaste(CopyType.IlInstructions));
        }

        /// <summary>
        /// Unlike CanCopy and CanCut, this does not require view focus; it depends only on the
        /// selected rung, the ladder paste check or the rung paste check.
        /// </summary>
        bool CanPaste(CopyType type)
        {
            bool canPaste = false;

            switch (type)
            {
                case CopyType.IlInstructions:
                    canPaste = SelectedRung != null && SelectedRung.PasteCommand.CanExecute(null);
                    break;
                case CopyType.LadderItems:
                    canPaste = CanPasteLadderItems();
                    break;
                case CopyType.Rungs:
                    canPaste = PasteRungsCommandCanExecute();
                    break;
            }

            return canPaste;
        }

        /// <summary>
        /// The ranking is ladder items, then IL instructions, then rungs, matching Copy. For rungs,
        /// one selected rung gives Rungs and any other count gives SeveralRungs; for example, 3
        /// selected rungs give SeveralRungs.
        /// </summary>
        public override CopyType GetHighestCopyType
        {
            get
            {
                CopyType highestType = CopyType.Nothing;

                if (CanCopy(CopyType.LadderItems))
                {
                    highestType = CopyType.LadderItems;
                }
                else if (CanCopy(CopyType.IlInstructions))
                {
                    highestType = CopyType.IlInstructions;
                }
                else if (CanCopy(CopyType.Rungs))
                {
                    highestType = (_selectedRungs.Count == 1 ? CopyType.Rungs : CopyType.SeveralRungs);
                }

                return highestType;
            }
        }

        /// <summary>
        /// The ranking is IL instructions, then ladder items, then rungs, matching Cut.
        /// </summary>
        public override CopyType GetHighestCutType
        {
            get
            {
                CopyType highestType = CopyType.Nothing;

                if (CanCut(CopyType.IlInstructions))
                {
                    highestType = CopyType.IlInstructions;
                }
                else if (CanCut(CopyType.LadderItems))
                {
                    highestType = CopyType.LadderItems;
                }
                else if (CanCut(CopyType.Rungs))
                {
                    highestType = (_selectedRungs.Count == 1 ? CopyType.Rungs : CopyType.SeveralRungs);
                }

                return highestType;
            }
        }

        /// <summary>
        /// The ranking is IL, then ladder, then rungs, matching Paste. For rungs, the count comes
        /// from the clipboard payload rather than the current selection.
        /// </summary>
        public override CopyType GetHighestPasteType
        {
            get
            {
                CopyType highestType = CopyType.Nothing;

                if (CanPaste(CopyType.IlInstructions))
                {
                    highestType = CopyType.IlInstructions;
                }
                else if (CanPaste(CopyType.LadderItems))
                {
                    highestType = CopyType.LadderItems;
                }
                else if (CanPaste(CopyType.Rungs))
                {
                    RungCopyPaste rungCopy = ClipboardHelper.GetDataFromClipboard<RungCopyPaste>();
                    // When the clipboard holds no rung payload, the result stays Nothing even
                    // though rung paste was allowed.
                    if (rungCopy != null)
                    {
                        // A payload with 2 or more rungs gives SeveralRungs, and a single rung
                        // gives Rungs.
                        highestType = (rungCopy.Rungs.Count > 1 ? CopyType.SeveralRungs : CopyType.Rungs);
                    }
                }

                return highestType;
            }
        }

        #endregion
    }
}
