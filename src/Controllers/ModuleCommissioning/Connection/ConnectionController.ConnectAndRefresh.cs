/*
 * Connects the commissioning controller to a PLC, uploads its program and rebuilds the local IL
 * and rung state from it. ConnectAction wraps the code generator's asynchronous connect and
 * reports its messages. It then offers a firmware update or a retry, or updates the connected and
 * running flags on the main thread through SetIsConnected. Upload asks the user to confirm, checks
 * metadata desynchronization, sets the catalog version and only then starts the PLC-to-PC
 * transfer. RestaureUploadedProject opens a received program into a temporary descriptor before
 * passing it to UploadProject. RefreshPouIlCode, RefreshAllRungsIlCode and TryToConvertInLadder
 * regenerate IL text, mark rungs as convertible and try to convert them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.IlInstructionTranslators;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    ///     Connection Controller
    /// </summary>
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region ConnectAction

        /// <summary>
        /// Returns the connect step as a deferred action, so nothing is sent until the caller
        /// invokes it. The completion callback ends in one of four outcomes: firmware prompt,
        /// retry, device-gone error, or the normal state update. currentCpu is captured so the
        /// callback can look it up in the device lists as they stand after the attempt.
        /// </summary>
        private Action ConnectAction(ConnectedCpuViewModel currentCpu)
        {
            return () =>
            {
                _codeGeneratorService.BeginConnect(
                    (s, e) => this.UpdateProgress(e),
                    t =>
                    {
                        var status = _codeGeneratorService.EndConnect(t);
                        // error starts empty and collects text from messages first, then errors.
                        // For example, one message "A" and one error "B" give "A\nB\n", and the
                        // retry prompt is appended after that.
                        string error = string.Empty;
                        // A null status skips the message collection and the firmware check, so
                        // error falls back to the generic failure text below.
                        if (status != null)
                        {
                            if (status.ExecutionMessages.Any())
                            {
                                error = status.ExecutionMessages.Aggregate(
                                    error, (current, message) => current + (message.Message + "\n"));
                            }

                            if (status.ExecutionErrors.Count > 0)
                            {
                                error = status.ExecutionErrors.Aggregate(
                                    error, (current, message) => current + (message.Message + "\n"));
                            }

                            // When any execution message carries this error id, the user is asked
                            // about a firmware update instead of a retry. The operation is
                            // unlocked before the optional update, and the callback returns
                            // without touching the connected state.
                            if (status.ExecutionMessages.Any(x => x.ErrorId == 42000006))
                            {
                                var response = MainController.AttachedView.Ask(error, LocalizationResources.WarningMessageTitle, InformationLevel.Question, QuestionResponses.Yes | QuestionResponses.No);
                                UnlockOperation(true, true);
                                if (response == QuestionResponses.Yes)
                                {
                                    VersioningController.AutomaticallyUpdateFirmware();
                                }
                                return;
                            }
                        }

                        // Keeps the dialog from being empty, for example when a failed attempt
                        // produced no messages at all.
                        if (string.IsNullOrEmpty(error))
                        {
                            error = LocalizationResources.connectionFailedMsg;
                        }


                        // Here, testing if the module is still in device list if error occurred in code generator.
                        // If not treat as a pullout
                        error += "\n" + CommonLocalizationResources.lblRetry;

                        // Serial and USB CPUs are searched in the local device list and every
                        // other CPU type in the Ethernet list. Contains is used, so the result
                        // depends on this view model still being found in that list after the
                        // attempt.
                        var isDeviceStillReachable = currentCpu is SerialCpuViewModel || currentCpu is UsbCpuViewModel
                                                         ? ConnectionDevicesController.ConnectionViewModel.
                                                               DevicesViewModel.LocalDevices.Contains(currentCpu)
                                                         : ConnectionDevicesController.ConnectionViewModel.
                                                               DevicesViewModel.EthernetDevices.Contains(currentCpu);
                        // If whe are still connected
                        if (isDeviceStillReachable)
                        {
                            // Only an explicit unsuccessful status triggers the retry question. A
                            // null status or a successful one falls straight through to the state
                            // update below.
                            if (status != null && !status.Success)
                            {
                                var response = MainController.AttachedView.Ask(
                                    error,
                                    LocalizationResources.WarningMessageTitle,
                                    InformationLevel.Question,
                                    QuestionResponses.Yes | QuestionResponses.No);

                                // Yes restarts the whole connect through ConnectCommand and
                                // returns without calling UnlockOperation on this path. Any other
                                // answer falls through, and SetIsConnected then receives false.
                                if ((response & QuestionResponses.Yes) == QuestionResponses.Yes)
                                {
                                    this.ConnectCommand(true, true, false, null, true);
                                    return;
                                }
                            }
                        }
                            // The device has been disconnected
                        else
                        {
                            // Reached when the CPU is no longer in its list, which is handled like
                            // a pull-out. An error is shown, the operation is unlocked and the
                            // state update is skipped.
                            MainController.AttachedView.Display(
                                "device disconnected",
                                LocalizationResources.ErrorMessageTitle,
                                InformationLevel.Error);
                            UnlockOperation(true, true);
                            return;
                        }

                        // Do the command continuation on the main thread
                        // Which can then handle future actions on a sub thread
                        AsyncHelper.ExecuteActionInMainThread(
                            () =>
                            {
                                // The refresh is forced first so that PlcState reflects the device
                                // before it is read for the running flag.
                                this.PollingService.ForceRefresh();

                                // The running flag is taken only when going from disconnected to a
                                // successful connection. An already connected session keeps its
                                // current IsRunning value.
                                if (!ApplicationContext.IsConnected && status != null && status.Success)
                                {
                                    this.SetIsRunning(this.PollingService.PlcState == PlcStates.Run);
                                }

                                // Success alone decides the connected state, so a null status and
                                // a declined retry both set it to false. The undo history is
                                // cleared after every such state update.
                                this.SetIsConnected(status != null && status.Success);
                                _undoManager.ClearStack();
                            });
                        // Runs on every path that reaches the state update, after the main-thread
                        // action has been handed to AsyncHelper.
                        UnlockOperation(true, true);
                    },
                    null);
            };
        }

        /// <summary>
        /// Begin the compilation
        /// </summary>
        /// <param name="compileCallback">Callback for the compilation</param>
        private void BeginCompilationAction(Action compileCallback)
        {
            // Points the code generator at an Ethernet connection to localhost. It uses the
            // current unit id and the timeout from GetUmasMaxTimeoutWithOffset, converted to a
            // string. compileCallback is chained only when this setup succeeds.
            var timeoutOffset = ConnectionHelper.GetUmasMaxTimeoutWithOffset().ToString();
            this._codeGeneratorService.BeginSetEthernetConnection(
                this.CurrentProject,
                "localhost",
                this._connectionDevicesController.ConnectionViewModel.DevicesViewModel.UnitId,
                timeoutOffset,
                "20",
                (s2, e2) => this.UpdateProgress(e2),
                t2 =>
                    {
                        var status = _codeGeneratorService.EndSetEthernetConnection(t2);
                        // The status is handed to TestActionResult before its Success flag is
                        // read.
                        AsyncHelper.TestActionResult(status);
                        if (status.Success)
                        {
                           compileCallback();
                        }
                        else
                        {
                            // On failure compileCallback never runs. IncludeMetadata is set to
                            // true, the same value EndCompilationAction sets, and the operation is
                            // unlocked.
                            CurrentProject.IncludeMetadata = true;
                            this.UnlockOperation(true, true);
                        }
                    },
                null);
        }

        /// <summary>
        /// End of the compilation
        /// </summary>
        /// <param name="callback">Callback to execute when all connection and compilation</param>
        /// <returns>Action to execute to close the end compilation</returns>
        private Action EndCompilationAction(Action callback = null)
        {
            // Closes a compile chain by setting IncludeMetadata to true and unlocking. The
            // optional callback runs last, after the unlock has already happened.
            return () =>
                {
                    CurrentProject.IncludeMetadata = true;
                    UnlockOperation(true, true);
                    if (callback != null)
                    {
                        callback();
                    }
                };
        }

        #endregion

        /// <summary>
        ///     Sets the connected state of the controller
        /// </summary>
        public void SetIsConnected(bool connected, bool synchronious = false)
        {
            // Buffer sizes are updated on every call, before either branch, with the synchronous
            // flag passed through.
            BuffersSizesHelper.UpdateBufferSize(synchronious);

            // On disconnect, several steps run before IsConnected turns false. The watch list is
            // stopped, the selected rung's pending and invalid markers are cleared,
            // OnlineChangeSentNotBackup is reset and the device lists are refreshed.
            if (!connected)
            {
                WatchListHelper.Instance.StopWatchList();

                var currentPouController = this._programController.GetSelectedRungController();
                if (currentPouController != null)
                {
                    currentPouController.RungViewModel.HasInvalidChanges = false;
                    currentPouController.RungViewModel.HasPendingChanges = false;
                }

                CurrentProject.OnlineChangeSentNotBackup = false;
                ConnectionDevicesController.RefreshLists();
            }

            // The flag changes between the two branches. On connect, the watch list starts only
            // after IsConnected is true, and its sync mode comes from IsSyncWithPlc.
            ApplicationContext.IsConnected = connected;

            if (connected)
            {
                WatchListHelper.Instance.StartWatchList(ApplicationContext.IsSyncWithPlc);
                // StackDeactivation on connect is paired with UnStackDeactivation on disconnect,
                // both called with true, so connect and disconnect calls need to stay matched.
                this._dirtyService.StackDeactivation(true);
                this.ConnectionDevicesController.StoreLastConnectedDevice();
            }
            else
            {
                // Online modification errors are reset only when disconnecting.
                ResetOnlineModifErrors();
                this._dirtyService.UnStackDeactivation(true);
            }
        }

        /// <summary>
        ///     Sets the IsRunning state of the controller
        /// </summary>
        private void SetIsRunning(bool running)
        {
            ApplicationContext.IsRunning = running;
        }

        /// <summary>
        ///     Uploads the project from the PLC
        /// </summary>
        private void Upload()
        {
            // The whole upload sits inside this check, so without an attached view nothing is
            // asked, released, locked or transferred.
            if (this.MainController.AttachedView != null)
            {
                // If deep dirty, ask for remark
                if (!this.CurrentProject.IsDefaultProject || this.CurrentProject.IsDeepDirty())
                {
                    // The question is asked when the project is not the default one or when it is
                    // deep dirty. Only Yes continues; any other answer returns before the project
                    // is released or the operation locked.
                    var remarkResult = this.MainController.AttachedView.Ask(
                        CommonLocalizationResources.UploadQuestionMsg,
                        LocalizationResources.dlgRemarkTitle,
                        InformationLevel.Question,
                        QuestionResponses.Yes | QuestionResponses.No);

                    if (remarkResult != QuestionResponses.Yes)
                    {
                        return;
                    }
                }

                // When the application was launched by an external application, the current
                // project is kept and not released.
                if (!SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication)
                {
                    // At uploading, we need to release a non default project to avoid
                    // an ERR_ALREADY_EXIST from Code generator.
                    this.CurrentProject.ReleaseProject();
                }

                // The upload and its catalog preparation are only defined here as actions. They
                // run later, in the order catalog version first and then transfer, and only once
                // the checks below pass.
                Action uploadAction =
                    () =>
                    {
                        // The transfer uses the PLC application's management level, and
                        // BeginReadUploadCompleted handles its completion. Progress is the last
                        // argument here, unlike in the other Begin calls in this class.
                        this._codeGeneratorService.BeginPlcToPcTransfert(
                            this._versioningController.LevelPlcApplication,
                            this.BeginReadUploadCompleted,
                            null,
                            (s, e) => this.UpdateProgress(e));
                    };

                Action beginUpload = () =>
                    {
                        // The catalog for the PLC application's management level is loaded
                        // locally, then the same version is set in the code generator. The
                        // transfer is started from that call's completion callback, so it never
                        // begins before the version is set.
                        var cataVersion =
                            _managementLevelService.GetCatalogVersionFromMntLevel(this._versioningController.LevelPlcApplication);
                        _catalogService.LoadCatalog(cataVersion, false);

                        this._codeGeneratorService.BeginSetCatalogVersion(
                            cataVersion,
                            (iar) =>
                            {
                                AsyncHelper.TestActionResult(this._codeGeneratorService.EndSetCatalogVersion(iar));
                                uploadAction.Invoke();
                            },null);
                    };

                bool proceedWithUpload = true;
                // The desynchronization check runs only for levels that support downloading
                // metadata. For other levels the upload goes ahead without this question.
                if (Supports.SupportsDownloadMetadata(this._versioningController.LevelPlcApplication))
                {
                    // The callback is empty. The call is made synchronous by waiting on the wait
                    // handle before EndGetMetadataDesynchroWithApp, so the calling thread blocks
                    // until the answer arrives.
                    var asyncResult = this._codeGeneratorService.BeginGetMetadataDesynchroWithApp((callback) => { return; }, null);

                    // Wait for the response
                    asyncResult.AsyncWaitHandle.WaitOne();
                    var readDesynchroStatus = this._codeGeneratorService.EndGetMetadataDesynchroWithApp(asyncResult);
                    // Result is cast directly to bool. True means the user must answer Yes to
                    // continue.
                    var isMetadataDesynchronized = (bool)readDesynchroStatus.Result;
                    if (this.MainController.AttachedView != null)
                    {
                        if (isMetadataDesynchronized)
                        {
                            proceedWithUpload = this.MainController.AttachedView.Ask(
                                CommonLocalizationResources.PopupMetadataDesynchronizedUploadMessage,
                                CommonLocalizationResources.PopupConfirmationTitleMessage,
                                InformationLevel.Question,
                                QuestionResponses.Yes | QuestionResponses.No) == QuestionResponses.Yes;
                        }
                    }
                }

                if (proceedWithUpload)
                {
                    // The lock is taken only after every check has passed, so a cancelled upload
                    // leaves the operation unlocked.
                    this.LockOperation(true);
                    beginUpload();
                }
            }
        }

        /// <summary>
        /// Collects the rungs of an IL/Ladder POU, or of every element of a Grafcet POU. It
        /// registers usages for the temporary addresses of rungs with multiple function blocks,
        /// then tries to convert each eligible rung. Any other controller type yields no rungs, so
        /// only the usage registration runs. A POU without a controller throws
        /// InvalidOperationException.
        /// </summary>
        public void TryToConvertInLadder(ProgramOrganizationUnits pou)
        {
            var pouController = this._programController.GetPouController(pou);
            if (pouController == null)
            {
                throw new InvalidOperationException("The poucontroller cannot be null when uploading");
            }

            var rungControllers = new List<RungController>();
            var ilLadderController = pouController as IlLadderController;
            if (ilLadderController != null)
            {
                rungControllers.AddRange(ilLadderController.Rungs);
            }
            else
            {
                var grafcetController = pouController as GrafcetController;
                if (grafcetController != null)
                {
                    foreach (var stepPouController in grafcetController.GrafcetElementControllers)
                    {
                        rungControllers.AddRange(stepPouController.Rungs);
                    }
                }
            }

            // The addresses are read through the internal parser engine interface. Each resulting
            // descriptor is registered as user logic usage with false, unlike the true used below
            // for descriptors added by a conversion.
            var multiFbAddresses = ((IInternalParserEngine)ServiceLocator.Current.GetInstance<IInstructionParserEngine>()).GetAddressesTempOfRungWithMultipleFb();
            if (multiFbAddresses.Any())
            {
                var instances = new UsedAndEqUsedDescriptors(multiFbAddresses);
                foreach (var descriptor in instances.Descriptors)
                {
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.UseDescriptor(descriptor, CommonLocalizationResources.UserLogicUsage, false);
                }
            }

            foreach (var rungController in rungControllers)
            {
                // A rung is tried only when its CanConvert flag is set, for instance by
                // RefreshAllRungsIlCode, and the validation service also allows the conversion.
                if (rungController.CanConvert && this._programValidationService.CanRungBeConverted(rungController, true, true))
                {
                        // Loop validation is switched off only around BuildLadderProgram. The
                        // previous value is put back on both the success and the failure branch.
                        var disableLoopValidation = this._programValidationService.DisableLoopValidation;
                        this._programValidationService.DisableLoopValidation = true;
                        if (this._programValidationService.BuildLadderProgram(rungController, false, true))
                        {
                            this._programValidationService.DisableLoopValidation = disableLoopValidation;
                            // Descriptors are read once before the language switch and validation
                            // and once after. IlLadderOldAndNewDescriptors is built from both
                            // sets, and each entry in its DescriptorsAdded is registered with
                            // true.
                            var oldDescriptors =
                            ServiceLocator.Current.GetInstance<IProgramUsagesService>().GetRungControllerUsedAndEqUsedDescriptors(rungController);

                        // After a successful build, the rung is switched to the first entry of
                        // RungController.Languages and then validated as a ladder rung.
                        rungController.UpdateSelectedLanguageAfterConversion(RungController.Languages[0], true);

                        this._programValidationService.ValidateLadderRung(rungController);
                        var totalDescriptors =
                            ServiceLocator.Current.GetInstance<IProgramUsagesService>().
                                GetRungControllerUsedAndEqUsedDescriptors(rungController);

                        var usages = new IlLadderOldAndNewDescriptors(oldDescriptors, totalDescriptors);
                        foreach (var descriptorName in usages.DescriptorsAdded)
                        {
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.UseDescriptor(
                                descriptorName, CommonLocalizationResources.UserLogicUsage, true);
                        }
                    }
                    else
                    {
                        this._programValidationService.DisableLoopValidation = disableLoopValidation;
                    }
                }
            }
        }

        /// <summary>
        ///     Refresh all the chain of pou containing il
        /// </summary>
        /// <param name="pou"></param>
        public void RefreshPouIlCode(ProgramOrganizationUnits pou)
        {
            // For a Grafcet POU, every transition and then every step has its rungs refreshed and
            // its body code generated, followed by GenerateAllGrafcetStepsIlCode. An IL/Ladder POU
            // is refreshed directly. A missing controller for the POU, a transition or a step
            // throws InvalidOperationException and leaves the refresh half done.
            var currentPou = this._programController.GetPouController(pou);
            if (currentPou == null)
            {
                throw new InvalidOperationException("The poucontroller cannot be null when uploading");
            }

            var grafcetPouController = currentPou as GrafcetController;

            // Going trough steps and transitions to refresh il even out of step content
            if (grafcetPouController != null)
            {
                var grafcetPou = grafcetPouController.Pou;
                // A Grafcet controller whose Pou is null is skipped without error.
                if (grafcetPou != null)
                {
                    var transitionsPou = grafcetPou.Elements.OfType<GrafcetTransition>();
                    foreach (var transitionPou in transitionsPou)
                    {
                        var transition = this._programController.GetPouController(transitionPou.TransitionPou);
                        if (transition == null)
                        {
                            throw new InvalidOperationException("The transitionPouController cannot be null when uploading");
                        }
                        RefreshAllRungsIlCode(transition);
                        transition.GenerateBodyCode();

                    }
                    
                    var stepsPou = grafcetPou.Elements.OfType<GrafcetNodeStep>();
                    foreach (var stepPou in stepsPou)
                    {
                        var step = this._programController.GetPouController(stepPou.StepIlLadderPou);
                        if (step == null)
                        {
                            throw new InvalidOperationException("The stepPouController cannot be null when uploading");
                        }

                        RefreshAllRungsIlCode(step);
                        step.GenerateBodyCode();
                    }

                    // Runs only after all transition and step bodies have been generated.
                    grafcetPouController.GenerateAllGrafcetStepsIlCode();
                }
            }

            // A controller that is neither Grafcet nor IL/Ladder matches neither check, and
            // nothing is refreshed.
            var ilLadderController = currentPou as IlLadderController;
            if (ilLadderController != null)
            {
                RefreshAllRungsIlCode(ilLadderController);
                ilLadderController.GenerateBodyCode();
            }
        }

        /// <summary>
        ///     Refresh all IL code for the Ladder Controller
        /// </summary>
        /// <param name="ilLadderController"></param>
        public static void RefreshAllRungsIlCode(IlLadderController ilLadderController)
        {
            // For each rung entity, the rung is marked convertible when any instruction line
            // starts with MULTIFB or BLK_UDFB, and its pending and invalid markers are cleared.
            // Its compiled list is then rebuilt. A missing rung controller throws, leaving the
            // earlier rungs already processed.
            foreach (RungEntity rungEntity in ilLadderController.Pou.RungEntities)
            {
                var rungController = ilLadderController.GetRungController(rungEntity.Id);
                if (rungController == null)
                {
                    throw new InvalidOperationException("The rungController cannot be null when uploading");
                }

                var instructions = new List<string>
                {
                    "MULTIFB",
                    "BLK_UDFB"
                };

                // Only the start of the line is compared. "BLK_UDFB x" matches, but a line that
                // merely contains MULTIFB later does not.
                if (rungController.InstructionLines.Any(i => i.InstructionLineEntity != null &&
                    !string.IsNullOrEmpty(i.InstructionLineEntity.InstructionLine) &&
                    instructions.Any(inst => i.InstructionLineEntity.InstructionLine.StartsWith(inst))))
                {
                    // CanConvert is only ever set to true here. A rung without those prefixes
                    // keeps whatever value it already had.
                    rungController.CanConvert = true;
                }

                rungController.RungViewModel.HasInvalidChanges = false;
                rungController.RungViewModel.HasPendingChanges = false;
                // The compiled list is cleared and refilled, so it becomes an exact copy of the
                // instruction lines. For example, two instruction lines give a two-entry list in
                // the same order.
                rungEntity.CompiledInstructionList.Clear();

                foreach (InstructionLineEntity nlineEntity in rungEntity.InstructionLines)
                {
                    rungEntity.CompiledInstructionList.Add(nlineEntity.InstructionLine);
                }
            }
        }

        /// <summary>
        /// Reset all the local list
        /// </summary>
        public void ResetLocalLists()
        {
            // Clears the context of the shared translator instance. InstructionPostTreatment uses
            // a separate instance of its own.
            IlInstructionTranslatorManager.Instance.ClearContext();
        }

        /// <summary>
        /// Do the post treatment after loading a project containing Il code
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor</param>
        public static void InstructionPostTreatment(ProjectDescriptor projectDescriptor)
        {
            // A translator is created for this project descriptor and disposed once every line of
            // every IL/Ladder POU has been translated back in place. Each line is translated with
            // its own POU as context.
            using (var translator = new IlInstructionTranslatorManager(projectDescriptor))
            {
                var ilLadderPous = projectDescriptor.SoftwareConfiguration.GetAllIlLadderPous();

                foreach (var ilLadderPou in ilLadderPous)
                {
                    foreach (var rungEntity in ilLadderPou.RungEntities)
                    {
                        foreach (var instructionLineEntity in rungEntity.InstructionLines)
                        {
                            // Process the instruction to replace the temp words
                            instructionLineEntity.InstructionLine = translator.TranslateBack(
                                ilLadderPou,
                                instructionLineEntity.InstructionLine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Force the recompilation
        /// </summary>
        public void ForceNextCompilation()
        {
            this._compilationManager.ForceNextCompilation();
        }

        /// <summary>
        /// Minimize an simulator process
        /// </summary>
        public void ForceMinimizeSimulator()
        {
            if (this._simulatorProcess != null)
            {
                // The helper is handed the minimized target window state.
                ProcessHelper.UpdateProcessWindowState(this._simulatorProcess, ProcessHelper.SW_SHOWMINIMIZED);
            }
        }

        /// <summary>
        /// Rebuilds an uploaded program without loading into the current project's descriptor.
        /// Metadata from the upload result is restored into a new descriptor carrying the PLC
        /// management level, and the temporary file is loaded into that descriptor. UploadProject
        /// then receives it together with the current project.
        /// </summary>
        public void RestaureUploadedProject(
            FileInfo tempFile,
            ActionResult uploadTask,
            ManagementLevel plcManagementLevel,
            bool fromReadImage = false)
        {
            //Read received metadata from buffer to local metadata entity
            var metaDatasOnlyFromPLCMetaEntity = uploadTask.Result as MetaDataEntity;

            //Create a temporary descriptor for Open (we don't wish to change the actual descriptor)
            var descriptorJustToOpen = new ProjectDescriptor(false)
            {
                ManagementLevel = plcManagementLevel
            };

            // The user function and function block indexes are updated only after the metadata has
            // been restored into the temporary descriptor.
            MetadatasHelper.RestoreLightMetadatas(metaDatasOnlyFromPLCMetaEntity, descriptorJustToOpen);

            // Update some names linked to indexes
            descriptorJustToOpen.SoftwareConfiguration.UpdateUserFunctionPouIndexes();
            descriptorJustToOpen.SoftwareConfiguration.UpdateUserFunctionBlockPouIndexes();

            // Open uploaded program in the descriptor
            bool isFullyDecompilable;
            // The multi-operand helper lives only for the load and the memory-word evaluation, and
            // it is disposed before UploadProject runs.
            using (var workerMultiOperand = new MultiOperandInstructionsUpload(descriptorJustToOpen))
            {
                TwidoProjectHelper.LoadProjectFromTwidoFile(
                    tempFile,
                    out isFullyDecompilable,
                    descriptorJustToOpen,
                    true,
                    fromUpload: true,
                    multiOperandInstructionsUpload: workerMultiOperand);
                // The total is read after the load. When EvaluateMemoryWordAllocation returns
                // true, that total is written back, replacing whatever value the evaluation left.
                var memoryWordsCount = descriptorJustToOpen.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber;
                if (workerMultiOperand.EvaluateMemoryWordAllocation(ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as IInternalParserEngine))
                {
                    descriptorJustToOpen.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber = memoryWordsCount;
                }
            }

            UploadProject(descriptorJustToOpen, this.CurrentProject, metaDatasOnlyFromPLCMetaEntity, fromReadImage);
            if (isFullyDecompilable)
            {
                ResetOnlineModifErrors();
            }
            else
            {
                AddRungOnlineModifErrors();
            }
            // The connected devices are updated last, after the project state and the error
            // markers are settled.
            this.PollingService.UpdateConnectedDevices(true, false);
        }
    }
}
