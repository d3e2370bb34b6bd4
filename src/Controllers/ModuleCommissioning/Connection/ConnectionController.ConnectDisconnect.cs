/*
 * Connects to and disconnects from the PLC through the code generator service, and derives IO
 * scanner fallback values from the buffers that service returns. ConnectCommand resets passwords,
 * checksums and errors, takes the operation lock and decides whether to validate, open and compile
 * the project. It then runs the action built by ConfigureConnection, whose completion leads to
 * either compileAction or connectAction. Disconnect gathers the user's choices about pending
 * ladder edits, forced IOs, metadata and backup, then ends the link either on the caller's thread
 * or on pool threads. Progress text and percentage, the build flags of CurrentProject and the
 * compilation manager's last result are shared by both paths.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Validation;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region Public Methods

        #region Connect

        /// <summary>
        /// Compute the Io scanner configuration
        /// It will first compute the io scanner offsets and then if a line is connected, calculates all the device addresses
        /// of the io scanner devices and channels
        /// The io scanners are then updated with the buffer and the fallback values
        /// </summary>
        /// <param name="uploadedProject">The uploaded project containing the uploaded serial link configuration</param>
        private void ComputeIoScannerConfiguration(ProjectDescriptor uploadedProject)
        {
            // Get the io scanner if exist
            int ioScannerLinkType;
            // The link type comes back through the out parameter and is passed unchanged to the
            // code generator below.
            var ioScannerEntity = IoScannerHelper.GetIoScannerEntity(uploadedProject, out ioScannerLinkType, true);

            // Without an IO scanner entity nothing is computed and no fallback value changes.
            if (ioScannerEntity != null)
            {
                // Update Io scanner offset and creates buffers
                var callback = _codeGeneratorService.BeginGetModbusIoScannerBuffers(ioScannerEntity, ioScannerLinkType, iar => { }, null);
                // The Begin/End pair is made synchronous: the completion delegate is empty and
                // this thread blocks on the wait handle, so End is only called once the result is
                // ready.
                callback.AsyncWaitHandle.WaitOne();
                var result = _codeGeneratorService.EndGetModbusIoScannerBuffers(callback);
                AsyncHelper.TestActionResult(result);

                // On failure the method returns before device addresses are created, so no
                // fallback value is touched.
                if (!result.Success)
                {
                    return;
                }

                // Create the addresses of the io scanner in a specific domain
                IoScannerHelper.CreateAllDeviceAddresses(uploadedProject, ioScannerEntity);

                // Be careful, the order of the items in the buffer is the same as the order of device in the device
                // collection of the io scanner entity
                // Moreover, we no more need to check the sizes of the buffer, computation are done in the code generator
                var buffers = (Tuple<byte[], byte[]>) result.Result;
                // Item1 holds output bits packed eight per byte and is read least significant bit
                // first. Item2 holds register values as two bytes each.
                var coilsAndDiscretes = buffers.Item1;
                var inputRegisters = buffers.Item2;

                // Get the start index of the adress
                var deviceAddressIndex = IoScannerHelper.GetIoScannerDeviceIndex(uploadedProject);

                // Both cursors live across every device and channel. They only stay aligned with
                // the buffers if ioScannerEntity.Devices and each device's Channels are walked in
                // the same order the code generator used.
                var bufferDiscreteIndex = 0;

                var bufferRegisterIndex = 0;

                // deviceAddressIndex is the base number that is added to each DeviceId to build
                // the address prefixes matched below.
                foreach (var device in ioScannerEntity.Devices)
                {
                    foreach (var channel in device.Channels)
                    {
                        // Channels with no write length have no outputs and consume no buffer
                        // bytes.
                        if (channel.WriteLength > 0)
                        {
                            // Retrieve outputs
                            // We can possibly have discrete outputs or register outputs. Lets try first to retrieve all
                            // the discrete outputs associated with this device and this channel
                            var discreteIoScanners =
                                ioScannerEntity.DigitalOutputsIoScanner.Where(
                                    d =>
                                        d.Address.StartsWith("%QN" + (deviceAddressIndex + device.DeviceId) + "." +
                                        channel.ChannelId + "."));

                            // The prefix is "%QN", then deviceAddressIndex + DeviceId, then "."
                            // and ChannelId and ".". For example, base 100, device 2 and channel 1
                            // give "%QN102.1.", and the trailing dot keeps channel 10 from
                            // matching. When no discrete matches, register outputs with the "%QWN"
                            // prefix are used instead. Each register takes two bytes through
                            // BitConverter.ToInt16 in the platform byte order, so on little-endian
                            // machines bytes 0x34, 0x12 give 0x1234 (4660), and the register
                            // cursor advances by 2.
                            if (discreteIoScanners.Any())
                            {
                                // If have any discrete, must assign to fallback value the buffer value
                                var bitIndex = 0;

                                // Worked example with 10 discretes: bits 0 to 7 of byte k fill the
                                // first eight. The index then moves to byte k+1, whose bits 0 and
                                // 1 fill the last two. The loop ends with bitIndex at 2, so byte
                                // k+2 is where the next channel starts.
                                for (var currentBitIndex = 0; currentBitIndex < discreteIoScanners.Count(); currentBitIndex++)
                                {
                                    // Update the fallback value using bit from the buffer
                                    // Shift on the current byte
                                    discreteIoScanners.ElementAt(currentBitIndex).FallbackValue =
                                        (short) ((coilsAndDiscretes[bufferDiscreteIndex] >> bitIndex++) & 0x01);

                                    // bitIndex is post-incremented, so it reaches 8 right after
                                    // bit 7 has been read.
                                    if (bitIndex > 7)
                                    {
                                        bufferDiscreteIndex++;

                                        // Lets move on the next byte
                                        bitIndex = 0;
                                    }
                                }

                                // Check if we use a new byte
                                if (bitIndex != 0)
                                {
                                    // A partly used byte is skipped so each channel starts on a
                                    // byte boundary. With an exact multiple of 8 discretes,
                                    // bitIndex is already 0 and no extra byte is skipped.
                                    bufferDiscreteIndex++;
                                }
                            }
                            else
                            {
                                // If no discretes, there are registers
                                var registerIoScanners =
                                    ioScannerEntity.RegisterOutputsIoScanner.Where(
                                        d =>
                                            d.Address.StartsWith("%QWN" + (deviceAddressIndex + device.DeviceId) +
                                                                 "." + channel.ChannelId + "."));

                                // Update the fallback value using values out of the buffer
                                foreach (var register in registerIoScanners)
                                {
                                    // Update the fallback value
                                    register.FallbackValue =
                                        BitConverter.ToInt16(
                                            new[]
                                            {
                                                inputRegisters[bufferRegisterIndex],
                                                inputRegisters[bufferRegisterIndex + 1]
                                            }, 0);
                                    // increment the buffer index
                                    bufferRegisterIndex += 2;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Progress callback used while compiling and configuring the connection. A null argument
        /// leaves the progress untouched.
        /// </summary>
        private void UpdateProgress(ProgressChangeEventArgs eventArgs)
        {
            if (eventArgs != null)
            {
                // The label is assigned before the mode is examined, so it is already set even
                // when an unknown mode throws.
                ApplicationContext.ProgressLibelle = eventArgs.Libelle;

                // Replace sets the value outright and Increase adds to it, both capped at 100. For
                // example, 90 plus an increase of 20 gives 100, and a replace with 130 also gives
                // 100.
                switch (eventArgs.ProgressMode)
                {
                    case ProgressMode.Replace:
                        ApplicationContext.ProgressValue = Math.Min(eventArgs.ProgressPercentage, 100);
                        break;
                    case ProgressMode.Increase:
                        ApplicationContext.ProgressValue = Math.Min(ApplicationContext.ProgressValue + eventArgs.ProgressPercentage, 100);
                        break;
                    default:
                        // Any mode other than Replace or Increase throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region Errors management

        /// <summary>
        /// Called before a connection starts so errors from an earlier attempt are not shown during
        /// the new one.
        /// </summary>
        private void ClearErrorsInHardwareView()
        {
            _versioningController.ClearErrorsInHardwareView();
        }

        #endregion

        #region HMI connection

        /// <summary>
        /// Returns true for exactly one fixed error id and false for every other id.
        /// </summary>
        public bool IsWrongPasswordError(ReportMessage error)
        {
            return error.ErrorId == 42000745;
        }

        #endregion

        #region Simulator Management

        /// <summary>
        /// Kill the simulator process 
        /// </summary>
        public void KillSimulatorProcess()
        {
            // Kill is only attempted on a process that exists and is still running. Process.Kill
            // does not wait for the process to exit.
            if (_simulatorProcess != null && !_simulatorProcess.HasExited)
            {
                _simulatorProcess.Kill();
            }
        }

        #endregion

        #region Download Settings

        /// <summary>
        /// Download settings are unavailable while any other operation is running.
        /// </summary>
        protected bool DownloadSettingsCanExecute()
        {
            return !ApplicationContext.OperationInProgress;
        }

        protected void DownloadSettingsExecute()
        {
            // The guard is checked again here because this method can be reached without going
            // through the CanExecute check. Without an attached view nothing happens. The window
            // receives the connection state and two support flags: one from the highest PLC level
            // and one from the project's management level.
            if (DownloadSettingsCanExecute() && AttachedView != null)
            {
                AttachedView.ShowDownloadSettingsWindow(ApplicationContext.IsConnected,
                    Supports.SupportsDontResetMemOnDownld(_versioningController.LevelMaxPlc),
                    Supports.SupportsDownloadMetadata(CurrentProject.ManagementLevel));
            }
        }
        
        #endregion

        // called by login command, offline->online command and simulator command. it stops the connection with the plc
        // and update the main view controller depending on the result of the disconnect operation
        //
        // parameters
        // synchronously bool: if true then all actions are executed synchonously. By default: false
        // ignoreOnlineChanges bool: if false the controller you check ladder changes, ignore it otherwise
        // lastAction (System.Action, optional): action that will be executed after the disconnect has been done
        //
        public void Disconnect(bool synchronously = false, bool ignoreOnlineChanges = false, Action lastAction = null)
        {
            // The undo stack is cleared first, so it is lost even when the user cancels one of the
            // prompts below.
            _undoManager.ClearStack();

            // rungController may be null. The flags record the user's answers and are read later
            // by the delegates.
            var rungController = _programController.GetSelectedRungController();
            bool backup = false;
            bool sendLadderChanges = false;
            bool undoLadderChanges = false;

            bool downloadMetadata = false;
            bool askDownloadMetadata = false;

            // When the rung has edits that can be undone, the user is first offered to send them
            // if sending is possible. If sending is impossible or refused, the user is asked to
            // discard them. Refusing both leaves the connection untouched.
            if (!ignoreOnlineChanges && UndoLadderChangesCanExecute(rungController))
            {
                if (SendLadderChangesCanExecute(rungController) && rungController.AttachedView.ConfirmSendOnlineChanges())
                {
                    sendLadderChanges = true;
                }
                else if (rungController.AttachedView.ConfirmLostChanges(true))
                {
                    undoLadderChanges = true;
                }
                else
                {
                    return;
                }
            }

            // The forced-IO, metadata and backup prompts appear only when a main view exists, the
            // project is built, the PLC is in sync and the simulator is not running.
            if (MainController != null
                && MainController.AttachedView != null
                && CurrentProject.IsBuilt
                && ApplicationContext.IsSyncWithPlc
                && !ApplicationContext.IsSimuLaunched)
            {
                // Answering No to the forced-IO warning leaves without disconnecting.
                if (PlcStatusHelper.GetHasForcedIo())
                {
                    var selected = MainController.AttachedView.Ask(LocalizationResources.WarnIOsAreForced,
                        JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.PopupConfirmationTitleMessage,
                        InformationLevel.Warning, QuestionResponses.Yes | QuestionResponses.No);
                    if (selected == QuestionResponses.No)
                    {
                        return;
                    }
                }

                // Answering No cancels the disconnection, Yes asks for a metadata download, and
                // Cancel continues without one. askDownloadMetadata records that the question was
                // already put, so it is not repeated after ladder changes are sent.
                if (DownloadMetadataCommandCanExecute())
                {
                    var sel = MainController.AttachedView.Ask(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.PopupMetadataDesynchronizedMessage,
                        JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.PopupConfirmationTitleMessage, InformationLevel.Warning,
                        QuestionResponses.Yes | QuestionResponses.No | QuestionResponses.Cancel);
                    if (sel == QuestionResponses.No)
                    {
                        return;
                    }
                    downloadMetadata = (sel == QuestionResponses.Yes);
                    askDownloadMetadata = true;
                }
                // Backup is asked about when BackupHelper requests it or when ladder changes will
                // be sent. No cancels, Yes passes a backup flag to BeginDisconnectFromPlc, and
                // Cancel disconnects without backup.
                if (!ignoreOnlineChanges && (BackupHelper.AskDoBackup() || sendLadderChanges))
                {
                    var selected = MainController.AttachedView.Ask(LocalizationResources.AskForBackup,
                        LocalizationResources.QuestionMessageTitle, InformationLevel.Information,
                        QuestionResponses.Yes | QuestionResponses.No | QuestionResponses.Cancel);
                    if (selected == QuestionResponses.No)
                    {
                        return;
                    }
                    backup = (selected == QuestionResponses.Yes);
                }
            }

            // The online-change flag is cleared before the PLC confirms the disconnection, even if
            // that later fails.
            CurrentProject.HasOnlineChange = false;

            // Runs once per disconnection after the PLC operation completes. It releases the
            // operation lock, reports the result, then updates the compilation state on the main
            // thread.
            Action<IAsyncResult> continueAction = t =>
            {
                var result = _codeGeneratorService.EndDisconnectFromPlc(t);
                UnlockOperation(false, true);
                AsyncHelper.TestActionResult(result);

                AsyncHelper.ExecuteActionInMainThread(() =>
                {
                    _compilationManager.UpdateAfterDisconnection();


                    // IsConnected becomes the negation of success, so a failed disconnection
                    // leaves the view connected.
                    SetIsConnected(!result.Success, synchronously);

                    // lastAction runs inline in synchronous mode, and otherwise on a pool thread
                    // through BeginInvoke.
                    if (lastAction != null)
                    {
                        if (synchronously)
                        {
                            lastAction();
                        }
                        else
                        {
                            lastAction.BeginInvoke(a => { }, null);
                        }
                    }
                }, true);
            };

            // In asynchronous mode the completion delegate starts continueAction on a pool thread.
            // In synchronous mode that delegate does nothing, and this thread waits on the handle
            // and calls continueAction itself, so continueAction runs exactly once either way.
            Action disconnectAction = () =>
            {
                var beginDisconnectRes = _codeGeneratorService.BeginDisconnectFromPlc(backup, t =>
                {
                    if (!synchronously)
                    {
                        continueAction.BeginInvoke(t, s => { }, null);
                    }
                }, null);

                if (synchronously)
                {
                    beginDisconnectRes.AsyncWaitHandle.WaitOne();
                    continueAction(beginDisconnectRes);
                }
            };

            // When sending ladder changes, metadata download and disconnection happen inside the
            // completion delegate of SendLadderChangesExecute. The event lets synchronous callers
            // block until that delegate has finished.
            if (sendLadderChanges)
            {
                var resetEvent = new ManualResetEvent(false);
                SendLadderChangesExecute(rungController, null, () =>
                {
                    // The metadata question is asked here only if it was not asked before. Only
                    // Yes requests the download.
                    if (!askDownloadMetadata && DownloadMetadataInProgressCanExecute())
                    {
                        downloadMetadata = MainController.AttachedView.Ask(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.PopupMetadataDesynchronizedMessage,
                            JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.PopupConfirmationTitleMessage, InformationLevel.Warning, QuestionResponses.Yes | QuestionResponses.Cancel) == QuestionResponses.Yes;
                    }

                    if (downloadMetadata)
                    {
                        // disconnectAction is handed to DownloadMetadata, and the action it
                        // returns is invoked at once.
                        DownloadMetadata(true, disconnectAction)();
                    }
                    else
                    {
                        disconnectAction();
                    }

                    if (synchronously)
                    {
                        resetEvent.Set();
                    }
                });

                if (synchronously)
                {
                    resetEvent.WaitOne();
                }
                // The event is disposed right away. In asynchronous mode the delegate never calls
                // Set, so it does not touch the disposed event.
                resetEvent.Dispose();
            }
            else
            {
                // Without a send, the rung's edits are either undone, if the user chose that, or
                // its invalid and pending flags are cleared.
                if (undoLadderChanges)
                {
                    UndoLadderChangesExecute(rungController);
                }
                else if (rungController != null)
                {
                    rungController.RungViewModel.HasInvalidChanges = false;
                    rungController.RungViewModel.HasPendingChanges = false;
                }

                // The lock taken here is released by UnlockOperation inside continueAction.
                LockOperation(false);

                // Synchronous mode runs the disconnection on the caller's thread, while
                // asynchronous mode moves it to a pool thread through BeginInvoke.
                if (synchronously)
                {
                    if (downloadMetadata)
                    {
                        DownloadMetadata(true, disconnectAction)();
                    }
                    else
                    {
                        disconnectAction();
                    }
                }
                else
                {
                    if (downloadMetadata)
                    {
                        DownloadMetadata(true, disconnectAction).BeginInvoke(t => { }, null);
                    }
                    else
                    {
                        disconnectAction.BeginInvoke(t => { }, null);
                    }
                }
            }
        }

        /// <summary>
        /// Increase the synchro count for the correct device and check if we need to get the uploaded project or not
        /// It is also in charge of updating the simulator view if necessary
        /// </summary>
        /// <param name="t">The async result</param>
        /// <param name="currentCpu">The current connected device</param>
        /// <param name="compileAction">The action to do after setting the connection</param>
        private void SetConnectionCallback(IAsyncResult t, ConnectedCpuViewModel currentCpu, Action compileAction)
        {
            // The End method is chosen by the type of the CPU view model. Serial and modem share
            // the serial End method, USB has its own, and every other type is treated as Ethernet.
            ActionResult res;
            if (currentCpu is SerialCpuViewModel || currentCpu is ModemCpuViewModel)
            {
                res = _codeGeneratorService.EndSetSerialConnection(t);
            }
            else if (currentCpu is UsbCpuViewModel)
            {
                res = _codeGeneratorService.EndSetUsbConnection(t);
            }
            else
            {
                res = _codeGeneratorService.EndSetEthernetConnection(t);
            }

            // compileAction runs whether or not the connection setting succeeded.
            AsyncHelper.TestActionResult(res, false);

            // Do reconnection action
            if (compileAction != null)
            {
                compileAction();
            }
        }

        // Enables the program validation again if the user has suspended it.
        private void EnableValidation()
        {
            // The service is resolved through ServiceLocator on each call.
            IProgramValidationService programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();

            // Both flags are read before the suspension is lifted. The main validation reruns only
            // when work was deferred. When validation is not suspended, nothing changes.
            bool userSuspendedValidation = programValidationService.UserSuspendValidation;
            bool needToValidateLater = programValidationService.NeedToValidateLater;

            if (userSuspendedValidation)
            {
                programValidationService.UserSuspendValidation = false;

                if (needToValidateLater)
                {
                    programValidationService.RunMainValidation();
                }

                ApplicationContext.IsValidationButtonEnabled = true;
            }
        }

        /// <summary>
        /// Common entry for connecting and for compile-only runs. needResetProject skips project
        /// validation and forces the project to be opened and compiled. compileOnly never
        /// configures a connection. endCompileCallback is called on compile-only and failure paths.
        /// </summary>
        private void ConnectCommand(bool needResetProject, bool needToCompile = true, bool compileOnly = false, Action endCompileCallback = null, bool showProgressBar = true)
        {
            // Reset validation counter if user has disabled validation
            EnableValidation();

            // Reset the metadata status
            CurrentProject.MetadataChecksum = 0;
            // Both metadata checksums are reset to 0 before each attempt.
            CurrentProject.MetadataProgramChecksum = 0;

            // Lock operation
            LockOperation(true);
            // The progress bar starts at 0 with an empty label. UpdateProgress moves it during
            // compilation and connection setup.
            ApplicationContext.HasProgressStatus = showProgressBar;
            ApplicationContext.ProgressValue = 0;
            ApplicationContext.ProgressLibelle = string.Empty;

            // Reset the password
            UserPassword = string.Empty;
            // Both passwords are emptied so no password from an earlier session is reused.
            DownloadPassword = string.Empty;

            // Disable the protection
            _versioningController.ResetProtection();

            // Need to clear all errors to prevent old errors to be displayed while executing the action
            ClearErrorsInHardwareView();

            // Actions depending on the cpu and device type
            var currentCpu = ConnectionDevicesController.SelectedDevice;

            // The delegates read this local copy, not the needToCompile parameter. Paths that set
            // compile to false turn compileAction into a plain connection even though it is still
            // passed to ConfigureConnection.
            var compile = needToCompile;
            // connectAction is the final step of a normal connection. compileAction either calls
            // it directly or passes it to CompileProgram.
            var connectAction = ConnectAction(currentCpu);
            // When connecting, compilation is followed by connectAction. When compileOnly is set,
            // the action from EndCompilationAction(endCompileCallback) follows instead. Progress
            // is forwarded to UpdateProgress.
            Action compileAction = () =>
            {
                // Compile, as all project are synchro the reconnection is the same as the connection
                if (compile)
                {
                    if (!compileOnly)
                    {
                        CompileProgram(false, false, connectAction, (s, e) => UpdateProgress(e));
                    }
                    else
                    {
                        CompileProgram(false, true, EndCompilationAction(endCompileCallback), (s, e) => UpdateProgress(e));
                    }
                }
                else
                {
                    connectAction();
                }
            };

            // Reconnection action is the connection method where we don't need to create a new Uploaded project descriptor
            // Actions depending on cpu and device type
            var configConnectionWithCompilationAction = ConfigureConnection(currentCpu, compileAction, e => UpdateProgress(e));
            // Two variants are built: one whose follow-up is compileAction, and one that goes
            // straight to connectAction.
            var configConnectionWithoutCompilationAction = ConfigureConnection(currentCpu, connectAction, e => UpdateProgress(e));

            // The compile-only path sets IncludeMetadata and returns without configuring a
            // connection.
            if (compileOnly)
            {
                CurrentProject.IncludeMetadata = true;

                if (!CanCompileApplication())
                {
                    if (endCompileCallback != null)
                    {
                        endCompileCallback();
                    }
                    CurrentProject.UnSetIsBuild();
                    _compilationManager.DiscardLastCompilation();
                    UnlockOperation(true, true);
                    return;
                }

                // The parameter is reassigned here from the compilation manager, so the caller's
                // value is ignored on this path.
                needToCompile = IsCompilationRequired();

                // When compilation is required, the project is opened in the code generator first,
                // and compilation starts in that call's completion delegate.
                if (needToCompile)
                {
                    // Chekc if the application needs to be compiled in this method
                    _codeGeneratorService.BeginOpenProject(CurrentProject, _managementLevelService.GetCatalogVersionFromMntLevel(CurrentProject.ManagementLevel),
                        t =>
                        {
                            var openProject = _codeGeneratorService.EndOpenProject(t);
                            AsyncHelper.TestActionResult(openProject, true);

                            // BeginCompilationAction is called right after the open result has
                            // been reported.
                            BeginCompilationAction(compileAction);
                        }, null);
                }
                else
                {
                    // Formatting runs between paired StackDeactivation and UnStackDeactivation
                    // calls on the dirty service, and the pair must stay together. The project is
                    // then marked built and the lock released.
                    _dirtyService.StackDeactivation(false);
                    ProjectHelper.FormatAllInstructionsInProject(CurrentProject);
                    _dirtyService.UnStackDeactivation(false);

                    if (endCompileCallback != null)
                    {
                        endCompileCallback();
                    }
                    CurrentProject.SetIsBuild(false);
                    UnlockOperation(true, true);
                }
                return;
            }

            // Ladder elements are released before ConnectStarted is raised.
            ReleaseLadderElements();

            // Execute connection start event
            if (ConnectStarted != null)
            {
                ConnectStarted(this, null);
            }

            // Check size of metadata memory
            if (Supports.SupportsPartiallySync(CurrentProject.ManagementLevel))
            {
                // When the built metadata is longer than the CPU's metadata area, for example 5000
                // bytes against 4096, the user is asked whether to continue. Yes keeps compiling
                // but leaves EnoughSpaceForMatadatasSending false.
                var metadatas = MetadatasHelper.BuildMetadata(CurrentProject);
                if (metadatas.Length > ((DeviceObject) CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.MetadataAreaSize)
                {
                    _versioningController.EnoughSpaceForMatadatasSending = false;
                    // Warn the user and use the response to compile or not
                    var response =
                        ServiceLocator.Current.GetInstance<INotifyUser>()
                            .Ask(MessageHelper.GetMessage(42001410), QuestionResponses.Yes | QuestionResponses.No);

                    // If the user select "no", we must not recompile
                    if (response == QuestionResponses.No)
                    {
                        // Answering No forces a rebuild next time and connects through the
                        // compile-aware variant, which now only connects because compile is false.
                        compile = false;
                        // Force a new compilation at the next connexion
                        CurrentProject.UnSetIsBuild();
		                _compilationManager.DiscardLastCompilation();

                        // Execute the connection and do not restart
                        configConnectionWithCompilationAction();
                        return;
                    }
                }
                else
                {
                    _versioningController.EnoughSpaceForMatadatasSending = true;
                }
            }
            else
            {
                _versioningController.EnoughSpaceForMatadatasSending = true;
            }
            // If the application cannot be compiled, the last compilation is discarded and the
            // connection is made without compiling.
            if (!CanCompileApplication())
            {
                if (endCompileCallback != null)
                {
                    endCompileCallback();
                }
                CurrentProject.UnSetIsBuild();
                _compilationManager.DiscardLastCompilation();
                configConnectionWithoutCompilationAction();
                return;
            }

            // Validation runs only when no project reset is required.
            if (!needResetProject)
            {
                // Does not make validation when the connection need a project reset first
                var messagesErrors = ProjectValidationHelper.ValidateProject(CurrentProject, false);
                if (messagesErrors.Any())
                {
                    var message = string.Empty;
                    var count = 0;
                    foreach (var msg in messagesErrors)
                    {
                        // At most three messages are shown, each followed by a newline. With five
                        // errors, only the first three appear.
                        if (count >= 3)
                        {
                            break;
                        }
                        message += msg + "\n";
                        count++;
                    }
                    // After validation errors the build is discarded, and the connection still
                    // proceeds without compiling.
                    CurrentProject.UnSetIsBuild();
                    _compilationManager.DiscardLastCompilation();
                    MainController.AttachedView.Display(message, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                    compile = false;
                    configConnectionWithCompilationAction();
                    return;
                }

                // Check if a compilation is really need, if not we do a connection
                if (needToCompile)
                {
                    // This is only asked when the caller wanted compilation. When the caller
                    // passed false, the connection below is made without checking the build.
                    needToCompile = IsCompilationRequired();

                    if (needToCompile)
                    {
                        // Chekc if the application needs to be compiled in this method
                        _codeGeneratorService.BeginOpenProject(CurrentProject, _managementLevelService.GetCatalogVersionFromMntLevel(CurrentProject.ManagementLevel),
                            t =>
                            {
                                var openProject = _codeGeneratorService.EndOpenProject(t);
                                AsyncHelper.TestActionResult(openProject, true);

                                // If opening the project fails, compile is cleared so the action
                                // below only connects. The method has already returned, so this
                                // runs later in the completion delegate.
                                if (!openProject.Success)
                                {
                                    compile = false;
                                    CurrentProject.UnSetIsBuild();
                                    _compilationManager.DiscardLastCompilation();
                                }

                                // Do the connection
                                configConnectionWithCompilationAction();
                            }, null);
                        return;
                    }

                    // The compiled code is current, so the project is only formatted and marked
                    // built before connecting.
                    _dirtyService.StackDeactivation(false);
                    ProjectHelper.FormatAllInstructionsInProject(CurrentProject);
                    _dirtyService.UnStackDeactivation(false);

                    // Alright the application has the last version of the compiled code, just make the connection
                    CurrentProject.SetIsBuild(false);
                    configConnectionWithoutCompilationAction();
                    return;
                }

                // Reached only when the caller passed needToCompile as false. The build state is
                // left as it was.
                configConnectionWithoutCompilationAction();
            }
            else
            {
                // Compile the project if needed and do connection
                _codeGeneratorService.BeginOpenProject(CurrentProject, _managementLevelService.GetCatalogVersionFromMntLevel(CurrentProject.ManagementLevel),
                    t =>
                    {
                        // On the reset path, validation and IsCompilationRequired are skipped, so
                        // the project is always opened and compiled unless opening fails.
                        var openProject = _codeGeneratorService.EndOpenProject(t);
                        AsyncHelper.TestActionResult(openProject, true);

                        if (!openProject.Success)
                        {
                            compile = false;
                            CurrentProject.UnSetIsBuild();
                            _compilationManager.DiscardLastCompilation();
                        }

                        // Do the connection
                        configConnectionWithCompilationAction();

                    }, null);
            }
        }

        /// <summary>
        /// Delegates to the compilation manager, which decides whether the current program needs
        /// compiling again.
        /// </summary>
        private bool IsCompilationRequired()
        {
            return _compilationManager.IsCompilationRequired();
        }

        /// <summary>
        /// Returns false as soon as the hardware, program or display status shows an error. The
        /// project is updated along the way even when the result is false.
        /// </summary>
        private bool CanCompileApplication()
        {
            // Check Validation status
            bool userSuspendValidation = _programValidationService.UserSuspendValidation;

            // Section numbers, temporary memory relations, UDF compiler addresses and mapping grid
            // validation are refreshed before the statuses are read.
            new IlCodeExtractor(ProjectType.PcProject).UpdateSectionNumber(CurrentProject);
            CurrentProject.SoftwareConfiguration.TempMemoriesRelations.Clear();
            _programValidationService.ComputeUdfCompilatorAddress(CurrentProject, true);
            _programValidationService.ValidateAllMappingGrids();

            // The statuses are read from the context resolved through ServiceLocator, not from the
            // ApplicationContext property.
            IApplicationContext applicationContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext;

            // Disable validation in case compilation fail
            if (userSuspendValidation)
            {
                // The suspension is lifted during the checks, and each of the three returns puts
                // back the remembered value.
                _programValidationService.UserSuspendValidation = false;
            }

            if (applicationContext.HardwareStatus == MessageLevel.Error || applicationContext.ProgramStatus == MessageLevel.Error ||
                applicationContext.DisplayStatus == DeviceMessageLevel.Errors)
            {
                // Restore validation status
                _programValidationService.UserSuspendValidation = userSuspendValidation;
                return false;
            }

            // Parser relations are rebuilt only after the first check passes. Each call resolves
            // the engine from ServiceLocator again.
            ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildLoopOrCondLabelRelations();
            ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildAllParsedInstruction();
            ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildTempMemoriesRelations();
            // The same three statuses are checked again, because the rebuilds above can raise new
            // errors.
            if (applicationContext.HardwareStatus == MessageLevel.Error || applicationContext.ProgramStatus == MessageLevel.Error ||
                applicationContext.DisplayStatus == DeviceMessageLevel.Errors)
            {
                // Restore validation status
                _programValidationService.UserSuspendValidation = userSuspendValidation;
                return false;
            }

            // Restore validation status
            _programValidationService.UserSuspendValidation = userSuspendValidation;
            // True means every status check passed after the rebuilds.
            return true;
        }
        #endregion
    }
}
