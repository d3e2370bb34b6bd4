/*
 * Checks and follow-up actions for a connected controller: whether an online rung edit fits in
 * program memory, whether project metadata and program checksums match the controller, how to undo
 * one online modification, wiring to program workspace events, and callbacks that end asynchronous
 * operations. The code generator service calls are made synchronously: each Begin call gets an
 * empty callback and the thread blocks on AsyncWaitHandle before calling End.
 * AnalyseMetadataSynchronization reads checksums stored on CurrentProject, writes sync flags to
 * the versioning controller, and then reads one of those flags back, so the order of its steps
 * matters. SubscribeProgramWorkspaceHandlers and UnsubscribeProgramWorkspaceHandlers are meant to
 * be called in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    ///<summary>
    /// Product part of the ConnectionController class, which manages connection/import actions.
    ///</summary>
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region UI controls events

        /// <summary>
        /// Returns false and marks the rung as having invalid changes when the diff is missing or
        /// the edit needs more program lines than are free; otherwise returns true. It blocks the
        /// calling thread while it queries the code generator service.
        /// </summary>
        public bool CanModifyProgramOnline(RungController modifiedRung, List<InstructionModification> changes, int linesToInsert)
        {
            // A null change list means no diff could be computed, so the edit is rejected before
            // any capacity query is made.
            if (changes == null)
            {
                modifiedRung.RungViewModel.HasInvalidChanges = true;
                // The rung may have no attached view, in which case only the view model flag
                // records the error.
                if (modifiedRung.AttachedView != null)
                {
                    modifiedRung.AttachedView.DisplayOnlineModificationErrors(new List<string>
                    {
                        LocalizationResources.LadderOnlineChange_CannotComputeDiff
                    }, false);
                }
                return false;
            }
            var codeGeneratorServiceClient = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
            var maxAvailableLines = 0u;
            var programLinesUsedCount = 0u;
            // The empty callback plus WaitOne makes this asynchronous query behave as a blocking
            // call.
            var programLineInfoAsyncResult = codeGeneratorServiceClient.BeginGetProgramLineInfo(t => { }, null);
            programLineInfoAsyncResult.AsyncWaitHandle.WaitOne();
            var programLineInfoResult = codeGeneratorServiceClient.EndGetProgramLineInfo(programLineInfoAsyncResult);
            if (programLineInfoResult.Success)
            {
                // A successful result is read as a uint array: index 0 is the maximum number of
                // lines and index 1 is the number in use. If the call fails or the result is not
                // such an array, both stay 0.
                var lineCounts = programLineInfoResult.Result as uint[];
                if (lineCounts != null)
                {
                    maxAvailableLines = lineCounts[0];
                    programLinesUsedCount = lineCounts[1];
                }
            }
            // A maximum of 0 skips the capacity check entirely, so an unknown line budget lets the
            // edit through.
            if (maxAvailableLines != 0)
            {
                // Example: a maximum of 1000 with 990 used leaves 10 free lines, so inserting 12
                // lines is rejected and inserting 10 is accepted. The uint/int comparison is done
                // as long, so a negative linesToInsert never fails.
                var freeLines = maxAvailableLines - programLinesUsedCount;
                if (freeLines < linesToInsert)
                {
                    modifiedRung.RungViewModel.HasInvalidChanges = true;
                    if (modifiedRung.AttachedView != null)
                    {
                        modifiedRung.AttachedView.DisplayOnlineModificationErrors(new List<string>
                        {
                            string.Format(LocalizationResources.LadderOnlineChange_MaxLinesExceeded)
                        }, false);
                    }
                    return false;
                }
            }

            return true;
        }


        #endregion

        #region CodeGenerator async actions

        /// <summary>
        /// Compares locally computed checksums with those stored on the project and reports the
        /// result to the code generator service. A default ActionResult is returned when the
        /// management level does not support metadata download, when not connected, or when the
        /// selected rung holds invalid changes.
        /// </summary>
        public ActionResult AnalyseMetadataSynchronization()
        {
            var actionResult = new ActionResult();
            var hasInvalidRuns = _programController.GetSelectedRungController() != null && _programController.GetSelectedRungController().RungViewModel.HasInvalidChanges;
            if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsDownloadMetadata(CurrentProject.ManagementLevel) && ApplicationContext.IsConnected && !hasInvalidRuns)
            {
                // Runs before any metadata is built from the project below.
                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildTempMemoriesRelations();
                // A stored checksum of 0 skips this block, leaving IsSyncWithMetadata and
                // EnoughSpaceForMatadatasSending at whatever values they held before.
                if (CurrentProject.MetadataChecksum != 0)
                {
                    byte[] metadata = MetadatasHelper.BuildMetadata(CurrentProject);
                    bool isSynctWithMetadata;

                    // When partial sync is supported and the full metadata is larger than the
                    // CPU's metadata area, the light metadata is checked instead and the shortage
                    // of space is recorded.
                    if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsPartiallySync(CurrentProject.ManagementLevel) && metadata.Length > ((DeviceObject)CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.MetadataAreaSize)
                    {
                        isSynctWithMetadata = CurrentProject.MetadataChecksum == CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildLightMetadatas(CurrentProject));
                        _versioningController.EnoughSpaceForMatadatasSending = false;
                    }
                    else
                    {
                        isSynctWithMetadata = CurrentProject.MetadataChecksum == CodeGeneratorHelper.ComputeChecksum(metadata);
                        _versioningController.EnoughSpaceForMatadatasSending = true;
                    }

                    VersioningController.IsSyncWithMetadata = isSynctWithMetadata;
                }

                // Starts from the versioning controller's own full-sync state and is replaced only
                // when a program checksum is stored.
                bool isSyncWithAppWithOutMetadata = _versioningController.IsFullySynchronized;
                if (CurrentProject.MetadataProgramChecksum != 0)
                {
                    // Reads the flag set in the block above (or its earlier value), so the program
                    // checksum is computed from the same light or full variant chosen for the
                    // metadata.
                    if (!_versioningController.EnoughSpaceForMatadatasSending)
                    {
                        isSyncWithAppWithOutMetadata = CurrentProject.MetadataProgramChecksum == CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildLightMetadataProgram(CurrentProject));
                    }
                    else
                    {
                        isSyncWithAppWithOutMetadata = CurrentProject.MetadataProgramChecksum == CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadataProgram(CurrentProject));
                    }
                }

                //Download metadata can help if only metadata are not sync
                if (!isSyncWithAppWithOutMetadata && DownloadMetadataInProgressCanExecute())
                {
                    // After downloading metadata, the service is told the metadata is no longer
                    // out of sync with the application.
                    DownloadMetadataCommandExecute(false);
                    AsyncResultWithProgress<object> result = _codeGeneratorService.BeginSetMetadataDesynchroWithApp(false, t => { }, null);
                    result.AsyncWaitHandle.WaitOne();
                    actionResult = _codeGeneratorService.EndSetMetadataDesynchroWithApp(result);
                }
                else if (VersioningController.IsSynchronized)
                {
                    // Otherwise, when synchronized, the service is told the metadata is out of
                    // sync exactly when the metadata checksum check failed.
                    AsyncResultWithProgress<object> result = _codeGeneratorService.BeginSetMetadataDesynchroWithApp(!VersioningController.IsSyncWithMetadata, t => { }, null);
                    result.AsyncWaitHandle.WaitOne();
                    actionResult = _codeGeneratorService.EndSetMetadataDesynchroWithApp(result);
                }
            }
            return actionResult;
        }

        #endregion

        #region Undo Modifications
        /// <summary>
        /// Undo Online modifications
        /// </summary>
        public bool UndoOnlineModification(IInstructionModification modificationToUndo, RungController rung, bool transactionMode)
        {
            // Without a rung, nothing can be undone.
            if (rung == null)
            {
                return false;
            }
            InstructionModification modificationToApply;
            // Builds the inverse modification. An insert becomes a delete of the same instruction
            // at the same line, and a delete becomes an insert. A replace swaps the instruction
            // and its backup and restarts progress at None.
            switch (modificationToUndo.Type)
            {
                case ModificationType.Insert:
                    modificationToApply = new InstructionModification(modificationToUndo.Instruction, modificationToUndo.Line, ModificationType.Delete, modificationToUndo.Progress);
                    break;
                case ModificationType.Delete:
                    modificationToApply = new InstructionModification(modificationToUndo.Instruction, modificationToUndo.Line, ModificationType.Insert, modificationToUndo.Progress);
                    break;
                case ModificationType.Replace:
                    modificationToApply = new InstructionModification(modificationToUndo.BackupInstruction, modificationToUndo.Line, ModificationType.Replace, ModificationProgress.None) { BackupInstruction = modificationToUndo.Instruction };
                    break;
                // An unknown modification type yields no inverse, so the method returns false
                // without applying anything.
                default:
                    modificationToApply = null;
                    break;
            }
            // Short-circuit: DoOnlineModification runs only when an inverse exists, and it
            // receives the rung's current compiled instruction count.
            return modificationToApply != null && DoOnlineModification(modificationToApply, rung, rung.Entity.BodyCompiledInstructions.Count, transactionMode, true);
        }

        #endregion

        #region ProgramWorkspaceController Events
        /// <summary>
        /// Attaches handlers for program property changes, the selected POU controller and watch
        /// list changes. Subscribing twice without unsubscribing attaches each handler twice, so
        /// each event would fire it twice.
        /// </summary>
        public void SubscribeProgramWorkspaceHandlers()
        {
            _programController.PropertyChanged += ProgramControllerOnPropertyChanged;
            SubscribePouController(_programController.SelectedPouController);
            _programController.WatchListController.WatchListsChanged += WatchListControllerOnWatchListsChanged;
        }

        /// <summary>
        /// Mirrors SubscribeProgramWorkspaceHandlers handler for handler. It uses the POU
        /// controller selected at the time of the call, which must be the one that was subscribed
        /// for the detach to match.
        /// </summary>
        public void UnsubscribeProgramWorkspaceHandlers()
        {
            _programController.PropertyChanged -= ProgramControllerOnPropertyChanged;
            UnSubscribePouController(_programController.SelectedPouController);
            _programController.WatchListController.WatchListsChanged -= WatchListControllerOnWatchListsChanged;
        }
        #endregion

        #region AsyncCallback

        /// <summary>
        /// CallbackEndAsynchRestorePlcApplication
        /// </summary>
        private void CallbackEndAsynchRestorePlcApplication(Task<ActionResult> t)
        {
            // Checks the finished task's result, then releases the operation lock with false; the
            // other two task callbacks below follow the same pattern.
            AsyncHelper.TestTaskActionResult(t);
            UnlockOperation(false);
        }

        /// <summary>
        /// CallbackEndUploadPlcMachineDescription
        /// </summary>
        private void CallbackEndUploadPlcMachineDescription(Task<ActionResult> t)
        {
            AsyncHelper.TestTaskActionResult(t);
            UnlockOperation(false);
        }

        /// <summary>
        /// CallbackEndDownloadProjectTransfert
        /// </summary>
        private void CallbackEndDownloadProjectTransfert(Task<ActionResult> t)
        {
            AsyncHelper.TestTaskActionResult(t);
            UnlockOperation(false);
        }

        /// <summary>
        /// Checks if a MotionTaskTable is configured.
        /// </summary>
        private static bool IsMotionTaskTableConfigured(MotionTaskTable motionTaskTable)
        {
            return motionTaskTable.IsConfigured;
        }

        /// <summary>
        /// Empty asynchronous callback
        /// </summary>
        private static void EmptyAsyncCallbackHelperInBackGroundMethod(IAsyncResult iar) {}

        private void CallbackEndSetCatalogVersion(IAsyncResult asyncResult)
        {
            // Ends the catalog version call and releases the lock with true, unlike the task-based
            // callbacks above, which pass false.
            AsyncHelper.TestActionResult(_codeGeneratorService.EndSetCatalogVersion(asyncResult));
            UnlockOperation(true);
        }

        #endregion
    }
}
