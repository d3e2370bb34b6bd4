/*
 * Drives the PLC simulator and the run, stop, initialize and compile commands of the commissioning
 * connection controller. The CanExecute methods turn the shared application context, the polling
 * state and the versioning flags into an enabled state. The Execute methods lock the operation,
 * chain asynchronous Begin/End calls on the code generator service, and end each path they show
 * with UnlockOperation. Launching the simulator runs open project, set Ethernet connection,
 * compile, generate the exchange file, start the process, connect and then transfer the project,
 * and it stops the simulator when a later step fails. Metadata download chooses between full and
 * light metadata through EnoughSpaceForMatadatasSending, which the launch and DownloadMetadata
 * itself both set and read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Microsoft.Practices.ServiceLocation;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        /// <summary>
        /// Returns the download as a deferred action instead of running it, so the caller chooses
        /// when and on which thread it starts; nothing is built or sent until the action is
        /// invoked. When askChangeMetadataMode is false, the earlier space decision stored on the
        /// versioning controller is reused and no question is asked. When actionWhenComplete is
        /// given, it replaces the final unlock, so a caller can chain more work after the transfer.
        /// </summary>
        private Action DownloadMetadata(bool askChangeMetadataMode, Action actionWhenComplete = null)
        {
            return new Action(() =>
            {
                // Both blobs are built first. The full forms are kept unless the metadata area is
                // too small, and metadatasProgram is used only for its checksum after a successful
                // transfer.
                byte[] metadatas = MetadatasHelper.BuildMetadata(CurrentProject);
                byte[] metadatasProgram = MetadatasHelper.BuildMetadataProgram(CurrentProject);

                if(askChangeMetadataMode)
                {
                    // Compares the full metadata size against the CPU's metadata area. For
                    // example, a 9000-byte blob with an 8192-byte area asks the user. A management
                    // level without partial sync never asks, and the code records that there is
                    // enough space.
                    if (Supports.SupportsPartiallySync(CurrentProject.ManagementLevel) && metadatas.Length > CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.MetadataAreaSize)
                    {
                        var response = ServiceLocator.Current.GetInstance<INotifyUser>()
                            .Ask(MessageHelper.GetMessage(42001410) ,QuestionResponses.Yes | QuestionResponses.Cancel);

                        // Cancel unlocks and returns without invoking actionWhenComplete, so a
                        // chained step such as PLC initialization does not run.
                        if(response == QuestionResponses.Cancel)
                        {
                            UnlockOperation(false, true);
                            return;
                        }
                        metadatas = MetadatasHelper.BuildLightMetadatas(CurrentProject);
                        metadatasProgram = MetadatasHelper.BuildLightMetadataProgram(CurrentProject);
                        // Stored so that later downloads with askChangeMetadataMode false send
                        // light metadata without asking again.
                        _versioningController.EnoughSpaceForMatadatasSending = false;
                    }
                    else
                    {
                        _versioningController.EnoughSpaceForMatadatasSending = true;
                    }
                } else if(!_versioningController.EnoughSpaceForMatadatasSending)
                {
                    // No question is asked on this path: an earlier answer of insufficient space
                    // forces the light forms here as well.
                    metadatas = MetadatasHelper.BuildLightMetadatas(CurrentProject);
                    metadatasProgram = MetadatasHelper.BuildLightMetadataProgram(CurrentProject);
                }

                // The transfer completes asynchronously. The callback ends it and reports any
                // failure through TestActionResult before deciding how to continue.
                _codeGeneratorService.BeginPcToPlcTransfertMetadata(metadatas, t =>
                {
                    var result = _codeGeneratorService.EndPcToPlcTransfertMetadata(t);

                    AsyncHelper.TestActionResult(result, false);

                    if (result.Success)
                    {
                        // The checksums are computed from exactly the bytes that were sent, full
                        // or light, so they describe what was transferred.
                        _versioningController.IsSyncWithMetadata = true;

                        CurrentProject.MetadataProgramChecksum = CodeGeneratorHelper.ComputeChecksum(metadatasProgram);
                        CurrentProject.MetadataChecksum = CodeGeneratorHelper.ComputeChecksum(metadatas);

                        // The desynchronized-with-application flag is cleared only after the
                        // metadata transfer itself has succeeded.
                        _codeGeneratorService.BeginSetMetadataDesynchroWithApp(false, i =>
                                                                               {
                                                                                   var result2 = _codeGeneratorService.EndSetMetadataDesynchroWithApp(i);
                                                                                   AsyncHelper.TestActionResult(result2, false);
                                                                                   if (result2.Success)
                                                                                   {
                                                                                       if (actionWhenComplete == null)
                                                                                       {
                                                                                           UnlockOperation(false, true);
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           // The continuation runs asynchronously through the
                                                                                           // delegate's BeginInvoke with an empty callback, and
                                                                                           // it then takes over the job of unlocking.
                                                                                           actionWhenComplete.BeginInvoke(e => {}, null);
                                                                                       }
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                       UnlockOperation(false, true);
                                                                                   }
                                                                               });
                    }
                    else
                    {
                        // A failed transfer still runs the continuation when one is given, so
                        // chained work goes ahead without fresh metadata. The sync flag and the
                        // checksums are left unchanged.
                        if (actionWhenComplete == null)
                        {
                            UnlockOperation(false, true);
                        }
                        else
                        {
                            actionWhenComplete.BeginInvoke(e => {}, null);
                        }
                    }
                }, null);
            });
        }

        /// <summary>
        /// Stop is offered only while the PLC is running and the project is synchronized; Run below
        /// is the mirror case for a stopped PLC.
        /// </summary>
        public bool StopCommandCanExecute()
        {
            return (_versioningController.ReadyToShow && PollingService.PlcState == PlcStates.Running && _versioningController.IsSynchronized);
        }
        
        public bool RunCommandCanExecute()
        {
            return (_versioningController.ReadyToShow && PollingService.PlcState == PlcStates.Stopped && _versioningController.IsSynchronized);
        }

        /// <summary>
        /// Needs both the context flag and a live process handle, so a simulator that has exited on
        /// its own disables the command.
        /// </summary>
        public bool StopSimulatorCommandCanExecute()
        {
            return (ApplicationContext.IsSimuLaunched && _simulatorProcess != null && !_simulatorProcess.HasExited && !ApplicationContext.OperationInProgress);
        }

        /// <summary>
        /// OnSimulatorExited is detached before stopping, so the kill performed by
        /// StopSimulatorCommandExecute does not reach that handler.
        /// </summary>
        public void StopSimulatorImmediately()
        {
            _simulatorProcess.Exited -= OnSimulatorExited;
            StopSimulatorCommandExecute();
        }

        /// <summary>
        /// The order matters. The undo stack is cleared and the connection is closed while the
        /// process is still alive, then any pending compilation is cancelled, and only then is the
        /// process killed. Nothing happens when there is no process or it has already exited.
        /// </summary>
        public void StopSimulatorCommandExecute()
        {
            if (_simulatorProcess != null && !_simulatorProcess.HasExited)
            {
                ServiceLocator.Current.GetInstance<IUndoManager>().ClearStack();

                Disconnect(true, true);
                _compilationManager.CancelLastCompilation();
                _simulatorProcess.Kill();
            }
        }
        
        /// <summary>
        /// Every condition must hold: no hardware configuration error, no connection, the simulator
        /// neither flagged nor alive, no operation in progress, application protection set, no
        /// automatic update showing, and an empty UnitId in the devices view model.
        /// </summary>
        public bool LaunchSimulatorCommandCanExecute()
        {
            return (!ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().HasHardwareConfigurationError &&
                    !ApplicationContext.IsConnected &&
                    !ApplicationContext.IsSimuLaunched &&
                    !ApplicationContext.OperationInProgress &&
                    (CurrentProject.GlobalProperties.ApplicationProtection.HasBeenSet) &&
                    (_simulatorProcess == null || _simulatorProcess.HasExited) &&
                    !_versioningController.AutoUpdateOnGoingVisibility &&
                    string.IsNullOrEmpty(_connectionDevicesController.ConnectionViewModel.DevicesViewModel["UnitId"]));
        }

        /// <summary>
        /// Builds three callbacks before starting anything, then runs the checks and the
        /// open-project step. The chain is open project, set Ethernet connection, CompileProgram,
        /// compileCallback, generateExchFileCallback, then connectCallback. errorMessages is shared
        /// by all of these callbacks and is shown when the chain stops at the simulator start or
        /// earlier.
        /// </summary>
        public void LaunchSimulatorCommandExecute()
        {
            this.LogInfo("UserAction: LaunchSimulatorCommandExecute");
            EnableValidation();
            ClearErrorsInHardwareView();

            var errorMessages = new List<ReportMessage>();

            ServiceLocator.Current.GetInstance<IUndoManager>().ClearStack();
            // Selects the simulator CPU as the target device, so the later connection steps
            // address it.
            _connectionDevicesController.SelectedDevice = _simulatorCpu;
            
            // Each exit path below is meant to reach UnlockOperation(true, true), which releases
            // this lock.
            LockOperation(true);

            // Last step of the chain: transfers the project to the simulator. On failure the
            // simulator is stopped, and the lock is released in either case.
            Action connectCallback = () => _codeGeneratorService.BeginPcToPlcTransfert(CurrentProject, t =>
            {
                var plcTransfertResult = _codeGeneratorService.EndPcToPlcTransfert(t);

                AsyncHelper.TestActionResult(plcTransfertResult, false);

                if (!plcTransfertResult.Success)
                {
                    StopSimulatorCommandExecute();
                }

                UnlockOperation(true, true);
            }, null, (s, e) => UpdateProgress(e));

            // Connects to the started simulator through BeginConnect and, on success, hands over
            // to connectCallback. On failure it stops the simulator and unlocks by itself.
            Action generateExchFileCallback = () => _codeGeneratorService.BeginConnect((s, e) => UpdateProgress(e), t =>
            {
                var result = _codeGeneratorService.EndConnect(t);

                AsyncHelper.TestActionResult(result, false);

                if (result.Success)
                {
                    connectCallback();
                }
                else
                {
                    StopSimulatorCommandExecute();
                    UnlockOperation(true, true);
                }
            }, null);


            // Runs after compilation. A failed build kills any live simulator and queues a
            // compilation error, but the exchange file is still generated. The queued error then
            // keeps the simulator from being started.
            Action compileCallback = () =>
            {
                if(!CurrentProject.IsBuilt)
                {
                    if (_simulatorProcess != null && !_simulatorProcess.HasExited)
                    {
                        _simulatorProcess.Kill();
                    }

                    errorMessages.Add(new ReportMessage(DeviceMessageLevel.Error,
                                        LocalizationResources.CompilationError,
                                        true));
                }
                _codeGeneratorService.BeginGenerateSimulatorExchangeFile(
                SimulatorHelper.ExchangeFilePath(), 
                (s, e) => UpdateProgress(e), 
                t =>
                {
                    // simulatorStarted stays false on every path except a successful start. That
                    // single flag decides whether the failure report and the unlock below run.
                    var simulatorStarted = false;
                    var generateFileResult = _codeGeneratorService.EndGenerateSimulatorExchangeFile(t);
                    var alreadyRunning = SimulatorHelper.IsRunning();

                    // An already running simulator, or any error queued earlier, skips the
                    // generation check and the start; the already-running case adds its own
                    // message.
                    if (alreadyRunning || errorMessages.Any())
                    { 
                        if (alreadyRunning)
                        {
                             errorMessages.Add(new ReportMessage(DeviceMessageLevel.Error,
                                LocalizationResources.ErrorSimulatorAlreadyRunning,
                                true));
                        }
                    }
                    else
                    {
                        AsyncHelper.TestActionResult(generateFileResult, false);
                        if (generateFileResult.Success)
                        {
                            try
                            {
                                // Reset so the debug branch can attach to an existing process.
                                // When that branch finds none, or is skipped, a new process is
                                // started instead.
                                _simulatorProcess = null;
                                if (SimulatorHelper.IsDebugSimu())
                                {
                                    MainController.AttachedView.Display("Click OK to continue",
                                                                    LocalizationResources.lblSimulator,
                                                                    InformationLevel.Information);
                                    _simulatorProcess = SimulatorHelper.GetSimulatorProcess();
                                }
                                if(_simulatorProcess == null)
                                {
                                    _simulatorProcess = SimulatorHelper.Start();
                                }
                                // EnableRaisingEvents must be true for the Exited event to be
                                // raised at all.
                                _simulatorProcess.EnableRaisingEvents = true;
                                _simulatorProcess.Exited += OnSimulatorExited;
                                // IsSimuLaunched is set from IsFullyStarted. A process that has
                                // started but is not ready leaves both flags false and falls
                                // through to the failure path.
                                ApplicationContext.IsSimuLaunched = simulatorStarted = SimulatorHelper.IsFullyStarted();
                            }
                            catch (Exception ex)
                            {
                                // A start failure is only logged here; simulatorStarted stays
                                // false, and the report below informs the user.
                                this.LogError("Exception while executing simulator with argument {0}: {1}", 
                                              SimulatorHelper.ExchangeFilePath(), ex);
                            }

                            if (simulatorStarted)
                            {
                                generateExchFileCallback();
                            }
                        }
                    }

                    // Failure path: kills a live process, adds SimulatorDoesNotRespond to the
                    // queued messages and shows them all. For example, after a failed build the
                    // user sees the compilation error followed by this message.
                    if (!simulatorStarted)
                    {
                        if (_simulatorProcess != null && !_simulatorProcess.HasExited)
                        {
                            _simulatorProcess.Kill();
                        }

                        errorMessages.Add(new ReportMessage(DeviceMessageLevel.Error,
                                        LocalizationResources.SimulatorDoesNotRespond,
                                        true));

                        if (errorMessages.Count > 0)
                        {
                            ((ICommonView)MainController.AttachedView).ShowReportMessages(
                                errorMessages, LocalizationResources.TitleCanNotLaunchSimulator, true);
                        }
                        UnlockOperation(true, true);
                    }
                }, null);
            }; 

            // Hardware errors and program errors are checked before any asynchronous work. Each
            // one shows its own message and unlocks at once.
            if ((ApplicationContext.HardwareStatus == MessageLevel.Error)
                || (ApplicationContext.HardwareStatus == MessageLevel.Fatal))
            {
                errorMessages.Add(new ReportMessage(DeviceMessageLevel.Error, 
                    LocalizationResources.SimulatorHardwareError, true));
                ((ICommonView)MainController.AttachedView).ShowReportMessages(
                    errorMessages, LocalizationResources.TitleCanNotLaunchSimulator, true);
                UnlockOperation(true, true);
            }
            else if (!CanCompileApplication())
            {
                errorMessages.Add(new ReportMessage(DeviceMessageLevel.Error, 
                    LocalizationResources.ErrorInProgram, true));
                ((ICommonView)MainController.AttachedView).ShowReportMessages(
                    errorMessages, LocalizationResources.TitleCanNotLaunchSimulator, true);
                UnlockOperation(true, true);
            }
            else
            {

                // The same space test as in DownloadMetadata, asked once here. Its answer is
                // stored on the versioning controller and reused by later metadata downloads that
                // do not ask.
                if (Supports.SupportsPartiallySync(CurrentProject.ManagementLevel) && (MetadatasHelper.BuildMetadata(CurrentProject).Length > CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.MetadataAreaSize))
                {
                    _versioningController.EnoughSpaceForMatadatasSending = false;
                    var response = ServiceLocator.Current.GetInstance<INotifyUser>()
                        .Ask(MessageHelper.GetMessage(42001410), QuestionResponses.Yes | QuestionResponses.Cancel);

                    if (response == QuestionResponses.Cancel)
                    {
                        UnlockOperation(true, true);
                        return;
                    }
                }
                else
                {
                    _versioningController.EnoughSpaceForMatadatasSending = true;
                }
                // Opens the project with the catalog version that matches the project's management
                // level.
                _codeGeneratorService.BeginOpenProject(CurrentProject, _managementLevelService.GetCatalogVersionFromMntLevel(this.CurrentProject.ManagementLevel),
                        t =>
                        {
                            var openProjectResult = _codeGeneratorService.EndOpenProject(t);

                            AsyncHelper.TestActionResult(openProjectResult, true);

                            if (openProjectResult.Success)
                            {
                                // Builds the address of the local simulator. The port is appended
                                // only when it differs from 502, so port 1502 gives
                                // localhost:1502.
                                var host = "localhost";
                                var port = SimulatorHelper.GetListeningPort();
                                if (port != 502)
                                    host = string.Concat(host, ":", port);

                                _codeGeneratorService.BeginSetEthernetConnection(CurrentProject, host,
                                    _connectionDevicesController.ConnectionViewModel.DevicesViewModel.UnitId, "3000", "5000",
                                    (s, e) => UpdateProgress(e),
                                    (t2) =>
                                    {
                                        var setEthernetConnection = _codeGeneratorService.EndSetEthernetConnection(t2);

                                        AsyncHelper.TestActionResult(setEthernetConnection, false);

                                        if (setEthernetConnection.Success)
                                        {
                                            // When compilation finishes, CompileProgram calls
                                            // compileCallback, which continues the launch chain.
                                            CompileProgram(true, false,
                                                compileCallback, (s, e) => UpdateProgress(e));
                                        }
                                        else
                                        {
                                            UnlockOperation(true, true);
                                        }
                                    },
                                    null);
                            }
                            else
                            {
                                // Maps open-project messages to report levels: Warning stays a
                                // warning, Error and any level above it become errors, and all
                                // other levels become information.
                                errorMessages.AddRange(openProjectResult.ExecutionMessages.Select(compilationError =>
                                    new ReportMessage(compilationError.Level == ErrorLevel.Warning ? DeviceMessageLevel.Warning
                                        : compilationError.Level >= ErrorLevel.Error ? DeviceMessageLevel.Error : DeviceMessageLevel.Information,
                                        compilationError.Message, true)));

                                ((ICommonView) MainController.AttachedView).ShowReportMessages(
                                    errorMessages, LocalizationResources.TitleCanNotLaunchSimulator, true);
                                UnlockOperation(true, true);
                            }
                        }, null);
            }
        }

        /// <summary>
        /// Initialize is refused while the PLC is running, disconnected or absent, and also when
        /// the project is not synchronized.
        /// </summary>
        public bool InitializeCommandCanExecute()
        {
            return _versioningController.ReadyToShow && _versioningController.IsSynchronized && PollingService.PlcState != PlcStates.Running 
                && PollingService.PlcState != PlcStates.Disconnected && PollingService.PlcState != PlcStates.Absent;                
        }

        /// <summary>
        /// Asks the metadata and backup questions synchronously first, and Cancel on either one
        /// returns before locking. The PLC state is set to Initializing, and the completion
        /// callback restores previousState.
        /// </summary>
        public void InitializeCommandExecute()
        {
            this.LogInfo("UserAction: InitializeCommandExecute");
            var previousState = PollingService.PlcState;
            PollingService.PlcState = PlcStates.Initializing;
            var resetMetadata = false;
            var realizeBackup = false;
            var forceDeconnection = false;

            if (MainController.AttachedView != null)
            {
                // When metadata can be downloaded, Yes sends it before initialization and No
                // initializes without it.
                if (DownloadMetadataCommandCanExecute())
                {
                    var response = MainController.AttachedView.Ask(CommonLocalizationResources.PopupMetadataDesynchronizedMessage,
                         CommonLocalizationResources.PopupConfirmationTitleMessage, InformationLevel.Question, QuestionResponses.No | QuestionResponses.Yes | QuestionResponses.Cancel);

                    if (response == QuestionResponses.Cancel)
                    {
                        return;
                    }

                    resetMetadata = (response == QuestionResponses.Yes);
                }

                // A backup is offered only on a real PLC. Yes requests a backup during
                // initialization, No forces a disconnect afterwards, and either answer clears
                // HasOnlineChange.
                if (!ApplicationContext.IsSimuLaunched && BackupHelper.AskDoBackup())
                {
                    var response = MainController.AttachedView.Ask(CurrentProject.HasOnlineChange
                        ? LocalizationResources.AskForBackupDisconnect
                        : LocalizationResources.AskForBackup,
                        LocalizationResources.QuestionMessageTitle,
                        InformationLevel.Information, QuestionResponses.No | QuestionResponses.Yes | QuestionResponses.Cancel);

                    if (response == QuestionResponses.Cancel)
                    {
                        return;
                    }

                    realizeBackup = (response == QuestionResponses.Yes);
                    forceDeconnection = !realizeBackup;
                    CurrentProject.HasOnlineChange = false;
                }
            }

            // Built as an action so it can either run directly or be chained after
            // DownloadMetadata.
            var initCallback =
                new Action(() => _codeGeneratorService.BeginInitializePlc(realizeBackup, t =>
                {
                    AsyncHelper.TestActionResult(_codeGeneratorService.EndInitializePlc(t), false);
                    PollingService.PlcState = previousState;
                    // Refreshes the connected devices once the previous state has been restored.
                    PollingService.UpdateConnectedDevices(true, false);
                    if (forceDeconnection)
                    {
                        Disconnect(true, true);
                        _compilationManager.CancelLastCompilation();
                    }
                    UnlockOperation(false, true);
                }, null));

            LockOperation(false);

            // With metadata reset, DownloadMetadata asks about space and then runs initCallback as
            // its continuation, even after a failed transfer. Its own Cancel skips initialization.
            if (resetMetadata)
            {
                DownloadMetadata(true, initCallback).BeginInvoke(e=>{},null);
            }
            else
            {
                initCallback.BeginInvoke(e=>{},null);
            }
        }

        public void CompileCommandExecute(object param)
        {
            CompileAction(null, true);
        }

        /// <summary>
        /// Compiles through ConnectCommand and first offers to apply pending edits in the current
        /// view. The validation suspension flag is saved before EnableValidation and restored once
        /// ConnectCommand returns.
        /// </summary>
        public void CompileAction(Action endCompileCallback = null, bool showProgressBar = true)
        {
            this.LogInfo("Compile Program");
            var validationStatut = ProgramValidationService.Instance.UserSuspendValidation;
            EnableValidation();
            var mainView = _mainController.AttachedView;

            if ((mainView != null) && mainView.CanApplyChangesInTheCurrentView())
            {
                mainView.AskApplyChangesInTheCurrentView();
            }

            ConnectCommand(false, true, true, endCompileCallback, showProgressBar);
            ProgramValidationService.Instance.UserSuspendValidation = validationStatut;
        }

        /// <summary>
        /// Compilation is allowed only offline: not connected, no operation in progress and no
        /// simulator launched.
        /// </summary>
        public bool CompileCommandCanExecute(object param)
        {
            return !ApplicationContext.IsConnected && !ApplicationContext.OperationInProgress && !ApplicationContext.IsSimuLaunched;
        }

        /// <summary>
        /// Comparison needs upload to be possible, a built project and permission to view the
        /// project.
        /// </summary>
        public bool ComparePcAnPlcProjectsCommandCanExecute()
        {
            return UploadCommandCanExecute() && CurrentProject.IsBuilt && CanViewProject;
        }
    }
}
