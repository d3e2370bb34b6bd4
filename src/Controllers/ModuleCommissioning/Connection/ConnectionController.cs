/*
 * Drives connecting to a controller device, disconnecting, and moving a project between the PC and
 * the device. Each command has a CanExecute check built from ApplicationContext flags, the shared
 * polling service, the versioning controller and the selected device. The constructor resolves
 * services through the service locator, starts the polling singleton, wires handlers for device
 * changes, and builds the versioning controller, the simulator view model and the compilation
 * manager. A download calls LockOperation first. It then runs an asynchronous transfer whose
 * callback restores the polling state, refreshes devices, and either sends metadata before a
 * backup or records metadata checksums locally.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using PlcBehavior = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CtrlIo.ModularDeviceUtilities;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Microsoft.Practices.Prism.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Helpers;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        /// <summary>
        /// Used through Begin/End pairs: download transfers go through its callback, while the
        /// display buffer read blocks on its wait handle.
        /// </summary>
        private readonly IAsyncCodeGeneratorService _codeGeneratorService;
        private readonly IManagementLevelService _managementLevelService;
        private readonly ICatalogueService _catalogService;
        private readonly IProjectDirtyService _dirtyService;
        private readonly IUndoManager _undoManager;
        private readonly ISoMachineBasicContext _projectContext;
        private readonly IDebugMessageService _debugMessageService;
        private readonly IProgramValidationService _programValidationService;
        private readonly IProgramWorkspaceController _programController;
        private readonly IIndexedFunctionBlockService _indexService;
        /// <summary>
        /// These three are built in the constructor rather than resolved from the service locator.
        /// </summary>
        private readonly ConnectionDevicesController _connectionDevicesController;
        private readonly VersioningController _versioningController;
        private readonly ICompilationManager _compilationManager;
        /// <summary>
        /// Only changed through the setter, so the ProjectSaved subscription always follows the
        /// current instance.
        /// </summary>
        private MainController _mainController;
        /// <summary>
        /// The finalizer kills this process when the controller is collected.
        /// </summary>
        private Process _simulatorProcess;
        /// <summary>
        /// ConnectCommandCanExecute compares the selected device against this instance by
        /// reference, so the simulator can never be picked for a normal connection.
        /// </summary>
        private readonly ConnectedCpuViewModel _simulatorCpu;

        #region Public

        /// <summary>
        /// Typed as ConnectedCpuViewModel although the constructor stores a SimulatorCpuViewModel.
        /// </summary>
        public ConnectedCpuViewModel SimulatorCpuViewModel
        {
            get
            {
                return _simulatorCpu;
            }
        }

        /// <summary>
        /// Returns the same singleton on every call, so all users of this controller see one shared
        /// polling state.
        /// </summary>
        public ConnectionPollingService PollingService
        {
            get
            {
                return ConnectionPollingService.Instance;
            }
        }

        public string UserPassword {get; set;}
        public string DownloadPassword {get; set;}

        public MainController MainController
        {
            get
            {
                return _mainController;
            }
            set
            {
                // The equality check keeps ProjectSaved from being subscribed twice when the same
                // controller is assigned again; the old instance is unsubscribed before the swap.
                if (value != _mainController)
                {
                    if (_mainController != null)
                    {
                        _mainController.ProjectSaved -= OnMainControllerProjectSaved;
                    }

                    _mainController = value;

                    if (_mainController != null)
                    {
                        _mainController.ProjectSaved += OnMainControllerProjectSaved;
                    }
                }
            }
        }

        public ConnectionDevicesController ConnectionDevicesController
        {
            get
            {
                return _connectionDevicesController;
            }
        }

        public VersioningController VersioningController
        {
            get
            {
                return _versioningController;
            }
        }

        public ICompilationManager CompilationManager
        {
            get
            {
                return _compilationManager;
            }
        }

        /// <summary>
        /// The services are resolved before anything that might use them. The devices controller is
        /// created before the versioning controller, which receives this instance. The compilation
        /// manager is bound to the project that is current at construction time.
        /// </summary>
        public ConnectionController()
        {
            _codeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
            _managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            _catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            _dirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();
            _undoManager = ServiceLocator.Current.GetInstance<IUndoManager>();
            _projectContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
            _indexService = ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>();

            // PollingService is a singleton, so each construction calls Start and adds another
            // ConnectionStatusChanged handler to the same instance.
            PollingService.Start(3000L);
            PollingService.PropertyChanged += ConnectionStatusChanged;
            
            _connectionDevicesController = new ConnectionDevicesController();

            // The device handler is attached only if a device is already selected when the
            // controller is built.
            if (_connectionDevicesController.SelectedDevice != null)
            {
                _connectionDevicesController.SelectedDevice.PropertyChanged += OnDevicePropertyChanged;
            }

            _connectionDevicesController.PropertyChanged += OnConnectionDevicesControllerPropertyChanged;

            _versioningController = new VersioningController(this);

            _simulatorCpu = new SimulatorCpuViewModel();

            _compilationManager = new CompilationManager(CurrentProject);
        }

        #endregion

        #region Events

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign or invoke it
        /// directly.
        /// </summary>
        public EventHandler ConnectStarted;
        
        #endregion
        /// <summary>
        /// Any change to the watch lists reruns the metadata synchronization analysis.
        /// </summary>
        private void WatchListControllerOnWatchListsChanged(object sender, EventArgs eventArgs)
        {
            AnalyseMetadataSynchronization();    
        }
        /// <summary>
        /// Runs only when the garbage collector finalizes this object, so the simulator's lifetime
        /// is not tied to any explicit call here.
        /// </summary>
        ~ConnectionController()
        {
            KillSimulatorProcess();
        }

        /// <summary>
        /// Differs from ConnectCommandExecute only in passing false instead of true as the first
        /// argument to ConnectCommand.
        /// </summary>
        public void ConnectAndCompileCommandExecute()
        {
            LoggerExtension.LogInfo<ConnectionController>(this, "UserAction: ConnectAndCompileCommandExecute", new object[0]);
            this.ConnectCommand(false, true, false, null, true);
        }

        public void ConnectCommandExecute()
        {
            LoggerExtension.LogInfo<ConnectionController>(this, "UserAction: ConnectCommandExecute", new object[0]);
            this.ConnectCommand(true, true, false, null, true);
        }

        /// <summary>
        /// Only a serial device adds a consistency condition; every other device type leaves the
        /// flag true. For example, a serial device whose IsConfigurationConsistent is false makes
        /// this return false even when nothing is connected and no operation runs.
        /// </summary>
        public bool ConnectCommandCanExecute()
        {
            bool boolean = true;
            SerialCpuViewModel serialCpuViewModel = this._connectionDevicesController.SelectedDevice as SerialCpuViewModel;
            if (serialCpuViewModel != null)
            {
                boolean = serialCpuViewModel.IsConfigurationConsistent;
            }
            // Also false while an automatic update is shown as running, while polling waits for a
            // refresh, or when the devices view model returns non-empty text for the "UnitId" key.
            return !ApplicationContext.IsConnected && !ApplicationContext.OperationInProgress && !PollingService.WaitForRefresh && !ApplicationContext.IsSimuLaunched && this._connectionDevicesController.SelectedDevice != null && this._connectionDevicesController.SelectedDevice != this._simulatorCpu && boolean && !this._versioningController.AutoUpdateOnGoingVisibility && string.IsNullOrEmpty(this._connectionDevicesController.ConnectionViewModel.DevicesViewModel["UnitId"]);
        }
        #region DisconnectCommand

        /// <summary>
        /// Defaults to an asynchronous disconnect with no follow-up action, and always passes false
        /// as Disconnect's middle argument.
        /// </summary>
        public void DisconnectCommandExecute(bool synchronously = false, Action lastAction = null)
        {
            LoggerExtension.LogInfo<ConnectionController>(this, "UserAction: DisconnectCommandExecute", new object[0]);
            this.Disconnect(synchronously, false, lastAction);
        }

        public bool DisconnectCommandCanExecute()
        {
            // Disconnect is offered only once the versioning controller is ready to show, and
            // never while the simulator runs.
            return this._versioningController.ReadyToShow && !ApplicationContext.IsSimuLaunched;
        }

        #endregion

        #region UploadCommand

        public bool UploadCommandCanExecute()
        {
            // Upload is disabled when the project is already fully synchronized, even if uploading
            // is otherwise allowed.
            return this._versioningController.CanUpload && !this._versioningController.IsFullySynchronized && !ApplicationContext.IsSimuLaunched;
        }

        public void UploadCommandExecute()
        {
            LoggerExtension.LogInfo<ConnectionController>(this, "UserAction: UploadCommandExecute", new object[0]);
            this.Upload();
        }


        /// <summary>
        /// Starts the display buffer read with an empty callback and then blocks the calling thread
        /// on the wait handle until it completes. If the failure is exactly one
        /// BinaryCodeGeneratorException with ErrorCode 47, the method returns without reporting
        /// anything and leaves the project unchanged. Any other result goes to TestActionResult.
        /// </summary>
        private void ComputeDisplayBuffer(ProjectDescriptor uploadedProject)
        {
            var taskComputeDisplayBuffer = this._codeGeneratorService.BeginGetDisplayBuffer((iar2 =>
            {

            }), null);
            taskComputeDisplayBuffer.AsyncWaitHandle.WaitOne();
            var res = this._codeGeneratorService.EndGetDisplayBuffer(taskComputeDisplayBuffer);
            if (res.Success == false && res.ExecutionErrors.Count() == 1
                && res.ExecutionErrors.First() is BinaryCodeGeneratorException
                && (res.ExecutionErrors.First() as BinaryCodeGeneratorException).ErrorCode == 47)
            {
                return;
            }
            AsyncHelper.TestActionResult(res, false);
            // On success the serial line is forced to ASCII with a fixed modem reference before
            // the display configuration is loaded.
            if (res.Success)
            {
                uploadedProject.HardwareConfiguration.Plc.SerialLineConfiguration.Protocol = Entities.PLCObjects.SerialLine.Protocol.ASCII;
                ((BaseSerialLineEntity)uploadedProject.HardwareConfiguration.Plc.SerialLineConfiguration).ModemReference = "TMH2GDB";
                // The result must be this exact six-item tuple. LoadFromBuffer gets each byte
                // array ahead of the UInt32 that comes before it in the tuple: Item2 with Item1,
                // Item4 with Item3, Item6 with Item5.
                var displayBufferConfiguration = res.Result as Tuple<UInt32, Byte[], UInt32, Byte[], UInt32, Byte[]>;
                uploadedProject.DisplayConfiguration.LoadFromBuffer(uploadedProject.ManagementLevel, displayBufferConfiguration.Item2, displayBufferConfiguration.Item1, displayBufferConfiguration.Item4, displayBufferConfiguration.Item3, displayBufferConfiguration.Item6, displayBufferConfiguration.Item5);
            }
        }
        #endregion

        #region DownloadCommand
        public bool DownloadCommandCanExecute()
        {
            // Mirrors UploadCommandCanExecute, using CanDownload instead of CanUpload.
            return this._versioningController.CanDownload && !this._versioningController.IsFullySynchronized && !ApplicationContext.IsSimuLaunched;
        }

        public void DownloadCommandExecute()
        {
            // When only metadata differs on a connected, partially synchronized device, this path
            // sends just the metadata and backs up. It skips the full transfer, the vulnerability
            // prompt and the firmware and start-mode checks, and locks with false instead of true.
            if (this.DownloadMetadataCommandCanExecute())
            {
                this.LockOperation(false);
                this.DownloadMetadata(true, delegate
                {
                    this.DoBackupAction(false, true)();
                })();
                return;
            }
            // The vulnerability prompt comes before LockOperation, so cancelling here needs no
            // unlock.
            if (ProjectHelper.IsProjectVulnerable(this.CurrentProject))
            {
                QuestionResponses questionResponses = ServiceLocator.Current.GetInstance<INotifyUser>().Ask(LocalizationResources.ProjectVulnerablePopupMessage, QuestionResponses.OkCancel);
                if (questionResponses == QuestionResponses.Cancel)
                {
                    return;
                }
            }
            LoggerExtension.LogInfo<ConnectionController>(this, "UserAction: DownloadCommandExecute", new object[0]);    
            // From here on, every early return calls UnlockOperation(true, true) to release this
            // lock.
            this.LockOperation(true);
            // Step-1 firmware is rejected before anything is sent. A null device or null version
            // skips this check.
            if (this._connectionDevicesController.SelectedDevice != null && this._connectionDevicesController.SelectedDevice.FirmwareVersion != null && this._connectionDevicesController.SelectedDevice.FirmwareVersion.IsStep1)
            {
                MainController.AttachedView.Display(LocalizationResources.ObsoleteFirmwareVersion, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                UnlockOperation(true, true);
                return;
            }
            // Only the StartInRun and StartInStop modes trigger the warning. The localized mode
            // name is inserted into the message.
            if (CurrentProject.SoftwareConfiguration.CpuBehavior.StartingMode == StartingModes.StartInRun || CurrentProject.SoftwareConfiguration.CpuBehavior.StartingMode == StartingModes.StartInStop)
            {
                var behaviorDescription = EnumLocalizationHelper.GetEnumMemberLocalization(CurrentProject.SoftwareConfiguration.CpuBehavior.StartingMode);
                var questionResponse = ServiceLocator.Current.GetInstance<INotifyUser>().Ask(string.Format(LocalizationResources.WarningStartInRunCpuBehavior, behaviorDescription), QuestionResponses.OkCancel);
                if (questionResponse == QuestionResponses.Cancel)
                {
                    UnlockOperation(true, true);
                    return;
                }
            }
            // The state before the transfer is kept so the callback can restore it after the
            // Transferring phase, whether the transfer succeeds or fails.
            var previousState = this.PollingService.PlcState;
            this.PollingService.PlcState = PlcStates.Transferring;
            this._codeGeneratorService.BeginPcToPlcTransfert(this.CurrentProject, delegate(IAsyncResult t)
            {
                // The callback runs when the transfer completes. TestActionResult reports the
                // outcome before the state is restored and connected devices are refreshed.
                ActionResult result2 = this._codeGeneratorService.EndPcToPlcTransfert(t);
                AsyncHelper.TestActionResult(result2, false);
                this.PollingService.PlcState = previousState;
                this.PollingService.UpdateConnectedDevices(true, false);
                if (result2.Success)
                {
                    this.VersioningController.LockPassword();
                    // Metadata is sent after a successful transfer only if the device state is not
                    // InvalidFAWS and the management level supports metadata download.
                    if (this.PollingService.PlcState != PlcStates.InvalidFAWS && Supports.SupportsDownloadMetadata(this.CurrentProject.ManagementLevel))
                    {
                        // Without download protection, or with it inactive, metadata is sent
                        // without asking about the mode before settings are updated and the backup
                        // runs with (true, true). With protection active, metadata is skipped and
                        // the backup runs with (true, false). Both branches return without calling
                        // UnlockOperation here.
                        if (!Supports.SupportsDownloadProtection(this.CurrentProject.ManagementLevel) || !this.CurrentProject.GlobalProperties.ApplicationProtection.DownloadActive)
                        {
                            this.DownloadMetadata(false, delegate
                            {
                                this._compilationManager.UpdateDownloadSettings(this.CurrentProject);
                                this.DoBackupAction(true, true)();
                            })();
                            return;
                        }
                        this._compilationManager.UpdateDownloadSettings(this.CurrentProject);
                        this.DoBackupAction(true, false)();
                        return;
                    }
                    else
                    {
                        // When metadata cannot be sent, the project is still marked as
                        // synchronized with metadata, and both checksums are computed locally so
                        // later comparisons match what the device holds.
                        this._versioningController.IsSyncWithMetadata = true;
                        // The amount of free space picks the full or the light metadata builders.
                        // Both checksums always come from the same variant.
                        if (_versioningController.EnoughSpaceForMatadatasSending)
                        {
                            this.CurrentProject.MetadataChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadata(this.CurrentProject));
                            this.CurrentProject.MetadataProgramChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadataProgram(this.CurrentProject));
                        }
                        else
                        {
                            this.CurrentProject.MetadataChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildLightMetadatas(this.CurrentProject));
                            this.CurrentProject.MetadataProgramChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildLightMetadataProgram(this.CurrentProject));
                        }
                    }
                    this.UnlockOperation(true, true);
                    return;
                }
                // A failed transfer only releases the lock. No password lock, settings update or
                // backup happens.
                this.UnlockOperation(true, true);
            }, null, delegate(object s, ProgressChangeEventArgs e)
            {
                // Progress reports from the transfer are forwarded to the progress display.
                this.UpdateProgress(e);
            });
        }

        #endregion

        #region DownloadMetadataCommand

        /// <summary>
        /// The in-progress variant leaves out the OperationInProgress test, so the same conditions
        /// can be checked while an operation is already locked.
        /// </summary>
        public bool DownloadMetadataCommandCanExecute()
        {
            return !ApplicationContext.OperationInProgress && this.DownloadMetadataInProgressCanExecute();
        }

        private bool DownloadMetadataInProgressCanExecute()
        {
            // All six conditions must hold: connected and synced, not write protected, partially
            // synchronized, no pending refresh, not InvalidFAWS, and metadata download supported
            // by the management level.
            return ApplicationContext.ConnectedAndSync && this._versioningController.IsNotWriteProtected && this._versioningController.IsPartiallySynchronized && !this.PollingService.WaitForRefresh && this.PollingService.PlcState != PlcStates.InvalidFAWS && Supports.SupportsDownloadMetadata(this.CurrentProject.ManagementLevel);
        }


        /// <summary>
        /// Asks about vulnerability before locking, so a cancel leaves no lock to release.
        /// askChangeMetadataMode is passed through with no continuation.
        /// </summary>
        public void DownloadMetadataCommandExecute(bool askChangeMetadataMode)
        {
            if (ProjectHelper.IsProjectVulnerable(this.CurrentProject))
            {
                QuestionResponses questionResponses = ServiceLocator.Current.GetInstance<INotifyUser>().Ask(LocalizationResources.ProjectVulnerablePopupMessage, QuestionResponses.OkCancel);
                if (questionResponses == QuestionResponses.Cancel)
                {
                    return;
                }
            }
            this.LockOperation(false);
            this.DownloadMetadata(askChangeMetadataMode, null)();
        }

        #endregion
    }
}
