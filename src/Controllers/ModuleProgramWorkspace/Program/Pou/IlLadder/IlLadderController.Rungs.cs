/*
 * Manages the rung controllers of an IL/Ladder POU: it wires their events, looks up rungs and
 * their lines, renumbers them, rolls their statuses up into the POU status, keeps the ladder grid
 * width in step with the user's default column count, and runs the selection, add, insert and copy
 * commands. A new rung goes through AddNewRung, which first widens the grid if needed, then
 * CreateAndInsertNewRung adds the entity to Pou.RungEntities, and then the matching controller is
 * fetched from _rungControllers, so that controller must exist once the insertion returns.
 * SelectRung keeps _selectedRungs in step with SelectedRung. When connected, it can also send or
 * reject pending online ladder changes of the rung being left, then bring that rung back. The
 * online send, undo and can-execute checks are all passed on to the connection controller of the
 * program controller's view.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;

    public partial class IlLadderController
    {
        #region Rungs

        /// <summary>
        /// Detaches exactly the handlers that RegisterToRungHandlers attaches, so the two lists
        /// must be edited together; a handler left attached would keep a discarded rung controller
        /// calling back into this POU controller. A null controller is ignored.
        /// </summary>
        private void UnregisterToRungHandlers(RungController rungController)
        {
            if (rungController != null)
            {
                rungController.ElementConfigurationChanged -= OnLadderElementConfigurationChanged;
                rungController.ElementAdded -= OnLadderElementAdded;
                rungController.ElementRemoved -= OnLadderElementRemoved;
                rungController.LanguageSelectionChanged -= OnLanguageSelectionChanged;
                rungController.ApplyMappingChangesRequested -= OnApplyMappingChangesRequested;
                rungController.ElementDescriptorChanging -= OnDescriptorChanging;
                rungController.ElementInstructionChanging -= OnInstructionChanging;
                rungController.InstructionsChanged -= OnIlProgramChanged;
                rungController.OnlineModificationRequested -= OnOnlineModificationRequested;
                rungController.LabelChanged -= OnRungLabelChanged;
                rungController.PropertyChanged -= OnRungControllerPropertyChanged;
                rungController.IncreaseColumnCountRequested -= OnRungIncreaseColumnCountRequested;
            }
        }

        /// <summary>
        /// Subscribes this controller to the twelve rung events that UnregisterToRungHandlers
        /// removes; a null controller is ignored.
        /// </summary>
        private void RegisterToRungHandlers(RungController rungController)
        {
            if (rungController != null)
            {
                rungController.ElementConfigurationChanged += OnLadderElementConfigurationChanged;
                rungController.ElementAdded += OnLadderElementAdded;
                rungController.ElementRemoved += OnLadderElementRemoved;
                rungController.LanguageSelectionChanged += OnLanguageSelectionChanged;
                rungController.ApplyMappingChangesRequested += OnApplyMappingChangesRequested;
                rungController.ElementDescriptorChanging += OnDescriptorChanging;
                rungController.ElementInstructionChanging += OnInstructionChanging;
                rungController.InstructionsChanged += OnIlProgramChanged;
                rungController.OnlineModificationRequested += OnOnlineModificationRequested;
                rungController.LabelChanged += OnRungLabelChanged;
                rungController.PropertyChanged += OnRungControllerPropertyChanged;
                rungController.IncreaseColumnCountRequested += OnRungIncreaseColumnCountRequested;
            }
        }

        public RungController GetRungController(RungEntity rung)
        {
            // The rung must not be null; only its Id is used for the lookup.
            return GetRungController(rung.Id);
        }

        public RungController GetRungController(System.Guid rungId)
        {
            // Single throws when no controller, or more than one controller, has this id, so
            // callers must only pass ids of rungs that belong to this POU.
            return _rungControllers.Single(c => c.Entity.Id == rungId);
        }

        public InstructionLineViewModel GetIlViewModelByIlId(System.Guid lineId)
        {
            // Searches the instruction lines of every rung. It returns null when no line matches
            // and throws when two lines share the id.
            return _rungControllers.SelectMany(rung => rung.InstructionLines).SingleOrDefault(line => line.InstructionLineEntity.Id == lineId);
        }

        public LadderElementViewModel GetLadderViewModelByLadderId(System.Guid ladderId)
        {
            // Same search over the ladder elements of every rung: null when none matches, an
            // exception on a duplicate id.
            return _rungControllers.SelectMany(rung => rung.LadderElements).SingleOrDefault(ladder => ladder.Entity.Id == ladderId);
        }

        /// <summary>
        /// Returns the smallest non-negative RungIndex that no controller uses. For example, with
        /// indexes 0, 1 and 3 it returns 2, and with no rungs it returns 0.
        /// </summary>
        public int GetNextRungIndex()
        {
            var rungIndex = 0;
            while (_rungControllers.Any(c => c.Entity.RungIndex == rungIndex))
            {
                rungIndex++;
            }

            return rungIndex;
        }

        public void UpdateRungIndexes()
        {
            // Transition POUs keep their existing indexes; for other POUs each view model takes
            // its position in the list as its index.
            if (_pouType != PouType.Transition)
            {
                for (int i = 0; i < Rungs.Count; i++)
                {
                    _rungControllers[i].RungViewModel.RungIndex = i;
                }
            }
        }

        /// <summary>
        /// Check the status of the attachedRungs
        /// </summary>
        public virtual void UpdateStatus()
        {
            // An Error or CriticalError on any rung ends the scan at once, and both Warning and
            // Informational count as warnings. For example, rungs of Warning, Valid and Error give
            // Error. A POU whose rungs are all clean gets Valid, but an empty POU gets Error.
            var hasWarnings = false;
            var hasErrors = false;

            foreach (RungController rungController in _rungControllers)
            {
                if (rungController.RungStatus == MessageLevel.Error || rungController.RungStatus == MessageLevel.CriticalError)
                {
                    hasErrors = true;
                    break;
                }

                if (rungController.RungStatus == MessageLevel.Warning || rungController.RungStatus == MessageLevel.Informational)
                {
                    hasWarnings = true;
                }
            }

            // Set the status according to the findings
            if (hasErrors)
            {
                PouStatus = MessageLevel.Error;
            }
            else if (hasWarnings)
            {
                PouStatus = MessageLevel.Warning;
            }
            else
            {
                PouStatus = Rungs.Any() ? MessageLevel.Valid : MessageLevel.Error;
            }
        }

        /// <summary>
        /// Update column count under ladder according to the default column count and the columns needed by the rungs
        /// </summary>
        public void UpdateColumnCount()
        {
            // Worked example: with a default of 11 and 14 columns needed, the reduced width is
            // clamped to at least 11. If it comes to 12, each ladder rung gets SombColumns(2, 14)
            // and ColumnCount becomes 12. With a default of 11 and 8 columns needed, each ladder
            // rung is extended to 11 instead.
            var defaultColumnCount = UserDataHelper.RetrieveLadderColumnCount();
            var columnCount = MinColumnNeeded;
            // When no columns are required, or the need already equals the default, the default is
            // taken without touching any rung.
            if (columnCount == 0 || columnCount == defaultColumnCount)
            {
                ColumnCount = defaultColumnCount;
                return;
            }

            if (defaultColumnCount < columnCount)
            {
                var sumMin = FindMinimumColumnAfterPotentialSomb();
                if (sumMin < defaultColumnCount)
                {
                    sumMin = defaultColumnCount;
                }

                // When the reduced width still equals the needed count, there is nothing to remove
                // from the rungs.
                if (columnCount - sumMin != 0)
                {
                    var sombCount = columnCount - sumMin;
                    var maxIndexToSomb = columnCount;
                    foreach (RungController rung in Rungs)
                    {
                        // Only rungs that show ladder are resized; IL rungs have no grid.
                        if (rung.IsLadderSelected)
                        {
                            rung.RungViewModel.SombColumns(sombCount, maxIndexToSomb);
                        }
                    }
                }

                ColumnCount = sumMin;
            }
            else if (defaultColumnCount > columnCount)
            {
                foreach (RungController rung in Rungs)
                {
                    if (rung.IsLadderSelected)
                    {
                        rung.RungViewModel.ExtendColumnCount(defaultColumnCount);
                    }
                }

                ColumnCount = defaultColumnCount;
            }
        }

        /// <summary>
        /// For each ladder rung it computes the needed count minus AvailableColumnsForSomb(needed)
        /// and keeps the largest, starting from 0. For example, with 14 needed and rungs reporting
        /// 4 and 1, the values are 10 and 13, so 13 is returned. With no ladder rungs the result is
        /// 0, which UpdateColumnCount then raises to the default.
        /// </summary>
        private int FindMinimumColumnAfterPotentialSomb()
        {
            var minimumNeeded = MinColumnNeeded;
            var maxPotentialSomb = 0;
            foreach (var rung in _rungControllers)
            {
                if (rung.IsLadderSelected && minimumNeeded - rung.RungViewModel.AvailableColumnsForSomb(minimumNeeded) > maxPotentialSomb)
                {
                    maxPotentialSomb = minimumNeeded - rung.RungViewModel.AvailableColumnsForSomb(minimumNeeded);
                }
            }

            return maxPotentialSomb;
        }

        /// <summary>
        /// Select the next rung
        /// </summary>
        /// <param name="currentIndex">Index of the current selected rung</param>
        public void SelectNextRung(int currentIndex)
        {
            // Matches on the entity RungIndex rather than list position; nothing happens when the
            // current rung is the last.
            RungController nextRung = Rungs.FirstOrDefault(r => r.Entity.RungIndex == currentIndex + 1);
            if (nextRung != null)
            {
                SelectRung(nextRung);
            }
        }

        /// <summary>
        /// Select the previous rung
        /// </summary>
        /// <param name="currentIndex">Index of the current selected rung</param>
        public void SelectPreviousRung(int currentIndex)
        {
            // Nothing happens when no rung has the index just before the current one, for example
            // at the first rung.
            RungController nextRung = Rungs.FirstOrDefault(r => r.Entity.RungIndex == currentIndex - 1);
            if (nextRung != null)
            {
                SelectRung(nextRung);
            }
        }

        public void SelectRung(RungController newRung, bool newProject = false, bool multiselect = false)
        {
            // Raised before any state changes, so listeners see the old SelectedRung.
            RaisePropertyChanged("SelectedRungChanging");
            RungController rungControllerToGetBack = null;

            RungController unselectController = SelectedRung;
            if (unselectController != null)
            {
                unselectController.IsRungSelected = false;
                unselectController.ResetTemporaryItems(false);

                // A ladder rung only has its ladder items unselected, while an IL rung loses its
                // empty lines and line selection. The online send or validation below applies only
                // to ladder rungs.
                if (unselectController.IsLadderSelected)
                {
                    UnselectAllLadderItems();
                }

                if (!unselectController.IsLadderSelected)
                {
                    unselectController.RemoveEmptyLines(null);
                    unselectController.UnSelectAllInstructionsLines();
                }
                else if (ApplicationContext.IsConnected && !newProject)
                {
                    // When the previous pass flagged a cancelled selection, this pass only clears
                    // the flag and skips the send and validation step.
                    if (_rungControllerselectionCancelled)
                    {
                        _rungControllerselectionCancelled = false;
                    }
                    else
                    {
                        bool displayError = false;

                        // Redownload the Ladder patch
                        if (SendLadderChangesCanExecute(unselectController))
                        {
                            displayError = true;
                            // With no view on this controller, changes are sent without asking.
                            // With both views, the user must confirm first. In every case of this
                            // branch the old rung is marked to be brought back.
                            if (AttachedView == null || (unselectController.AttachedView != null && unselectController.AttachedView.ConfirmSendOnlineChanges()))
                            {
                                SendLadderChangesExecute(unselectController, newRung);
                            }
                        }
                        else if (unselectController.RungViewModel.HasInvalidChanges)
                        {
                            displayError = true;
                            if (AttachedView != null && unselectController.AttachedView != null)
                            {
                                unselectController.AttachedView.DisplayInvalidOnlineModification();
                            }
                        }

                        // The rung being left is remembered here and restored only after the new
                        // selection has been applied below.
                        if (displayError)
                        {
                            rungControllerToGetBack = unselectController;
                            _rungControllerselectionCancelled = true;
                        }
                    }
                }
            }

            // Without multiselect the list holds only the new rung; with it, the new rung is
            // appended once and duplicates are skipped.
            if (!multiselect)
            {
                _selectedRungs.Clear();
            }

            if (newRung != null && !_selectedRungs.Contains(newRung))
            {
                _selectedRungs.Add(newRung);
            }

            var selectedController = newRung;
            RaisePropertyChanged("SelectedRung");
            RaisePropertyChanged("SelectedRungs");
            if (selectedController != null)
            {
                selectedController.IsRungSelected = true;
                // A line still in edit or comment-edit mode is selected again so its editing
                // continues.
                InstructionLineViewModel ilToSelect = selectedController.InstructionLines.FirstOrDefault(il => il.IsEditing || il.IsEditingComment);
                if (ilToSelect != null)
                {
                    selectedController.SelectIlLine(ilToSelect.SerialNumber, true);
                }
            }

            if (rungControllerToGetBack != null)
            {
                // Runs last, so it acts after SelectedRung already points to the new rung.
                RestoreRung(rungControllerToGetBack);
            }
        }

        public virtual void GenerateBodyCode()
        {
            _ilLadderCodeGenerator.GenerateBodyCode();
        }

        public void SendLadderChangesExecute(RungController rung, RungController rungToSelect = null, System.Action onCompletedAction = null)
        {
            // These four members delegate to the connection controller, so they need
            // _programController and its AttachedView to be set.
            _programController.AttachedView.ConnectionControllerInstance.SendLadderChangesExecute(rung, rungToSelect, onCompletedAction);
        }

        public bool SendLadderChangesCanExecute(RungController rung)
        {
            return _programController.AttachedView.ConnectionControllerInstance.SendLadderChangesCanExecute(rung);
        }

        public void UndoLadderChangesExecute()
        {
            _programController.AttachedView.ConnectionControllerInstance.UndoLadderChangesExecute(SelectedRung);
        }

        public bool UndoLadderChangesCanExecute()
        {
            return _programController.AttachedView.ConnectionControllerInstance.UndoLadderChangesCanExecute(SelectedRung);
        }

        private RungEntity CreateAndInsertNewRung(int index, RungEntity rungEntity = null, bool multiActions = false, bool forceLadder = false)
        {
            // StackDeactivation and UnStackDeactivation must stay paired around building the
            // entity; an early return between them would leave the dirty service in its
            // deactivated state.
            _dirtyService.StackDeactivation();
            if (rungEntity == null)
            {
                int rungIndex = GetNextRungIndex();
                var isLadderSelected = true;
                // Online, or with forceLadder, a new rung is always ladder. Offline it follows the
                // selected rung, else it is ladder if any existing rung is ladder. With no rungs
                // at all it defaults to ladder.
                if (!ApplicationContext.IsConnected && !forceLadder)
                {
                    if (SelectedRung != null)
                    {
                        isLadderSelected = SelectedRung.IsLadderSelected;
                    }
                    else if (_rungControllers.Count > 0)
                    {
                        isLadderSelected = _rungControllers.Any(r => r.IsLadderSelected);
                    }
                }

                rungEntity = new RungEntity
                {
                    Name = string.Empty,
                    RungIndex = rungIndex,
                    IsLadderSelected = isLadderSelected,
                };
            }

            _dirtyService.UnStackDeactivation();

            // Transition POUs always append, whatever index is given.
            if (this is TransitionPouController)
            {
                Pou.RungEntities.Add(rungEntity);
            }
            else
            {
                Pou.RungEntities.Insert(index, rungEntity);
            }

            // With multiActions set, validation is left to the caller, which can then validate
            // once after a batch of rungs.
            if (!multiActions)
            {
                _programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
            }

            return rungEntity;
        }

        public RungEntity AddNewRung(RungEntity rungEntity, int index, bool multiActions = false, bool forceLadder = false)
        {
            RungController selectedRung = null;
            var currentColumnForInstruction = 0;
            if (rungEntity != null)
            {
                // The width is the rightmost column reached by a given rung's elements, found as
                // Column plus element width. For example, with ColumnCount 11, an element at
                // column 10 of width 3 gives 13, so the grid must grow by 2. A rung with no ladder
                // elements gives a difference of 0.
                var width = rungEntity.LadderElements.Any() ? rungEntity.LadderElements.Max(ld => ld.Column + ProgramElementTypeHelper.GetWidth(ld.ElementType)) : ColumnCount;
                currentColumnForInstruction = width - ColumnCount;
                if (currentColumnForInstruction > 0)
                {
                    if (Rungs.Any())
                    {
                        // When the grid cannot grow, null is returned before anything is inserted.
                        if (!IncreaseColumnsCount(currentColumnForInstruction))
                        {
                            // Adding is not possible, exit
                            return null;
                        }
                    }
                    else
                    {
                        // A POU with no rungs yet simply takes the new rung's width.
                        ColumnCount = width;
                    }
                }
            }

            RungEntity rung = CreateAndInsertNewRung(index, rungEntity, multiActions, forceLadder);
            // A narrower rung, such as width 8 against 11 columns, gets AddExtraColumn(3) so that
            // it fills the grid.
            if (currentColumnForInstruction < 0)
            {
                var rungControllerToIncrement = _rungControllers.FirstOrDefault(r => r.Entity.Id == rung.Id);
                if (rungControllerToIncrement != null)
                {
                    rungControllerToIncrement.AddExtraColumn(System.Math.Abs(currentColumnForInstruction));
                }
            }

            // Every controller is updated because an insertion shifts the positions of all later
            // rungs.
            foreach (RungController controller in _rungControllers)
            {
                controller.UpdatePositionInPou();
            }

            // This relies on the insertion having created exactly one controller for the new
            // entity, since GetRungController uses Single.
            var rungController = GetRungController(rung);

            if (!multiActions)
            {
                SelectedRung = rungController;
            }

            // The program tree gets an add when the index is the last list position, and otherwise
            // an insert at the controller's position.
            if (index == _rungControllers.Count - 1)
            {
                // we happened the new rung at the last position, we can't insert it.
                ProgramTreeControllerChanges.AddRung(_pou.Id, rungController.Entity, _rungControllers.IndexOf(rungController));
            }
            else
            {
                ProgramTreeControllerChanges.InsertRung(_pou.Id, rungController.Entity, _rungControllers.IndexOf(rungController));
            }

            return rungEntity;
        }

        public void AddNewRungCommandExecute()
        {
            // Appends at the end of the POU, letting the index and ladder mode be chosen
            // automatically.
            AddNewRung(null, _rungControllers.Count);
        }

        public virtual bool AddNewRungCommandCanExecute()
        {
            // Blocked when several POUs are selected, when ladder changes can be undone, or when
            // the program can't be edited. When connected and in sync, the online add rules must
            // also allow it.
            return _programController.SelectedPouControllers.Count <= 1 && !UndoLadderChangesCanExecute() && ApplicationContext.CanEditProgram && (!ApplicationContext.ConnectedAndSync || ApplicationContext.ConnectedAndSync && AddRungOnlineCanExecute());
        }

        public void InsertRungCommandExecute()
        {
            // Inserts at the selected rung's RungIndex, so the new rung takes its place and the
            // selected rung moves down, except in transitions, which append. It needs a
            // SelectedRung, which InsertRungCommandCanExecute checks.
            AddNewRung(null, SelectedRung.Entity.RungIndex);
        }

        public virtual bool InsertRungCommandCanExecute()
        {
            // Insertion is refused when any selected rung is an init template function block rung.
            if (CurrentProject != null && SelectedRung != null && !SelectedRungs.Any(r => r.IsInitTemplateFunctionBlocks))
            {
                return !UndoLadderChangesCanExecute() && ApplicationContext.CanEditProgram && (!ApplicationContext.ConnectedAndSync || ApplicationContext.ConnectedAndSync && AddRungOnlineCanExecute());
            }

            return false;
        }

        public virtual bool InsertBelowOrAddRungCommandCanExecute(RungEntity rung)
        {
            return CurrentProject != null && rung != null && !UndoLadderChangesCanExecute() && ApplicationContext.CanEditProgram && (!ApplicationContext.ConnectedAndSync || ApplicationContext.ConnectedAndSync && AddRungOnlineCanExecute());
        }

        private bool AddRungOnlineCanExecute()
        {
            // Online add or delete needs a management level that supports it and a POU that is not
            // a transition. Event POUs are also blocked while the controller is running.
            if (CurrentProject.ManagementLevel.SupportsAddDeleteRungOnline() && _pouType != PouType.Transition)
            {
                if (Pou is EventPou && ApplicationContext.IsRunning)
                {
                    return false;
                }

                return !UndoLadderChangesCanExecute();
            }

            return false;
        }

        public void CopySelectedRungsCommandExecute()
        {
            CopyRungsCommandExecute(SelectedRungs);
        }

        public virtual bool CopySelectedRungsCommandCanExecute()
        {
            return CopyRungsCommandCanExecute(SelectedRungs);
        }

        public void CopyRungsCommandExecute(ObservableCollection<RungController> rungControllers)
        {
            CopyRungs(CurrentProject, rungControllers.ToList());
        }

        public static void CopyRungs(ProjectDescriptor projectDescriptor, List<RungController> rungs)
        {
            if (rungs != null && rungs.Any())
            {
                // Init template rungs are left out, and the rest are sorted by RungIndex so the
                // clipboard keeps program order whatever the selection order was.
                List<RungController> rungsToExtract = rungs.Where(r => !r.IsInitTemplateFunctionBlocks).OrderBy(r => r.Entity.RungIndex).ToList();
                RungCopyPaste extractRungCopyPaste = CopyPasteHelper.ExtractRungCopyPaste(projectDescriptor, rungsToExtract);
                ClipboardHelper.SetXmlDataToClipboard(extractRungCopyPaste);
            }
        }

        public virtual bool CopyRungsCommandCanExecute(ObservableCollection<RungController> rungControllers)
        {
            // A single selected init template rung can't be copied at all.
            if (rungControllers != null && rungControllers.Count == 1 && SelectedRungs.Count == 1 && SelectedRung.IsInitTemplateFunctionBlocks)
            {
                return false;
            }

            // Any rung with a recursion error blocks copying; otherwise the result depends on
            // whether configuration can be edited.
            if (rungControllers != null && !rungControllers.Any(r => r.HasRecursionError))
            {
                return ApplicationContext.CanEditConfiguration;
            }

            return false;
        }

        public void PasteRungsCommandExecute(int index = -1)
        {
            // The index, -1 by default, is passed unchanged to PasteRungs.
            PasteRungs(index);
        }
        #endregion
    }
}
