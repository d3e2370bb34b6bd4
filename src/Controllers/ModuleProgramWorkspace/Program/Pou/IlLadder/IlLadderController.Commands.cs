/*
 * Implements the editing commands of a program unit whose rungs can each be shown as ladder or as
 * IL: ladder column insertion and removal, grid width changes, delete, copy/cut/paste, IL line
 * insertion, deletion and selection, rung rename, and conversion of the whole unit between the two
 * languages. Most commands come as a CanExecute predicate plus an Execute method that re-checks it
 * and throws InvalidOperationException naming both methods when it fails. Most work goes to
 * SelectedRung or to a loop over every rung controller. Grid width changes go through
 * UpdateColumnCount, which pauses transactions and dirty tracking while each rung is widened or
 * trimmed, then records one undo change. Conversion pauses dirty tracking, clears the undo stack,
 * may widen the grid, and then rebuilds each eligible rung in the target language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using System.Windows;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    public partial class IlLadderController : PouController
    {
        #region Commands
        /// <summary>
        /// Add the colum just before the selected cell
        /// </summary>
        public void InsertLadderColumnCommandExecute()
        {
            // The guard pattern used by every Execute command here: the predicate is re-evaluated
            // and a failure throws, so callers must check CanExecute first.
            if (!InsertLadderColumnCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.InsertLadderColumnCommandExecute()), StructHelper<IlLadderController>.GetMethodName(c => c.InsertLadderColumnCommandCanExecute())));
            // Holds the column index chosen from the selection or the current cell (see
            // GetSelectedLadderColumn), despite the variable's name.
            int selectedLadderLine = GetSelectedLadderColumn();
            // A false result means the rung did not take the column; the user is then offered a
            // wider grid, and the insertion is retried only if they accept.
            if (!SelectedRung.TryInsertColumn(selectedLadderLine))
            {
                // If the user declines, or the grid cannot grow, nothing is inserted and no error
                // is raised.
                bool isConfirmed = _programController.AttachedView.ConfirmIncreaseColumnCount();
                if (isConfirmed && IncreaseColumnCountCanExecute())
                {
                    // This goes through the Execute guard, which throws once the grid already has
                    // 30 columns, so that guard is checked first.
                    IncreaseColumnCountExecute();
                    // The result of the retry is not checked.
                    SelectedRung.TryInsertColumn(selectedLadderLine);
                }
            }
        }

        public bool IncreaseColumnCountCanExecute()
        {
            // Growth is allowed only offline and with at least one rung, and stops at 30 columns;
            // at 29 one more column is allowed, at 30 it is refused.
            return !ApplicationContext.IsConnected && this.Pou.RungEntities.Any() && ColumnCount < 30;
        }

        public void IncreaseColumnCountExecute()
        {
            if (!IncreaseColumnCountCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(e => e.IncreaseColumnCountExecute()), StructHelper<IlLadderController>.GetMethodName(e => e.IncreaseColumnCountCanExecute())));
            // Uses the default addTransaction of true, so the added column can be undone.
            UpdateColumnCount(1);
        }


        /// <summary>
        /// Delete the column on which the selected cell is
        /// </summary>
        public bool DeleteLadderColumnCommandCanExecute()
        {
            // Column deletion needs exactly one selected element in an editable rung shown as
            // ladder, while offline.
            return !ApplicationContext.IsConnected &&
                SelectedRung != null &&
                SelectedRung.IsLadderSelected &&
                SelectedRung.CanEditRung &&
                SelectedRung.SelectedElements.Count() == 1;
        }

        public void DeleteLadderColumnCommandExecute()
        {
            if (!DeleteLadderColumnCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.DeleteLadderColumnCommandExecute()), StructHelper<IlLadderController>.GetMethodName(c => c.DeleteLadderColumnCommandCanExecute())));
            int selectedLadderLine = GetSelectedLadderColumn();
            // Only the selected rung loses the column; the unit's ColumnCount is not changed here.
            SelectedRung.RemoveColumn(selectedLadderLine);
        }

        /// <summary>
        /// Decrease the number of ladder column available, you can decrease up to the rightmost element
        /// </summary>
        public bool ReduceColumnCountCanExecute()
        {
            // The lower bound is 11 columns: at 12 a reduction to 11 is allowed, at 11 it is
            // refused.
            return !ApplicationContext.IsConnected &&
                this.Pou.RungEntities.Any() &&
                ColumnCount > 11;
        }

        public void ReduceColumnCountExecute()
        {
            if (!ReduceColumnCountCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(e => e.ReduceColumnCountExecute()), StructHelper<IlLadderController>.GetMethodName(e => e.ReduceColumnCountCanExecute())));
            // When the returned column equals the current count, the reduction is refused with a
            // message and the grid is left as it is.
            int minCol = FindMinimumColumnAfterPotentialSomb();
            if (minCol == ColumnCount)
            {
                _programController.AttachedView.DisplayReduceColumnCountImpossible();
                return;
            }
            // Removes exactly one column, recorded as one undoable change.
            UpdateColumnCount(-1);
        }

        /// <summary>
        /// Update the ladder header column merging and ladder row header
        /// </summary>
        /// <param name="columnToAddOrRemove">can be +1 or -1</param>
        /// <param name="addTransaction">True to add a undo/redo transaction action</param>
        public void UpdateColumnCount(int columnToAddOrRemove, bool addTransaction = true)
        {
            // The wait cursor covers the loop over all rungs and is cleared at the end of the
            // method.
            SECursor.OverrideCursor = Cursors.Wait;

            // Deactive the TransactionManager of all rungs' LadderElements
            // and add a single manual transaction in order to improve performance
            ProgramOrganizationUnits pou = null;
            // A copy of the unit is built through the copy constructor of its concrete type,
            // trying the specific types before IlLadderPou, so the copy keeps that type. The copy
            // is used only for its Name when the undo change is recorded.
            PeriodicPou tmpPeriodicPou = this.Pou as PeriodicPou;
            EventPou tmpEventPou;
            FreePou tmpFreePou;
            IlLadderPou tmpIlLadderPou;

            if (tmpPeriodicPou != null)
                pou = new PeriodicPou(tmpPeriodicPou, tmpPeriodicPou.Id);
            else if ((tmpEventPou = this.Pou as EventPou) != null)
                pou = new EventPou(tmpEventPou, tmpEventPou.Id);
            else if ((tmpFreePou = this.Pou as FreePou) != null)
                pou = new FreePou(tmpFreePou, tmpFreePou.Id);
            else if ((tmpIlLadderPou = this.Pou) != null)
                pou = new IlLadderPou(tmpIlLadderPou, tmpIlLadderPou.Id, tmpIlLadderPou.PouIndex);
            // Reached only when this.Pou is null, since a non-null value matches at least the
            // IlLadderPou case.
            if (pou == null)
                throw new NotImplementedException("the pou type is unknown");

            ITransactionManager transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            // With the transaction manager off, the per-element edits made by each rung are not
            // recorded one by one; it is turned back on before the single change is recorded.
            transactionManager.IsEnable = false;
            // ColumnCount is updated before the rung loop, so the removal branch receives the new
            // count. For example 12 with -1 gives 11, and each rung gets RemoveColumns(1, 11).
            this.Pou.ColumnCount += columnToAddOrRemove;
            // Dirty tracking stays paused until the undo change is recorded and is resumed at the
            // end.
            _dirtyService.StackDeactivation();
            if (columnToAddOrRemove > 0)
            {
                foreach (var rung in Rungs)
                    rung.AddExtraColumn(columnToAddOrRemove);
            }
            else
            {
                foreach (var rung in Rungs)
                {
                    // Multiplying by -1 turns the negative delta into the number of columns to
                    // remove.
                    rung.RemoveColumns(-1 * columnToAddOrRemove, this.Pou.ColumnCount);
                }
            }
            transactionManager.IsEnable = true;

            if (addTransaction)
            {
                // One change holds the delta, the unit name and the unit, in place of the
                // per-element transactions. Passing addTransaction false skips it.
                ProgramWorkspaceControllerChanges.ChangeColumnNumber(columnToAddOrRemove, pou.Name, this.Pou);
            }
            _dirtyService.UnStackDeactivation();

            SECursor.OverrideCursor = null;
        }
        #endregion
        #region Delete

        public void DeleteSelectedLadderItemsExecute()
        {
            // Unlike the other Execute methods, this one returns silently when the predicate
            // fails.
            if (!DeleteSelectedLadderItemsCanExecute()) 
                return;

            // The predicate looks only at SelectedRung, but selected elements are removed from
            // every rung. ToList takes a snapshot of each selection before removal starts.
            foreach (var rungController in Rungs)
            {
                rungController.RemoveElements(rungController.SelectedElements.ToList(), true);
            }
        }

        public bool DeleteSelectedLadderItemsCanExecute()
        {
            // Deletion needs at least one selected element that is not empty; a selection made
            // only of empty cells is refused. The connection state is not checked here.
            return
                SelectedRung != null &&
                SelectedRung.CanEditRung &&
                SelectedRung.SelectedElements.Any() &&
                !SelectedRung.SelectedElements.All(elnt => elnt.IsEmpty);
        }

        #endregion
        #region Copy/Cut

        public bool CanCopyCutSelectedLadderItems()
        {
            // Exactly one rung may hold a ladder selection, and only editable rungs shown as
            // ladder count. With rungs A and B both selected the second match returns false; with
            // only A it returns true; with none it returns false.
            bool foundSelected = false;
            foreach (var rungController in Rungs)
            {
                if(rungController == null)
                    continue;
                if(!rungController.IsLadderSelected)
                    continue;
                if(!rungController.CanEditRung)
                    continue;

                if(rungController.LadderElements.Any(i=>i.IsSelected))
                {
                    if (foundSelected)
                        return false;
                    foundSelected = true;
                }
            }
            return foundSelected;
        }

        public void CutSelectedLadderItems()
        {
            if (!CanCopyCutSelectedLadderItems())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.CutSelectedLadderItems()), StructHelper<IlLadderController>.GetMethodName(c => c.CanCopyCutSelectedLadderItems())));

            // Cut only proceeds when deletion is allowed; otherwise nothing is copied either.
            if (CanDeleteSelectedLadderItems())
            {
                // The Begin and End calls bracket the copy and the delete, so they are recorded as
                // one cut.
                ProgramWorkspaceControllerChanges.BeginCutLadderElements();
                // The copy is prepared before the delete, while the elements still exist.
                PrepareSelectedLadderItemsCopy();
                DeleteSelectedLadderItemsExecute();
                ProgramWorkspaceControllerChanges.EndCutLadderElements();
            }
        }

        public void CopySelectedLadderItems()
        {
            if (!CanCopyCutSelectedLadderItems())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.CopySelectedLadderItems()), StructHelper<IlLadderController>.GetMethodName(c => c.CanCopyCutSelectedLadderItems())));
            // Copy only prepares the clipboard and leaves the program unchanged.
            PrepareSelectedLadderItemsCopy();
        }

        #endregion

        #region Paste

        public bool CanPasteLadderItems()
        {
            if ( SelectedRung != null && SelectedRung.CanEditRung && SelectedRung.IsLadderSelected)
            {
                // The clipboard is read each time the predicate is evaluated, and null entries are
                // dropped before the checks.
                IEnumerable<LadderEntity> pastedElements = ClipboardHelper.GetDataFromClipboard<List<LadderEntity>>();
                if (pastedElements != null)
                {
                    pastedElements = pastedElements.Where(le => le != null);
                }
                if (pastedElements != null && pastedElements.Any())
                {
                    // While connected, a paste containing any element type forbidden online is
                    // refused; otherwise the selected rung makes the final decision.
                    if (!ApplicationContext.IsConnected || !pastedElements.Any(e => e.ElementType.IsForbiddenOnline()))
                    {
                        return SelectedRung.CanPasteEntities(pastedElements);
                    }
                }
            }
            return false;
        }

        public void PasteLadderItems()
        {
            if (!CanPasteLadderItems())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.PasteLadderItems()), StructHelper<IlLadderController>.GetMethodName(c => c.CanPasteLadderItems())));

            SECursor.OverrideCursor = Cursors.Wait;
            // The clipboard is read again through GetCloneDataFromClipboard, with null entries
            // filtered the same way as in the check.
            IEnumerable<LadderEntity> pastedElements = ClipboardHelper.GetCloneDataFromClipboard<List<LadderEntity>>().Where(le => le != null);
            SelectedRung.PasteEntities(pastedElements);
            SECursor.OverrideCursor = null;
        }

        #endregion
        #region InsertNewRow/InsertNewFb

        public bool CanInsertNewLine(int position)
        {
            // The position is forwarded unchanged to the rung's CanBeEntered.
            return SelectedRung != null && SelectedRung.CanBeEntered(position);
        }

        public void InsertNewLine(object obj)
        {
            // Only a Tuple of InstructionLineViewModel and int is acted on; any other argument,
            // including null, is ignored without error.
            var parameters = obj as Tuple<InstructionLineViewModel, int>;
            if (parameters != null)
            {
                // The check uses the line's SerialNumber, while the whole tuple is passed on to
                // the rung's command.
                if (!CanInsertNewLine(parameters.Item1.SerialNumber))
                    throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.InsertNewLine(null)), StructHelper<IlLadderController>.GetMethodName(c => c.CanInsertNewLine(0))));
                SelectedRung.InsertNewLineCommand.Execute(obj);
            }
        }

        #endregion
        #region DeleteInstructions

        public bool CanDeleteInstructions()
        {
            // IL instructions can be deleted only while the rung is shown as IL, no IL line is
            // being edited, and the rung's own command allows it.
            return SelectedRung != null && SelectedRung.DeleteInstructionsCommand.CanExecute(null) && !SelectedRung.AnyIlLineInEdition() && !SelectedRung.IsLadderSelected;
        }

        public void DeleteInstructions()
        {
            if (!CanDeleteInstructions())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.DeleteInstructions()), StructHelper<IlLadderController>.GetMethodName(c => c.CanDeleteInstructions())));

            SelectedRung.DeleteInstructionsCommand.Execute(null);
        }
        #endregion
        #region Selection

        public bool CanSelectAllIlLine()
        {
            // Selecting all IL lines is refused while any IL line of the rung is being edited.
            return SelectedRung != null && !SelectedRung.AnyIlLineInEdition();
        }

        public void SelectAllIlLine()
        {
            if (!CanSelectAllIlLine())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.SelectAllIlLine()), StructHelper<IlLadderController>.GetMethodName(c => c.CanSelectAllIlLine())));
            // Acts on the selected rung only.
            SelectedRung.SelectAllIlLine();
        }

        public bool CanUnSelectAllInstructionsLines()
        {
            // The only requirement is that a rung is selected.
            return SelectedRung != null;
        }
        public void UnSelectAllInstructionsLines()
        {
            if (!CanUnSelectAllInstructionsLines())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.UnSelectAllInstructionsLines()), StructHelper<IlLadderController>.GetMethodName(c => c.CanUnSelectAllInstructionsLines())));

            // Acts on the selected rung only.
            SelectedRung.UnSelectAllInstructionsLines();
        }

        #endregion
        #region ChangeLine

        public void ChangeLine(int previousLine, int futureLine)
        {
            // There is no guard, so SelectedRung must be non-null before this is called.
            SelectedRung.ChangeLine(previousLine, futureLine);
        }

        public void SwitchIlComment()
        {
            // Like ChangeLine, this needs a selected rung and has no guard.
            SelectedRung.SwitchIlComment();
        }

        #endregion
        #region Rung rename
        public void RenameSelectedRungCommandExecute()
        {
            if(!RenameSelectedRungCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, StructHelper<IlLadderController>.GetMethodName(c => c.RenameSelectedRungCommandExecute()), StructHelper<IlLadderController>.GetMethodName(c => c.RenameSelectedRungCommandCanExecute())));
            // Only sets IsRenamed on the rung; no name is changed here.
            SelectedRung.IsRenamed = true;
        }

        public bool RenameSelectedRungCommandCanExecute()
        {
            // Depends on CanEditConfiguration rather than on the connection state used by the
            // column commands.
            return SelectedRung!=null && ApplicationContext.CanEditConfiguration;
        }
        #endregion
        #region Convert
        public bool ConvertSelectedPouCanExecute(string language)
        {
            // Conversion is offered only when no rung has pending changes, and at least one rung
            // is convertible, is not already in the target language, and has none of the
            // HasSeveralFb, ContainsUdfb or HasFbInputInParallal conditions.
            if (ApplicationContext.CanEditConfiguration)
            {
                //rll need to be validate before conversion
                if (_rungControllers.All(e => e.RungViewModel.HasPendingChanges == false))
                    return _rungControllers.Any(rung => rung.CanConvert && rung.SelectedLanguage != language && !rung.HasSeveralFb && !rung.ContainsUdfb && !rung.HasFbInputInParallal);
            }
            return false;
        }

        public bool ConvertSelectedPouExecute(string language, bool notifyErrors = true, bool forAutomaticTest = false)
        {
            // An IL target opens a translation from ladder; any other language opens a translation
            // from IL. The matching End call is made at the end of the method.
            if (language == RungController.Languages[RungController.IlIndex])
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().BeginTranslationFromLadder();
            else
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().BeginTranslationFromIl();

            // Dirty tracking is paused for the whole conversion. The early returns below resume it
            // and make the End translation call.
            _dirtyService.StackDeactivation(true);

            // Flush the undo stack because we don't want the user to undo a rung conversion
            _undoManager.ClearStack(); // CF UndoManagerExtensions

            bool bConversionSuccess = true;
            bool cannotBeConverted = false;
            // Starts at the current width and is raised to the largest MinColumnNeeded of any
            // rung.
            int neededColumnCount = this.Pou.ColumnCount;

            if (language == RungController.Languages[RungController.LadderIndex])
            {
                // Convert to Ladder
                foreach (RungController rungController in _rungControllers)
                {
                    // Only rungs currently shown as IL are measured here, to find how wide their
                    // ladder would be.
                    if (rungController != null && rungController.PouController.Pou != null && !rungController.IsLadderSelected)
                    {
                        // While connected, a rung whose CanConvert is true is measured only if
                        // validation allows its conversion.
                        if (!ApplicationContext.IsConnected || !rungController.CanConvert || _programValidationService.CanRungBeConverted(rungController, false, true))
                        {
                            var ilProgram = _programValidationService.GetIlInstructionList(rungController, false);
                            // Only Success, NeedExtraColumn and MinColumnNeeded of this result are
                            // read; the rungs are not changed here.
                            LadderConversionResult instructions = ProgramConverter.ConvertILToLadder(ilProgram, this.Pou.ColumnCount, false, rungController);
                            if (instructions.Success)
                            {
                                if (instructions.NeedExtraColumn)
                                {
                                    // With an 11-column grid and rungs needing 14 and 17,
                                    // neededColumnCount becomes 17.
                                    neededColumnCount = Math.Max(neededColumnCount, instructions.MinColumnNeeded);
                                }
                            }
                        }
                    }
                }
                // Above 30 columns the conversion stops with an error before any rung is changed;
                // the undo stack has already been cleared at this point.
                if (neededColumnCount > 30) // Conversion to ladder may require more space that exist actually
                {
                    AttachedView.Display(LocalizationResources.dlgNotEnoughColumnForConversion, LocalizationResources.dlgRemarkTitle, InformationLevel.ErrorInformation);
                    _dirtyService.UnStackDeactivation(true);
                    ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromIl();
                    return false;
                }
                if (this.Pou.ColumnCount < neededColumnCount)
                {
                    // The user is asked with the required width; declining stops the conversion.
                    bool confirmEnlarge = AttachedView.ConfirmIncreaseColumnCountForConversion(neededColumnCount);
                    if (confirmEnlarge)
                    {
                        // The width is set directly and each rung is pushed by its own shortfall,
                        // bypassing UpdateColumnCount, so no undo change is recorded. A rung at 11
                        // columns with 17 needed gets 6 extra columns.
                        this.Pou.ColumnCount = neededColumnCount;
                        foreach (RungController rungController in _rungControllers)
                        {
                            var toPush = neededColumnCount - rungController.LadderElements.ColumnCount;
                            rungController.AddExtraColumn(toPush);
                        }
                    }
                    else
                    {
                        _dirtyService.UnStackDeactivation(true);
                        ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromIl();
                        return false;
                    }
                }


            }
            // The main loop runs for both target languages over every rung.
            foreach (var rungController in _rungControllers)
            {
                // Empty lines are removed from every rung, including rungs that are skipped below.
                rungController.RemoveEmptyLines();

                bool convertable = true;
                // While connected, each convertible rung is validated again; any failure sets a
                // flag for a single message after the loop.
                if (ApplicationContext.IsConnected && rungController.CanConvert)
                {
                    convertable = _programValidationService.CanRungBeConverted(rungController, false, true);
                    if (!convertable)
                    {
                        cannotBeConverted = true;
                    }
                }
                if(!rungController.CanConvert)
                    continue;
                if (!convertable)
                    continue;
                // Rungs with these function block conditions are skipped unless forAutomaticTest
                // is set.
                if (rungController.HasSeveralFb || rungController.ContainsUdfb || rungController.HasFbInputInParallal)
                {

                    if (!forAutomaticTest)
                        continue ;
                }

                // A rung already in the target language keeps bSuccess true and still goes through
                // the rebuild and revalidation below.
                bool bSuccess = true;
                //No error
                if (language == RungController.Languages[RungController.IlIndex] && rungController.IsLadderSelected)
                {
                    // Errors are reported only while no earlier rung has failed: once one rung
                    // fails, later rungs are built without notification.
                    bSuccess = _programValidationService.BuildILProgram(rungController, false, (bConversionSuccess) && notifyErrors);
                }
                else if (language == RungController.Languages[RungController.LadderIndex] && !rungController.IsLadderSelected)
                {
                    bSuccess = _programValidationService.BuildLadderProgram(rungController, (bConversionSuccess) && notifyErrors, false);
                }
                if (bSuccess)
                {
                    // Reconstruct the rungs element
                    rungController.UpdateSelectedLanguageAfterConversion(language, false);

                    //Revalidate completely the program
                    if (rungController.IsLadderSelected)
                    {
                        // A rung now shown as ladder is revalidated as ladder.
                        _programValidationService.ValidateLadderRung(rungController);
                    }
                    else
                    {
                        // For a rung now in IL, the ladder debug messages of each element are
                        // removed and its ladder is cleared before the IL is validated.
                        _programController.AttachedView.AskApplyMappingChanges();

                        foreach (var ladderElement in rungController.LadderElements)
                        {
                            _debugMessageService.RemoveLadderMessage(rungController, ladderElement);
                        }

                        // Disable events when rung is cleared because we do not need to delete from debug messages as there are none in IL
                        rungController.ElementRemoved -= OnLadderElementRemoved;
                        rungController.ClearLadder(true);
                        // The handler is attached again so that later element removals are still
                        // processed.
                        rungController.ElementRemoved += OnLadderElementRemoved;

                        _programValidationService.ValidateIlProgram(rungController, false);
                    }
                }
                else
                {
                    // A failed rung makes the overall result false, but the remaining rungs are
                    // still converted.
                    bConversionSuccess = false;
                }
            }

            // One message covers every rung refused while connected.
            if (ApplicationContext.IsConnected && cannotBeConverted)
            {
                AttachedView.Display(LocalizationResources.LadderIlConversionRungsCannotBeConverted, LocalizationResources.InformationMessageTitle, InformationLevel.ErrorInformation);
            }

            _dirtyService.UnStackDeactivation(true);

            // Rungs may have changed language, so both language-state properties are raised.
            RaisePropertyChanged(StructHelper<IlLadderController>.GetPropertyName(e => e.IsOneRungInLadder));
            RaisePropertyChanged(StructHelper<IlLadderController>.GetPropertyName(e => e.IsOneRungInIl));

            if (language == RungController.Languages[RungController.IlIndex])
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromLadder();
            else
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromIl();

            // True only if every attempted rung build succeeded; skipped rungs do not affect it.
            return bConversionSuccess;
        }

        #endregion

        #region Methods

        private IEnumerable<LadderElementViewModel> GetAllSelectedLadderItems()
        {
            // Flattens the selected elements of all rungs, taking a list of each rung's selection.
            return Rungs.SelectMany(rung => rung.SelectedElements.ToList());
        }

        private int GetSelectedLadderLine()
        {
            // The row comes from the first selected element, otherwise from the view's current
            // cell, and falls back to 0.
            if (SelectedRung.SelectedElements.Any())
            {
                return SelectedRung.SelectedElements.First().Row;
            }
            else if (SelectedRung.AttachedView != null)
            {
                var cell = SelectedRung.AttachedView.GetCurrentCell();
                if (cell != null)
                    return cell.Row;
            }
            return 0;
        }

        private int GetSelectedLadderColumn()
        {
            // The current cell is used only when the rung has an attached view.
            LadderCell cell = null;
            if (SelectedRung.AttachedView != null)
            {
                cell = SelectedRung.AttachedView.GetCurrentCell();
            }

            if (SelectedRung.SelectedElements.Any())
            {
                var firstSelectedElement = SelectedRung.SelectedElements.First();
                // For an element wider than one cell, the current cell's column is used when that
                // cell lies on the element. With an element at column 3 and width 2 and the
                // current cell at column 4, the result is 4.
                if (firstSelectedElement.Width > 1 && cell != null && SelectedRung.LadderElements.GetItemFromCell(cell.Row, cell.Column) == firstSelectedElement)
                {
                    return cell.Column;
                }

                // Otherwise the element's own starting column is returned.
                return firstSelectedElement.Column;
            }
            if (cell != null)
            {
                return cell.Column;
            }

            // With no selection and no current cell, column 0 is used.
            return 0;
        }
        #endregion
    }
}
