/*
 * Handles events raised by the project, the application context, the connection and debug views,
 * and reacts by keeping the workspace's POU controllers, selection and data views consistent. A
 * reload request copies every POU list, resets the project, refills the lists with the copies and
 * re-initializes, then restores the previously selected POU by its id. Several handlers only
 * re-raise IsLockedOrConnected or refresh the data objects view, while a CPU change without an
 * internal RTC removes schedule blocks. Debug message selection navigates to a Grafcet node, a
 * rung and its ladder element or IL line, or an address. The IDataErrorInfo indexer checks the
 * QuickSearch text against the number of data objects.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    #region Namespace declarations

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Events;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    using JaldeMex.CtrlIo.CommonTM3BCUtilities;


    #endregion

    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, INotifyPropertyChanged, IProgramWorkspaceController
    {
        #region Service Handler

        /// <summary>
        /// Rebuilds the project in place from copies of its own POUs, bracketing the rebuild with
        /// unsubscribing and resubscribing user function handlers, and tries to keep the same POU
        /// selected afterwards.
        /// </summary>
        private void OnReloadProjectRequested(object sender, EventArgs e)
        {
            // The id is captured before ResetProject because the controllers are rebuilt, so the
            // old controller instance cannot be reused and the selection must be found again by
            // id.
            Guid? selectedPouId = null;
            if (SelectedPouController != null)
            {
                selectedPouId = SelectedPouController.Pou.Id;
            }
            var context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            // User function handlers stay detached while the POU lists are emptied and refilled,
            // and are attached again only after every list has been repopulated.
            context.PlcObjects.UnsubscribeAllUserFunctionHandlers();
            // Clone the mastPous list and store it in a List{T}, so that change notification occurs properly
            List<ProgramOrganizationUnits> mastPous = CurrentProject.SoftwareConfiguration.MastPous.Select(
                mastPou => (ProgramOrganizationUnits)mastPou.Clone()).ToList();
            // Every non-mast copy is made with a copy constructor that is given the source Id, so
            // the refilled POUs keep their ids and the selection lookup at the end can still match
            // them.
            List<PeriodicPou> periodicPous = CurrentProject.SoftwareConfiguration.PeriodicPous.Select(periodicPou => new PeriodicPou(periodicPou, periodicPou.Id)).ToList();
            List<EventPou> eventPous = CurrentProject.SoftwareConfiguration.EventPous.Select(eventPou => new EventPou(eventPou, eventPou.Id)).ToList();
            List<FreePou> freePous = CurrentProject.SoftwareConfiguration.FreePous.Select(freePou => new FreePou(freePou, freePou.Id)).ToList();
            List<UserFunctionPou> userFunctionPous = CurrentProject.SoftwareConfiguration.UserFunctionPous.Select(userFunctionPou => new UserFunctionPou(userFunctionPou, userFunctionPou.Id)).ToList();
            // User function blocks are the only copies that also take the project's
            // ManagementLevel.
            List<UserFunctionBlockPou> userFunctionBlockPous = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Select(userFunctionBlockPou => new UserFunctionBlockPou(userFunctionBlockPou, userFunctionBlockPou.Id, CurrentProject.ManagementLevel)).ToList();             
            // All copies must exist before this point, because the six lists are cleared right
            // after and the copies are then the only source of the POUs.
            ResetProject();
            CurrentProject.SoftwareConfiguration.MastPous.Clear();
            CurrentProject.SoftwareConfiguration.PeriodicPous.Clear();
            CurrentProject.SoftwareConfiguration.EventPous.Clear();
            CurrentProject.SoftwareConfiguration.FreePous.Clear();
            CurrentProject.SoftwareConfiguration.UserFunctionPous.Clear();
            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Clear();

            // Each list gets its copies back in the original order, after all six lists have been
            // cleared.
            CurrentProject.SoftwareConfiguration.MastPous.AddRange(mastPous);
            CurrentProject.SoftwareConfiguration.PeriodicPous.AddRange(periodicPous);
            CurrentProject.SoftwareConfiguration.EventPous.AddRange(eventPous);
            CurrentProject.SoftwareConfiguration.FreePous.AddRange(freePous);
            CurrentProject.SoftwareConfiguration.UserFunctionPous.AddRange(userFunctionPous);
            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.AddRange(userFunctionBlockPous);
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.SubscribeAllUserFunctionHandlers();

            // Initialization runs only after every list has been refilled and the handlers
            // resubscribed.
            InitializeProject(false);

            DisplayIlAndLadderWithSymbols();
           
            // If the previously selected POU no longer has a controller, the lookup returns null
            // and SelectedPouController is left unchanged.
            var pouController = _pouControllers.FirstOrDefault(p => p.Pou.Id == selectedPouId);
            if (pouController != null)
            {
                SelectedPouController = pouController;
            }
        }

        /// <summary>
        /// Only removed or replaced items (OldItems) matter here; additions never change the
        /// selection.
        /// </summary>
        private void PouControllersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    PouController pouController = oldItem as PouController;
                    // The match is by reference, so only the exact controller instance that was
                    // selected clears the selection.
                    if (pouController != null && SelectedPouController == pouController)
                    {
                        // Remove selection when SelectedPou has been deleted
                        SelectedPouController = null;
                    }
                }
            }
        }

        private void OnBaseEntityCollectionChanged(object sender, EventArgs e)
        {
            // Both conditions must hold for a refresh: while _inProcess is true every collection
            // change is ignored, and nothing is refreshed while the motion task tables mapping is
            // selected.
            if (!_inProcess 	&& SelectedMappingType!=Mapping.ProgramTreeItemType.MotionTaskTables)    // QSMBSFT-363420: avoid wrong symbols in the data configuration view
                UpdateDataObjectsViewModel();
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsLockedOrConnected depends on both the connection state and the project's password
            // lock, so this handler and the next one each forward one of those two changes to
            // bindings.
            if (e.PropertyName == "IsConnected")
            {
                RaisePropertyChanged("IsLockedOrConnected");
            }
        }

        private void CurrentProjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPasswordLocked")
            {
                RaisePropertyChanged("IsLockedOrConnected");
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called when AttachedView was changed.
        /// Use this method to also change dependent views (e.g. AttachedView from child controller or subcontroller)
        /// </summary>
        protected override void OnAttachedViewChanged()
        {
            base.OnAttachedViewChanged();

            // Only top-level IL/Ladder controllers receive the view here; those nested inside
            // Grafcet POUs are not reached by this loop.
            foreach (var ladderController in _pouControllers.OfType<IlLadderController>())
            {
                ladderController.AttachedView = AttachedView;
            }

            _constantImportExportController.AttachedView = AttachedView;

            // Unsubscribing before subscribing keeps the connection controller from holding
            // duplicate handlers when the attached view is set again.
            if (AttachedView != null && AttachedView.ConnectionControllerInstance != null)
            {
                AttachedView.ConnectionControllerInstance.UnsubscribeProgramWorkspaceHandlers();
                AttachedView.ConnectionControllerInstance.SubscribeProgramWorkspaceHandlers();
            }
        }

        #endregion

        #region ProgramWorkspaceController overrides

        private void OnCpuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Nothing happens while the CPU still reports an internal RTC; schedule blocks are
            // removed only when it is off.
            if (!CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.InternalRtc)
            {
                //Remove schedule blocks 
                var configuredScheduleBlock =
                    CurrentProject.SoftwareConfiguration.ScheduleBlocks.FirstOrDefault(s => s.Configured);  // QSMBSFT-361981 : Schedule block has the previously added RTC modules even after the removal of RTC module from the configuration
                // When no block is configured the schedule block list is left untouched, even if
                // it holds unconfigured entries.
                if (configuredScheduleBlock != null)
                {
                    foreach (ScheduleBlock scheduleBlock in CurrentProject.SoftwareConfiguration.ScheduleBlocks)
                    {
                        if (scheduleBlock.Configured)
                        {
                            // For each configured block, the output bit is passed in the second
                            // list with an empty first list, together with the block's address,
                            // before all blocks are cleared.
                            SoMachineBasicContext.Instance.PlcObjects.UpdateUsageOfUsedObjects(
                                new List<string>(),
                                new List<string> { scheduleBlock.OutputBit },
                                scheduleBlock.Address);
                        }
                    }

                    CurrentProject.SoftwareConfiguration.ScheduleBlocks.Clear();
                    // The function block count is recomputed after clearing so it reflects the now
                    // empty schedule block list.
                    PlcHelper.UpdateFunctionBlocksNumber(CurrentProject, CurrentProject.HardwareConfiguration.Plc.Cpu);
                }

                // If the schedule block view is the one on screen, the workspace falls back to no
                // view and no selected tree item.
                if (SelectedProgramTreeItemType == Mapping.ProgramTreeItemType.ScheduleBlock)
                {
                    DisplayView(WorkspaceViewType.None, null);
                    SelectedProgramTreeItemType = Mapping.ProgramTreeItemType.None;
                }
            }
        }

        /// <summary>
        /// The branches are tried in order: a Grafcet POU wins over an IL/Ladder POU, and the
        /// address is used only when the message has neither.
        /// </summary>
        private void OnDebugMessageSelectionChanged(object sender, DebugMessageSelectionEventArgs e)
        {
            DebugMessageViewModel debugMessageViewModel = e.DebugMessageViewModel;
            if (debugMessageViewModel != null)
            {
                if (debugMessageViewModel.GrafcetPou != null)
                {
                      // Configuration expansion is held on only while the POU selection changes,
                      // then released before the Grafcet node is selected.
                      AttachedView.KeepConfigurationExpanded(true);
                    SelectedPouController = GetPouController(debugMessageViewModel.GrafcetPou.Id);
                    AttachedView.KeepConfigurationExpanded(false);
                    AttachedView.SelectGrafcetNode(debugMessageViewModel.MessageBase.GrafcetElement);
                }
                else if (debugMessageViewModel.IlLadderPou != null)
                {
                    // The rung and element selection below runs only when a controller was found
                    // and the message carries a rung.
                    SelectedPouController = GetPouController(debugMessageViewModel.IlLadderPou.Id);
                    var pouController = (IlLadderController)SelectedPouController;
                    if (SelectedPouController != null && debugMessageViewModel.Rung != null)
                    {
                        pouController.SelectedRung = debugMessageViewModel.Rung as RungController;

                        // A ladder element takes priority; the IL line is used only when there is
                        // no element and InstructionLine is zero or more, so a negative line
                        // selects nothing.
                        if (debugMessageViewModel.MessageBase.LadderElement != null)
                        {
                            pouController.UpdateLadderSelection(debugMessageViewModel.MessageBase.LadderElement, true);
                        }
                        else if (debugMessageViewModel.MessageBase.InstructionLine >= 0)
                        {
                            pouController.UpdateIlSelection(debugMessageViewModel.MessageBase.InstructionLine);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(debugMessageViewModel.MessageBase.Address))
                {                  
                    AttachedView.ShowAddress(debugMessageViewModel.MessageBase.Address, false); //QSMBSFT-348611 Moved up because if the ShowAddress is checked after the below logic it doesn't hit when selected node is not the current grid

                    // The match is a substring test on the object's address, so a message address
                    // "%M1" matches both "%M1" and "%M10", and the first matching view model in
                    // AllDataObjectsVm is chosen.
                    IDataConfigurationViewModel viewModel = this.AllDataObjectsVm.FirstOrDefault(o=>(o.BaseObject.Address.Contains(debugMessageViewModel.MessageBase.Address)));

                    // Scrolling happens only when the properties view exists and a matching view
                    // model was found.
                    if (_dataPropertiesView != null )
                    {
                        if (viewModel != null)
                        {
                            _dataPropertiesView.BringItemIntoView(viewModel);
                        }
                    }
                }
            }
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Gets the error message for the property with the given name; for QuickSearch, a "no result found" message is returned when the search text matches no item
        /// </summary>
        public string this[string property]
        {
            get
            {
                string message = string.Empty;

                switch (property)
                {
                    // An empty message means the search is accepted; only the QuickSearch property
                    // is ever checked, so every other property name returns an empty string.
                    case "QuickSearch":
                        if (!string.IsNullOrEmpty(_quickSearch))
                        {
                            // Valid indices run from 0 to Count - 1; with 100 data objects, "99"
                            // passes and "100" or "-1" return the no-result message, and with no
                            // objects every number fails.
                            int maxIndex = this.AllDataObjectsVm.Count;
                            int userInput;
                            if (Int32.TryParse(_quickSearch, out userInput))
                            {
                                if (userInput > maxIndex - 1 || userInput < 0)
                                {
                                    message = LocalizationResources.SearchReplaceNoResultFound;
                                }
                            }
                            else
                            {
                                // Non-numeric text is upper-cased and given a leading "%", so
                                // "mw12" becomes "%MW12" before it is split into operand mask and
                                // index.
                                string searchText = _quickSearch.ToUpperInvariant();
                                if (!(searchText.StartsWith("%")))
                                {
                                    searchText = "%" + searchText;
                                }
                                // A bare "%" (from empty text after prefixing) is not checked
                                // further and produces no message.
                                if (searchText.Length > 1)
                                {
                                    string prefix = AddressParser.ItsOperandMask(searchText);
                                    SimpleOperandType simpleOperandType = OperandTypeHelpers.ItsOperandType(searchText);
                                    // An operand type that is not compatible with the selected
                                    // mapping and memory object type is reported as no result,
                                    // whatever its index.
                                    if (!OperandTypeHelpers.IsValuecompatible(simpleOperandType, SelectedMappingType, SelectedMemoryObjectType))
                                    {
                                        message = LocalizationResources.SearchReplaceNoResultFound;
                                    }
                                    else
                                    {
                                        // The mask is removed from the text and the rest must
                                        // parse as an integer; when it does not, no message is
                                        // produced.
                                        string strIndex = searchText.Replace(prefix, string.Empty);
                                        if (Int32.TryParse(strIndex, out userInput))
                                        {
                                            if (userInput > maxIndex - 1 || userInput < 0)
                                            {
                                                message = LocalizationResources.SearchReplaceNoResultFound;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        break;
                }

                return message;
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            get
            {
                // No object-level error is ever reported; validation is done only per property
                // through the indexer.
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Gets the PouControllersReadOnly property.
        /// </summary>
        public ReadOnlyObservableCollection<PouController> PouControllers
        {
            get
            {
                // The read-only wrapper is returned so callers can observe but not change the
                // controller collection.
                return _pouControllersReadOnly;
            }
        }

        /// <summary>
        /// Gets all the IL/Ladder Controllers, including those inside Grafcet Pous.
        /// </summary>
        public IEnumerable<IlLadderController> IlLadderControllers
        {
            get
            {
                // A new list is built on each call: top-level IL/Ladder controllers first, then
                // those inside each Grafcet controller in Grafcet order.
                List<IlLadderController> ladders = new List<IlLadderController>(_pouControllersReadOnly.OfType<IlLadderController>());
                var grafcet = _pouControllersReadOnly.OfType<GrafcetController>().ToList();
                foreach (var il in grafcet)
                {
                    ladders.AddRange(il.GrafcetElementControllers.OfType<IlLadderController>());
                }

                return ladders;
            }
        }

        /// <summary>
        /// Gets all Grafcet Controllers
        /// </summary>
        public IEnumerable<GrafcetController> GrafcetControllers
        {
            // The filter is lazy, so each enumeration reflects the controller collection at that
            // moment.
            get { return _pouControllersReadOnly.OfType<GrafcetController>(); }
        }

        /// <summary>
        /// Returns the ProgramValidationService from the Service Locator.
        /// </summary>
        private IProgramValidationService ProgramValidationService
        {
            get
            {
                // The service is resolved from the locator on first use and cached in
                // _programValidationService for later calls.
                return _programValidationService ?? (_programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>());
            }
        }
    }
}
