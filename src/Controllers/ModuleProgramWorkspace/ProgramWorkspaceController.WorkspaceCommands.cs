using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Controllers for the Program Module
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region IProgramWorkspaceController members

        /// <summary>
        /// Paste the configuration to the selected function block.
        /// </summary>
        public void PasteFunctionBlockConfigurationExecute()
        {
            List<BasePlcObject> fromData = ClipboardHelper.GetCloneXmlDataFromClipboard<List<BasePlcObject>>();

            int i = 0;
            // Clipboard items are applied in ascending Index order, so the pasted sequence keeps
            // the order of the copied rows whatever order the clipboard list holds.
            foreach (BasePlcObject clipboardValue in fromData.OrderBy(p => p.Index))
            {
                // Destinations are consecutive rows starting at the selected one. With the
                // selection at position 4 and three clipboard items, the targets are rows 4, 5 and
                // 6.
                int destinationIndex = _allDataObjectsVm.IndexOf(SelectedDataObjectVm) + i;
                // Pasting stops at the end of the list, so any clipboard items beyond the last row
                // are dropped.
                if (destinationIndex >= _allDataObjectsVm.Count)
                {
                    break;
                }
                // The counter advances even when the target row is not a copyable function block,
                // so a skipped row still uses up one clipboard item.
                i++;
                BasePlcObject destinationValue = _allDataObjectsVm[destinationIndex].BaseObject;
                ICopyableFunctionBlock destinationFunctionBlock = destinationValue as ICopyableFunctionBlock;

                if (destinationFunctionBlock != null)
                {
                    MotionTaskTable motionTaskTable = clipboardValue as MotionTaskTable;
                    if (motionTaskTable != null)
                    {
                        {
                            // This block reassigns the PTO address of every typed step in the
                            // copied motion task table. Each step gets the lowest-Index PTO that
                            // the destination table offers for its type and that no earlier step
                            // has taken yet.
                            var viewModel = new MotionTaskTablesAssistantViewModel(destinationFunctionBlock as MotionTaskTable);
                            // Addresses already given to earlier steps are tracked here, so no two
                            // steps receive the same PTO.
                            List<string> addressConsumed = new List<string>();
                            foreach (MotionStep motionStep in motionTaskTable.MotionSteps)
                            {
                                if (motionStep.Type != MotionStepTypeEnum.None)
                                {
                                    IOrderedEnumerable<MotionTaskTablePtoViewModel> ptos = viewModel.AvailablePtos[motionStep.Type].OrderBy(pto => pto.Index);
                                    if (ptos.Any())
                                    {
                                        MotionTaskTablePtoViewModel mt = ptos.FirstOrDefault(o => !addressConsumed.Contains(o.Address));
                                        // If every matching PTO is already taken, the step keeps
                                        // the address it had in the copied table.
                                        if (mt != null)
                                        {
                                            motionStep.Pto = mt.Address;
                                            addressConsumed.Add(motionStep.Pto);
                                        }
                                    }
                                }
                            }
                            // The assistant view model is only needed to read the available PTOs,
                            // so its event subscriptions are released right away.
                            viewModel.UnsubscribeEvent();
                        }
                        // The clone is taken after the PTO reassignment above, because that loop
                        // changed the clipboard table's steps in place. The clone therefore
                        // carries the new addresses.
                        MotionTaskTable destinationMotionTaskTable = clipboardValue.Clone() as MotionTaskTable;
                        var viewModelDest = new MotionTaskTablesAssistantViewModel(motionTaskTable);
                        // Only motion task tables go through this extra paste step.
                        // LoadConfiguration below still runs for them as well.
                        viewModelDest.PasteConfiguration(destinationMotionTaskTable, destinationFunctionBlock as MotionTaskTable);
                        viewModelDest.UnsubscribeEvent();
                    }
                    // fast counter need to update the atdeclaration copy paste
                    FastCounter fb = destinationFunctionBlock as FastCounter;
                    if (null != fb)
                    {
                        // The usages of the block's current configuration are updated with false
                        // before LoadConfiguration replaces it, and again with true after it.
                        // Reversing these steps would apply the second update to the wrong
                        // configuration.
                        IoUsageHelper.UpdateFastCounterUsages(fb, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                    }
                    // schedule block need to update the atdeclaration copy paste
                    ScheduleBlock programSchedule = destinationFunctionBlock as ScheduleBlock;
                    if (null != programSchedule)
                    {
                        IoUsageHelper.UpdateScheduleBlockUsages(programSchedule, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                    }
                    // drum block need to update the atdeclaration copy paste
                    Drum fbDrum = destinationFunctionBlock as Drum;
                    if (null != fbDrum)
                    {
                        IoUsageHelper.UpdateDrumUsages(fbDrum, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                    }
                    // PID block need to update the atdeclaration copy paste
                    Pid fbPid = destinationFunctionBlock as Pid;
                    if (null != fbPid)
                    {
                        IoUsageHelper.UpdatePidUsages(fbPid, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                    }
                    // dataLogging need to update the atdeclaration copy paste
                    DataLoggingBlock fbDataLoggingFunctionBlock = destinationFunctionBlock as DataLoggingBlock;
                    if (null != fbDataLoggingFunctionBlock)
                    {
                        IoUsageHelper.UpdateDataLoggingBlockUsages(fbDataLoggingFunctionBlock, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                    }


                    // This overwrites the destination block's configuration with the clipboard
                    // item. Everything above prepares for it, and everything below depends on its
                    // result.
                    destinationFunctionBlock.LoadConfiguration(clipboardValue);

                    // fast counter need to update the atdeclaration copy paste
                    if (null != fb)
                    {
                        // This is the second pass: usages are now recorded for the configuration
                        // that was just pasted.
                        IoUsageHelper.UpdateFastCounterUsages(fb, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                    }
                    // schedule block need to update the atdeclaration copy paste
                    if (null != programSchedule)
                    {
                        IoUsageHelper.UpdateScheduleBlockUsages(programSchedule, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                    }
                    // drum block need to update the atdeclaration copy paste
                    if (null != fbDrum)
                    {
                        IoUsageHelper.UpdateDrumUsages(fbDrum, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                    }
                    // PID block need to update the atdeclaration copy paste
                    if (null != fbPid)
                    {
                        IoUsageHelper.UpdatePidUsages(fbPid, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                    }
                    // dataLogging need to update the atdeclaration copy paste
                    if (null != fbDataLoggingFunctionBlock)
                    {
                        IoUsageHelper.UpdateDataLoggingBlockUsages(fbDataLoggingFunctionBlock, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                    }
                }
            }

            // force refresh symbol errors
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }


        /// <summary>
        /// Notifies every ladder element of all IL/Ladder POUs that smart coding is awakened
        /// </summary>
        public void SmartCodingAwaken()
        {
            // This walks every element of every rung of every IL/Ladder POU. POUs of other kinds
            // are not notified.
            foreach (IlLadderController ilLadderController in IlLadderControllers)
            {
                foreach (RungController rungController in ilLadderController.Rungs)
                {
                    foreach (LadderElementViewModel ladderElementViewModel in rungController.LadderElements)
                    {
                        ladderElementViewModel.SmartCodingAwaken();
                    }
                }
            }
        }

        #region Reset Constants

        /// <summary>
        /// Indicate if the <see cref="ResetConstantsCommandExecute"/> command can be executed
        /// </summary>
        /// <returns>True if the command can be executed, otherwise False</returns>
        public bool ResetConstantsCommandCanExecute()
        {
            // The command is enabled as soon as anything is selected. Selected items that are not
            // constants are still accepted.
            return SelectedDataObjects.Any();
        }

        /// <summary>
        /// Reset all selected constants value to 0
        /// </summary>
        public void ResetConstantsCommandExecute()
        {
            // The check is repeated here because the method can be called directly, without going
            // through the command's CanExecute.
            if (ResetConstantsCommandCanExecute())
            {
                foreach (IDataConfigurationViewModel item in SelectedDataObjects)
                {
                    // Float constants are reset through their float text and other constants
                    // through their decimal text. Any other selected view model keeps its value.
                    if (item is ConstantFloatViewModel)
                    {
                        (item as ConstantFloatViewModel).FloatValue = "0";
                    }
                    else if (item is ConstantObjectViewModel)
                    {
                        (item as ConstantObjectViewModel).DecimalValue = "0";
                    }
                    // Every selected item is saved, including ones whose value was not changed
                    // above.
                    item.SaveCurrentViewModel();
                }
            }
        }

        #endregion


        /// <summary>
        /// Close a specific view
        /// </summary>
        /// <param name="viewParam">View to close (for a display view, it's his index, other views have defined int values)</param>
        public void CloseViewCommandExecute(string viewParam)
        {
            // The parameter must be numeric text within the Int16 range. Otherwise the conversion
            // throws before any view is touched.
            int i = Convert.ToInt16(viewParam);

            // The closed index is stored before the slots shift, so it still names the position
            // the user closed. The watch-list test below reads that slot before it is overwritten.
            LastViewClosed = i;

            // If we are closing the WatchList view: reset the watchList selection
            if (DisplayedViews[LastViewClosed].Item1 == WorkspaceViewType.WatchList)
            {
                if (_watchListController != null)
                {
                    _watchListController.SelectedWatchList = null;
                }
            }
            // Delete the selected view
            while ((i < 2) && (DisplayedViews[i].Item1 != WorkspaceViewType.None))
            {
                DisplayedViews[i] = DisplayedViews[i + 1];
                i++;
            }

            // The slot where shifting ended becomes empty, so the displayed views always stay
            // packed at the front.
            DisplayedViews[i] = new Tuple<WorkspaceViewType, string>(WorkspaceViewType.None, "");

            // Manage mapping type if we do not close the mapping ...
            if (SelectedProgramTreeItemType != ProgramTreeItemType.IlLadderPou &&
                SelectedProgramTreeItemType != ProgramTreeItemType.GrafcetPou &&
                SelectedProgramTreeItemType != ProgramTreeItemType.GrafcetStepPou &&
                SelectedProgramTreeItemType != ProgramTreeItemType.IlLadderRung &&
                SelectedProgramTreeItemType != ProgramTreeItemType.GrafcetTransitionRung &&
                SelectedProgramTreeItemType != ProgramTreeItemType.GrafcetTransitions &&
                SelectedProgramTreeItemType != ProgramTreeItemType.Event &&
                SelectedProgramTreeItemType != ProgramTreeItemType.WatchList &&
                SelectedProgramTreeItemType != ProgramTreeItemType.WatchLists &&
                SelectedProgramTreeItemType != ProgramTreeItemType.UserFunctionPou &&
                SelectedProgramTreeItemType != ProgramTreeItemType.UserFunctionBlockPou)
            {
                // update only if we are offline
                if (!ApplicationContext.IsConnected)
                {
                    // The mapping type is only recalculated while offline. When connected, the
                    // current mapping type is kept.
                    UpdateSelectedMappingType();
                }
            }

            // Bindings depend on all of these names, so each must be raised after the slots
            // change. The ratio is refreshed before DisplayedViews is raised.
            RaisePropertyChanged("CloseView");
            RaisePropertyChanged("DisplayedView");
            RaisePropertyChanged("DisplayedViewsBool");
            RefreshMultiViewsRatio();
            RaisePropertyChanged("DisplayedViews");
            RaisePropertyChanged("DisplayMemoryWords");
            RaisePropertyChanged("DisplayConstantWords");
            RaisePropertyChanged("DisplayPulseGenerators");
            RaisePropertyChanged("IsQuickSearchVisible");
            RaisePropertyChanged("IsConstImportExportVisible");
            RaisePropertyChanged("IsMemoryAllocationVisible");
            RaisePropertyChanged("IsIoScannerVisible");
            RaisePropertyChanged("IsPtoObjectsAllocationVisible");
            RaisePropertyChanged("Title");
            RaisePropertyChanged("ViewsTitle");
            RaisePropertyChanged("DisplayMappingView");
        }

        /// <summary>
        /// Indicate if the <see cref="CloseViewCommandExecute"/> command can be executed
        /// </summary>
        /// <param name="view">view to close</param>
        /// <returns>True if the command can be executed, otherwise False</returns>
        public bool CloseViewCommandCanExecute(string view)
        {
            // Closing is always allowed. Validation of the index happens only inside the execute
            // method.
            return true;
        }

        /// <summary>
        /// Indicate if the User Function's new Name is correct
        /// </summary>
        /// <param name="originalUserFunctionPou">Original User Function Pou</param>
        /// <param name="newName">New User Function Name</param>
        /// <returns>True if the new Name is correct, otherwise False</returns>
        public bool IsCorrectUdfName(UserFunctionPou originalUserFunctionPou, string newName)
        {
            // A new, empty copy-paste context is passed, so the name is checked without any
            // pending paste data.
            return IsCorrectUdfName(originalUserFunctionPou, newName, new UserFunctionPouCopyPaste());
        }


        /// <summary>
        /// Indicate if the User Function Block's new name is unique in the model.
        /// </summary>
        /// <param name="originalUserFunctionBlockPou">Original User Function Block.</param>
        /// <param name="newName">New User Function Block name.</param>
        /// <returns>True if the new name is correct, otherwise False.</returns>
        public bool IsCorrectUdfbName(UserFunctionBlockPou originalUserFunctionBlockPou, string newName)
        {
            // As with functions, the check uses a fresh, empty copy-paste context.
            return IsCorrectUdfbName(originalUserFunctionBlockPou, newName, new UserFunctionBlockPouCopyPaste());
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets the focus of the Toolbar
        /// </summary>
        /// <param name="isToolbarFocused"><code>True</code> to set the focus on the Toolbar</param>
        public void SetToolbarFocus(bool isToolbarFocused)
        {
            _isToolbarFocused = isToolbarFocused;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks if there is a need to display a warning message for a change on the Functional Level for the display workspace.
        /// </summary>
        /// <param name="displayApp">The display application object.</param>
        /// <param name="oldFunctionalLevel">Old functional level.</param>
        /// <param name="newFunctionalLevel">New functional level.</param>
        /// <param name="warningMessages">Warning messages.</param>
        /// <returns><c>true</c> if it requires to add warning on project object list on changing functional level.</returns>
        private bool CheckFunctionalLevelChangeForDisplay(KP_Application displayApp,
                                                        ManagementLevel oldFunctionalLevel,
                                                        ManagementLevel newFunctionalLevel,
                                                        out List<string> warningMessages)
        {
            // The list is created before any exit, so callers always receive a non-null list,
            // empty when there is nothing to warn about.
            warningMessages = new List<string>();

            // If the level does not change, no warning is produced and the method returns false.
            if (oldFunctionalLevel == newFunctionalLevel)
            {
                return false;
            }

            IManagementLevelService fl = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            // The labels shown in the messages come from the project's current level and from the
            // level selected in the CPU behaviour view model, not from the two level parameters.
            string oldFlValue = LocalizationResources.ResourceManager.GetString(string.Format("enum{0}", Enum.GetName(typeof(ManagementLevel), CurrentProject.ManagementLevel)));
            string newFlValue = LocalizationResources.ResourceManager.GetString(string.Format("enum{0}", Enum.GetName(typeof(ManagementLevel), _cpuBehaviorViewModel.ManagementLevelSelected)));

            // Raising the level can only produce the home-page warning. All removal warnings come
            // from lowering it.
            if (newFunctionalLevel > oldFunctionalLevel)
            {
                // Case of home page display view in case of Step 2 is enabled and Step 1 is enabled but not in the oldFunctionalLevel need to move the home page to step 2.
                if (Supports.SupportsDisplayStep2(newFunctionalLevel) &&
                    Supports.SupportsDisplayStep1(oldFunctionalLevel) &&
                    !Supports.SupportsDisplayStep2(oldFunctionalLevel))
                {
                    // Here the home page index must point at an existing page, or the indexer
                    // throws.
                    string homePageName = displayApp.Pages[(int)displayApp.HomePageIndex].Name;
                    string pageDetail = homePageName == HomePage.SetupAppPageName
                            ? LocalizationResources.WarningFl3To5HomePageDisplayDetails1
                            : string.Format(LocalizationResources.WarningFl3To5HomePageDisplayDetails2, homePageName);
                    string mainMessage = string.Format(LocalizationResources.WarningFl3To5HomePageDisplayMain, newFlValue, oldFlValue, pageDetail);
                    warningMessages.Add(mainMessage);
                }
            }
            else
            {
                // If the new level does not support display at all, only the deletion warning is
                // given. The step-specific checks are skipped.
                if (!Supports.SupportsDisplayStep1(newFunctionalLevel))
                {
                    warningMessages.Add(string.Format(LocalizationResources.WarningChoosingLevelDeleteDisplay, oldFlValue));
                    return true;
                }
                // Case of Step 2 to Step 1 ...
                if (!Supports.SupportsDisplayStep2(newFunctionalLevel) && Supports.SupportsDisplayStep2(oldFunctionalLevel))
                {
                    string homePageName = displayApp.Pages[(int)displayApp.HomePageIndex].Name;
                    // When the home page is the setup page, the warning names the first page whose
                    // name does not start with the "D#" prefix instead. If no such page exists,
                    // the name becomes null and the generic detail text is used.
                    if (homePageName == SetupAppPage.SetupAppPageName)
                    {
                        KP_Page firstPage = displayApp.Pages.FirstOrDefault(item => !item.Name.StartsWith("D#"));
                        homePageName = firstPage != null ? firstPage.Name : null;
                    }
                    string pageDetail = string.IsNullOrEmpty(homePageName)
                            ? LocalizationResources.WarningFl5To3HomePageDisplayDetails1
                            : string.Format(LocalizationResources.WarningFl5To3HomePageDisplayDetails2, homePageName);
                    string mainMessage = string.Format(LocalizationResources.WarningFl5To3HomePageDisplayMain, newFlValue, oldFlValue, pageDetail);
                    warningMessages.Add(mainMessage);
                }
                // Case of Step 3 to Step 2 ...
                if (Supports.SupportsDisplayStep3(oldFunctionalLevel) && !Supports.SupportsDisplayStep3(newFunctionalLevel))
                {
                    // The free-buttons warning is added even when no affected page exists. The
                    // page list follows only if there is one.
                    warningMessages.Add(string.Format(LocalizationResources.WarningFl7To6RemoveFreeButtonsDisplayMain, newFlValue, oldFlValue));
                    IEnumerable<string> pages = displayApp.Pages
                                                        .Where(
                                                            page =>
                                                            page.TemplateId == TemplateType.FreeButtonsPage ||
                                                            page.TemplateId == TemplateType.ApplicationAccessPage)
                                                        .Select(page => page.Name);
                    if (pages.Any())
                    {
                        string pageNameList = String.Empty;
                        pages.ToList().ForEach(str => pageNameList += str + ", ");
                        // This removes the trailing separator. For example, "P1, P2, " becomes
                        // "P1, P2".
                        pageNameList = pageNameList.Substring(0, pageNameList.LastIndexOf(","));
                        warningMessages.Add(string.Format(LocalizationResources.WarningFl7To6RemovePageTypesDisplayMain, newFlValue, oldFlValue, pageNameList));
                    }
                }
            }

            // The method returns true when at least one non-empty warning was collected.
            return !warningMessages.All(string.IsNullOrEmpty);
        }

        private void DataObjectViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The guard flags stop this refresh from re-entering itself, because refreshing
            // uniqueness can raise further Symbol changes on the same objects.
            if (e.PropertyName == "Symbol" && !_inProcess && !_inRefreshProcess)
            {
                // The flag is set before the refresh and cleared after it. If the refresh throws,
                // the flag stays set and later Symbol changes are ignored.
                _inRefreshProcess = true;
                // refresh symbol state for all objects
                SymbolValidationHelper.RefreshSymbolUnicity<BasePlcObject>(_allDataObjectsVm);
                // reset bool
                _inRefreshProcess = false;
                // Handling a Symbol change ends here, so the Dirty forwarding below is not
                // reached.
                return;
            }
            // A Dirty change on any data object is forwarded as this controller's own Dirty
            // notification.
            if (e.PropertyName.Equals("Dirty"))
            {
                RaisePropertyChanged("Dirty");
            }
        }

        #endregion
    }
}
