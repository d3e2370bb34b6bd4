using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Connection controller class.
    /// </summary>
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region Commands

        /// <summary>
        /// Executes the compare PC and PLC projects command.
        /// </summary>
        public void ComparePcAnPlcProjectsCommandExecute()
        {
            if (!ComparePcAnPlcProjectsCommandCanExecute())
            {
                return;
            }

            Action uploadAction = null;
            ProjectDescriptor plcProject = null;
            Action retrieveOldPlcAppCompatibilityAction = () =>
                                                          {
                                                              // The catalog that matches the project's management
                                                              // level is loaded here. The code generator is then
                                                              // switched to the same version before disconnecting,
                                                              // so both work from one catalog version.
                                                              Version projManagementLevel = _managementLevelService.GetCatalogVersionFromMntLevel(CurrentProject.ManagementLevel);
                                                              if (projManagementLevel != _catalogService.CurrentVersion)
                                                              {
                                                                  _catalogService.LoadCatalog(projManagementLevel, false);
                                                                  _codeGeneratorService.BeginSetCatalogVersion(projManagementLevel,
                                                                                                                (async) =>
                                                                                                                {
                                                                                                                    // The old compilation is cancelled only after the
                                                                                                                    // catalog switch has completed, because a
                                                                                                                    // compilation started against the previous catalog
                                                                                                                    // version would no longer match.
                                                                                                                    var result = _codeGeneratorService.EndSetCatalogVersion(async);
                                                                                                                    AsyncHelper.TestActionResult(result, false);
                                                                                                                    _compilationManager.CancelLastCompilation();                                                                                                                    
                                                                                                                    Disconnect(true, false, () =>  
                                                                                                                                            {
                                                                                                                                                  // The unlock passes true to clear the progress
                                                                                                                                                  // status that LockOperation(true) set before the
                                                                                                                                                  // upload. Versioning handlers are subscribed again
                                                                                                                                                  // only after the disconnect has completed.
                                                                                                                                                  UnlockOperation(true);
                                                                                                                                                  _versioningController.SubscribeAllEventHandlers();
                                                                                                                                                  if (plcProject != null) AttachedView.DisplayPcAndPlcDifferences(CurrentProject, plcProject);
                                                                                                                                            });
                                                                                                                },
                                                                                                                null);
                                                              }
                                                              else
                                                              {
                                                                  _compilationManager.CancelLastCompilation();
                                                                  Disconnect(true, false, () => 
                                                                                           {
                                                                                            UnlockOperation(true);
                                                                                            _versioningController.SubscribeAllEventHandlers();
                                                                                            if (plcProject != null) AttachedView.DisplayPcAndPlcDifferences(CurrentProject, plcProject);
                                                                                            }
                                                                               );
                                                              }
                                                          };

            
            
            // The application is read from the controller and rebuilt (on the main thread, while still
            // connected and on the controller's catalogue) into a project of its own; then the catalogue
            // is left, the controller disconnected and both projects shown side by side (main thread).
            uploadAction = () => _codeGeneratorService.BeginPlcToPcTransfert(
                _versioningController.LevelPlcApplication,
                iar =>
                {
                    uploadTask = _codeGeneratorService.EndPlcToPcTransfert(iar);
                    AsyncHelper.TestActionResult(uploadTask);
                    if (uploadTask.Success)
                    {
                        tempFile = new System.IO.FileInfo(System.IO.Path.GetTempFileName());
                        plcProject = new ProjectDescriptor(false);
                        AsyncHelper.ExecuteActionInMainThread(() => RestaureUploadedProjectForCompare(plcProject, tempFile, uploadTask, _versioningController.LevelPlcApplication));
                        tempFile.Delete();
                    }
                    retrieveOldPlcAppCompatibilityAction.Invoke();
                },
                null,
                (s, e) => UpdateProgress(e));

            var response = AttachedView.Ask(LocalizationResources.CompareWarningMessageDisconnect, LocalizationResources.InformationMessageTitle, InformationLevel.Question, QuestionResponses.No | QuestionResponses.Yes);
                      
            if (response == QuestionResponses.Yes)
            {
                // disable snapshot compare on connection
                _versioningController.UnsubscribeAllEventHandlers();
            
                // The lock is taken with a progress status. The matching UnlockOperation(true) is
                // in the disconnect callbacks above.
                LockOperation(true);
                     
                ((Action)(() =>
                          {
                              // Launch upload
                              uploadAction.Invoke();
                          })).Invoke();
                
            }
          
        }

       

        /// <summary>
        /// Executes the backup online changes command.
        /// </summary>
        /// <exception cref="System.InvalidOperationException"></exception>
        protected void BackupOnlineChangesExecute()
        {
            if (!BackupOnlineChangesCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "BackupOnlineChangesExecute", "BackupOnlineChangesCanExecute"));
            }

            LockOperation();

            // The unlock argument is passed on as withProgressStatus, so false still clears
            // OperationInProgress when the backup ends. It only leaves HasProgressStatus alone,
            // which matches the LockOperation call above that set no progress status.
            DoBackupAction(unlock: false, hasSentMetadata: false)();
        }

        /// <summary>
        /// Builds the action to execute the backup.
        /// </summary>
        /// <param name="unlock">if set to <c>true</c> unlock operation.</param>
        /// <param name="hasSentMetadata">if set to <c>true</c> [has sent metadata].</param>
        /// <returns>Action for the backup.</returns>
        private Action DoBackupAction(bool unlock, bool hasSentMetadata)
        {
            // make backup
            return () => _codeGeneratorService.BeginBackUpPlc((asyncResult) =>
                                                              {
                                                                  // This callback runs when the controller answers.
                                                                  // Every branch below ends in exactly one
                                                                  // UnlockOperation call, so the interface locked by
                                                                  // the caller is always released, whether the backup
                                                                  // fails or succeeds.
                                                                  var result = _codeGeneratorService.EndBackUpPlc(asyncResult);
                                                                  AsyncHelper.TestActionResult(result, false);

                                                                  if (result.Success)
                                                                  {
                                                                      // The pending-backup flag is cleared only after a
                                                                      // successful backup. After a failure the online
                                                                      // change still counts as not backed up.
                                                                      CurrentProject.OnlineChangeSentNotBackup = false;

                                                                      if (hasSentMetadata)
                                                                      {
                                                                          // The metadata desynchronisation flag is reset only
                                                                          // after the application backup has succeeded. The
                                                                          // unlock waits for that second round trip, so no new
                                                                          // operation can start between the two calls.
                                                                          _codeGeneratorService.BeginSetMetadataDesynchroWithApp(false,
                                                                                                                                 (callback) =>
                                                                                                                                 {
                                                                                                                                     var synchroResult = _codeGeneratorService.EndSetMetadataDesynchroWithApp(callback);
                                                                                                                                     AsyncHelper.TestActionResult(synchroResult, false);

                                                                                                                                     UnlockOperation(unlock);
                                                                                                                                 },
                                                                                                                                 null);
                                                                      }
                                                                      else
                                                                      {
                                                                          UnlockOperation(unlock);
                                                                      }
                                                                  }
                                                                  else
                                                                  {
                                                                      UnlockOperation(unlock);
                                                                  }
                                                              },
                                                              null);
        }       

        /// <summary>
        /// Determines whether [backup online changes command] is enabled.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [backup online changes command] is enabled; otherwise, <c>false</c>.
        /// </returns>
        protected bool BackupOnlineChangesCanExecute()
        {
            // The conditions short-circuit from left to right, so BackupHelper.AskDoBackup is
            // reached, and can prompt the user, only when the project is built, no simulator is
            // running, no operation is in progress and the PC is in sync with the controller. Keep
            // the question last so it is never shown for a command that could not run anyway.
            return CurrentProject.IsBuilt
                   && !ApplicationContext.IsSimuLaunched
                   && !ApplicationContext.OperationInProgress
                   && ApplicationContext.IsSyncWithPlc
                   && BackupHelper.AskDoBackup();
        }


        /// <summary>Saves the connection settings when they are modified and valid.</summary>
        /// <returns>Always <c>false</c>.</returns>
        protected bool AutoApplyCommandCanExecute()
        {
            // Settings are saved only when they are both modified and valid. A modified but
            // invalid configuration stays dirty and is not written.
            bool isTcpIpConnectionCorrect = _connectionDevicesController.ConnectionViewModel.DeepDirty &&
                                            _connectionDevicesController.ConnectionViewModel.IsValid;
            bool priorDirty = _connectionDevicesController.ConnectionViewModel.DeepDirty;

            if(isTcpIpConnectionCorrect)
            {
                // Save modified value
                _connectionDevicesController.ConnectionViewModel.SaveCurrentViewModel();
            }

            // This method returns false on every call, so the command itself never runs. Its only
            // effect is the save above, which happens each time the command state is queried.
            return false;
        }

        #endregion
        #region Event handling

        private void OnMainControllerProjectSaved(object sender, ProjectSavedEventArgs e)
        {
            // Saving the project also commits the connection settings, so the dirty state of the
            // view model is cleared to match.
            if (_connectionDevicesController.ConnectionViewModel.DeepDirty)
            {
                _connectionDevicesController.ConnectionViewModel.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Handles the ConnectionStatusModified event of the modelService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ConnectionStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            // This notification is handled in ProgramControllerOnPropertyChanged. Relaying it here
            // as well would run the analysis twice.
            if (e.PropertyName.Equals("AnalyseMetadataSynchronization"))
            {
                // Will be called in OnProgramControllerPropertyChanged too
                return;
            }

            if (e.PropertyName == "WaitForRefresh")
            {
                // Ignore eventArgs.
                return;
            }

            // All other status properties are raised again on this controller under the same name,
            // so bindings to this controller follow the connection status.
            RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Called when attached view changed. Override this method to implement your propagation logic.
        /// </summary>
        protected override void OnAttachedViewChanged()
        {
            base.OnAttachedViewChanged();

            // Child controllers use the same view as this controller so that their prompts and
            // focus changes go to the commissioning screen.
            _connectionDevicesController.AttachedView = AttachedView;
            _versioningController.AttachedView = AttachedView;
        }


        /// <summary>
        /// Handles the Exited event of the SimulatorProcess control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSimulatorExited(object sender, EventArgs e)
        {
            // Only a Process sender is handled. The handler is detached so the exited process no
            // longer holds a reference to this controller.
            var simulatorProcessLocal = sender as Process;
            if (simulatorProcessLocal != null)
            {
                simulatorProcessLocal.Exited -= OnSimulatorExited;
                _simulatorProcess = null;
                // Clearing the flag allows commands that require no running simulator, such as the
                // backup, to be enabled again.
                ApplicationContext.IsSimuLaunched = false;            

                // Clean rung error 
                var rungController = _programController.GetSelectedRungController();
                if (rungController != null)
                {
                    // Pending or invalid edits on the selected rung are dropped once the simulator
                    // is gone, so that rung is no longer flagged as having changes.
                    rungController.RungViewModel.HasInvalidChanges = false;
                    rungController.RungViewModel.HasPendingChanges = false;
                }
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the PropertyChanged event of the connectionDevicesController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnConnectionDevicesControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unsubscribe to property changed events of the focused program device
            if (e.PropertyName.Equals("SelectedDeviceChanging"))
            {
                // "Changing" is raised while the old device is still selected, so its handler can
                // be removed before the selection moves. Pairing this with the subscribe in
                // "Changed" keeps at most one handler on each device.
                if (_connectionDevicesController.SelectedDevice != null)
                {
                    _connectionDevicesController.SelectedDevice.PropertyChanged -= OnDevicePropertyChanged;
                }
            }
                // Subscribe to property changed events of the newly focused program device 
            else if (e.PropertyName.Equals("SelectedDeviceChanged"))
            {
                if (_connectionDevicesController.SelectedDevice != null)
                {
                    _connectionDevicesController.SelectedDevice.PropertyChanged += OnDevicePropertyChanged;
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Device control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Firmware Version changed
            if (e.PropertyName.Equals("FirmwareVersion"))
            {
                _versioningController.CheckFirmwareVersion();
            }
        }


        /// <summary>
        /// Handles the PropertyChanged event of the ProgramControllerOnProperty.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ProgramControllerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var programControllerLocal = sender as ProgramWorkspaceController;
            if (programControllerLocal != null)
            {
                // The same changing/changed pairing applies to the POU: unsubscribe from the
                // outgoing controller, then subscribe to the incoming one. This keeps handlers
                // from piling up on a POU that is selected more than once.
                if (e.PropertyName.Equals("SelectedPouControllerChanging") || e.PropertyName.Equals("SelectedPouController"))
                {
                    if (e.PropertyName.Equals("SelectedPouControllerChanging"))
                    {
                        UnSubscribePouController(programControllerLocal.SelectedPouController);
                    }
                    else if (e.PropertyName.Equals("SelectedPouController"))
                    {
                        SubscribePouController(programControllerLocal.SelectedPouController);
                    }                                      
                }
                else if (e.PropertyName.Equals("AnalyseMetadataSynchronization"))
                {
                    AnalyseMetadataSynchronization();
                }
            }
        }

        /// <summary>
        /// Unsubscribe from pouController events
        /// </summary>
        /// <param name="pouController">POU controller.</param>
        private void UnSubscribePouController(PouController pouController)
        {
            if (pouController != null)
            {
                //Unsubscribe from global events of the POU (Name, Type, Comment)

                pouController.Pou.PropertyChanged -= OnPouPropertyChanged;

                //Unsubscribe from language specific events of the POU (ILLadder specific, Grafcet specific)
                var ladderController = pouController as IlLadderController;
                if (ladderController != null)
                {
                    // A POU controller can be ladder, Grafcet or neither. Each matching branch
                    // detaches its language-specific events.
                    UnSubscribeIlLadderController(ladderController);
                }

                var grafcetController = pouController as GrafcetController;
                if (grafcetController != null)
                {
                    UnSubscribeGrafcetController(grafcetController);
                }
            }
        }

        /// <summary>
        /// SubscribePouController to pouController events
        /// </summary>
        /// <param name="pouController">POU controller.</param>
        private void SubscribePouController(PouController pouController)
        {
            if (pouController != null)
            {
                //Subscribe to global events of the POU (Name, Type, Comment)
                pouController.Pou.PropertyChanged += OnPouPropertyChanged;

                //Subscribe to language specific events of the POU (ILLadder specific, Grafcet specific)
                var ladderController = pouController as IlLadderController;
                if (ladderController != null)
                {
                    SubscribeIlLadderController(ladderController);
                }

                var grafcetController = pouController as GrafcetController;
                if (grafcetController != null)
                {
                    SubscribeGrafcetController(grafcetController);
                }
            }
        }

        /// <summary>
        /// Unsubscribe to grafcetController events
        /// </summary>
        /// <param name="grafcetController">Grafcet controller.</param>
        private void UnSubscribeGrafcetController(GrafcetController grafcetController)
        {
            if (grafcetController != null)
            {
                // The collection handler is removed before the element walk, so changes made
                // during the walk do not subscribe elements again.
                grafcetController.GrafcetElementControllers.CollectionChanged -= GrafcetElementControllersOnCollectionChanged;
                
                foreach (var pouController in grafcetController.GrafcetElementControllers)
                {
                    // Grafcet elements are POU controllers themselves, so this recursion also
                    // detaches their nested ladder or Grafcet content.
                    UnSubscribePouController(pouController);
                }
            }
        }

        /// <summary>
        /// Subscribe to grafcetController events
        /// </summary>
        /// <param name="grafcetController">Grafcet controller.</param>
        private void SubscribeGrafcetController(GrafcetController grafcetController)
        {
            if (grafcetController != null)
            {
                grafcetController.GrafcetElementControllers.CollectionChanged += GrafcetElementControllersOnCollectionChanged;

                foreach (var pouController in grafcetController.GrafcetElementControllers)
                {
                    SubscribePouController(pouController);
                }
            }
        }

        /// <summary>
        /// Unsubscribe to ilLadderController events
        /// </summary>
        /// <param name="ilLadderController">IL ladder controller.</param>
        private void UnSubscribeIlLadderController(IlLadderController ilLadderController)
        {
            if (ilLadderController != null)
            {
                ilLadderController.PropertyChanged -= OnIlLadderControllerPropertyChanged;

                // Only the selected rung is watched. Edits to other rungs are not tracked until
                // one of them becomes the selected rung.
                UnSubscribeRungController(ilLadderController.SelectedRung);
            }
        }

        /// <summary>
        /// Subscribe to ilLadderController events
        /// </summary>
        /// <param name="ilLadderController">IL ladder controller.</param>
        private void SubscribeIlLadderController(IlLadderController ilLadderController)
        {
            if (ilLadderController != null)
            {
                ilLadderController.PropertyChanged += OnIlLadderControllerPropertyChanged;

                SubscribeRungController(ilLadderController.SelectedRung);
            }
        }

        /// <summary>
        /// Unsubscribe to rungController events
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        private void UnSubscribeRungController(RungController rungController)
        {
            if (rungController != null)
            {
                UnSubscribeRungEntity(rungController.Entity);
            }
        }

        /// <summary>
        /// Subscribe to rungController events
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        private void SubscribeRungController(RungController rungController)
        {
            if (rungController != null)
            {
                SubscribeRungEntity(rungController.Entity);
            }
        }
        #endregion

        #region Event subscription for analysing the metadata synchronisation

        /// <summary>
        /// Unsubscribe to rungEntity events.
        /// </summary>
        /// <param name="rungEntity">The rung entity.</param>
        private void UnSubscribeRungEntity(RungEntity rungEntity)
        {
            if (rungEntity != null)
            {
                //Unsubscribe from global events of the Rung (Name, InstructionLine List, LadderElement List)
                rungEntity.PropertyChanged -= OnRungEntityPropertyChanged;

                //Unsubscribe from events concerning the rung content (InstructionLine List, LadderElement List )

                rungEntity.InstructionLines.CollectionChanged -= InstructionLinesOnCollectionChanged;
                rungEntity.InstructionLines.CollectionCleared -= InstructionLinesOnCollectionCleared;

                rungEntity.LadderElements.CollectionChanged -= LadderElementsOnCollectionChanged;
                rungEntity.LadderElements.CollectionCleared -= LadderElementsOnCollectionCleared;

                // Removing the collection handlers is not enough. Each existing line and element
                // also holds its own PropertyChanged subscription.
                foreach (InstructionLineEntity entity in rungEntity.InstructionLines)
                {
                    UnSubscribeInstructionLineEntity(entity);
                }

                foreach (LadderEntity entity in rungEntity.LadderElements)
                {
                    UnSubscribeLadderEntity(entity);
                }
            }
        }

        /// <summary>
        /// Subscribe to rungEntity events.
        /// </summary>
        /// <param name="rungEntity">The rung entity.</param>
        private void SubscribeRungEntity(RungEntity rungEntity)
        {
            if (rungEntity != null)
            {
                //Subscribe to global events of the Rung (Name, InstructionLine List, LadderElement List)
                rungEntity.PropertyChanged += OnRungEntityPropertyChanged;

                //Subscribe to events concerning the rung content (InstructionLine List, LadderElement List )

                rungEntity.InstructionLines.CollectionChanged += InstructionLinesOnCollectionChanged;
                rungEntity.InstructionLines.CollectionCleared += InstructionLinesOnCollectionCleared;

                rungEntity.LadderElements.CollectionChanged += LadderElementsOnCollectionChanged;
                rungEntity.LadderElements.CollectionCleared += LadderElementsOnCollectionCleared;

                foreach (InstructionLineEntity entity in rungEntity.InstructionLines)
                {
                    SubscribeInstructionLineEntity(entity);
                }

                foreach (LadderEntity entity in rungEntity.LadderElements)
                {
                    SubscribeLadderEntity(entity);
                }
            }
        }

        /// <summary>
        /// Handles of the CollectionChanged event of the InstructionLines control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void InstructionLinesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed items are detached before added items are attached. For a Replace action the
            // old entity is released and the new one watched.
            if(e.OldItems != null)
            {
                foreach(var item in e.OldItems)
                {
                    var instructionLine = item as InstructionLineEntity;
                    if(instructionLine != null)
                    {
                        UnSubscribeInstructionLineEntity(instructionLine);
                    }
                }
            }

           if (e.NewItems != null)
           {
                foreach (var item in e.NewItems)
                {
                    var instructionLine = item as InstructionLineEntity;
                    if (instructionLine != null)
                    {
                        SubscribeInstructionLineEntity(instructionLine);
                    }
                }
            }

            // Any change to the instruction line list can alter comments or names, so the analysis
            // is run again. Ladder element list changes below do not trigger it directly.
            AnalyseMetadataSynchronization();
        }

        /// <summary>
        /// Handles the CollectionCleared event of the InstructionLines control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionClearedEventArgs{InstructionLineEntity}"/> instance containing the event data.</param>
        private void InstructionLinesOnCollectionCleared(object sender, NotifyCollectionClearedEventArgs<InstructionLineEntity> e)
        {
            // A clear is reported with its items listed, so each removed line can still be
            // detached.
            foreach (var instructionLineEntity in e.ClearedItems)
            {
                UnSubscribeInstructionLineEntity(instructionLineEntity);
            }
        }

        /// <summary>
        /// Handles the OnCollectionChanged event of the LadderElements control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void LadderElementsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.OldItems != null)
            {
                foreach(var item in e.OldItems)
                {
                    var ladderEntity = item as LadderEntity;
                    if(ladderEntity != null)
                    {
                        UnSubscribeLadderEntity(ladderEntity);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    var ladderEntity = item as LadderEntity;
                    if (ladderEntity != null)
                    {
                        SubscribeLadderEntity(ladderEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the CollectionCleared event of the LadderElements control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionClearedEventArgs{LadderEntity}"/> instance containing the event data.</param>
        private void LadderElementsOnCollectionCleared(object sender, NotifyCollectionClearedEventArgs<LadderEntity> e)
        {
            foreach (var ladderEntity in e.ClearedItems)
            {
                UnSubscribeLadderEntity(ladderEntity);
            }
        }

        /// <summary>
        /// Unsubscribe to instructionLineEntity events.
        /// </summary>
        /// <param name="instructionLineEntity">The instruction line entity.</param>
        private void UnSubscribeInstructionLineEntity(InstructionLineEntity instructionLineEntity)
        {
            if (instructionLineEntity != null)
            {
                instructionLineEntity.PropertyChanged -= InstructionLineEntityOnPropertyChanged;
            }           
        }

        /// <summary>
        /// Subscribe to instructionLineEntity events.
        /// </summary>
        /// <param name="instructionLineEntity">The instruction line entity.</param>
        private void SubscribeInstructionLineEntity(InstructionLineEntity instructionLineEntity)
        {
            if (instructionLineEntity != null)
            {
                instructionLineEntity.PropertyChanged += InstructionLineEntityOnPropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribe to ladderEntity events.
        /// </summary>
        /// <param name="ladderEntity">The ladder entity.</param>
        private void UnSubscribeLadderEntity(LadderEntity ladderEntity)
        {
            if (ladderEntity != null)
            {
                ladderEntity.PropertyChanged -= OnLadderEntityPropertyChanged;
            }
        }

        /// <summary>
        /// Subscribe to ladderEntity events.
        /// </summary>
        /// <param name="ladderEntity">The ladder entity.</param>
        private void SubscribeLadderEntity(LadderEntity ladderEntity)
        {
            // We don't subscribe to the comment of EndBranch or EndRung element
            if (ladderEntity != null &&
                ladderEntity.ElementType != ProgramElementTypes.IlLadderEndRungElement &&
                ladderEntity.ElementType != ProgramElementTypes.IlLadderEndBranchElement)
            {
                ladderEntity.PropertyChanged += OnLadderEntityPropertyChanged;
            }
        }

        /// <summary>
        /// Handles the COllectionChanged event of the GrafcetElementControllers
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void GrafcetElementControllersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset the handler detaches every controller that is in the sender collection at
            // the time the event is raised.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                var grafcetElementControllers = sender as ICollection<PouController>;

                if (grafcetElementControllers != null)
                {
                    foreach(var grafcetElementController in grafcetElementControllers)
                    {
                        UnSubscribePouController(grafcetElementController);
                    }
                }
            }
            else
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        var grafcetElementController = item as PouController;
                        if(grafcetElementController != null)
                        {
                            UnSubscribePouController(grafcetElementController);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        var grafcetElementController = item as PouController;
                        if (grafcetElementController != null)
                        {
                            SubscribePouController(grafcetElementController);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the IlLadderController.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnIlLadderControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var ladderController = sender as IlLadderController;
            if (ladderController != null)
            {
                if (e.PropertyName.Equals("SelectedRungChanging") || e.PropertyName.Equals("SelectedRung"))
                {
                    // The rung changes in two notifications. "Changing" arrives while the old rung
                    // is still selected, and the new value arrives afterwards.
                    if (e.PropertyName.Equals("SelectedRungChanging"))
                    {
                        UnSubscribeRungController(ladderController.SelectedRung);
                    }
                    else 
                    {
                        SubscribeRungController(ladderController.SelectedRung);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the POU
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var pouEntity = sender as Entities.Program.Pou.ProgramOrganizationUnits;
            if (pouEntity != null)
            {
                // Only a name or comment change on the POU affects the metadata. Any other
                // property change is ignored here.
                if (e.PropertyName.Equals("Name") || e.PropertyName.Equals("Comment"))
                {
                    AnalyseMetadataSynchronization();
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the RungEntity
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnRungEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var rungEntity = sender as RungEntity;
            if (rungEntity != null)
            {
                if (e.PropertyName.Equals("Name") || e.PropertyName.Equals("MainComment"))
                {
                    AnalyseMetadataSynchronization();
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the InstructionLineEntity
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void InstructionLineEntityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the other handlers, this one does not check the sender type, because only
            // instruction line entities are subscribed to it.
            if (e.PropertyName.Equals("Comment") || e.PropertyName.Equals("InstructionLine"))
            {
                AnalyseMetadataSynchronization();
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the LadderEntity
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnLadderEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var ladderEntity = sender as LadderEntity;
            if (ladderEntity != null)
            {
                if (e.PropertyName.Equals("Symbol") || e.PropertyName.Equals("Comment"))
                {
                    AnalyseMetadataSynchronization();
                }
            }
        }
       
        #endregion

        #region Operation

        /// <summary>
        /// Locks the operation.
        /// </summary>
        /// <param name="withProgressStatus">if set to <c>true</c> operation with progress status.</param>
        private void LockOperation(bool withProgressStatus = false)
        {
            // The flags are bound to the interface, so they are set on the main thread. A redraw
            // delay of zero shows the lock immediately.
            AsyncHelper.ExecuteActionInMainThread(() =>
            {
                ApplicationContext.OperationInProgress = true;

                // Init progress bar
                if (withProgressStatus)
                {
                    ApplicationContext.HasProgressStatus = true;
                    // The progress bar starts at 0 only for locks that show a progress status.
                    ApplicationContext.ProgressValue = 0;
                }

            }, true, minimalTimeBeforeRedraw: 0);
        }

        /// <summary>
        /// Unlocks the operation.
        /// </summary>
        /// <param name="withProgressStatus">if set to <c>true</c> unlock operation with its progress status.</param>
        /// <param name="forceRefresh">if set to <c>true</c> [force refresh].</param>
        private void UnlockOperation(bool withProgressStatus = false, bool forceRefresh = true)
        {
            AsyncHelper.ExecuteActionInMainThread(() =>
                                                  {
                                                      if (forceRefresh)
                                                      {
                                                          // Force refresh of values
                                                          PollingService.ForceRefresh();
                                                      }

                                                      // Focus view, to force tabs synchro
                                                      if (AttachedView != null)
                                                      {
                                                          AttachedView.Focus();
                                                      }

                                                      // When withProgressStatus is false, the progress bar
                                                      // stays visible, but its value and label are still
                                                      // reset below.
                                                      ApplicationContext.OperationInProgress = false;
                                                      if (withProgressStatus)
                                                      {
                                                          ApplicationContext.HasProgressStatus = false;
                                                      }

                                                      ApplicationContext.ProgressValue = 0;
                                                      ApplicationContext.ProgressLibelle = String.Empty;

                                                      // Invalidate all commands
                                                      InvalidateCommand();
                                                  }, true, minimalTimeBeforeRedraw: 0);
        }

        #endregion
    }
}
