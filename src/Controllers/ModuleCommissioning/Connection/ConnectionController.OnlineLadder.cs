/*
 * Checks whether a ladder rung edited while connected differs from what the controller runs, rolls
 * such edits back, and deletes a rung online. SendLadderChangesCanExecute converts the rung's
 * non-floating ladder elements to IL, reusing a cached conversion on the rung when the element
 * positions match. It compares that IL with the rung's compiled instruction list and sets the view
 * model's pending and invalid flags from the result. UndoLadderChangesCanExecute falls back on the
 * same check, and UndoLadderChangesExecute restores the compiled instructions or removes a rung
 * that never had any. DeleteRungOnlineExecute rejects some deletions, computes an instruction
 * diff, sends it on a background worker while the operation is locked, and on success runs the
 * caller's completion actions on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using LocalizationResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region LadderControlsCanExecute

        /// <summary>
        /// Returns true only when the rung is shown as ladder, has no error status, is editable,
        /// and its ladder converts to IL that differs from the compiled list. Several false paths
        /// also write the two view model flags, so calling it changes rung state; the outer guard
        /// and the non-editable path leave the flags untouched.
        /// </summary>
        public bool SendLadderChangesCanExecute(RungController rung)
        {
            if (rung != null && rung.Entity != null && rung.PouController.Pou != null && ApplicationContext.ConnectedAndSync)
            {
                // A rung not shown as ladder cannot carry ladder edits, so both flags are cleared.
                if (!rung.IsLadderSelected)
                {
                    rung.RungViewModel.HasInvalidChanges = false;
                    rung.RungViewModel.HasPendingChanges = false;
                    return false;
                }

                // An error status marks the rung as both invalid and pending, and no conversion is
                // attempted.
                if (rung.RungStatus == MessageLevel.Error)
                {
                    rung.RungViewModel.HasInvalidChanges = true;
                    rung.RungViewModel.HasPendingChanges = true;
                    return false;
                }

                if (rung.CanEditRung)
                {
                    ILConversionResult offlineProgram = null;
                    // Floating elements and error nodes are left out of this position sequence,
                    // which serves as the key compared with, and stored alongside, the cached
                    // conversion.
                    var newLadderEntityPosition = (from e in rung.LadderElements where !e.IsFloating && e.ElementType != ProgramElementTypes.ErrorNode select e).Select(l => new LadderEntityPosition(l.Entity));
                    //Try to use cache
                    var result = rung.RetrieveOnlineLadderToILConversion();
                    // The cache is reused only when its key is non-empty, has the same count, and
                    // every cached position equals some current one. For example, three cached
                    // positions that all match three current ones reuse the stored IL, while
                    // adding a fourth element changes the count and forces a fresh conversion.
                    if (result.Key.Any() && result.Key.Count() == newLadderEntityPosition.Count())
                    {
                        var foundAll = result.Key.All(o => newLadderEntityPosition.Any(n => n.Equals(o)));
                        if (foundAll)
                        {
                            // Try to validate with cache
                            offlineProgram = result.Value;
                        }
                    }

                    if (offlineProgram == null)
                    {
                        // Conversion uses the POU's column count, and the result is cached under
                        // the current positions so the next call on an unchanged ladder skips
                        // converting.
                        offlineProgram = ProgramConverter.ConvertLadderToIL(rung.LadderElements.Where(e => !e.IsFloating), rung.PouController.Pou.ColumnCount, rung, false, false);
                        rung.StoreOnlineLadderToILConversion(newLadderEntityPosition, offlineProgram);
                    }

                    // A failed conversion marks the rung pending but returns false, so sending
                    // stays disabled; HasInvalidChanges keeps whatever value it had.
                    if (!offlineProgram.Success)
                    {
                        rung.RungViewModel.HasPendingChanges = true;
                        return false;
                    }

                    // Validate if in error
                    var originalProgram = rung.Entity.CompiledInstructionList.Select(i => Utils.ApplyUpperCaseOnString(i)).ToList();
                    // The compiled list and the IL from the validation service are both
                    // upper-cased before comparison, so a difference in letter case alone does not
                    // count as a change.
                    var displayProgram = ServiceLocator.Current.GetInstance<IProgramValidationService>().GetNewIlProgram(rung, offlineProgram).Select(i => Utils.ApplyUpperCaseOnString(i.Instruction)).ToList();

                    // This single comparison drives both flags and the return value, so a rung
                    // whose ladder matches the controller ends up neither pending nor invalid.
                    var hasChanges = ProgramComparator.HasChanges(originalProgram, displayProgram);
                    rung.RungViewModel.HasInvalidChanges = hasChanges;
                    rung.RungViewModel.HasPendingChanges = hasChanges;
                    return hasChanges;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverts the rung to what the controller holds, doing nothing unless undo is currently
        /// allowed. The undo stack is cleared so its history does not refer to the edits being
        /// discarded.
        /// </summary>
        public void UndoLadderChangesExecute(RungController rungController)
        {
            if (UndoLadderChangesCanExecute(rungController))
            {
                ServiceLocator.Current.GetInstance<IUndoManager>().ClearStack();
                if (rungController.Entity.CompiledInstructionList.Any())
                {
                    //Reset Multifblock just in case
                    if (rungController.Entity.CompiledInstructionList.Any(i => i == "MULTIFB"))
                    {
                        // When the compiled list contains a MULTIFB instruction, the parser's
                        // multi-function-block entry for this rung is forced through treatment
                        // again before the instructions are reloaded; a null entry skips this
                        // step.
                        var multiFb = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                        if (multiFb != null)
                        {
                            multiFb.ForceTreatment();
                        }
                    }

                    // Restoring reloads the compiled instructions into the rung and rebuilds its
                    // ladder through the validation service. It then clears both flags and
                    // recomputes the height with the cached size and forced invalidation, so the
                    // view redraws.
                    rungController.UpdateInstructions(rungController.Entity.CompiledInstructionList, false, true);
                    _programValidationService.BuildLadderProgram(rungController, true, false);
                    rungController.RungViewModel.HasInvalidChanges = false;
                    rungController.RungViewModel.HasPendingChanges = false;
                    rungController.UpdateRungHeight(silentSize: false, useCachedSize: true, alwaysInvalidate: true);
                }
                else
                {
                    //When we add a ladder and undo it we did not have the instructions, so we simply remove the ladder
                    var il = _programController.SelectedPouController as IlLadderController;
                    if (il != null)
                    {
                        // The transaction manager is switched off while the rung is deleted and
                        // the first rung reselected, so this removal is not recorded as a
                        // transaction. Its previous enabled state is put back afterwards.
                        var blockUndoManager = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                        ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                        il.DeleteRung(rungController, true);
                        il.SelectRung(il.Rungs.FirstOrDefault(), false);
                        ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = blockUndoManager;
                    }
                }
            }
        }

        /// <summary>
        /// Undo is available when a ladder-selected rung carries invalid changes while connected,
        /// synchronised and editable. Otherwise it depends on whether sending is available, and
        /// that fallback call also rewrites the rung's flags.
        /// </summary>
        public bool UndoLadderChangesCanExecute(RungController rungController)
        {
            //When you do an online modification it adds a ladder and switch to online, when we cancel after a  new ladder is added we need to have undo / redo available

            if (rungController != null && rungController.IsLadderSelected)
            {
                var canUndoOnlineModif = rungController.RungViewModel.HasInvalidChanges && _projectContext.ApplicationContext.ConnectedAndSync && _projectContext.ApplicationContext.CanEditProgram;
                if (canUndoOnlineModif)
                {
                    return true;
                }
            }

            return SendLadderChangesCanExecute(rungController);
        }

        /// <summary>
        /// Deletes a rung while connected. It returns early if the user cancels the vulnerability
        /// prompt, if UDFB addresses would become unused, or if the last instance of a function
        /// block would be removed; only after these checks are the instructions diffed and sent.
        /// </summary>
        public void DeleteRungOnlineExecute(RungController rung, IEnumerable<Action> onCompletedActions)
        {
            if (ProjectHelper.IsProjectVulnerable(CurrentProject))
            {
                // On a vulnerable project the user must answer OK; Cancel aborts before any check
                // or change is made.
                var answer = ServiceLocator.Current.GetInstance<INotifyUser>().Ask(LocalizationResources.ProjectVulnerablePopupMessage, QuestionResponses.OkCancel);
                if (answer == QuestionResponses.Cancel)
                {
                    return;
                }
            }

            var udfbController = rung.PouController as UserFunctionPouController;
            if (udfbController != null)
            {
                // The rung's own id is passed so the service can report UDFB addresses that would
                // become unused once this rung is gone. Any such address blocks the deletion and
                // is listed, comma separated, in the error shown on the attached view.
                var unusedMemory = _programValidationService.GetUdfbUnusedAddresses(udfbController, new List<Guid> { rung.Entity.Id });

                //if an udfb memory is no more used, we cannot delete the rung in online mode
                if (unusedMemory.Any())
                {
                    if (rung.AttachedView != null)
                        rung.AttachedView.DisplayOnlineModificationErrors(new List<string> { string.Format(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.UdfObjectsNotUsedInProgramError, String.Join(", ", unusedMemory)) });

                    return;
                }
            }
            // For a ladder rung, the descriptor, comparison and operation expressions of every
            // element are gathered, skipping null or empty ones, to find the function blocks the
            // rung uses.
            if (rung.IsLadderSelected)
            {
                //[IM40959129] Creating a new UDFB contact and adding the UDFB, mapping and UDFB Dismounting to application renders UDFB as cross-reference
                var operationExpressions = (from e in rung.LadderElements
                                            select e.Entity.Descriptor).Concat(from e in rung.LadderElements
                                                                               select e.Entity.ComparisonExpression).Concat(from e in rung.LadderElements
                                                                                                                             select e.Entity.OperationExpression).Where(s => !string.IsNullOrEmpty(s));

                var functionBlocks = new List<BasePlcObject>();

                // Each space-separated token is looked up as a PLC object, and only function
                // blocks and other function blocks are kept. Contains stops duplicates, so two
                // tokens naming the same block add it once.
                foreach (var op in operationExpressions)
                {
                    foreach (var element in op.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var plcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(element, false, true);
                        if (plcObject != null)
                        {
                            //[IM40540703]
                            if (plcObject is IFunctionBlock || plcObject is IOtherFunctionBlock)
                            {
                                if (!functionBlocks.Contains(plcObject))
                                {
                                    functionBlocks.Add(plcObject);
                                }
                            }
                        }
                    }
                }

                foreach (var fb in functionBlocks)
                {
                    // This searches the whole program by address, so the result also includes
                    // occurrences in the rung that is about to be deleted; those are skipped below.
                    var result = BusinessSearchAndReplaceTools.SearchInRungs(SearchOptions.Program, fb.Address, false, null);

                    // The type comes from ProgramElementType for function blocks and from
                    // FunctionBlockType otherwise; the cast holds because the filter above kept
                    // only these two kinds.
                    ProgramElementTypes blockType = fb is IFunctionBlock ? ((IFunctionBlock)fb).ProgramElementType : ((IOtherFunctionBlock)fb).FunctionBlockType;
                    // Only blocks with no remaining reference in any other rung or keypad rung are
                    // checked. A block still used elsewhere can be deleted freely.
                    if (!result.Any(e => e.Rung != null && e.Rung != rung))
                    {
                        // A user-defined block is refused only if this instance is the project's
                        // last used one. Any other UDFB instance is skipped without the index
                        // check below.
                        if (blockType == ProgramElementTypes.UserDefineFunctionBlock)
                        {
                            var lastBlock = UserDefinedFunctionBlockHelper.LastUsedInstance(CurrentProject, fb as UserDefineFunctionBlock);
                            if (lastBlock != null && lastBlock.Index == fb.Index)
                            {
                                rung.AttachedView.DisplayOnlineModificationErrors(new List<string> { LocalizationResources.CantRemoveLastUdfbInstance });
                                return;
                            }
                            continue;
                        }

                        // Other blocks are refused when this instance holds the program's highest
                        // index in the controller and that index differs from the highest instance
                        // index there. For example, if the program's last index is 5 and the
                        // instance's last index is 7, deleting index 5 is refused; with 5 and 5 it
                        // is allowed.
                        if (fb.Index == _indexService.LastIndexInProgramInPlc(blockType) && _indexService.LastIndexInProgramInPlc(blockType) != _indexService.LastIndexInInstanceInPlc(blockType))
                        {
                            //[IM40547500]
                            rung.AttachedView.DisplayOnlineModificationErrors(new List<string> { LocalizationResources.CantRemoveLastGlobalInstance });
                            return;
                        }
                    }
                }
            }

            var validChanges = true;
            var errorAlreadyDisplayed = false;

            // The highest label used in the project is handed to the diff computation together
            // with the instructions.
            var maxLabelUsed = ProjectDescriptorUtils.GetMaxLabelUsed(CurrentProject);

            var ladderInstructions = new List<string>();
            // Each compiled instruction goes through the parser engine. A successful parse
            // contributes its compiled instructions, possibly several, and a failed parse keeps
            // the original line, so every original instruction is represented.
            foreach (var i in rung.Entity.CompiledInstructionList)
            {
                var result = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().Run(rung, i);
                if (result.Success)
                {
                    //Apply optimizations
                    ladderInstructions.AddRange(result.CompiledInstructions);
                }
                else
                {
                    //The deletion can be done, we use the old instructions
                    ladderInstructions.Add(i);
                }
            }

            int modifiedRungSize;
            // The rung's instructions are diffed against an empty list as a rung deletion. A null
            // result marks the rung invalid, shows the error when a view is attached, and aborts
            // before anything is sent.
            List<InstructionModification> changes = ProgramComparator.ComputeLadderChanges(TransactionType.DeleteLadderRung, ladderInstructions, new List<string>(), true, maxLabelUsed, out modifiedRungSize);
            if ((changes == null))
            {
                rung.RungViewModel.HasInvalidChanges = true;

                if (rung.AttachedView != null)
                    rung.AttachedView.DisplayOnlineModificationErrors(new List<string> { LocalizationResources.LadderOnlineChange_CannotComputeDiff });

                return;
            }

            // From here the deletion proceeds: the undo stack is cleared, and lastChangeIndex,
            // starting at -1, is passed by reference to the bridge call on the worker thread.
            ServiceLocator.Current.GetInstance<IUndoManager>().ClearStack();
            var lastChangeIndex = -1;

            var worker = new System.ComponentModel.BackgroundWorker() { WorkerReportsProgress = true };
            // Runs off the UI thread. On success the result is an anonymous object holding an
            // empty POU list and the rung entity; on failure it is a DeviceEditStatus.
            worker.DoWork += (s, e) =>
                {
                    if (validChanges)
                    {
                        var editResult = PlcBridgeProcedures.DeleteRungs(rung, changes, ref lastChangeIndex);
                        if (editResult.Success)
                        {
                            e.Result = new { UpdatedPous = new List<BasePlcObject>(), ModifiedRungsToSend = rung.Entity };
                        }
                        else
                        {
                            e.Result = editResult.Status;
                        }
                    }
                    else
                    {
                        e.Result = DeviceEditStatus.ApplicationInvalid;
                    }
                };
            worker.RunWorkerCompleted += (s, e) =>
                {
                    // The lock taken before the worker started is released first, whatever the
                    // outcome.
                    UnlockOperation();

                    var result = e.Result;
                    // The type of the result tells success from failure: any result that is not a
                    // status counts as success and is read dynamically for its two members.
                    var error = result is DeviceEditStatus ? (DeviceEditStatus)result : DeviceEditStatus.Success;
                    var successResult = result as dynamic;
                    if (!(result is DeviceEditStatus))
                    {
                        var updatedPous = successResult.UpdatedPous as List<BasePlcObject>;

                        ResetOnlineModifErrors();

                        // Even after the controller accepts the deletion, the application program
                        // must also be updated. Only when that succeeds are the flags cleared, or,
                        // for a rung not shown as ladder, its ladder and instructions rebuilt.
                        bool succeeded = PlcBridgeProcedures.UpdateApplicationProgram(rung, successResult.ModifiedRungsToSend);
                        if (succeeded)
                        {
                            if (rung.IsLadderSelected)
                            {
                                rung.RungViewModel.HasInvalidChanges = false;
                                rung.RungViewModel.HasInvalidPlcChanges = false;
                                rung.RungViewModel.HasPendingChanges = false;
                            }
                            else
                            {
                                //Needed to rebuild the FB IL
                                rung.BuildLadder(false, false);
                                rung.ComputeElementsForViewModel();
                                rung.UpdateInstructions(rung.GetInstructionsForViewModel());
                            }

                            // Committing the last indexes and requesting a monitor dirty check
                            // happen only after a successful update.
                            _indexService.CommitLastIndexes();

                            MainController.DirtyService.RequestMonitorDirty();

                            // The pause is applied when any updated POU is a user-defined
                            // function block. In this path the list is always empty.
                            if (updatedPous.Exists(p => p is UserDefineFunctionBlock))
                            {
                                JaldeMex.Automation.SoMachineBasic.Business.Services.ConnectionPollingService wpfAppStatusService = JaldeMex.Automation.SoMachineBasic.Business.Services.ConnectionPollingService.Instance;
                                if (wpfAppStatusService != null)
                                {
                                    // The polling service's refresh signal is paused, and a
                                    // separate thread clears it after 3000 ms, so the completion
                                    // handler itself does not wait.
                                    wpfAppStatusService.PauseRefreshSignal = true;
                                    new Thread(() =>
                                    {
                                        Thread.Sleep(3000);
                                        wpfAppStatusService.PauseRefreshSignal = false;
                                    }).Start();
                                }
                            }

                            // The rung is removed from the local program (and what else the caller
                            // asked for) once the controller holds the change.
                            foreach (var action in onCompletedActions)
                            {
                                // Actions are dispatched to the main thread in the order given,
                                // and metadata synchronisation is analysed after all of them have
                                // been dispatched.
                                AsyncHelper.ExecuteActionInMainThread(action, true);
                            }

                            AnalyseMetadataSynchronization();
                        }
                        else
                        {
                            // If the send succeeds but the program update fails, the UnableToSend
                            // dialog reports it.
                            ShowOnlineChangeConfirmationDialog(
                                OnlineModificationEditErrors.UnableToSend,
                                LocalizationResources.OnlineModification_ConfirmMessage_UnableToSend);
                        }
                    }
                    else if (error == DeviceEditStatus.ApplicationInvalid)
                    {
                        // ApplicationInvalid marks the rung invalid and adds the
                        // online-modification error message instead of opening a dialog.
                        rung.RungViewModel.HasInvalidChanges = true;
                        _debugMessageService.AddOnlineModifErrorsMessage();
                    }
                    else
                    {
                        // Any other status is treated as a controller-side failure: the rung gets
                        // the PLC-changes flag, and the dialog shown is chosen from the status.
                        rung.RungViewModel.HasInvalidPlcChanges = true;
                        ShowOnlineChangeConfirmationDialog(GetOnlineModificationEditErrorsFromStatus(error));
                    }
                };
            // Worker progress is forwarded to the progress display. LockOperation runs before
            // RunWorkerAsync, so the unlock in the completion handler always pairs with a lock
            // already held.
            worker.ProgressChanged += (s, e) => UpdateProgress(new ProgressChangeEventArgs(e.ProgressPercentage));
            LockOperation(true);
            worker.RunWorkerAsync();
        }

        public void AddRungOnlineModifErrors()
        {
            // The message is added through the main thread, so this can be called from a worker
            // thread.
            AsyncHelper.ExecuteActionInMainThread(() => _debugMessageService.AddOnlineModifErrorsMessage());
        }

        public void ResetOnlineModifErrors()
        {
            // Clearing also runs on the main thread; a successful send calls this before the
            // program update, removing messages left by earlier failures.
            AsyncHelper.ExecuteActionInMainThread(() => _debugMessageService.ClearOnlineModifErrorsMessage());
        }

        #endregion LadderControlsCanExecute
    }
}
