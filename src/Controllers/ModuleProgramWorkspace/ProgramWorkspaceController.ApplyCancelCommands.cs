/*
 * Implements the workspace's apply and cancel commands as CanExecute/Execute pairs for the whole
 * workspace, the fast task, the master task, CPU behaviour, the selected drum and the selected
 * PID. Each Execute method shown calls its own CanExecute first and throws
 * InvalidOperationException when it returns false, so callers must check before invoking. ApplyAll
 * saves every pending section and gathers data objects for an online configuration push, then
 * refreshes decomposition, hardware checks and validation. The shared _inProcess flag makes
 * ApplyAllCommandCanExecute and CancelAllCommandCanExecute return false while it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region ApplyAll

        /// <summary>
        /// The selectedMappingType argument is not read here. Saving is split into a locked try
        /// block and a finally block that unlocks, optionally pushes the collected objects online
        /// and notifies metadata listeners.
        /// </summary>
        public void ApplyAllCommandExecute(ProgramTreeItemType selectedMappingType)
        {
            if (!ApplyAllCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ApplyAllCommandExecute", "ApplyAllCommandCanExecute"));
            }
            //* Lock operation : avoid errors in ui
            _inProcess = true;
            // The flag is set before locking so both ApplyAll and CancelAll report they cannot
            // execute while this runs; the lock is released in finally even if a save throws.
            AsyncHelper.LockOperation();

            // Objects to push online; stays empty when there is no memory allocation entity and no
            // PTO objects are allocated, and the online call then receives an empty list.
            List<BasePlcObject> modifiedObjectList = new List<BasePlcObject>();

            try
            {

                foreach (IDataConfigurationViewModel objectVm in _allDataObjectsVm.Where(o => o.DeepDirty && o.IsValid))
                {

                    // Saving happens for every valid dirty object whether or not it is later queued for
                    // the online push. Invalid dirty objects are left dirty.
                    objectVm.SaveCurrentViewModel();

                    // When a memory allocation entity exists it decides alone which objects are
                    // queued; the PTO branch below is consulted only when there is none.
                    if (MemoryAllocationViewModel.MemoryAllocationEntity != null)
                    {
                        // Allocated has priority over pto and isSigned allocation
                        BasePlcObject modifiedObject = objectVm.BaseObject;
                        // Only objects with Index below ForcedCount are queued. Example:
                        // ForcedCount 10 queues index 9 but not index 10.
                        int forcedCount = MemoryAllocationViewModel.MemoryAllocationEntity.ForcedCount;

                        // If 32bit fonction concerning
                        if (modifiedObject is ConstantDoubleWord || modifiedObject is ConstantFloat)
                        {
                            // A double-word or float constant is swapped for the ConstantWord with
                            // the same Index, and the word at Index + 1 is checked on its own: it
                            // is queued only if dirty and below ForcedCount. Example: a float at
                            // index 4 with ForcedCount 5 queues word 4 but not word 5, since 5 < 5
                            // is false. First throws if either word is missing.
                            modifiedObject = CurrentProject.SoftwareConfiguration.ConstantWords.First(c => c.Index == modifiedObject.Index);
                            ConstantWord remanentWord2 = CurrentProject.SoftwareConfiguration.ConstantWords.First(c => c.Index == modifiedObject.Index + 1);

                            if (remanentWord2.Dirty && remanentWord2.Index < forcedCount)
                            {
                                modifiedObjectList.Add(remanentWord2);
                            }
                        }

                        // After the swap this compares the first word's index, not the original
                        // object's.
                        if (modifiedObject.Index < forcedCount)
                        {
                            modifiedObjectList.Add(modifiedObject);
                        }
                    }
                    else if (_ptoObjectsAllocationViewModel != null && _ptoObjectsAllocationViewModel.PtoObjectAllocatedInCurrentGrid > 0)
                    {
                        // Example: with 3 PTO objects allocated in the current grid, objects at
                        // indexes 0 to 2 are queued and index 3 is not.
                        if (objectVm.BaseObject.Index < _ptoObjectsAllocationViewModel.PtoObjectAllocatedInCurrentGrid)
                            modifiedObjectList.Add(objectVm.BaseObject);
                    }
                }

                // This save runs after the loop, so the loop above read ForcedCount before any
                // memory allocation change is applied.
                if (MemoryAllocationViewModel.IsEnabled && MemoryAllocationViewModel.DeepDirty && MemoryAllocationViewModel.IsValid)
                {
                    MemoryAllocationViewModel.SaveCurrentViewModel();
                }

                // Each sub-save is guarded by its CanExecute because the Execute methods throw
                // when their own guard fails.
                if (SaveMastTaskCommandCanExecute())
                {
                    SaveMastTaskCommandExecute();
                }

                if (SaveFastTaskCommandCanExecute())
                {
                    SaveFastTaskCommandExecute();
                }

                // The CPU behaviour save can open a confirmation dialog from within this apply.
                if (SaveCpuBehaviorCommandCanExecute())
                {
                    SaveCpuBehaviorCommandExecute();
                }

                if (SelectedPouController is UserFunctionPouController && ((UserFunctionPouController)SelectedPouController).ApplyUserFunctionPropertiesCanExecute())
                {
                    ((UserFunctionPouController)SelectedPouController).ApplyUserFunctionPropertiesExecute(true);
                }

                // Work done, unlock operation
                _inProcess = false;

                // Refresh program decomposition

                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().ClearAllDecomposition();
                ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();

                // The selected memory object type is captured before validation and written back
                // afterwards, so the user's selection is kept whatever validation does to it.
                MemoryTypeEnum tempMemoryType = SelectedMemoryObjectType;
                ProgramValidationService.RunMainValidation();
                SelectedMemoryObjectType = tempMemoryType;
            }
            finally
            {
                // release operation
                AsyncHelper.UnlockOperation();


                // This runs in finally, after unlocking, so it also runs when the try block threw,
                // sending whatever objects were collected up to that point.
                if (CanSendConfigurationModificationOnline())
                {
                    // call Set configuration online
                    AsyncResultWithProgress<object> asyncActionResult = _codeGeneratorService.BeginSetOnlineConfiguration(CurrentProject, modifiedObjectList, i => { }, null);
                    // Blocks the calling thread until the online configuration call completes; the
                    // result is then ended and checked by TestActionResult.
                    asyncActionResult.AsyncWaitHandle.WaitOne();
                    var setDataObjectOnlineResult = _codeGeneratorService.EndSetConfigurationOnline(asyncActionResult);
                    AsyncHelper.TestActionResult(setDataObjectOnlineResult);
                }
                RaiseAnalyzeMetadatas();
                _inProcess = false;
            }
        }

        /// <summary>
        /// True when any section has a savable change and no command is running. The data-object
        /// clause needs at least one dirty object and no dirty invalid one. Example: one dirty
        /// valid and one dirty invalid object make that clause false, though a dirty valid master
        /// task would still enable the command.
        /// </summary>
        public bool ApplyAllCommandCanExecute()
        {
            bool canExecute = (SaveMastTaskCommandCanExecute() ||
                               SaveFastTaskCommandCanExecute() ||
                               SaveCpuBehaviorCommandCanExecute() ||
                               (MemoryAllocationViewModel.IsEnabled && MemoryAllocationViewModel.DeepDirty && MemoryAllocationViewModel.IsValid) ||
                               (_allDataObjectsVm.Any(objectVm => objectVm.DeepDirty) && _allDataObjectsVm.All(objectVm => !objectVm.DeepDirty || (objectVm.DeepDirty && objectVm.IsValid))) ||
                               (SelectedPouController is UserFunctionPouController && ((UserFunctionPouController)SelectedPouController).ApplyUserFunctionPropertiesCanExecute()));


            return canExecute && !_inProcess;
        }

        /// <summary>
        /// Reverts all pending edits; unlike ApplyAll it does not take the AsyncHelper lock and
        /// makes no online call.
        /// </summary>
        public void CancelAllCommandExecute(ProgramTreeItemType selectedMappingType)
        {
            if (!CancelAllCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CancelAllCommandExecute", "CancelAllCommandCanExecute"));
            }

            _inProcess = true;
            try
            {
                // All dirty objects are reverted first; symbol unicity is then refreshed on every
                // object, not only the reverted ones, so each check sees the reverted state of all
                // others.
                foreach (IDataConfigurationViewModel objectVm in _allDataObjectsVm.Where(objectVm => objectVm.DeepDirty))
                {
                    objectVm.CleanCurrentViewModel();
                }

                foreach (IDataConfigurationViewModel objectVm in _allDataObjectsVm)
                {
                    objectVm.RefreshSymbolUnicity();
                }

                // Memory allocation is cleaned whenever it is enabled, whether or not it is dirty.
                if (MemoryAllocationViewModel.IsEnabled)
                {
                    MemoryAllocationViewModel.CleanCurrentViewModel();
                }

                if (CancelMastTaskCommandCanExecute())
                {
                    _mastTaskViewModel.CleanCurrentViewModel();
                }

                if (CancelFastTaskCommandCanExecute())
                {
                    _fastTaskViewModel.CleanCurrentViewModel();
                }

                if (CancelCpuBehaviorCommandCanExecute())
                {
                    _cpuBehaviorViewModel.CleanCurrentViewModel();
                }

                if (SelectedPouController is UserFunctionPouController && ((UserFunctionPouController)SelectedPouController).CancelUserFunctionPropertiesCanExecute())
                {
                    ((UserFunctionPouController)SelectedPouController).CancelUserFunctionPropertiesExecute();
                }

                // Rebuilds the data object view models after every section has been reverted.
                UpdateDataObjectsViewModel();
            }
            finally
            {
                // Cleared in finally so an exception during cleaning does not leave both All
                // commands disabled.
                _inProcess = false;
            }
        }

        /// <summary>
        /// Only dirtiness is required, not validity, so invalid edits can still be cancelled.
        /// </summary>
        public bool CancelAllCommandCanExecute()
        {
            bool canExecute = _allDataObjectsVm.Any(objectVm => objectVm.DeepDirty) ||
                              (MemoryAllocationViewModel.IsEnabled && MemoryAllocationViewModel.DeepDirty) ||
                              (CancelMastTaskCommandCanExecute() || CancelFastTaskCommandCanExecute() || CancelCpuBehaviorCommandCanExecute() || (SelectedPouController is UserFunctionPouController && ((UserFunctionPouController)SelectedPouController).CancelUserFunctionPropertiesCanExecute()));
            return canExecute && !_inProcess;
        }
        #endregion


        /// <summary>
        /// Raises a property change notification named AnalyseMetadataSynchronization; ApplyAll,
        /// drum apply and PID apply call it after saving.
        /// </summary>
        public void RaiseAnalyzeMetadatas()
        {
            RaisePropertyChanged("AnalyseMetadataSynchronization");
        }


        #region FasteTask command

        /// <summary>
        /// Saves the fast task view model with _inProcess set for the duration of the save.
        /// </summary>
        public void SaveFastTaskCommandExecute()
        {
            if (!SaveFastTaskCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "SaveFastTaskCommandExecute", "SaveFastTaskCommandCanExecute"));
            }
            _inProcess = true;
            _fastTaskViewModel.SaveCurrentViewModel();
            _inProcess = false;
        }

        /// <summary>
        /// Saving needs the fast task to be dirty and valid; cancelling needs only dirtiness.
        /// </summary>
        public bool SaveFastTaskCommandCanExecute()
        {
            return _fastTaskViewModel.DeepDirty && _fastTaskViewModel.IsValid;
        }

        public void CancelFastTaskCommandExecute()
        {
            if (!CancelFastTaskCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CancelFastTaskCommandExecute", "CancelFastTaskCommandCanExecute"));
            }
            _inProcess = true;
            _fastTaskViewModel.CleanCurrentViewModel();
            _inProcess = false;
        }

        public bool CancelFastTaskCommandCanExecute()
        {
            return _fastTaskViewModel.DeepDirty;
        }

        #endregion

        #region MasterTask command

        /// <summary>
        /// Same pattern as the fast task, applied to the master task view model.
        /// </summary>
        public void SaveMastTaskCommandExecute()
        {
            if (!SaveMastTaskCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "SaveMastTaskCommandExecute", "SaveMastTaskCommandCanExecute"));
            }
            _inProcess = true;
            _mastTaskViewModel.SaveCurrentViewModel();
            _inProcess = false;
        }

        /// <summary>
        /// Dirty and valid are both required; a dirty invalid master task can only be cancelled.
        /// </summary>
        public bool SaveMastTaskCommandCanExecute()
        {
            return _mastTaskViewModel.DeepDirty && _mastTaskViewModel.IsValid;
        }

        public void CancelMastTaskCommandExecute()
        {
            if (!CancelMastTaskCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CancelMastTaskCommandExecute", "CancelMastTaskCommandCanExecute"));
            }
            _inProcess = true;
            _mastTaskViewModel.CleanCurrentViewModel();
            _inProcess = false;
        }

        public bool CancelMastTaskCommandCanExecute()
        {
            return _mastTaskViewModel.DeepDirty;
        }

        #endregion

        #region CpuBehavior Command

        /// <summary>
        /// Dirty and valid are both required to save CPU behaviour.
        /// </summary>
        public bool SaveCpuBehaviorCommandCanExecute()
        {
            return _cpuBehaviorViewModel.DeepDirty && _cpuBehaviorViewModel.IsValid;
        }

        /// <summary>
        /// Builds conversion report messages and, depending on whether there are any and on user
        /// confirmation, either runs the gathered exec actions and saves or runs the cancel actions
        /// and reverts.
        /// </summary>
        public void SaveCpuBehaviorCommandExecute()
        {
            if (!SaveCpuBehaviorCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "SaveCpuBehaviorCommandExecute", "SaveCpuBehaviorCommandCanExecute"));
            }

            // SetClean is called here and again at the end, so it runs once before the report is
            // built and once after whichever branch is taken.
            _cpuBehaviorViewModel.SetClean();

            var actionsToExec = new List<Action>();
            var actionsToCancel = new List<Action>();

            //Build errors messages
            var conversionsReportsMsg = BuildReportMessages(actionsToExec, actionsToCancel);
            var mainTitle = LocalizationResources.ConversionReportTitle;
            // True when no message in the true group has Error level, including when that group is
            // empty; it then extends the title and is passed on to the view.
            var errorsOnly = conversionsReportsMsg[true].All(e => e.Level != DeviceMessageLevel.Error);
            if (errorsOnly)
                mainTitle += LocalizationResources.ConversionReportTitle2;

            
            var allMessages = conversionsReportsMsg.SelectMany(c => c.Value).ToList();
            // With no messages the save proceeds without any dialog; otherwise it proceeds only
            // when the view returns true from the confirmation.
            if (!allMessages.Any() ||
                (allMessages.Any() && AttachedView.ShowReportMessagesWithConfirmation(allMessages, mainTitle, errorsOnly)))
            {
                foreach (Action action in actionsToExec)
                    action();
                // Project reload is allowed only for the duration of the save and is switched off
                // again right after.
                ApplicationContext.AllowProjectReload = true;
                _cpuBehaviorViewModel.SaveCurrentViewModel();
                ApplicationContext.AllowProjectReload = false;
            }
            else
            {
                // Declining runs the cancel actions and reverts the CPU behaviour view model.
                foreach (Action action in actionsToCancel)
                    action();
                _cpuBehaviorViewModel.CleanCurrentViewModel();
            }

            _cpuBehaviorViewModel.SetClean();

        }

        public bool CancelCpuBehaviorCommandCanExecute()
        {
            return _cpuBehaviorViewModel.DeepDirty;
        }

        /// <summary>
        /// Reverts CPU behaviour directly, without the report dialog or the _inProcess flag.
        /// </summary>
        public void CancelCpuBehaviorCommandExecute()
        {
            if (!CancelCpuBehaviorCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CancelCpuBehaviorCommandExecute", "CancelCpuBehaviorCommandCanExecute"));
            }

            _cpuBehaviorViewModel.CleanCurrentViewModel();
        }

        #endregion

        #region Drums

        /// <summary>
        /// Saves the selected drum, then pushes only that drum's base object online, blocking until
        /// the call completes, and validates only the current mapping grid rather than running the
        /// main validation.
        /// </summary>
        public void ApplySelectedDrumCommandExecute()
        {
            if (!ApplySelectedDrumCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ApplySelectedDrumCommandExecute", "ApplySelectedDrumCommandCanExecute"));
            }

            _selectedDrumVm.SaveCurrentViewModel();

            if (CanSendConfigurationModificationOnline())
            {
                //On push le changement sur le CDz
                AsyncResultWithProgress<object> asyncActionResult = _codeGeneratorService.BeginSetOnlineConfiguration(CurrentProject, new List<BasePlcObject> { _selectedDrumVm.BaseObject }, i => { }, null);
                asyncActionResult.AsyncWaitHandle.WaitOne();
                ActionResult setDataObjectOnlineResult = _codeGeneratorService.EndSetConfigurationOnline(asyncActionResult);
                AsyncHelper.TestActionResult(setDataObjectOnlineResult);
            }
            RaiseAnalyzeMetadatas();

            ProgramValidationService.ValidateMappingGrid(SelectedMappingType);

        }

        public bool ApplySelectedDrumCommandCanExecute()
        {
            // Null checks come first so the dirty and valid checks short-circuit when no drum or
            // advanced view model is selected.
            return _selectedDrumVm != null && _selectedDrumVm.DrumAdvancedViewModel != null && _selectedDrumVm.DrumAdvancedViewModel.DeepDirty && _selectedDrumVm.DrumAdvancedViewModel.IsValid;
        }

        public void CancelSelectedDrumCommandExecute()
        {
            if (!CancelSelectedDrumCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CancelSelectedDrumCommandExecute", "CancelSelectedDrumCommandCanExecute"));
            }

            // CancelSelectedDrumCommandCanExecute always returns true, so these checks are what
            // make the cancel a no-op when nothing is selected or nothing is dirty.
            if (_selectedDrumVm != null && _selectedDrumVm.DrumAdvancedViewModel != null && _selectedDrumVm.DrumAdvancedViewModel.DeepDirty)
            {
                _selectedDrumVm.DrumAdvancedViewModel.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Always true, so CancelSelectedDrumCommandExecute never throws from its guard.
        /// </summary>
        public bool CancelSelectedDrumCommandCanExecute()
        {
            return true;
        }

        #endregion

        #region Pid
        /// <summary>
        /// Saves the selected PID's advanced settings, then runs the full main validation and
        /// raises the metadata notification; no online push happens here.
        /// </summary>
        public void ApplySelectedPidCommandExecute()
        {
            if (!ApplySelectedPidCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ApplySelectedPidCommandExecute", "ApplySelectedPidCommandCanExecute"));
            }

            if (_selectedPidVm != null)
            {
                _selectedPidVm.SaveAdvancedViewModel();
                ProgramValidationService.RunMainValidation();
                RaiseAnalyzeMetadatas();
            }
        }

        public bool ApplySelectedPidCommandCanExecute()
        {
            // Requires a selected PID with an advanced view model that is both valid and dirty;
            // the null checks short-circuit first.
            return _selectedPidVm != null &&
                   _selectedPidVm.PidAdvancedViewModel != null &&
                   _selectedPidVm.PidAdvancedViewModel.IsValid &&
                   _selectedPidVm.PidAdvancedViewModel.DeepDirty;
        }

        public void CancelSelectedPidCommandExecute()
        {
            if (!CancelSelectedPidCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CancelSelectedPidCommandExecute", "CancelSelectedPidCommandCanExecute"));
            }

            // Because CancelSelectedPidCommandCanExecute always returns true, these checks alone
            // decide whether anything is reverted.
            if (_selectedPidVm != null && _selectedPidVm.PidAdvancedViewModel != null && _selectedPidVm.PidAdvancedViewModel.DeepDirty)
            {
                _selectedPidVm.PidAdvancedViewModel.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Always true, so the PID cancel guard never throws.
        /// </summary>
        public bool CancelSelectedPidCommandCanExecute()
        {
            return true;
        }
        #endregion
    }

}
