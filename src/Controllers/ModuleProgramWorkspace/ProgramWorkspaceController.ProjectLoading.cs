/*
 * Builds the workspace's POU controllers when a project loads, then keeps them in step with later
 * changes to the project's master and periodic POU collections. OnCurrentProjectLoaded resets the
 * view and selection and initializes the usage, validator, relation and indexed function block
 * services. It then suspends them and validation while AddPous creates a controller per POU, and
 * resumes them before InitializeProject lays out rungs, validates and selects the first master
 * POU. The collection-changed handlers mirror adds, removes, moves and resets into _pouControllers
 * and unsubscribe each controller they remove.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using Entities.Program;
    using Entities.Program.Pou;
    using Entities.Program.Pou.Grafcet;
    using Entities.Program.Pou.IlLadder;
    using Events;
    using Helpers;
    using Mapping;
    using Monitoring;
    using OperationParser.Engine;
    using Program.Pou;
    using Program.Pou.IlLadder;
    using Program.Pou.Grafcet;
    using ProgramValidation;
    using Services.Program;
    using ProgramValidation.IntelliSense;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
    using JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    using Microsoft.Practices.ServiceLocation;

    /// <summary>
    /// Working area controller class
    /// The Working area displays the contents of POUs.
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, System.ComponentModel.IDataErrorInfo, IProgramWorkspaceController, System.ComponentModel.INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Called when [current project loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="JaldeMex.Automation.SoMachineBasic.Entities.Events.ProjectLoadedEventArgs" /> instance containing the event data.</param>
        protected override void OnCurrentProjectLoaded(object sender, Entities.Events.ProjectLoadedEventArgs e)
        {
            // The base handler runs first, then the rising/falling handler is given the new
            // project through its concrete type rather than the interface.
            base.OnCurrentProjectLoaded(sender, e);

            (ServiceLocator.Current.GetInstance<IRisingFallingHandler>() as RisingFallingHandler).ProjectDescriptorOnNewProjectLoaded(sender, e);
            
            // Clears the shown view and both tree selections so nothing from the previous project
            // stays displayed.
            DisplayView(WorkspaceViewType.None, null);
            
            SelectedProgramTreeItemType = ProgramTreeItemType.None;
            SelectedMappingType = ProgramTreeItemType.None;
            
            // Each service is initialized for the new project here and suspended just below, so
            // creating the POU controllers does not trigger per-item usage, index or validation
            // work.
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().InitializeService();
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().InitializeService();
            ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().InitializeService();
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().InitializeService();

            // Disable  program validation and services during this function
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
            // The user function relation service is initialized above but not suspended. The
            // rising/falling handler is suspended but not initialized here.
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().SuspendService();
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().SuspendService();
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().SuspendService();
            ServiceLocator.Current.GetInstance<IRisingFallingHandler>().SuspendService();

            // AddPous runs while validation and these services are suspended.
            AddPous();

            // subscribe collection
            SubcribePousCollectionChanged();

            // Resume program validation and services suspended during this function
            ServiceLocator.Current.GetInstance<IRisingFallingHandler>().ResumeService();
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ResumeService();
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().ResumeService();
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().ResumeService();
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = false;

            // Initialize project that shared between rungs such as: Symbols, memories, equipments, Fieldbuses, etc.
            InitializeProject();
            (ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as InstructionParserEngine).ProjectDescriptorOnNewProjectLoaded(sender, e);

            // For a Twido file, every IL/ladder controller is forced through ladder conversion.
            // The usage service is suspended around the whole loop, so usages are not recomputed
            // per converted POU.
            if (e.FromTwidoFile)
            {
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().SuspendService();
                foreach (var ilLadderController in IlLadderControllers)
                {
                    ForceConversionPouInLadder(ilLadderController);
                }

                ServiceLocator.Current.GetInstance<IProgramUsagesService>().ResumeService();
            }

            // Runs after any forced conversion, so converted POUs also show comments and symbols.
            DisplayIlAndLadderWithSymbols();

            // Clean the impacted watchlist after loading project
            foreach (WatchListEntity watchlist in CurrentProject.SoftwareConfiguration.WatchLists)
            {
                // Only items whose value representation is unknown are touched. Each gets a
                // throwaway view model whose only use is to unsubscribe that item's events.
                foreach (var item in watchlist.WatchListItemEntities.Where(w => !w.ValueRepresentationKnown))
                {
                    new WatchListItemViewModel(item).UnsubscribeEvent();
                    item.SetClean(); // just to suppress the yellow flag logically. Not visually.
                }
            }

            // IntelliSense for functions is set up only after the POUs and the shared project data
            // are in place.
            FunctionIntelliSenseHelper.Init();

            // Compare the list of variables from MetaData between the controller and the device to identify new variables 
            // between the controller and the device and point out those new variables with a yellow marker
            // Only proceed to the comparison and marking of the variables for which the sync has been checked by the user
            if (AttachedView != null && AttachedView.ConnectionControllerInstance != null)
            {
                AttachedView.ConnectionControllerInstance.SubscribeProgramWorkspaceHandlers();
                AttachedView.ConnectionControllerInstance.AnalyseMetadataSynchronization();
            }          
        }

        /// <summary>
        /// Clears the POUs
        /// </summary>
        private void ClearPous()
        {
            // Iterates over a copy, because removing from the live collection during enumeration
            // would break the enumerator. Null entries are skipped and stay in the list.
            foreach (var go in _pouControllers.ToList())
            {
				if (go != null)
                {
                    go.UnsubscribeEvent();
                    _pouControllers.Remove(go);
                }
            }
        }

        /// <summary>
        /// Adds the POUs
        /// </summary>
        private void AddPous()
        {
            // Master POUs go in first at position PouIndex - 1. For example, indexes 1, 2 and 3
            // land at positions 0, 1 and 2. Insert throws if that position is past the current
            // count, so the indexes must fill positions in order.
            PouController pouController;
            var mastPous = CurrentProject.SoftwareConfiguration.MastPous;
            foreach (var pou in mastPous)
            {
                if (pou is GrafcetPou)
                {
                    pouController = PouController.Create(PouType.Grafcet, pou, null, false);
                }
                else
                {
                    pouController = PouController.Create(PouType.Il, pou, null, false);
                    pouController.AttachedView = AttachedView;
                }

                // Both Grafcet and IL controllers get the view here.
                pouController.AttachedView = AttachedView;
                _pouControllers.Insert(pou.PouIndex - 1, pouController);
            }

            // Master indexes are renumbered after every master controller is in place. IsMastEmpty
            // is raised so bindings re-read it.
            CurrentProject.SoftwareConfiguration.UpdateMastPouIndexes();
            RaisePropertyChanged("IsMastEmpty");

            // Periodic, event and free POU controllers are appended after the master ones, in
            // their collection order.
            foreach (PeriodicPou pou in CurrentProject.SoftwareConfiguration.PeriodicPous)
            {
                pouController = PouController.Create(PouType.Il, pou, null, false);
                pouController.AttachedView = AttachedView;
                _pouControllers.Add(pouController);
            }

            foreach (EventPou pou in CurrentProject.SoftwareConfiguration.EventPous)
            {
                pouController = PouController.Create(PouType.Il, pou, null, false);
                pouController.AttachedView = AttachedView;
                _pouControllers.Add(pouController);
            }

            foreach (FreePou pou in CurrentProject.SoftwareConfiguration.FreePous)
            {
                pouController = PouController.Create(PouType.Il, pou, null, false);
                pouController.AttachedView = AttachedView;
                _pouControllers.Add(pouController);
            }

            // User function and function block controllers are inserted by PouIndex into the whole
            // list, not appended. For example, with two master POUs and one periodic POU in the
            // list, a user function with PouIndex 4 goes to position 3, after them.
            foreach (UserFunctionPou pou in CurrentProject.SoftwareConfiguration.UserFunctionPous)
            {
                pouController = PouController.Create(PouType.Function, pou, null, false);
                pouController.AttachedView = AttachedView;
                _pouControllers.Insert(pou.PouIndex - 1, pouController);
            }

            foreach (UserFunctionBlockPou pou in CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
            {
                pouController = PouController.Create(PouType.FunctionBlock, pou, null, false);
                pouController.AttachedView = AttachedView;
                _pouControllers.Insert(pou.PouIndex - 1, pouController);
            }
        }

        /// <summary>
        /// Displays the il and ladder with symbols.
        /// </summary>
        private void DisplayIlAndLadderWithSymbols()
        {
            // Only IL/ladder controllers get comments and symbols switched on. Grafcet controllers
            // are not in this loop.
            foreach (var pouController in IlLadderControllers)
            {
                pouController.DisplayComments = true;
                pouController.DisplaySymbols = true;
            }
        }
        #region ResetProject
        /// <summary>
        /// Clears the selected rung of the controller.
        /// </summary>
        private void ResetProject()
        {
            // Only an IL/ladder controller has a selected rung to clear. For any other kind of
            // controller this step is skipped before the selection is dropped.
            var setSelectedPouController = SelectedPouController as IlLadderController;
            if (setSelectedPouController != null)
            {
                setSelectedPouController.SelectRung(null, true, false);
            }

            SelectedPouController = null;
            // Clears the watch list selection, and the debug messages when that service exists.
            WatchListController.SelectedWatchList = null;
            if (_debugMessageService != null)
            {
                _debugMessageService.ClearAllMessages();
            }

            //Sync mode should be turned off when a new project is loaded, 
            //as we are not sure that the controller is still the one that was used before.
            ApplicationContext.IsSyncWithPlc = false;
        }
        #endregion

        /// <summary>
        /// Makes a configured motion task table coherent with its steps without marking the project modified.
        /// Kept in its own method: the assistant view model holds its dialog window, a type that loads only
        /// where the window library does.
        /// </summary>
        private static void ApplyMotionTaskTableSteps(Entities.PLCObjects.FunctionBlocks.Pto.MotionTaskTable motionTaskTable)
        {
            // The view model writes its step values into the table. SetDeepClean then clears the
            // resulting modified flags, and unsubscribing keeps the discarded view model from
            // staying attached to the table.
            var motionTablesTask = new MotionTaskTablesAssistantViewModel(motionTaskTable);
            motionTablesTask.ApplyStepViewModelIntoModel();
            motionTaskTable.SetDeepClean();
            motionTablesTask.UnsubscribeEvent();
        }

        /// <summary>
        /// Initializes the project.
        /// </summary>
        /// <param name="clearUndoRedoStack">if set to <c>true</c> [clear undo redo stack].</param>
        private void InitializeProject(bool clearUndoRedoStack = true)
        {
            // By default the undo history is cleared. Passing false keeps the existing stack.
            if (clearUndoRedoStack)
            {
                _undoManager.ClearStack();
            }

            // A fresh object acts as the token. Ordering is switched back on below with this same
            // instance.
            var initializeProjectOrder = new object();
            _debugMessageService.DeactivateDebugMessagesOrdering(initializeProjectOrder);

            // Usage and indexed function block updates stay suspended through the rung reload and
            // the post-load validation.
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().SuspendService();
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().SuspendService();

            foreach (var il in IlLadderControllers)
            {
                // The column count is updated first, so each rung's ladder grid takes the
                // controller's width before ladder rungs reload their entities.
                il.UpdateColumnCount();

                foreach (var rung in il.Rungs)
                {
                    rung.LadderElements.ColumnCount = il.ColumnCount;
                    if (rung.IsLadderSelected)
                    {
                        // A rung in ladder mode has its ladder collection cleared and rebuilt from
                        // its entities. Other rungs only get ValidateGrafcetType.
                        rung.ClearLadderCollection();
                        rung.LoadLadderEntities(true, false);
                    }
                    else
                    {
                        rung.ValidateGrafcetType();
                    }
                }
            }

            ProgramValidationService.RunValidationAfterLoadingProject();

            ServiceLocator.Current.GetInstance<IProgramUsagesService>().ResumeService();
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().ResumeService();
            // Instance addresses are computed only after both services resume. The null argument
            // is passed as is.
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().ComputeAllInstanceFunctionBlockAddress(null);

            // The mapping grids and indexed function block allocation are checked after the
            // addresses exist.
            ProgramValidationService.ValidateAllMappingGrids();
            ProgramValidationService.CheckAllocationIndexedFunctionBlock();

            // a motion task is configured if there is at least one step
            // if configured, then we have to make configuration coherent (e.g. monitoring variables may not exist)
            // but nothing should be changed in the device configuration
            foreach (var motionTaskTable in CurrentProject.SoftwareConfiguration.MotionTaskTables.Where(mt => mt.IsConfigured))
            {
                ApplyMotionTaskTableSteps(motionTaskTable);
            }

            // Selects the controller of the first master POU. With no master POU the selection is
            // left unchanged.
            var setSelectedPouController = CurrentProject.SoftwareConfiguration.MastPous.FirstOrDefault();
            if (setSelectedPouController != null)
            {
                SelectedPouController = GetPouController(setSelectedPouController.Id);
            }

            // When that first master POU is Grafcet, the configuration pane is hidden.
            if (SelectedPouController is GrafcetController)
            {
                AttachedView.HideConfiguration();
            }

            // An existing watch list selection is replaced by the first watch list. When nothing
            // was selected, nothing is selected afterwards.
            if (_watchListController.SelectedWatchList != null)
            {
                _watchListController.SelectedWatchList =
                        _watchListController.WatchLists.FirstOrDefault();
            }

            if (_debugMessageService != null)
            {
                // Re-enables ordering with the token used when it was deactivated above.
                _debugMessageService.ActivateDebugMessageOrdering(initializeProjectOrder);
            }
        }

        /// <summary>
        /// Removes or adds the collection pou.
        /// </summary>
        private void OnMastPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset, every controller whose POU is a master POU is unsubscribed and removed.
            // Other controllers stay.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                var items = _pouControllers.Where(p => p.Pou.IsMastPou()).ToList();
                foreach (var go in items)
                {
			        if (go != null)
                    {
                        go.UnsubscribeEvent();
                        _pouControllers.Remove(go);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // A move is mirrored by collection position, which matches only while master
                // controllers occupy the front of _pouControllers in collection order. For
                // example, moving item 0 to 2 moves controller 0 to 2. Indexes are not renumbered
                // on this path.
                _pouControllers.Move(e.OldStartingIndex, e.NewStartingIndex);
            }
            else
            {
                // Removed POUs are matched to their controllers through GetPouController. A POU
                // with no controller is ignored.
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems)
                    {
                        var pouEntity = oldItem as ProgramOrganizationUnits;

                        if (pouEntity != null)
                        {
                            var pouController = GetPouController(pouEntity);

                            if (pouController != null)
                            {
                                pouController.UnsubscribeEvent();
                                _pouControllers.Remove(pouController);
                            }
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (var newItem in e.NewItems)
                    {
                        var pouEntity = newItem as ProgramOrganizationUnits;
                        if (pouEntity != null)
                        {
                            PouController pouController;
                            if (pouEntity is GrafcetPou)
                            {
                                pouController = PouController.Create(PouType.Grafcet, pouEntity, null, false);
                                pouController.AttachedView = AttachedView;
                            }
                            else
                            {

                                pouController = PouController.Create(PouType.Il, pouEntity, null, false);
                                pouController.AttachedView = AttachedView;
                            }

                            // A new controller is inserted at its POU's PouIndex - 1, so a POU
                            // with PouIndex 1 goes to the front.
                            _pouControllers.Insert(pouEntity.PouIndex - 1, pouController);
                        }
                    }
                }

                // Renumbers master indexes after every add, remove or replace.
                CurrentProject.SoftwareConfiguration.UpdateMastPouIndexes();
            }

            // Raised for every action, including Reset and Move.
            RaisePropertyChanged("IsMastEmpty");
        }

        /// <summary>
        /// Removes or adds the collection pou.
        /// </summary>
        private void OnPeriodicPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Ids are collected first, and each controller is then looked up again by id, so
                // removal never touches the list being enumerated.
                var items = _pouControllers.Where(p => p.Pou is PeriodicPou).Select(p=>p.Pou.Id).ToList();
                foreach (var pouId in items)
                {
                    var pou = _pouControllers.FirstOrDefault(p => p.Pou.Id == pouId);
                    if (pou != null)
                    {
                        pou.UnsubscribeEvent();
                        _pouControllers.Remove(pou);
                    }
                }
            }
            else
            {
                // Any non-Reset action lands here. For a Move, OldItems and NewItems both hold the
                // moved POU, so its controller is removed and a new one is appended at the end.
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems)
                    {
                        var oldPou = oldItem as PeriodicPou;
                        if (oldPou != null)
                        {
                            // Controllers are matched to removed POUs by Id.
                            var pou = _pouControllers.FirstOrDefault(p => p.Pou.Id == oldPou.Id);
                            if (pou != null)
                            {
                                pou.UnsubscribeEvent();
                                _pouControllers.Remove(pou);
                            }
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (var newitem in e.NewItems)
                    {
                        var pou = newitem as PeriodicPou;
                        if (pou != null)
                        {
                            var pouController = PouController.Create(PouType.Il, pou, null, false);
                            pouController.AttachedView = AttachedView;
                            // New periodic controllers are always appended, not placed by index.
                            _pouControllers.Add(pouController);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
