/*
 * Rebuilds a project from a PLC upload so it can be compared with a provided project, and builds
 * the deferred actions that open a PLC connection. RestaureUploadedProjectForCompare loads
 * uploaded data into a fresh ProjectDescriptor, then passes it to UploadProject, which enriches it
 * and loads it into the caller's project. ConfigureConnection returns an action that picks a
 * Begin*Connection call on the code generator service from the view model's runtime type. Each of
 * those calls forwards progress to the caller and finishes through SetConnectionCallback. The
 * static flag TwidoProjectHelper.AddFunctionBlockUsage is set to true only around the file load.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    #region

    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.ServiceProcess;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload;
    using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
    using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;

    #endregion

    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region Public Methods

        public void RestaureUploadedProjectForCompare(
            ProjectDescriptor providedProject,
            FileInfo tempFile,
            ActionResult uploadTask,
            ManagementLevel plcManagementLevel)
        {
            // The as cast yields null when the upload result is not a MetaDataEntity, and that
            // null goes straight into the light metadata restore.
            var fileMetaDataEntity = uploadTask.Result as MetaDataEntity;
            // The new project takes the PLC's management level, so the later capability checks in
            // UploadProject (display, prenaming, indexed blocks) follow the PLC's level, not the
            // provided project's.
            var createdProject = new ProjectDescriptor(false) { ManagementLevel = plcManagementLevel };

            MetadatasHelper.RestoreLightMetadatasForCompare(fileMetaDataEntity, createdProject);
            // This static flag stays true for the load and for the memory word evaluation below,
            // and is reset to false only after the using block ends.
            Business.ProjectManagement.Twido.TwidoProjectHelper.AddFunctionBlockUsage = true;
            // The helper gathers multi-operand instructions during the load and is disposed only
            // after its allocation and unregistration steps have run on that data.
            using (var multiOperandInstructionsUploadHelper = new MultiOperandInstructionsUpload(createdProject))
            {

                // The load reports through this out value, but the result is discarded.
                bool ignoreUploadedLayout1;
                // fromUpload and the helper are passed so the loader feeds uploaded instructions
                // into the helper for the two steps that follow.
                Business.ProjectManagement.Twido.TwidoProjectHelper.LoadProjectFromTwidoFile(
                    tempFile,
                    out ignoreUploadedLayout1,
                    createdProject,
                    true,
                    fromUpload: true,
                    multiOperandInstructionsUpload: multiOperandInstructionsUploadHelper
                );

                // The as cast gives null when the located engine does not implement
                // IInternalParserEngine, and that null is passed on unchanged.
                var parserEngine =
                    ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as IInternalParserEngine;

                // Memory word allocation is evaluated before the rungs are unregistered, because
                // it works on rungs the helper registered during the load.
                multiOperandInstructionsUploadHelper.EvaluateMemoryWordAllocation(parserEngine);
                multiOperandInstructionsUploadHelper.UnregisterAllRungWithMultiFbs();
            }

            Business.ProjectManagement.Twido.TwidoProjectHelper.AddFunctionBlockUsage = false;

            // The freshly built project fills UploadProject's first parameter and the caller's
            // project becomes endedProject. Passing null metadata makes UploadProject skip every
            // metadata-guarded step and set both checksums to zero.
            this.UploadProject(createdProject, providedProject, null);
        }

        /// <summary>
        /// providedProject is the working project that gets enriched. endedProject receives the
        /// result through LoadAfterUpload, and its checksums are then set. fromReadImage is only
        /// passed through to that load.
        /// </summary>
        private void UploadProject(
    ProjectDescriptor providedProject,
    ProjectDescriptor endedProject,
    MetaDataEntity metadataEntity,
    bool fromReadImage = false)
        {

            // The completion callback is empty. WaitOne blocks the calling thread until the call
            // ends, so the async Begin/End pair runs synchronously here.
            var waiterGetExpanderIndex = this._codeGeneratorService.BeginGetExpanderIndex(result => { }, null);
            waiterGetExpanderIndex.AsyncWaitHandle.WaitOne();

            var getExpanderIndexResult = this._codeGeneratorService.EndGetExpanderIndex(waiterGetExpanderIndex);

            // An expander is added only when the result is an int other than -1. For example, a
            // result of 2 calls AddExpander(2, …), while -1 or a non-int result adds nothing.
            if (getExpanderIndexResult.Result is int && (int)getExpanderIndexResult.Result != -1)
            {
                var expanderIndex = (int)getExpanderIndexResult.Result;
                PlcHelper.AddExpander(expanderIndex, providedProject);
            }

            // Applies only to levels without display step 2 support and only when metadata is
            // present. The modem reference is copied from the metadata.
            if (!providedProject.ManagementLevel.SupportsDisplayStep2() && null != metadataEntity)
            {
                providedProject.HardwareConfiguration.Plc.SerialLineConfiguration.ModemReference =
                    metadataEntity.ModemReference;
                // The match is exact and case-sensitive, because string.Equals(string) compares
                // ordinally. Only this one reference switches the serial protocol to Modbus, and
                // other references leave the protocol as it is.
                if (!string.IsNullOrEmpty(providedProject.HardwareConfiguration.Plc.SerialLineConfiguration.ModemReference) &&
                    providedProject.HardwareConfiguration.Plc.SerialLineConfiguration.ModemReference.Equals("TMH2GDB"))
                {
                    providedProject.HardwareConfiguration.Plc.SerialLineConfiguration.Protocol = Entities.PLCObjects.SerialLine.Protocol.Modbus;
                }
            }

            if (providedProject.ManagementLevel.SupportsIndexedFunctionBlocks())
            {
                this.UpdateUdfbCollection(providedProject);
            }

            // I/O, the display buffer and the IO scanner are computed before the first CPU check.
            // The display buffer step runs only on levels with display step 1.
            this.ComputeAnalogIos(providedProject);
            this.ComputeDigitalIos(providedProject);

            if (providedProject.ManagementLevel.SupportsDisplayStep1())
            {
                this.ComputeDisplayBuffer(providedProject);
            }

            this.ComputeIoScannerConfiguration(providedProject);

            // CheckCpu runs three times: here on the computed configuration, again after metadata
            // restore, and finally on endedProject after LoadAfterUpload. Each run sees the
            // project state at that moment.
            PlcHelper.CheckCpu(providedProject.HardwareConfiguration.Plc.Cpu.Reference, providedProject);

            if (null != metadataEntity && providedProject.ManagementLevel.SupportsPrenaming())
            {
                // The PlcObjects instance lives only for the prenaming call and is disposed right
                // after it.
                using (var plcObjects = new JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects(providedProject, null))
                {
                    PlcHelper.GetSystemObjectPrenaming(plcObjects, providedProject, providedProject.HardwareConfiguration.Plc.Cpu);
                }
            }

            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            // This restore runs even when metadataEntity is null. Only the modem, prenaming, bus
            // coupler and checksum steps are guarded against null.
            MetadatasHelper.RestoreMetadatas(metadataEntity, providedProject, managementLevelService);

            PlcHelper.CheckCpu(providedProject.HardwareConfiguration.Plc.Cpu.Reference, providedProject);
            ProjectConsistency.CheckProjectConsistency(providedProject, false, false);

            if (null != metadataEntity)
            {
                // The project version passed in is the one the service reports for the project's
                // management level.
                MetadatasHelper.RestoreBuscouplerModuleExtension(
                    metadataEntity.BuscouplerModuleExtensionMetadata,
                    providedProject,
                    managementLevelService,
                    managementLevelService.GetProjectVersion(providedProject.ManagementLevel));
            }

            this.ComputeNetworkObjectFallback(providedProject);
            this.ComputeSmsFunctionBlockConfiguration(providedProject);

            // Post-treatment runs after the network fallback and the SMS function block steps, as
            // the last change to the working project before it is loaded into endedProject.
            InstructionPostTreatment(providedProject);

            // The motion task table configuration is given as a callback, so LoadAfterUpload
            // decides when to apply it to the project it is handed.
            endedProject.LoadAfterUpload(
                providedProject,
                (x) =>
                this.ComputeMotionTaskTableConfiguration(x)
                ,
                fromReadImage);

            PlcHelper.CheckCpu(endedProject.HardwareConfiguration.Plc.Cpu.Reference, endedProject);

            if (null != metadataEntity)
            {
                // Both checksums are computed from endedProject after the load, so they describe
                // the final loaded state. The versioning controller's space flag is set only on
                // this path.
                endedProject.MetadataProgramChecksum =
                    CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadataProgram(endedProject));
                endedProject.MetadataChecksum =
                    CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadata(endedProject));
                this._versioningController.EnoughSpaceForMatadatasSending = true;
            }
            else
            {
                // Without metadata, both checksums are set to zero instead of being computed.
                endedProject.MetadataChecksum = 0x0000;
                endedProject.MetadataProgramChecksum = 0x0000;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Configures the connection.
        /// </summary>
        /// <param name="configuredCpu">The configured cpu.</param>
        /// <param name="callbackAction">The callback action.</param>
        /// <param name="updateProgressAction">The update progress action.</param>
        /// <returns>
        ///     Action for begin get connection
        /// </returns>
        public Action ConfigureConnection(ConnectedCpuViewModel configuredCpu, Action callbackAction, Action<ProgressChangeEventArgs> updateProgressAction)
        {
            // Nothing connects until the returned action is invoked. When configuredCpu is null,
            // the action does nothing.
            return
                () =>
                    {
                        if (null != configuredCpu)
                        {
                            // The type tests run in order, and a view model that matches an
                            // earlier test never reaches a later branch.
                            if (configuredCpu is ModemCpuViewModel)
                            {
                                var modemCpu = configuredCpu as ModemCpuViewModel;

                                // Serial settings, dialing data, the AT init command and escape
                                // characters all come from the modem view model. The unit id comes
                                // from the shared devices view model, and the Modbus keep flag
                                // comes from the project.
                                this._codeGeneratorService.BeginSetSerialConnection(
                                    this.CurrentProject,
                                    modemCpu.GetComPortNumber(),
                                    this._connectionDevicesController.ConnectionViewModel.DevicesViewModel.UnitId,
                                    modemCpu.GetBaudRate(),
                                    modemCpu.GetDataBits(),
                                    modemCpu.GetParity(),
                                    modemCpu.GetStopBits(),
                                    modemCpu.ResponseTime,
                                    modemCpu.TimeBetweenFrames,
                                    modemCpu.PhoneNumber,
                                    modemCpu.GetAtInitCommand(),
                                    modemCpu.EscapeChars,
                                    this.CurrentProject.GlobalProperties.KeepModbusParameters,
                                    modemCpu.AutomaticTimeBetweenFrames,
                                    (sender, e) =>
                                    {
                                        // Progress is forwarded only when the caller supplied a
                                        // handler. The same guard is repeated in every branch.
                                        if (updateProgressAction != null)
                                        {
                                            updateProgressAction(e);
                                        }
                                    },
                                    timerCallbackResult => this.SetConnectionCallback(timerCallbackResult, configuredCpu, callbackAction),
                                    null);
                            }
                            else if (configuredCpu is SerialCpuViewModel)
                            {
                                // The plain serial path uses fixed values: 19200 baud, "1" stop
                                // bit, and "5" for the field in the position the modem branch uses
                                // for time between frames. The UMAS timeout goes in the response
                                // time position, and the modem-only fields are empty strings.
                                int umasTimeout = ConnectionHelper.GetUmasMaxTimeoutWithOffset();
                                var umasTimeoutStr = umasTimeout.ToString();

                                var serialCpu = configuredCpu as SerialCpuViewModel;

                                this._codeGeneratorService.BeginSetSerialConnection(
                                    this.CurrentProject,
                                    serialCpu.ComPort, 
                                    this._connectionDevicesController.ConnectionViewModel.DevicesViewModel.UnitId,
                                    "19200",
                                    string.Empty,
                                    string.Empty,
                                    "1",
                                    umasTimeoutStr,
                                    "5",
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    this.CurrentProject.GlobalProperties.KeepModbusParameters,
                                    false,
                                    (sender, e) =>
                                    {
                                        if (updateProgressAction != null)
                                        {
                                            updateProgressAction(e);
                                        }
                                    },
                                    timerCallbackResult => this.SetConnectionCallback(timerCallbackResult, configuredCpu, callbackAction),
                                    null);
                            }
                            else if (configuredCpu is UsbCpuViewModel)
                            {
                                // If the debug host process is found, the gateway check is
                                // short-circuited and never called. Otherwise the gateway must be
                                // running or start successfully before the USB connection is
                                // attempted.
                                Process[] processName = Process.GetProcessesByName("JaldeMex.SoMachineBasic.ServicesDebugHost");

                                if (!processName.Any() && !GatewayServiceHelper.CheckRunningAndTryToStart())
                                {
                                    this.LogError("Cannot ask USB connection to PLC because Machine Expert - Basic gateway is not running.");
                                    // The fault message is shown through the main thread because
                                    // this action can run on another thread.
                                    AsyncHelper.ExecuteActionInMainThread(() =>
                                    {
                                        this.MainController.AttachedView.Display(
                                            LocalizationResources.GatewayServiceNotRunningMessage,
                                            LocalizationResources.ErrorMessageTitle,
                                            InformationLevel.Fault);
                                    });

                                    // No Begin call is made on this path, so SetConnectionCallback
                                    // never runs. UnlockOperation is called here directly instead.
                                    this.UnlockOperation();
                                }
                                else
                                {
                                    if (processName.Any())   
                                        this.LogInfo("ServicesDebugHost is running");
                                    // The USB connection needs only the device key, the UMAS
                                    // timeout and the unit id. It has no serial parameters.
                                    int umasTimeout = ConnectionHelper.GetUmasMaxTimeoutWithOffset();
                                    var umasTimeoutStr = umasTimeout.ToString();

                                    this._codeGeneratorService.BeginSetUsbConnection(
                                        this.CurrentProject,
                                        ((UsbCpuViewModel)configuredCpu).Key,
                                        umasTimeoutStr,
                                        this._connectionDevicesController.ConnectionViewModel.DevicesViewModel.UnitId,
                                        (sender, e) =>
                                        {
                                            if (updateProgressAction != null)
                                            {
                                                updateProgressAction(e);
                                            }
                                        },
                                        timerCallbackResult => this.SetConnectionCallback(timerCallbackResult, configuredCpu, callbackAction),
                                        null);
                                }

                            }
                            else
                            {
                                // The fallback branch handles only NetworkCpuViewModel. Any other
                                // type leaves the action without calling a Begin method or
                                // UnlockOperation.
                                var networkCpu = configuredCpu as NetworkCpuViewModel;

                                if (null != networkCpu)
                                {
                                    // The timeout is formatted with the invariant culture. The
                                    // second timing argument is the fixed value "20".
                                    var umasTimeoutString = ConnectionHelper.GetUmasMaxTimeoutWithOffset().ToString(CultureInfo.InvariantCulture);
                                    this._codeGeneratorService.BeginSetEthernetConnection(
                                        this.CurrentProject,
                                        networkCpu.IpAddress,
                                        this._connectionDevicesController.ConnectionViewModel.DevicesViewModel.UnitId,
                                        umasTimeoutString,
                                        "20",
                                        (sender, e) =>
                                        {
                                            if (updateProgressAction != null)
                                            {
                                                updateProgressAction(e);
                                            }
                                        },
                                        timerCallbackResult => this.SetConnectionCallback(timerCallbackResult, configuredCpu, callbackAction),
                                        null);
                                }
                            }
                        }
                    };
        }

        #endregion
    }
}
