/*
 * Keeps an IL/ladder program unit's rung controllers in step with its rung entities, and reacts to
 * events raised by each rung. The constructor creates one controller per rung entity. Unless the
 * controller is static, it also subscribes to both collections, so later entity adds, removes,
 * moves and resets are mirrored, and each controller entering or leaving the list gets its rung
 * handlers attached or detached. Rung events for element edits, language switches, label changes
 * and online edits lead to debug-message updates, validation calls on the program validation
 * service, mapping-change prompts or transactions sent to the connected controller. Column count
 * is kept in step between this controller and the unit through two property-changed handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    public partial class IlLadderController : PouController
    {
        protected IlLadderController(IlLadderPou pou, PouType pouType, bool isStaticController = false)
            : base(pou, pouType, isStaticController)
        {
            // The code generator is built from the unit passed in, before any rung controller
            // exists.
            _ilLadderCodeGenerator = new IlLadderCodeGenerator(CurrentProject, pou);

            _dirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();

            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            _undoManager = ServiceLocator.Current.GetInstance<IUndoManager>();
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();

            // Writes the backing field directly, so the ColumnCount property-changed path that
            // copies the value back into the unit is not triggered during construction.
            _columnCount = Pou.ColumnCount;

            SelectedTool = new LadderProgramElement(ProgramElementTypes.None);
            _selectedRungs = new ObservableCollection<RungController>();

            PropertyChanged += OnPropertyChanged;
            ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;
            CurrentProject.PropertyChanged += ProjectOnPropertyChanged;

            LadderSettings.ShortcutSetChanged += OnLadderSettingsChanged;

            // Update binding LadderViewModel
            _rungControllers = new ObservableCollectionExtended<RungController>();
            // Static controllers never subscribe here, so their rung controllers are never passed
            // to RegisterToRungHandlers and none of the rung event handlers below run for them.
            if (!_isStaticController)
            {
                // Subscribing before the loop below means each initial rung controller added to
                // the list passes through OnCollectionChangedRungControllers and gets its handlers
                // attached.
                _rungControllers.CollectionChanged += OnCollectionChangedRungControllers;
            }

            foreach (RungEntity rungEntity in Pou.RungEntities)
            {
                // Each initial rung is created with validation on, so its debug messages and
                // validation results exist once construction ends.
                RungController rungController = CreateRungController(rungEntity, this, true, isStaticController);

                _rungControllers.Add(rungController);
            }

            if (!_isStaticController)
            {
                // Subscribed only after the initial controllers are built, so this handler mirrors
                // only later changes to the entity list.
                Pou.RungEntities.CollectionChanged += OnRungEntitiesCollectionChanged;
            }

            _pou.PropertyChanged += PouOnPropertyChanged;

            // Refreshes status once, after the whole initial rung list is in place.
            UpdateStatus();
        }

        /// <summary>
        /// Attaches rung event handlers to controllers entering the list and detaches them from
        /// controllers leaving it, then reapplies display settings and refreshes status.
        /// </summary>
        private void OnCollectionChangedRungControllers(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset event carries no old items, so the handlers are detached by walking whatever
            // the list holds when the event fires.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (RungController oldRung in _rungControllers)
                {
                    UnregisterToRungHandlers(oldRung);
                }
            }
            else
            {
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems)
                    {
                        // Items that are not rung controllers are skipped, both here and for new
                        // items below.
                        RungController oldRung = oldItem as RungController;
                        if (oldRung != null)
                        {
                            UnregisterToRungHandlers(oldRung);
                        }
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (var newItem in e.NewItems)
                    {
                        RungController newRung = newItem as RungController;
                        if (newRung != null)
                        {
                            RegisterToRungHandlers(newRung);
                        }
                    }
                }
            }

            // only display comments and symbols if we are not loading from a file
            if (!_isProjectLoading)
            {
                // Assigning each property its own backing value re-runs the setters, so rungs
                // added to the list take on the current symbol and comment display state.
                DisplaySymbols = _displaySymbols;
                DisplayComments = _displayComments;
            }
            UpdateStatus();
        }

        /// <summary>
        /// Updates debug messages and reruns rung validation after an element on a ladder rung is
        /// configured. The whole block is skipped for IL rungs and while a validation run is under
        /// way.
        /// </summary>
        private void OnLadderElementConfigurationChanged(object sender, LadderElementEventArgs e)
        {
            RungController rung = sender as RungController;
            // if the selected instruction is added throw a BuildLadder request
            if (rung != null && rung.IsLadderSelected
                && !_programValidationService.IsInValidationProcess)
            {
                // if no element is floating we should refresh the whole Ladder
                bool refreshWholeLadder = rung.LadderElements.All(el => !el.IsFloating);

                // Floating elements get no debug-message update. Non-floating ones are updated
                // even when another element on the rung is still floating.
                foreach (LadderElementViewModel ladderElem in e.LadderElements)
                {
                    if (!ladderElem.IsFloating)
                    {
                        _debugMessageService.UpdateLadderMessage(rung, ladderElem);
                    }
                }

                // Full validation runs only when no element on the rung floats. For example, a
                // rung with one floating contact updates messages for its placed elements but
                // skips validation.
                if (refreshWholeLadder)
                {
                    _programValidationService.ValidateLadderRung(rung);
                    _programValidationService.CheckIlLadderStructuredRungsConsistency();
                    _programValidationService.CheckAllocationIndexedFunctionBlock();
                    RaisePropertyChanged("SelectedRungs");

                    // When not connected and in sync, the rung's monitored descriptors are
                    // refreshed with null arguments after revalidation.
                    if (!ApplicationContext.ConnectedAndSync)
                    {
                        rung.UpdateMonitoredDescriptors(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// This handler and the two below it do the same thing: any rung event of these kinds asks
        /// the program view to offer applying pending mapping changes.
        /// </summary>
        private void OnApplyMappingChangesRequested(object sender, EventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                _programController.AttachedView.AskApplyMappingChanges();
            }
        }

        private void OnDescriptorChanging(object sender, DescriptorEventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                _programController.AttachedView.AskApplyMappingChanges();
            }
        }

        private void OnInstructionChanging(object sender, InstructionEventArgs e)
        {
            RungController rung = sender as RungController;

            if (rung != null)
            {
                _programController.AttachedView.AskApplyMappingChanges();
            }
        }

        /// <summary>
        /// Cleans up after elements leave a ladder rung: removes their debug messages, revalidates
        /// if needed and may move the selection to the last removed cell.
        /// </summary>
        private void OnLadderElementRemoved(object sender, LadderElementEventArgs e)
        {
            var elements = e.LadderElements;

            // The early return on an empty list also guarantees that Last() further down has an
            // element to return.
            if (!elements.Any())
            {
                return;
            }

            RungController rung = sender as RungController;
            if (rung != null)
            {
                _programController.AttachedView.AskApplyMappingChanges();

                foreach (LadderElementViewModel ladderElem in elements)
                {
                    _debugMessageService.RemoveLadderMessage(rung, ladderElem);
                }

                // While a language switch is being reverted, removals caused by that revert do not
                // trigger validation.
                if (!_rungLanguageSelectionCancelled)
                {
                    // Removing only elements of type None does not change the program, so
                    // validation is skipped in that case.
                    if (elements.Any(l => l.ElementType != ProgramElementTypes.None))
                    {
                        _programValidationService.ValidateLadderRung(rung);
                        _programValidationService.CheckIlLadderStructuredRungsConsistency();
                        _programValidationService.CheckAllocationIndexedFunctionBlock();
                    }
                }

                // Reselection happens only when no tool is active, or when the active tool is And
                // or Or. Other tools keep their current cursor position.
                if (SelectedTool.ElementType == ProgramElementTypes.None
                    || SelectedTool.ElementType == ProgramElementTypes.And
                    || SelectedTool.ElementType == ProgramElementTypes.Or)
                {
                    if (elements.Any(elem => !elem.IsEmpty))
                    {
                        // The selection moves to the cell of the last element in the event list,
                        // and only if at least one removed element was not empty.
                        LadderElementViewModel lastViewModel = elements.Last();
                        SelectLadderCell(lastViewModel.Row, lastViewModel.Column, rung);
                    }
                }
            }
        }

        /// <summary>
        /// Revalidates a ladder rung after elements are added, but only when at least one added
        /// element is real, meaning not null, not floating and not empty.
        /// </summary>
        private void OnLadderElementAdded(object sender, LadderElementEventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                var refreshWholeLadder = false;

                foreach (LadderElementViewModel ladderElem in e.LadderElements)
                {
                    // if the adding is performed by undo redo or defered
                    // we should not refresh the whole ladder or the compiled body
                    if (ladderElem != null && !ladderElem.IsFloating && !ladderElem.IsEmpty)
                    {
                        // A single qualifying element is enough to trigger full validation after
                        // the loop, while debug messages are updated for each qualifying element.
                        refreshWholeLadder = true;
                        _debugMessageService.UpdateLadderMessage(rung, ladderElem);
                    }
                }

                if (refreshWholeLadder)
                {
                    _programValidationService.ValidateLadderRung(rung);
                    _programValidationService.CheckIlLadderStructuredRungsConsistency();
                    _programValidationService.CheckAllocationIndexedFunctionBlock();
                    // Raised so bindings on the selected rungs pick up the new validation state.
                    RaisePropertyChanged("SelectedRungs");
                }
            }
        }

        /// <summary>
        /// Handles a rung switching between ladder and IL. Each Begin call on the rising/falling
        /// handler must be matched by the End call at the bottom of this method. The same goes for
        /// dirty-tracking deactivation. Every path below must reach the closing block, and the
        /// early return in online mode makes both the End call and UnStackDeactivation itself.
        /// </summary>
        private void OnLanguageSelectionChanged(object sender, LanguageEventArgs e)
        {
            /* Launch translation */
            if (e.OldLanguage == RungController.Languages[0]) // From ladder
            {
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().BeginTranslationFromLadder();
            }
            else
            {
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().BeginTranslationFromIl();
            }
            // Dirty tracking is suspended for the whole translation, so the rebuild below does not
            // mark the project as modified by itself.
            _dirtyService.StackDeactivation(true);

            RungController rung = sender as RungController;
            if (rung != null)
            {
                // Empty lines are removed from the rung before checking whether the switch is
                // refused, so this runs on every path that has a rung controller.
                rung.RemoveEmptyLines(null);

                // The flag is set further down just before the old language is put back. The next
                // language-change event therefore takes this branch, clears the flag and leaves
                // the rung as it is.
                if (_rungLanguageSelectionCancelled) // If the rung change is refused do nothing
                {
                    _rungLanguageSelectionCancelled = false;

                    if (rung.IsLadderSelected)
                    {
                        // Back in ladder after a refused switch, messages coming from the IL
                        // source are dropped from the rung.
                        _debugMessageService.RemoveRungMessages(rung, MessageSource.InstructionsList);
                    }
                }
                else
                {
                    // Forbid to switch to Il in online mode if some instructions cannot be translated
                    if (ApplicationContext.IsConnected
                        && !_programValidationService.CanRungBeConverted(rung, false, true))
                    {
                        rung.AttachedView.Display(LocalizationResources.LadderIlConversionRungCannotBeConverted,
                            LocalizationResources.InformationMessageTitle, InformationLevel.Important);

                        _rungLanguageSelectionCancelled = true;
                        rung.AttachedView.SelectLanguage(e.OldLanguage, false);
                        if (e.OldLanguage == RungController.Languages[0]) // From ladder
                        {
                            ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromLadder();
                        }
                        else
                        {
                            ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromIl();
                        }
                        _dirtyService.UnStackDeactivation(true);
                        return;
                    }

                    // Undo history is cleared because the rung body is about to be rebuilt in the
                    // other language.
                    _undoManager.ClearStack();

                    // IsLadderSelected already reflects the new language here, so a switch to
                    // ladder builds the ladder program and a switch to IL builds the IL program.
                    // The boolean arguments differ between the two builders.
                    bool validationDone = rung.IsLadderSelected
                        ? _programValidationService.BuildLadderProgram(rung, true, false)
                        : _programValidationService.BuildILProgram(rung, false, true);
                    _programValidationService.CheckIlLadderStructuredRungsConsistency();
                    _programValidationService.CheckAllocationIndexedFunctionBlock();
                    RaisePropertyChanged("SelectedRungs");

                    // A failed or impossible conversion reverts the selection only when the rung
                    // came from IL or still holds ladder elements. For example, a ladder rung with
                    // no elements that fails to convert stays in IL.
                    if ((!rung.CanConvert || !validationDone) && rung.AttachedView != null)
                    {
                        if (e.OldLanguage == RungController.Languages[1]
                            || rung.LadderElements.Any())
                        {
                            // Prevent the rung language combobox changing and ask once again if the user
                            // really wants to change the rung language
                            _rungLanguageSelectionCancelled = true;
                            // The second argument is true only when the rung reports that it
                            // cannot convert, which separates that case from a build that merely
                            // failed validation.
                            rung.AttachedView.SelectLanguage(e.OldLanguage, !rung.CanConvert);
                        }
                    }
                    else if (!rung.IsLadderSelected)
                    {
                        // If mapping changes is accepted, then we apply the modifications
                        _programController.AttachedView.AskApplyMappingChanges();

                        // if we have switched from Ladder to IL we reset the Ladder
                        foreach (LadderElementViewModel ladderElem in rung.LadderElements)
                        {
                            _debugMessageService.RemoveLadderMessage(rung, ladderElem);
                        }

                        // The removal handler is detached during ClearLadder so that clearing the
                        // grid does not run its mapping prompt, validation and reselection for
                        // every cleared cell. It is attached again right after.
                        rung.ElementRemoved -= OnLadderElementRemoved;

                        // We remove all the unnecessary lines by using the clear method
                        rung.ClearLadder(true);
                        rung.ElementRemoved += OnLadderElementRemoved;
                    }
                    // Runs for every switch that is not reverted in online mode, including one
                    // reverted by the conversion check above.
                    SelectedRung = rung;
                }

                // Force invalidate of binding on IsOneRungInLadder
                RaisePropertyChanged("IsOneRungInLadder");
                RaisePropertyChanged("IsOneRungInIl");
            }

            /* End translation */
            if (e.OldLanguage == RungController.Languages[0]) // From ladder
            {
                // Ends the translation started at the top of the method, choosing the matching End
                // call by the same old-language test.
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromLadder();
            }
            else
            {
                ServiceLocator.Current.GetInstance<IRisingFallingHandler>().EndTranslationFromIl();
            }
            _dirtyService.UnStackDeactivation(true);
        }

        /// <summary>
        /// Handles a rung asking for more columns than the program unit has. The request is
        /// cancelled when the column increase is refused.
        /// </summary>
        private void OnRungIncreaseColumnCountRequested(object sender, IncreaseColumnCountEventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                // For example, 14 needed columns with 11 present gives 3 missing columns.
                int missingColumns = e.NeededColumns - ColumnCount;
                e.Cancel = !IncreaseColumnsCount(missingColumns);
            }
        }

        /// <summary>
        /// Adds missingColumns columns to the program unit and to every rung after the user
        /// confirms. It returns false without asking when a project is connected and running.
        /// </summary>
        private bool IncreaseColumnsCount(int missingColumns)
        {
            if (CurrentProject != null
                && ApplicationContext.IsConnected
                && ApplicationContext.IsRunning)
            {
                return false;
            }
            bool bOk = _programController.AttachedView.ConfirmIncreaseColumnCount();

            if (bOk)
            {
                // insert new elements
                ColumnCount += missingColumns;

                foreach (RungController rung in Rungs)
                {
                    // Every rung controller, not only the one that asked, gets the same number of
                    // extra columns, so all rungs keep one width.
                    rung.AddExtraColumn(missingColumns);
                }
            }
            return bOk;
        }

        /// <summary>
        /// Edits to IL text select the edited rung and revalidate it. Events from rungs in ladder
        /// mode are ignored.
        /// </summary>
        private void OnIlProgramChanged(object sender, EventArgs e)
        {
            RungController rung = sender as RungController;

            if (rung != null && !rung.IsLadderSelected)
            {
                SelectedRung = rung;

                _programValidationService.ValidateIlProgram(rung, false);
                _programValidationService.CheckIlLadderStructuredRungsConsistency();
                _programValidationService.CheckAllocationIndexedFunctionBlock();
            }
        }

        /// <summary>
        /// A label change can affect jump targets and subroutine ends, so the whole program is
        /// revalidated for labels and subroutines unless a validation run is already under way.
        /// </summary>
        private void OnRungLabelChanged(object sender, EventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null && !_programValidationService.IsInValidationProcess)
            {
                // Revalidate end pou and subroutine end pou due to jmp label modifications
                _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine);
            }
        }

        private void OnRungControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RungController rung = sender as RungController;
            // Only a rung becoming the first rung of the unit triggers revalidation. A rung losing
            // that position does not.
            if (rung != null && e.PropertyName == "IsFirstRungOfPou")
            {
                if (rung.IsFirstRungOfPou)
                {
                    _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine);
                }
            }
        }

        /// <summary>
        /// Applies an IL edit on the connected controller. Edits involving multi-operand
        /// instructions are sent as a set of computed transactions for the rung, and all others as
        /// one direct modification.
        /// </summary>
        private void OnOnlineModificationRequested(object sender, OnlineModificationEventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                // Both the previous and the new instruction text are parsed against the rung, so
                // either side being multi-operand sends the edit down the multi-operand path.
                InstructionsParseResult insBackup = ServiceLocator.Current.GetInstance<IInstructionParserEngine>()
                    .Run(rung, e.BackupInstruction);
                InstructionsParseResult insNew = ServiceLocator.Current.GetInstance<IInstructionParserEngine>()
                    .Run(rung, e.Instruction);

                if ((insBackup.Type & InstructionType.MultiOperand) == InstructionType.MultiOperand
                        || (insNew.Type & InstructionType.MultiOperand) == InstructionType.MultiOperand) // For multi op we do a single online modification on the whole rung
                {
                    // Compute what should really be sent to PLC
                    List<string> oldInsList, newInsList;
                    TransactionType transType;

                    if (e.Type == ModificationType.Insert)
                    {
                        transType = TransactionType.AddIlMultiOp;
                        oldInsList = new List<string>();
                        newInsList = insNew.CompiledInstructions;
                    }
                    else if (e.Type == ModificationType.Delete)
                    {
                        transType = TransactionType.DeleteIlMultiOp;
                        oldInsList = insNew.CompiledInstructions;
                        newInsList = new List<string>();
                    }
                    else if (e.Type == ModificationType.Replace)
                    {
                        // A replace counts as an update only if the old text compiled to at least
                        // one non-empty line. Otherwise nothing was on the controller and the edit
                        // is sent as an add.
                        if (insBackup.CompiledInstructions.Any(c => !string.IsNullOrEmpty(c)))
                        {
                            transType = TransactionType.UpdateIlMultiOp;
                            oldInsList = insBackup.CompiledInstructions;
                            newInsList = insNew.CompiledInstructions;

                            // A new text that compiles to a single empty line turns the update
                            // into a delete, while the old and new lists stay as they are.
                            if (newInsList.Count == 1 && string.IsNullOrEmpty(newInsList[0]))
                            {
                                transType = TransactionType.DeleteIlMultiOp;
                            }
                        }
                        else
                        {
                            transType = TransactionType.AddIlMultiOp;
                            oldInsList = new List<string>();
                            newInsList = insNew.CompiledInstructions;
                        }
                    }
                    else
                    {
                        // Any other modification type is not supported on this path.
                        throw new InvalidOperationException();
                    }

                    // max used label is necessary to compute the fbd label offset
                    int maxLabel = ProjectDescriptorUtils.GetMaxLabelUsed(this.CurrentProject);
                    int lineOffsetForFbdLabel;

                    // Computes the per-line changes from the transaction type, starting at the
                    // rung's line on the controller. It also returns the line offset used for FBD
                    // labels, which is passed to each modification sent below.
                    List<InstructionModification> modifications = ProgramComparator.ComputeIlChanges(transType,
                        e.LineOnPlc, oldInsList, newInsList, true, maxLabel, out lineOffsetForFbdLabel);

                    // The last argument is the change in line count. For example, 2 old lines
                    // replaced by 5 new ones gives 3.
                    if (!_programController.AttachedView.ConnectionControllerInstance.CanModifyProgramOnline(rung,
                        modifications, newInsList.Count - oldInsList.Count)){
                        e.Cancel = true;
                        return;
                    }

                    bool onlineModificationOk = true;

                    // Undo history is cleared before anything is sent, because the controller's
                    // program is about to change.
                    ServiceLocator.Current.GetInstance<IUndoManager>().ClearStack();

                    // For each modification do the computing and send it
                    int count = -1;
                    foreach (var modif in modifications)
                    {
                        bool successfull = this._programController.AttachedView.ConnectionControllerInstance.DoOnlineModification(modif,
                            rung, lineOffsetForFbdLabel, true, false);
                        if (!successfull)
                        {
                            onlineModificationOk = false;
                            break;
                        }
                        count++;
                    }
                    if (!onlineModificationOk) // If one modification was not successfull, we have to undo all the modifications done
                    {
                        // Undo walks backwards from the last successful modification. It stops at
                        // the first undo that fails, and the edit is cancelled either way.
                        for (int i = count; i >= 0; --i)
                        {
                            var modif = modifications[i];
                            bool successfull = this._programController.AttachedView.ConnectionControllerInstance.UndoOnlineModification(
                                    modif, rung, true);
                            if (!successfull)
                            {
                                // Stop Undo when an undo failed
                                break;
                            }
                        }

                        e.Cancel = true;
                        return;
                    }

                    e.Cancel = false;
                }
                else
                {
                    // Single-operand edits are sent in one call, with the rung's current number of
                    // compiled body instructions passed along.
                    e.Cancel = !_programController.AttachedView.ConnectionControllerInstance.DoOnlineModification(e, rung, rung.Entity.BodyCompiledInstructions.Count, false, false);
                }
            }
        }

        /// <summary>
        /// Mirrors changes to the unit's rung entity list onto the rung controller list, then
        /// renumbers the rungs and refreshes status.
        /// </summary>
        private void OnRungEntitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (RungController rungController in _rungControllers)
                {
                    // Handlers are detached and rung subscriptions released before Clear, because
                    // the Reset raised by Clear detaches only what the list still holds when that
                    // event fires.
                    UnregisterToRungHandlers(rungController);
                    rungController.UnsubscribeEvent();
                }
                _rungControllers.Clear();
            }
            // Reorder
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // A move reuses the entity list's old and new indexes, which assumes both lists
                // are in the same order.
                _rungControllers.Move(e.OldStartingIndex, e.NewStartingIndex);
            }
            // Add Delete
            else
            {
                if (e.OldItems != null)
                {
                    foreach (object oldRungEntity in e.OldItems)
                    {
                        RungEntity oldRungEntityTmp = oldRungEntity as RungEntity;
                        // Removed entities are matched to controllers by Id. An entity with no
                        // matching controller is skipped.
                        if (oldRungEntityTmp != null && _rungControllers.Any(r => r.Entity.Id == oldRungEntityTmp.Id))
                        {
                            RungController oldRung = _rungControllers.First(r => r.Entity.Id == oldRungEntityTmp.Id);
                            oldRung.UnsubscribeEvent();
                            _rungControllers.Remove(oldRung);
                        }
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (object newRungEntity in e.NewItems)
                    {
                        RungEntity newRungEntityTmp = newRungEntity as RungEntity;
                        if (newRungEntityTmp != null)
                        {
                            // Each new controller is inserted at its entity's current position in
                            // the entity list and is created with validation. Adding it raises the
                            // list event that attaches its handlers.
                            _rungControllers.Insert(Pou.RungEntities.IndexOf(newRungEntityTmp), CreateRungController(newRungEntityTmp, this));
                        }
                    }
                }
            }
            // Renumbering runs after every kind of change, including moves and resets.
            UpdateRungIndexes();
            UpdateStatus();
        }

        /// <summary>
        /// Reacts to this controller's own property changes: ColumnCount is pushed into the unit
        /// entity, and two other properties raise the bindings that depend on them.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ColumnCount"))
            {
                Pou.ColumnCount = _columnCount;
            }
            else if (e.PropertyName == "IsNotProtected")
            {
                RaisePropertyChanged("CanEditPouName");
            }
            else if (e.PropertyName == "SelectedRung")
            {
                RaisePropertyChanged("IsLoopCondAvailable");
            }
        }

        /// <summary>
        /// The reverse direction of the ColumnCount sync: a column count changed on the unit entity
        /// is copied onto this controller.
        /// </summary>
        protected virtual void PouOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IlLadderPou pou = sender as IlLadderPou;
            if (pou != null)
            {
                // propagate changes
                if (e.PropertyName.Equals("ColumnCount"))
                {
                    ColumnCount = pou.ColumnCount;
                }
            }
        }

        /// <summary>
        /// A shortcut set change turns branch mode off and refreshes the shortcut and tooltip
        /// bindings.
        /// </summary>
        private void OnLadderSettingsChanged(object sender, ShortcutSetEventArgs e)
        {
            IsBranchMode = false;
            RaisePropertyChanged("ShortcutSet");
            RaisePropertyChanged("UpdateTooltipRequired");
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("AreMonitoredValuesInHexadecimal"))
            {
                RaisePropertyChanged("IsHexadecimal");
            }
        }

        /// <summary>
        /// The project's management level affects whether rising/falling and loop condition tools
        /// are available, so both bindings are raised again.
        /// </summary>
        private void ProjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ManagementLevel")
            {
                RaisePropertyChanged("IsRisingFallingAvailable");
                RaisePropertyChanged("IsLoopCondAvailable");
            }
        }

        /// <summary>
        /// A changed subroutine number revalidates the whole program at unit and rung level.
        /// </summary>
        protected void PouViewModelOnSubroutineNumberChanged(object sender, EventArgs args)
        {
            _programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
        }

        /// <summary>
        /// Creates the view model for this unit and connects its rename, comment-rename and
        /// subroutine-number events to this controller.
        /// </summary>
        protected override void BuildPouViewModel()
        {
            _pouViewModel = new IlLadderPouViewModel(this.Pou, this.PouType);

            this.PouViewModel.Renaming += this.PouViewModelOnRenaming;
            this.PouViewModel.RenamingComment += this.PouViewModelOnRenamingComment;
            this.PouViewModel.SubroutineNumberChanging += this.PouViewModelOnSubroutineNumberChanging;
            this.PouViewModel.SubroutineNumberChanged += this.PouViewModelOnSubroutineNumberChanged;
        }

        /// <summary>
        /// Builds a controller for one rung entity. With validate set, it registers debug messages
        /// and validates the rung in its current language, then runs the checks across rungs. With
        /// validate false, no messages or validation are produced.
        /// </summary>
        internal virtual RungController CreateRungController(RungEntity rungEntity, IlLadderController pouController, bool validate = true, bool isStaticController = false)
        {
            var rung = new RungController(rungEntity, validate, pouController, isStaticController);

            if (validate)
            {
                if (rung.IsLadderSelected)
                {
                    // In ladder mode, each element's debug message is added before the rung is
                    // validated.
                    foreach (LadderElementViewModel elem in rung.LadderElements)
                    {
                        _debugMessageService.AddLadderMessage(rung, elem);
                    }
                    _programValidationService.ValidateLadderRung(rung);
                }
                else
                {
                    _programValidationService.ValidateIlProgram(rung, false);
                }
                _programValidationService.CheckIlLadderStructuredRungsConsistency();
                _programValidationService.CheckAllocationIndexedFunctionBlock();
            }

            return rung;
        }
    }
}
