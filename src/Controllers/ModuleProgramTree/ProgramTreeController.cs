/*
 * Backs the program tree's commands for watch lists, POUs and rungs. Each operation is a
 * CanExecute check paired with an Execute method, and many Execute methods re-run their own check
 * before acting. The work itself is passed to the program workspace controller, taken from the
 * service locator. Selection state is not kept here: it is read on each call from the workspace
 * controller and its watch list controller. Cut commands run copy and then delete. POU deletion
 * wraps its work in an operation lock, change-tracking begin and end calls, and one validation
 * pass at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree
{
    /// <summary>
    /// Program tree controller
    /// </summary>
    public class ProgramTreeController
        : BaseController<IProgramTreeView>, IReleaseEvent
    {
        /// <summary>
        /// Resolved in the constructor and used only by POU deletion, which turns validation off
        /// around the per-POU deletes and then runs one main validation pass.
        /// </summary>
        private readonly IProgramValidationService _programValidationService;
        /// <summary>
        /// Workspace controller that owns the selection of POUs, rungs and watch lists and performs
        /// the real edits; almost every command here reads its state or forwards to it.
        /// </summary>
        private readonly IProgramWorkspaceController _programController;

        /// <summary>
        /// True when the current POU selection holds at least one user function block controller
        /// whose UserFunctionBlocksUsed flag is set; false when there is no selection. The POU
        /// delete and copy checks skip their category test while this is true.
        /// </summary>
        public bool HasUserFunctionBlocksUsed
        {
            get
            {
                if (_programController.SelectedPouControllers != null)
                {
                    // OfType filters the mixed selection down to block controllers, so no other
                    // POU kind can affect the result.
                    var userFunctionBlockPouControllers = _programController.SelectedPouControllers.OfType<UserFunctionBlockPouController>();
                    if (userFunctionBlockPouControllers != null)
                    {
                        return userFunctionBlockPouControllers.Any<UserFunctionBlockPouController>(p => p.UserFunctionBlocksUsed);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Whether Grafcet POUs are available at the project's current management level. The
        /// constructor's handler re-announces it whenever ManagementLevel changes, so bindings to
        /// it refresh.
        /// </summary>
        public bool SupportGrafcetPOU
        {
            get
            {
                return Supports.SupportsGrafcetPous(CurrentProject.ManagementLevel);
            }
        }

        /// <summary>
        /// Same pattern for user function POUs; the add, paste and import checks for that kind
        /// consult it.
        /// </summary>
        public bool SupportUdfPOU
        {
            get
            {
                return Supports.SupportsUdfPous(CurrentProject.ManagementLevel);
            }
        }

        /// <summary>
        /// Same pattern for user function block POUs; the add, paste and import checks for blocks
        /// consult it.
        /// </summary>
        public bool SupportUdfbPOU
        {
            get
            {
                return Supports.SupportsUdfbPous(CurrentProject.ManagementLevel);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramTreeController"/> class.
        /// </summary>
        public ProgramTreeController()
        {
            // Both dependencies come from the global service locator, so the container must have
            // them registered before this controller is built.
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
            // The anonymous handler passes a ManagementLevel change on as change notifications for
            // the three Support properties, because each of them computes its value from that
            // level.
            CurrentProject.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "ManagementLevel")
                    {
                        RaisePropertyChanged("SupportGrafcetPOU");
                        RaisePropertyChanged("SupportUdfPOU");
                        RaisePropertyChanged("SupportUdfbPOU");
                    }
                };
        }

        /// <summary>
        /// Determines whether this instance [can execute import all watch lists command].
        /// </summary>
        /// <returns></returns>
        public bool ImportAllWatchListsCanExecute()
        {
            // Import is blocked while the project is password locked or an application operation
            // is running; the import-selected check builds on this one.
            return !CurrentProject.IsPasswordLocked
                && !ApplicationContext.OperationInProgress;
        }

        /// <summary>
        /// Execute import all watch lists command.
        /// </summary>
        public void ImportAllWatchListsExecute()
        {
            // The check is repeated here so that a direct call to Execute, made without the UI
            // asking CanExecute first, still respects the lock and operation guards.
            if (ImportAllWatchListsCanExecute()) _programController.ImportAllWatchLists();
        }

        /// <summary>
        /// Determines whether this instance [can execute export all watch lists command].
        /// </summary>
        /// <returns></returns>
        public bool ExportAllWatchListsCommandCanExecute()
        {
            // Same guard as import-all; export-selected uses it as its first condition.
            return !CurrentProject.IsPasswordLocked
                && !ApplicationContext.OperationInProgress;
        }

        /// <summary>
        /// Execute export all watch lists command.
        /// </summary>
        public void ExportAllWatchListsCommandExecute()
        {
            if (ExportAllWatchListsCommandCanExecute()) _programController.ExportAllWatchLists();
        }

        /// <summary>
        /// Determines whether this instance [can execute export selected watch lists command].
        /// </summary>
        /// <returns></returns>
        public bool ExportSelectedWatchListsCanExecute()
        {
            // Beyond the export-all guard, this needs a watch list controller and at least one
            // selected view model whose entity is in the project's own watch list collection. A
            // selection holding only lists outside that collection gives false.
            return ExportAllWatchListsCommandCanExecute()
                && _programController.WatchListController != null
                && _programController.WatchListController.SelectedWatchLists.Any<WatchListViewModel>(p => CurrentProject.SoftwareConfiguration.WatchLists.Contains(p.Entity));
        }

        /// <summary>
        /// Execute export selected watch lists command.
        /// </summary>
        public void ExportSelectedWatchListsExecute()
        {
            if (ExportSelectedWatchListsCanExecute()) _programController.ExportSelectedWatchLists();
        }

        /// <summary>
        /// Determines whether this instance [can execute copy selected watch lists command].
        /// </summary>
        /// <returns></returns>
        public bool CopySelectedWatchListsCommandCanExecute()
        {
            // The result depends only on the selection collection existing and the project not
            // being password locked, so an empty but non-null selection still passes.
            var watchLists = _programController.WatchListController.SelectedWatchLists;

            return watchLists != null
                && !CurrentProject.IsPasswordLocked;
        }

        /// <summary>
        /// Execute copy selected watch lists command.
        /// </summary>
        public void CopySelectedWatchListsCommandExecute()
        {
            if (CopySelectedWatchListsCommandCanExecute())
            {
                // Unwraps each selected view model to its entity and builds a list first, so the
                // copy is made from a fixed snapshot of the selection.
                _programController.CopyWatchLists(_programController.WatchListController.SelectedWatchLists.Select(w => w.Entity).ToList());
            }
        }

        /// <summary>
        /// Execute cut selected watch lists command.
        /// </summary>
        public void CutSelectedWatchListsCommandExecute()
        {
            // Copy must come before delete, because deleting first would remove the entities from
            // the project and the selection and leave nothing to copy.
            if (CutSelectedWatchListsCommandCanExecute())
            {
                CopySelectedWatchListsCommandExecute();
                DeleteSelectedWatchListCommandExecute();
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute cut selected watch lists command].
        /// </summary>
        /// <returns></returns>
        public bool CutSelectedWatchListsCommandCanExecute()
        {
            // Cut is allowed only when both halves are allowed, because the execute method runs
            // both.
            return CopySelectedWatchListsCommandCanExecute()
                && DeleteSelectedWatchListCommandCanExecute();
        }

        /// <summary>
        /// Determines whether this instance [can execute paste watch list command].
        /// </summary>
        /// <returns></returns>
        public bool PasteWatchListCanExecute()
        {
            // The clipboard type is fetched before the guards below, so it is read on every query,
            // even when there is no watch list controller.
            var clipboardType = ClipboardHelper.GetClipboardType();

            // Pasting needs a watch list clipboard. With no controller, the right-hand side of the
            // AND is not evaluated.
            return (_programController.WatchListController != null && DeleteSelectedWatchListCommandCanExecute())
                && clipboardType == typeof(WatchListCopyPaste);
        }

        /// <summary>
        /// Execute paste watch list command.
        /// </summary>
        public void PasteWatchListExecute()
        {
            // With no selected watch list, -1 is passed as the position. Otherwise the selected
            // list's position in the controller's WatchLists is used; for example, selecting the
            // third list passes 2.
            if (_programController.WatchListController.SelectedWatchList == null)
            {
                _programController.PasteWatchLists(-1);
                return;
            }

            _programController.PasteWatchLists(_programController.WatchListController.WatchLists.IndexOf(_programController.WatchListController.SelectedWatchList));
        }

        /// <summary>
        /// Determines whether this instance [can execute add new watch list command].
        /// </summary>
        /// <returns></returns>
        public bool AddNewWatchListCommandCanExecute()
        {
            // Both the check and the action for adding a watch list are fully delegated; this
            // controller adds no conditions of its own.
            return _programController.AddWatchlistCanExecute();
        }

        /// <summary>
        /// Execute add new new watch list command.
        /// </summary>
        public void AddNewWatchListCommandExecute()
        {
            _programController.AddWatchlistExecute();
        }

        /// <summary>
        /// Determines whether this instance [can execute delete watch list command] the specified watchlist id.
        /// </summary>
        /// <param name="watchlistId">The watchlist id.</param>
        /// <returns></returns>
        public bool DeleteWatchListCommandCanExecute(Guid watchlistId)
        {
            // Per-id deletion is delegated in both the check and the execute method. The
            // selected-list variant below calls this same workspace check once for each selected
            // entity.
            return _programController.RemoveWatchlistCanExecute(watchlistId);
        }

        /// <summary>
        /// Execute delete watch list command.
        /// </summary>
        /// <param name="watchlistId">The watchlist id.</param>
        public void DeleteWatchListCommandExecute(Guid watchlistId)
        {
            _programController.RemoveWatchlistExecute(watchlistId);
        }

        /// <summary>
        /// Determines whether this instance can execute delete selected watch list command.
        /// </summary>
        /// <returns></returns>
        public bool DeleteSelectedWatchListCommandCanExecute()
        {
            // Every selected watch list must be removable. An empty but non-null selection returns
            // true, since All is true on an empty sequence.
            return _programController.WatchListController.SelectedWatchLists != null
                && _programController.WatchListController.SelectedWatchLists.All(w => _programController.RemoveWatchlistCanExecute(w.Entity.Id));
        }

        /// <summary>
        /// Execute delete selected watch list command.
        /// </summary>
        public void DeleteSelectedWatchListCommandExecute()
        {
            if (DeleteSelectedWatchListCommandCanExecute())
            {
                // The Begin and End calls bracket the whole loop, so the change tracker sees every
                // removal between one start call and one end call.
                ProgramTreeControllerChanges.BeginRemoveWatchLists();

                // Only selected lists that belong to the project's configuration are removed.
                // ToList takes a snapshot first, so the deletions cannot change the sequence being
                // iterated.
                var watchListsToRemove = _programController.WatchListController.SelectedWatchLists.Where(w => CurrentProject.SoftwareConfiguration.WatchLists.Contains(w.Entity)).ToList();
                foreach (WatchListViewModel watchListToRemove in watchListsToRemove)
                {
                    _programController.DeleteWatchList(watchListToRemove.Entity);
                }

                ProgramTreeControllerChanges.EndRemoveWatchLists();
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute import selected watch lists command].
        /// </summary>
        /// <returns></returns>
        public bool ImportSelectedWatchListsCanExecute()
        {
            // Needs the import-all guard, a watch list controller and a non-empty selection. The
            // execute method then uses the single SelectedWatchList, not the whole selection.
            return ImportAllWatchListsCanExecute()
                && _programController.WatchListController != null
                && _programController.WatchListController.SelectedWatchLists.Any();
        }

        /// <summary>
        /// Execute import selected watch lists command.
        /// </summary>
        public void ImportSelectedWatchListsExecute()
        {
            if (ImportSelectedWatchListsCanExecute())
            {
                // The insertion point is the selected list's position in the project's WatchLists.
                // IndexOf yields -1 when the entity is not in that collection, and that value is
                // passed on unchanged.
                int index = CurrentProject.SoftwareConfiguration.WatchLists.IndexOf(_programController.WatchListController.SelectedWatchList.Entity);
                _programController.ImportSelectedWatchLists(index);
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute extract selected watch list command].
        /// </summary>
        /// <returns></returns>
        public bool ExtractSelectedWatchListCommandCanExecute()
        {
            // Only checks that the selection collection exists; the execute method filters out
            // lists that are not in the project.
            return _programController.WatchListController.SelectedWatchLists != null;
        }

        /// <summary>
        /// Executes extract selected watch list command.
        /// </summary>
        public void ExtractSelectedWatchListCommandExecute()
        {
            if (ExtractSelectedWatchListCommandCanExecute())
            {
                // Each selected list that belongs to the project is handed to the view's
                // ExtractWatchListView by its entity Id; lists outside the project are skipped.
                var watchListsToRemove = _programController.WatchListController.SelectedWatchLists.Where(w => CurrentProject.SoftwareConfiguration.WatchLists.Contains(w.Entity)).ToList();
                foreach (WatchListViewModel watchListToRemove in watchListsToRemove)
                {
                    AttachedView.ExtractWatchListView(watchListToRemove.Entity.Id);
                }
            }
        }

        /// <summary>
        /// Adds a new MAST POU.
        /// </summary>
        public void AddNewPouCommandExecute()
        {
            // A new MAST POU is always created in IL, with -1 as the index argument, like the
            // other add commands below that take an index.
            _programController.AddNewMastPou(LanguageType.IL, -1);
        }

        /// <summary>
        /// The add new POU command check.
        /// </summary>
        /// <returns>
        /// True if add new POU command can be executed.
        /// </returns>
        public bool AddNewPouCommandCanExecute()
        {
            // Adding POUs is refused while the application is running or when configuration
            // editing is not allowed; the Grafcet check adds its support flag on top.
            return !ApplicationContext.IsRunning && ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// Adds the new grafcet POU command.
        /// </summary>
        public void AddNewGrafcetPouCommandExecute()
        {
            // Passes -1 as the index, while the insert variant below passes a position taken from
            // the selected POU.
            _programController.AddNewGrafcetPou(-1);
        }

        /// <summary>
        /// Determines whether this instance [can execute add new grafcet POU command].
        /// </summary>
        /// <returns></returns>
        public bool AddNewGrafcetPouCommandCanExecute()
        {
            // A Grafcet POU needs both the management-level support flag and the general add-POU
            // conditions.
            return SupportGrafcetPOU && AddNewPouCommandCanExecute();
        }

        /// <summary>
        /// Inserts grafcet POU command.
        /// </summary>
        public void InsertGrafcetCommandExecute()
        {
            // Passes the selected POU's PouIndex minus one; if the selected POU has PouIndex 3,
            // the new Grafcet POU is requested at 2. This method needs a selected POU controller
            // and has no check of its own.
            _programController.AddNewGrafcetPou(_programController.SelectedPouController.Pou.PouIndex - 1);
        }

        /// <summary>
        /// The add new task POU command execute.
        /// </summary>
        public void AddNewFreePouCommandExecute()
        {
            // Creates a free POU in IL; the add check below limits it by the total subroutine
            // count.
            _programController.AddNewFreePou(LanguageType.IL, -1);
        }

        /// <summary>
        /// The add new task POU command check.
        /// </summary>
        /// <returns>
        /// True if add new task POU command can be executed.
        /// </returns>
        public bool AddNewFreePouCommandCanExecute()
        {
            // Besides the project, running and editing guards, the count of all subroutines must
            // stay below SubroutineLimitation. Once the count equals the limit the check fails, so
            // this command cannot push the count past the limit.
            return CurrentProject != null && CurrentProject.SoftwareConfiguration != null && !ApplicationContext.IsRunning && ApplicationContext.CanEditConfiguration
                   && CurrentProject.SoftwareConfiguration.AllSubroutines.Count() < PlcObjectLimitationConstants.SubroutineLimitation;
        }

        /// <summary>
        /// Adds the new free POU to Event/Fast.
        /// </summary>
        /// <param name="eventAddress">The Event address.</param>
        /// <param name="isTaskFast">Indicates whether it is a fast task.</param>
        public void AddNewFreePouToEventOrFastCommandExecute(string eventAddress, bool isTaskFast)
        {
            // The fast flag wins: when it is true, eventAddress is ignored and a fast POU is
            // added; otherwise an event POU is added for that address.
            if (isTaskFast)
            {
                _programController.AddNewFastPou(LanguageType.IL);
            }
            else
            {
                _programController.AddNewEventPou(LanguageType.IL, eventAddress);
            }
        }

        /// <summary>
        ///   The add new user function command check.
        /// </summary>
        /// <returns>
        ///   True if add new user function command can be executed.
        /// </returns>
        public bool AddNewUserFunctionCommandCanExecute()
        {
            var userFunctionPous = CurrentProject.SoftwareConfiguration.UserFunctionPous;
            // Refused once the user function POU count reaches UserFunctionPouLimitation, or when
            // the management level does not support user functions.
            return CurrentProject != null && CurrentProject.SoftwareConfiguration != null && !ApplicationContext.IsRunning && ApplicationContext.CanEditConfiguration
                   && userFunctionPous.Count() < PlcObjectLimitationConstants.UserFunctionPouLimitation && SupportUdfPOU;
        }

        /// <summary>
        ///   The add new user function command execute.
        /// </summary>
        public void AddNewUserFunctionCommandExecute()
        {
            // Creates an IL user function POU at index -1; the count limit and support flag are
            // enforced only by the check above.
            _programController.AddNewUserFunctionPou(LanguageType.IL, -1);
        }

        /// <summary>
        ///   The add new user function block command check.
        /// </summary>
        /// <returns>
        ///   True if add new user function block command can be executed.
        /// </returns>
        public bool AddNewUserFunctionBlockCommandCanExecute()
        {
            var userFunctionBlockPous = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous;
            // Mirrors the user function check, using the user function block limit and
            // SupportUdfbPOU.
            return CurrentProject != null && CurrentProject.SoftwareConfiguration != null && !ApplicationContext.IsRunning && ApplicationContext.CanEditConfiguration
                   && userFunctionBlockPous.Count() < PlcObjectLimitationConstants.UserFunctionBlockPouLimitation && SupportUdfbPOU;
        }

        /// <summary>
        ///   The add new user function block command execute.
        /// </summary>
        public void AddNewUserFunctionBlockCommandExecute()
        {
            // Creates an IL user function block POU at index -1.
            _programController.AddNewUserFunctionBlockPou(LanguageType.IL, -1);
        }

        /// <summary>
        ///   Executes the delete selected POU(s) command.
        /// </summary>
        public void DeleteSelectedPousCommandExecute()
        {
            // The full check runs again first, so init-template rungs and blocks in use still
            // prevent deletion when this method is called directly.
            if (DeleteSelectedPousCommandCanExecute())
            {
                // If subroutine is selected while "Program in GUI" and it's linked to an Event, do not permit to delete it.
                if (AttachedView != null)
                {
                    // These guards run only when a view is attached. Without one, event and
                    // periodic POUs go straight on to the deletion below.
                    var SelectedEventPouControllers = _programController.SelectedPouControllers.Where(p => CurrentProject.SoftwareConfiguration.EventPous.Contains(p.Pou)).ToList();
                    if (SelectedEventPouControllers.Any())
                    {
                        // Only the first selected event POU with a non-empty LinkedEvent is
                        // reported; the error shows that event, and nothing at all is deleted.
                        var LinkedEvent = SelectedEventPouControllers.FirstOrDefault(p => !string.IsNullOrEmpty((p.Pou as EventPou).LinkedEvent));
                        if (LinkedEvent != null)
                        {
                            AttachedView.ShowSubroutineDeletionError((LinkedEvent.Pou as EventPou).LinkedEvent);
                            return;
                        }
                    }
                    // If any of the selected subroutines is assigned to the fast task, do not permit to delete it.
                    var FastTaskPou = _programController.SelectedPouControllers.Where(p => CurrentProject.SoftwareConfiguration.PeriodicPous.Contains(p.Pou)).ToList();
                    // Any selected periodic POU stops the whole delete, even if other selected
                    // POUs could have been removed.
                    if (FastTaskPou.Any())
                    {
                        AttachedView.ShowSubroutineDeletionError(LocalizationResources.FastTask);
                        return;
                    }
                }

                // The operation lock and BeginRemovePous taken here are matched by UnlockOperation
                // and EndRemovePous at the end of the method. The branches below therefore fall
                // through to that tail instead of returning.
                AsyncHelper.LockOperation();
                ProgramTreeControllerChanges.BeginRemovePous();

                // Categories are tried in the order MAST, free, user function block, user
                // function, and only the first one with selected POUs is deleted. A selection of
                // one MAST POU and one free POU removes only the MAST POU.
                var selectedMastPous = _programController.SelectedPouControllers.Where(p => CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)).ToList();
                if (selectedMastPous.Any())
                {
                    foreach (PouController mastPou in selectedMastPous)
                    {
                        var pou = mastPou.Pou;
                        if (pou != null)
                        {
                            // Grafcet POUs are held in the MAST collection but need their own
                            // delete call; other MAST POUs go through DeleteMastPou.
                            var grafcetPou = pou as GrafcetPou;
                            if (grafcetPou != null)
                            {
                                _programController.DeleteGrafcetPou(grafcetPou);
                            }
                            else
                            {
                                _programController.DeleteMastPou(pou);
                            }
                        }
                    }

                    // If the deletions left nothing selected, the selection moves to the first
                    // remaining IL/Ladder or Grafcet POU, or stays null when none is left.
                    if (_programController.SelectedPouController == null)
                    {
                        _programController.SelectedPouController = _programController.PouControllers
                            .FirstOrDefault(p => p.Pou is IlLadderPou || p.Pou is GrafcetPou);
                    }
                }
                else
                {
                    var selectedFreePous = _programController.SelectedPouControllers.Where(p => CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)).ToList();
                    if (selectedFreePous.Any())
                    {
                        foreach (PouController freePou in selectedFreePous)
                        {
                            var pou = freePou.Pou;
                            if (pou != null)
                            {
                                // Each selected free POU is deleted on its own; afterwards the
                                // fallback selection picks the first remaining free POU.
                                _programController.DeleteFreePou((FreePou)pou);
                            }
                        }

                        if (_programController.SelectedPouController == null)
                        {
                            _programController.SelectedPouController = _programController.PouControllers
                                .FirstOrDefault(p => p.Pou is FreePou);
                        }
                    }
                    else
                    {
                        var selectedUserFunctionBlockPous =
                            _programController.SelectedPouControllers.Where(
                                p => CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou)).ToList();
                        if (selectedUserFunctionBlockPous.Any())
                        {
                            // The current DisableValidation value is saved and restored at the end
                            // of this branch, so a caller that had already turned validation off
                            // keeps it off.
                            bool isSetCopyPouDisabled = _programValidationService.DisableValidation;
                            _programValidationService.DisableValidation = true;
                            // Sorting by PouIndex sets the order of both the POU list and the
                            // index list. Selected blocks with PouIndex 4 and 2 become the POU
                            // list [2, 4] and the indices [1, 3].
                            var userFunctionBlockPouControllers =
                                selectedUserFunctionBlockPous.
                                    OrderBy(u => u.Pou.PouIndex).Select(p => (UserFunctionBlockPou)p.Pou).ToList();
                            List<int> indexList =
                                userFunctionBlockPouControllers.Select(p => ((UserFunctionBlockPou) p).PouIndex - 1).ToList();

                            // The removal is recorded and the workspace is prepared with the same
                            // zero-based indices before any POU is actually deleted;
                            // FinalizeUserFunctionBlockRemoving later gets the same list.
                            ProgramTreeControllerChanges.RemovePous(userFunctionBlockPouControllers, indexList);
                            _programController.PrepareUserFunctionBlockRemoving(indexList);

                            // The transaction manager is switched off for the individual deletes
                            // and switched back on right after the delayed actions run.
                            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                            // Delayed block actions are set up before the loop and executed once
                            // after it, so the per-block deletes do not run those actions one at a
                            // time.
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();

                            foreach (var userFunctionBlockPou in userFunctionBlockPouControllers)
                            {
                                _programController.DeleteUserFunctionBlockPou(userFunctionBlockPou);
                            }

                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();

                            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

                            _programController.FinalizeUserFunctionBlockRemoving(indexList);

                            if (_programController.SelectedPouController == null)
                            {
                                _programController.SelectedPouController = _programController.PouControllers
                                    .FirstOrDefault(p => p.Pou is UserFunctionBlockPou);
                            }

                            // Restores the saved flag; the main validation further down then runs
                            // with the restored setting.
                            _programValidationService.DisableValidation = isSetCopyPouDisabled;
                        }
                        else
                        {
                            var selectedUserFunctionPous =
                                _programController.SelectedPouControllers.Where(
                                    p => CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou)).ToList();
                            if (selectedUserFunctionPous.Any())
                            {
                                // Same save, disable and restore of validation as in the block
                                // branch.
                                bool isSetCopyPouDisabled = _programValidationService.DisableValidation;
                                _programValidationService.DisableValidation = true;
                                var userFunctionPouControllers =
                                    selectedUserFunctionPous.
                                        OrderBy(u => u.Pou.PouIndex).Select(p => (UserFunctionPou)p.Pou).ToList();
                                List<int> indexList =
                                    userFunctionPouControllers.Select(p => ((UserFunctionPou)p).PouIndex - 1).ToList();

                                // Same record, prepare, delete and finalize sequence as for
                                // blocks, but without the delayed block actions.
                                ProgramTreeControllerChanges.RemovePous(userFunctionPouControllers, indexList);
                                _programController.PrepareUserFunctionRemoving(indexList);
                                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                                foreach (var userFunctionPou in userFunctionPouControllers)
                                {
                                    _programController.DeleteUserFunctionPou(userFunctionPou);
                                }

                                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

                                _programController.FinalizeUserFunctionRemoving(indexList);
                                if (_programController.SelectedPouController == null)
                                {
                                    // The fallback explicitly leaves out user function block POUs,
                                    // so the selection lands on a plain user function.
                                    _programController.SelectedPouController = _programController.PouControllers
                                        .FirstOrDefault(p => p.Pou is UserFunctionPou && !(p.Pou is UserFunctionBlockPou));
                                }

                                _programValidationService.DisableValidation = isSetCopyPouDisabled;
                            }
                        }
                    }
                }
                // One main validation runs after the deletes of whichever branch ran, followed by
                // unlocking and the end notification.
                _programValidationService.RunMainValidation();
                AsyncHelper.UnlockOperation();
                ProgramTreeControllerChanges.EndRemovePous();
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute delete pou command].
        /// </summary>
        /// <returns></returns>
        public bool DeleteSelectedPousCommandCanExecute()
        {
            // Deletion needs a selection and edit rights; any selected IL/Ladder controller that
            // holds an init-template rung refuses it outright.
            if (_programController.SelectedPouControllers != null && ApplicationContext.CanEditConfiguration)
            {
                if (_programController.SelectedPouControllers.OfType<IlLadderController>().Any(controller => controller.Rungs.Any(r => r.IsInitTemplateFunctionBlocks)))
                {
                    return false;
                }

                // A selection that includes a user function block in use returns false; otherwise
                // at least one selected POU must belong to one of the six project collections.
                if (!HasUserFunctionBlocksUsed && _programController.SelectedPouControllers
                    .Any(p =>
                             CurrentProject.SoftwareConfiguration.PeriodicPous.Contains(p.Pou)
                             || CurrentProject.SoftwareConfiguration.EventPous.Contains(p.Pou)
                             || CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)
                             || CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)
                             || CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou)
                             || CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///   Cut selected pou(s) command execute.
        /// </summary>
        public void CutSelectedPousCommandExecute()
        {
            // Copy runs before delete, so the clipboard receives the POUs before they leave the
            // project.
            if (CutSelectedPousCommandCanExecute())
            {
                CopySelectedPousCommandExecute();
                DeleteSelectedPousCommandExecute();
            }
        }

        /// <summary>
        ///   Cut selected pou(s) command check.
        /// </summary>
        /// <returns>
        ///   True if cut selected pou(s) command can be executed.
        /// </returns>
        public bool CutSelectedPousCommandCanExecute()
        {
            // Both checks must pass, since the execute method runs copy and then delete.
            return CopySelectedPousCommandCanExecute() && DeleteSelectedPousCommandCanExecute();
        }

        /// <summary>
        ///   Copy selected pou(s) command execute.
        /// </summary>
        public void CopySelectedPousCommandExecute()
        {
            if (CopySelectedPousCommandCanExecute())
            {
                // As with deletion, only the first matching category is copied, in the order MAST,
                // periodic, event, free, user function, user function block. POUs of later
                // categories in the same selection are not copied.
                if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)))
                {
                    _programController.CopySelectedMastPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.PeriodicPous.Contains(p.Pou)))
                {
                    _programController.CopySelectedPeriodicPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.EventPous.Contains(p.Pou)))
                {
                    _programController.CopySelectedEventPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)))
                {
                    _programController.CopySelectedFreePous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou)))
                {
                    _programController.CopySelectedUserFunctionPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou)))
                {
                    _programController.CopySelectedUserFunctionBlockPous();
                }
            }
        }

        /// <summary>
        ///   Copy selected pou(s) command check.
        /// </summary>
        /// <returns>
        ///   True if copy selected pou(s) command can be executed.
        /// </returns>
        public bool CopySelectedPousCommandCanExecute()
        {
            // A selected IL/Ladder POU whose only rung is the init-template rung cannot be copied.
            var selectedIlLadderController = _programController.SelectedPouController as IlLadderController;
            if (selectedIlLadderController != null
                && selectedIlLadderController.Rungs.Count == 1
                && selectedIlLadderController.Rungs[0].IsInitTemplateFunctionBlocks)
            {
                return false;
            }
            // This flag is the fallback result. It is true whenever a selection, project and
            // configuration exist and editing is allowed, so the category test below can only
            // confirm a true answer, never turn it false.
            bool applicationProjectLoadedCanEditConfigurationIsPouControl = _programController.SelectedPouControllers != null && CurrentProject != null && CurrentProject.SoftwareConfiguration != null && ApplicationContext.CanEditConfiguration;

            if (_programController.SelectedPouControllers != null && ApplicationContext.CanEditConfiguration && !HasUserFunctionBlocksUsed)
            {
                if (_programController.SelectedPouControllers
                    .Any(p =>
                         CurrentProject.SoftwareConfiguration.PeriodicPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.EventPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou)))
                {
                    return true;
                }
            }

            // When HasUserFunctionBlocksUsed is true the category test is skipped, and this
            // fallback decides on its own.
            return applicationProjectLoadedCanEditConfigurationIsPouControl;
        }

        /// <summary>
        ///   Grafcet In Clipboard command check.
        /// </summary>
        /// <returns>
        ///   True if  Grafcet In Clipboard command can be executed.
        /// </returns>
        public bool GrafcetInClipboard()
        {
            // True only when the clipboard holds MAST Grafcet POU data; the two checks below
            // compare against the user function and user function block types in the same way.
            return ClipboardHelper.GetClipboardType() == typeof(MastGrafcetPouCopyPaste);
        }

        /// <summary>
        ///   User Function InClipboard command check.
        /// </summary>
        /// <returns>
        ///   True if User Function InClipboard command can be executed.
        /// </returns>
        public bool UserFunctionInClipboard()
        {
            // Used by the paste-to-user-function check.
            return ClipboardHelper.GetClipboardType() == typeof(UserFunctionPouCopyPaste);
        }

        /// <summary>
        ///   User Function Block In Clipboard command check.
        /// </summary>
        /// <returns>
        ///   True if User Function Block In Clipboard command can be executed.
        /// </returns>
        public bool UserFunctionBlockInClipboard()
        {
            // Used by the paste-to-user-function-block check.
            return ClipboardHelper.GetClipboardType() == typeof(UserFunctionBlockPouCopyPaste);
        }

        /// <summary>
        ///   Paste pou(s) to task MAST command execute.
        /// </summary>
        public void PastePousCommandToMastExecute()
        {
            // These paste methods have no check of their own; each passes -1 as the index, and the
            // event variant also passes the target event address.
            _programController.PastePousToMast(-1);
        }

        /// <summary>
        ///   Paste pou(s) to task FAST command execute.
        /// </summary>
        public void PastePousToFastCommandExecute()
        {
            _programController.PastePousToFast(-1);
        }

        /// <summary>
        ///   Paste pou(s) to Event command execute.
        /// </summary>
        /// <param name="eventAddress">event address.</param>
        public void PastePousToEventCommandExecute(string eventAddress)
        {
            _programController.PastePousToEvent(eventAddress, -1);
        }

        /// <summary>
        ///   Paste pou(s) to task FREE command execute.
        /// </summary>
        public void PastePousCommandToTaskFreeExecute()
        {
            _programController.PastePousToFree(-1);
        }

        /// <summary>
        ///   Paste pou(s) to task UDF command execute.
        /// </summary>
        public void PastePousCommandToTaskUdfExecute()
        {
            _programController.PastePousToUserFunction(-1);
        }

        /// <summary>
        ///   Paste pou(s) to task UDFB command execute.
        /// </summary>
        public void PastePousCommandToTaskUdfbExecute()
        {
            _programController.PastePousToUserFunctionBlockPou(-1);
        }

        /// <summary>
        ///   Paste pou(s) command check.
        /// </summary>
        /// <returns>
        ///   True if paste pou(s) command can be executed.
        /// </returns>
        public bool PastePousCommandCanExecute()
        {
            // Nothing may be pasted without edit rights.
            if (!ApplicationContext.CanEditConfiguration)
            {
                return false;
            }

            // Each clipboard format is tried in turn, and the first one that decodes decides the
            // result: MAST IL/Ladder, periodic, event, user function, user function block, free,
            // then Grafcet.
            var mastIlLadderPouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<MastIlLadderPouCopyPaste>();
            if (mastIlLadderPouCopyPaste != null)
            {
                // For rung-based formats every POU must pass the unknown-block test. Since
                // ContainsUnknownUdfb returns false for any input, any rung-based data that
                // decodes gives true.
                return mastIlLadderPouCopyPaste.Pous.All(pou => !ContainsUnknownUdfb(pou.RungEntities));
            }

            var periodicPouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<PeriodicPouCopyPaste>();
            if (periodicPouCopyPaste != null)
            {
                return periodicPouCopyPaste.PeriodicPous.All(pou => !ContainsUnknownUdfb(pou.RungEntities));
            }

            var eventPouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<EventPouCopyPaste>();
            if (eventPouCopyPaste != null)
            {
                return eventPouCopyPaste.EventPous.All(pou => !ContainsUnknownUdfb(pou.RungEntities));
            }

            var userFunctionPouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<UserFunctionPouCopyPaste>();
            if (userFunctionPouCopyPaste != null)
            {
                return userFunctionPouCopyPaste.UserFunctionPous.All(pou => !ContainsUnknownUdfb(pou.RungEntities));
            }

            var userFunctionBlockPouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<UserFunctionBlockPouCopyPaste>();
            if (userFunctionBlockPouCopyPaste != null)
            {
                return userFunctionBlockPouCopyPaste.UserFunctionBlockPous.All(pou => !ContainsUnknownUdfb(pou.RungEntities));
            }

            var freePouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<FreePouCopyPaste>();
            if (freePouCopyPaste != null)
            {
                return freePouCopyPaste.FreePous.All(pou => !ContainsUnknownUdfb(pou.RungEntities));
            }

            var mastGrafcetPouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<MastGrafcetPouCopyPaste>();
            // Grafcet data has no rung test, so its presence alone allows pasting; when none of
            // the formats is on the clipboard the result is false.
            return mastGrafcetPouCopyPaste != null;
        }

        /// <summary>
        /// Returns false for every input, so none of the paste checks that call it are refused
        /// because of it.
        /// </summary>
        private bool ContainsUnknownUdfb(IEnumerable<RungEntity> rungs)
        {
            return false;
        }

        /// <summary>
        /// Determines whether this instance [can execute paste pous to user function command].
        /// </summary>
        /// <returns></returns>
        public bool PastePousToUserFunctionCanExecute()
        {
            // Needs edit rights, then either an empty selection or one that could be deleted, then
            // user function data on the clipboard; the support flag gives the final answer.
            if (ApplicationContext.CanEditConfiguration)
            {
                if (!_programController.SelectedPouControllers.Any() || DeleteSelectedPousCommandCanExecute())
                {
                    if (UserFunctionInClipboard())
                    {
                        return SupportUdfPOU;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Execute paste pou(s) to user function command
        /// </summary>
        public void PastePousToUserFunctionExecute()
        {
            _programController.PastePousToUserFunction(-1);
        }

        /// <summary>
        /// Determines whether this instance [can execute paste pous to user function block command].
        /// </summary>
        /// <returns></returns>
        public bool PastePousToUserFunctionBlockCanExecute()
        {
            // This flag is true whenever the selection, project and configuration exist. In the
            // condition below, the empty-selection and delete tests then matter only when it is
            // false, and the clipboard type and SupportUdfbPOU decide.
            bool applicationProjectLoadedCanEditConfigurationIsPouControl = _programController.SelectedPouControllers != null && CurrentProject != null && CurrentProject.SoftwareConfiguration != null;

            if (ApplicationContext.CanEditConfiguration)
            {
                if ((!_programController.SelectedPouControllers.Any() || DeleteSelectedPousCommandCanExecute() || applicationProjectLoadedCanEditConfigurationIsPouControl) && UserFunctionBlockInClipboard())
                {
                    return SupportUdfbPOU;
                }
            }

            return false;
        }

        /// <summary>
        /// Execute paste pou(s) to user function block command
        /// </summary>
        public void PastePousToUserFunctionBlockExecute()
        {
            // Same paste call as the block paste command above, with -1 as the index.
            _programController.PastePousToUserFunctionBlockPou(-1);
        }

        /// <summary>
        /// Determines whether this instance [can execute export selected pous command].
        /// </summary>
        /// <returns></returns>
        public bool ExportSelectedPousCanExecute()
        {
            // Export is offered when editing is allowed and at least one selected POU belongs to
            // one of the six project collections. Unlike delete and copy, neither blocks in use
            // nor init-template rungs stop it.
            if (_programController.SelectedPouControllers != null && ApplicationContext.CanEditConfiguration)
            {
                if (_programController.SelectedPouControllers
                    .Any(p =>
                         CurrentProject.SoftwareConfiguration.PeriodicPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.EventPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou)
                         || CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Execute export selected pou(s) command
        /// </summary>
        public void ExportSelectedPousExecute()
        {
            if (ExportSelectedPousCanExecute())
            {
                // Same first-match order as copy, so only one category of a mixed selection is
                // exported.
                if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)))
                {
                    _programController.ExportSelectedMastPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.PeriodicPous.Contains(p.Pou)))
                {
                    _programController.ExportSelectedPeriodicPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.EventPous.Contains(p.Pou)))
                {
                    _programController.ExportSelectedEventPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)))
                {
                    _programController.ExportSelectedFreePous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou)))
                {
                    _programController.ExportSelectedUserFunctionPous();
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou)))
                {
                    _programController.ExportSelectedUserFunctionBlockPous();
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute import selected pous command].
        /// </summary>
        /// <returns></returns>
        public bool ImportSelectedPousCanExecute()
        {
            if (_programController.SelectedPouControllers != null)
            {
                // Import is refused when any selected IL/Ladder controller has an init-template
                // rung.
                if (_programController.SelectedPouControllers.OfType<IlLadderController>().Any(controller => controller.Rungs.Any(r => r.IsInitTemplateFunctionBlocks)))
                {
                    return false;
                }
            }
            // Periodic and event POUs are not import targets, and user function and block POUs
            // count only when their support flags are set.
            if (_programController.SelectedPouControllers != null && ApplicationContext.CanEditConfiguration
                && _programController.SelectedPouControllers
                .Any(p =>
                     CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)
                     || CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)
                     || (CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou) && SupportUdfPOU)
                     || (CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou) && SupportUdfbPOU)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Execute import selected pou(s) command
        /// </summary>
        public void ImportSelectedPousExecute()
        {
            if (ImportSelectedPousCanExecute())
            {
                // The first matching category, in the order MAST, free, user function, user
                // function block, decides which import runs; each passes -1 as the index.
                if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.MastPous.Contains(p.Pou)))
                {
                    _programController.ImportSelectedMastPous(-1);
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.FreePous.Contains(p.Pou)))
                {
                    _programController.ImportSelectedFreePous(-1);
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.UserFunctionPous.Contains(p.Pou)))
                {
                    _programController.ImportSelectedUserFunctionPous(-1);
                }
                else if (_programController.SelectedPouControllers.Any(p => CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Contains(p.Pou)))
                {
                    _programController.ImportSelectedUserFunctionBlockPous(-1);
                }
            }
        }

        /// <summary>
        /// With no event address, the target is the fast task: the current assignee is the first
        /// periodic POU, and the candidates are the free POUs not used in the program. With an
        /// address, the current assignee is the event POU linked to it, and it is added to the
        /// candidates as a FreePou. Nothing happens when no view is attached.
        /// </summary>
        public void AssignFreePouCommandExecute(string eventAddress = null)
        {
            var freePous = new List<FreePou>();
            Subroutine assignedSubroutine;
            if (string.IsNullOrEmpty(eventAddress))
            {
                assignedSubroutine = CurrentProject.SoftwareConfiguration.PeriodicPous.FirstOrDefault();
                // A free POU counts as used when the usages service finds the text SR followed by
                // its Number; for example, Number 3 is checked as SR3. Used POUs are left out of
                // the candidates.
                freePous.AddRange(
                    CurrentProject.SoftwareConfiguration.FreePous.Where(
                        s => !ServiceLocator.Current.GetInstance<IProgramUsagesService>().IsUsedInProgram(String.Format("SR{0}", s.Number))));
            }
            else
            {
                assignedSubroutine = CurrentProject.SoftwareConfiguration.EventPous.FirstOrDefault(s => s.LinkedEvent == eventAddress);
                freePous.AddRange(
                    CurrentProject.SoftwareConfiguration.FreePous.Where(
                        s => !ServiceLocator.Current.GetInstance<IProgramUsagesService>().IsUsedInProgram(String.Format("SR{0}", s.Number))));
                if (assignedSubroutine != null)
                {
                    // Wraps the event POU as a FreePou so it fits in the same typed candidate list
                    // as the free POUs.
                    freePous.Add(new FreePou(assignedSubroutine));
                }
            }

            if (AttachedView != null)
            {
                var selectedSubroutine = AttachedView.AskFreePouSelection(freePous, assignedSubroutine);
                // Cancelling, which returns null, or picking the POU that is already assigned,
                // compared by Id, leaves the assignment unchanged.
                if (selectedSubroutine == null || (assignedSubroutine != null && selectedSubroutine.Id == assignedSubroutine.Id))
                {
                    return;
                }

                if (string.IsNullOrEmpty(eventAddress))
                {
                    _programController.AssignPouToFast(selectedSubroutine as FreePou);
                }
                else
                {
                    _programController.AssignPouToEvent(selectedSubroutine as FreePou, eventAddress);
                }
            }
        }

        public bool AssignFreePouCommandCanExecute()
        {
            // Assignment needs at least one free POU and is blocked while connected or while an
            // operation is in progress.
            return CurrentProject.SoftwareConfiguration.FreePous.Any() && !ApplicationContext.IsConnected && !ApplicationContext.OperationInProgress;
        }

        /// <summary>
        /// Chooses by runtime type: an event POU is unassigned from its event and a periodic POU
        /// from the fast task. Null or any other subroutine type does nothing.
        /// </summary>
        public void UnassignFreePouCommandExecute(Subroutine subroutine)
        {
            if (subroutine != null)
            {
                var eventPou = subroutine as EventPou;
                if (eventPou != null)
                {
                    _programController.UnassignPouToEvent(eventPou);
                }
                else
                {
                    var fastPou = subroutine as PeriodicPou;
                    if (fastPou != null)
                    {
                        _programController.UnassignPouToFast(fastPou);
                    }
                }
            }
        }

        public bool UnassignFreePouCommandForFastTaskCanExecute()
        {
            // Unassigning from the fast task needs at least one periodic POU, plus the same
            // connection and operation guards as assignment.
            return CurrentProject.SoftwareConfiguration.PeriodicPous.Any() && !ApplicationContext.IsConnected && !ApplicationContext.OperationInProgress;
        }

        public bool UnassignFreePouCommandForEventCanExecute()
        {
            // The event variant has no count check, only the connection and operation guards.
            return !ApplicationContext.IsConnected && !ApplicationContext.OperationInProgress;
        }

        /// <summary>
        /// Determines whether this instance [can execute move selected rungs command].
        /// </summary>
        /// <param name="deltaIndex"></param>
        /// <returns></returns>
        public bool MoveSelectedRungsCommandCanExecute(int deltaIndex)
        {
            // Every selected rung must be movable by deltaIndex; the first rung that fails makes
            // the whole move fail.
            ObservableCollection<RungController> controllers = _programController.GetSelectedRungControllers();
            if (controllers != null && controllers.Any())
            {
                foreach (var rungController in controllers)
                {
                    if (rungController.IsInitTemplateFunctionBlocks)
                    {
                        return false;
                    }
                    RungEntity rung = rungController.Entity;
                    int rungIndex = rung.RungIndex;
                    int pouRungCount = rungController.PouController.Pou.RungEntities.Count;
                    // Example: in a POU with 5 rungs, moving the rung at index 4 by +1 gives 5,
                    // which is not below the count, so the move is refused.
                    int newIndex = rungIndex + deltaIndex;

                    if (newIndex >= pouRungCount)
                    {
                        return false;
                    }

                    // When the POU holds an init-template rung, index 0 is not allowed as a
                    // target; a rung at index 1 moved by -1 reaches 0 and is refused.
                    if (rungController.PouController.Rungs.Any(r => r.IsInitTemplateFunctionBlocks))
                    {
                        if (newIndex < 1)
                        {
                            return false;
                        }

                        continue;
                    }

                    // Without a template rung only the lower bound of 0 applies; the rung at index
                    // 0 moved by -1 gives -1 and is refused.
                    if (newIndex < 0)
                    {
                        return false;
                    }
                }
                //all rung indices are valid
                return true;
            }
            // An empty or missing rung selection cannot be moved.
            return false;
        }

        /// <summary>
        /// Execute move selected rungs command.
        /// </summary>
        /// <param name="deltaIndex"></param>
        public void MoveSelectedRungsCommandExecute(int deltaIndex)
        {
            var controllers = _programController.GetSelectedRungControllers();
            // The check runs again first. After that only the sign of deltaIndex is used, down for
            // positive and up otherwise, and all rungs are moved within the POU of the first
            // selected rung.
            if (MoveSelectedRungsCommandCanExecute(deltaIndex) && controllers != null && controllers.Any())
            {
                var firstRungController = controllers.FirstOrDefault();
                if (firstRungController != null)
                {
                    List<RungEntity> rungs = controllers.Select(r => r.Entity).ToList();
                    if (deltaIndex > 0)
                    {
                        _programController.MoveDownRungs(rungs, firstRungController.PouController.Pou.Id);
                    }
                    else
                    {
                        _programController.MoveUpRungs(rungs, firstRungController.PouController.Pou.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute move selected pous command].
        /// </summary>
        /// <param name="deltaIndex"></param>
        /// <returns></returns>
        public bool MoveSelectedPousCommandCanExecute(int deltaIndex)
        {
            ObservableCollection<PouController> controllers = _programController.SelectedPouControllers;
            if (controllers != null && controllers.Any())
            {
                // Concat builds a lazy sequence, so the three subroutine collections are
                // enumerated again for each Contains test below.
                var allSubroutines = CurrentProject.SoftwareConfiguration.PeriodicPous.Cast<ProgramOrganizationUnits>()
                                              .Concat<ProgramOrganizationUnits>(CurrentProject.SoftwareConfiguration.EventPous)
                                              .Concat<ProgramOrganizationUnits>(CurrentProject.SoftwareConfiguration.FreePous);
                // Any periodic, event or free POU in the selection rules out moving.
                if (controllers.Any(p => allSubroutines.Contains(p.Pou)))
                {
                    return false;
                }

                foreach (var pou in controllers)
                {
                    // Only MAST POUs that are not step POU controllers can move, and an IL/Ladder
                    // controller with an init-template rung cannot move either.
                    if ((!pou.Pou.IsMastPou()) || pou is StepPouController)
                    {
                        return false;
                    }

                    if (pou is IlLadderController && ((IlLadderController)pou).Rungs.Any(r => r.IsInitTemplateFunctionBlocks))
                    {
                        return false;
                    }

                    // The position is PouIndex minus one, and it is compared with the largest MAST
                    // PouIndex. With MAST PouIndex values 1 to 3, the POU with PouIndex 3 moved by
                    // +1 gives 3, which reaches the maximum and is refused; PouIndex 2 gives 2 and
                    // passes.
                    int index = pou.Pou.PouIndex - 1;
                    int mastMaxIndex =
                    CurrentProject.SoftwareConfiguration.MastPous.Max(p => p.PouIndex);
                    int newIndex = index + deltaIndex;

                    if (newIndex >= mastMaxIndex)
                    {
                        return false;
                    }

                    // If the project has any user function block POU that is an IL/Ladder POU,
                    // position 0 is refused as a target; PouIndex 2 moved by -1 reaches 0 and
                    // fails. This depends on blocks anywhere in the project, not on the selected
                    // POU.
                    var userFunctionBlockPou =
                        CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.OfType<IlLadderPou>().FirstOrDefault();
                    if (userFunctionBlockPou != null)
                    {
                        if (newIndex < 1)
                        {
                            return false;
                        }

                        continue;
                    }
                    
                    // Otherwise only the lower bound of 0 applies.
                    if (newIndex < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Execute move selected pous command.
        /// </summary>
        /// <param name="deltaIndex"></param>
        public void MoveSelectedPousCommandExecute(int deltaIndex)
        {
            var controllers = _programController.SelectedPouControllers;
            if (MoveSelectedPousCommandCanExecute(deltaIndex) && controllers != null && controllers.Any())
            {
                // Any selected POU that is a Subroutine stops the move even after the check has
                // passed. Otherwise the sign of deltaIndex picks MoveDownMastPous or
                // MoveUpMastPous for all selected POUs.
                if (controllers.Any(p => p.Pou is Subroutine))
                {
                    return;
                }

                var firstRungController = controllers.FirstOrDefault();
                if (firstRungController != null)
                {
                    List<ProgramOrganizationUnits> pous = controllers.Select(p => p.Pou).ToList();
                    if (deltaIndex > 0)
                    {
                        _programController.MoveDownMastPous(pous);
                    }
                    else
                    {
                        _programController.MoveUpMastPous(pous);
                    }
                }
            }
        }

        /// <summary>
        /// Executes add new rung command.
        /// </summary>
        public void AddNewRungCommandExecute()
        {
            // Forwards to the selected IL/Ladder controller only after the check has confirmed its
            // type.
            if (AddNewRungCommandCanExecute())
            {
                ((IlLadderController)_programController.SelectedPouController).AddNewRungCommandExecute();
            }
        }

        /// <summary>
        /// Checks add new rung command can execute.
        /// </summary>
        /// <returns>True if add new rung command can be executed.</returns>
        public bool AddNewRungCommandCanExecute()
        {
            // Exactly one POU must be selected, it must be IL/Ladder but not a transition POU, and
            // the POU's own add check must agree. The type test comes before the cast, so the cast
            // only runs on an IL/Ladder controller.
            return _programController.SelectedPouControllers.Count == 1
                && _programController.SelectedPouController is IlLadderController
                && !(_programController.SelectedPouController is TransitionPouController)
                && ((IlLadderController)_programController.SelectedPouController).AddNewRungCommandCanExecute();
        }

        /// <summary>Executes delete selected rung command.</summary>
        public void DeleteSelectedRungsCommandExecute()
        {
            // As with add, the cast runs only after the check has confirmed the type.
            if (DeleteSelectedRungsCommandCanExecute())
            {
                ((IlLadderController)_programController.SelectedPouController).DeleteSelectedRungCommandExecute();
            }
        }

        /// <summary>
        /// Checks delete selected rung command can execute.
        /// </summary>
        /// <returns>True if delete selected rung command can be executed.</returns>
        public bool DeleteSelectedRungsCommandCanExecute()
        {
            // Any init-template rung in the rung selection prevents deletion before the POU-level
            // conditions are looked at.
            ObservableCollection<RungController> rungControllers = _programController.GetSelectedRungControllers();
            if (rungControllers.Any(r => r.IsInitTemplateFunctionBlocks))
            {
                return false;
            }
            // Unlike the add check, this also needs the POU to be unlocked.
            return _programController.SelectedPouControllers.Count == 1
                && _programController.SelectedPouController is IlLadderController
                && !(_programController.SelectedPouController is TransitionPouController)
                && _programController.SelectedPouController.IsUnlocked
                && ((IlLadderController)_programController.SelectedPouController).DeleteSelectedRungCommandCanExecute();
        }

        /// <summary>
        /// Execute insert rung command.
        /// </summary>
        public void InsertRungCommandExecute()
        {
            if (InsertRungCommandCanExecute())
            {
                ((IlLadderController)_programController.SelectedPouController).InsertRungCommandExecute();
            }
        }

        /// <summary>
        /// Checks insert rung command can execute.
        /// </summary>
        /// <returns>True if insert rung command can be executed.</returns>
        public bool InsertRungCommandCanExecute()
        {
            // Same conditions as delete minus the init-template rung test, ending with the POU's
            // own insert check.
            return _programController.SelectedPouControllers.Count == 1
                && _programController.SelectedPouController is IlLadderController
                && !(_programController.SelectedPouController is TransitionPouController)
                && _programController.SelectedPouController.IsUnlocked
                && ((IlLadderController)_programController.SelectedPouController).InsertRungCommandCanExecute();
        }

        /// <summary>
        /// Execute cut selected rungs command.
        /// </summary>
        public void CutSelectedRungsCommandExecute()
        {
            if (CutSelectedRungsCommandCanExecute())
            {
                // Copy first, then delete, so the clipboard holds the rungs before they are
                // removed.
                CopySelectedRungsCommandExecute();
                DeleteSelectedRungsCommandExecute();
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute cut selected rungs command].
        /// </summary>
        /// <returns></returns>
        public bool CutSelectedRungsCommandCanExecute()
        {
            // Both halves must be allowed, because the execute method runs both.
            return CopySelectedRungsCommandCanExecute()
                && DeleteSelectedRungsCommandCanExecute();
        }

        /// <summary>Executes copy selected rungs command.</summary>
        public void CopySelectedRungsCommandExecute()
        {
            if (CopySelectedRungsCommandCanExecute())
            {
                // Passes the whole rung selection to the copy, not only the single selected rung.
                _programController.CopyRungs(_programController.GetSelectedRungControllers());
            }
        }

        /// <summary>
        /// Checks copy selected rungs command can execute.
        /// </summary>
        /// <returns>True if copy selected rungs command can be executed.</returns>
        public bool CopySelectedRungsCommandCanExecute()
        {
            // A single selected init-template rung blocks copying.
            var selectedRung = _programController.GetSelectedRungController();
            if (selectedRung != null && selectedRung.IsInitTemplateFunctionBlocks)
            {
                return false;
            }
            var selectedRungControllers = _programController.GetSelectedRungControllers();
            if (selectedRungControllers != null)
            {
                // Every selected rung's POU must be unlocked, no rung may be a transition rung,
                // and editing must be allowed.
                var areRungsUnlocked = selectedRungControllers.All(r => r.PouController.IsUnlocked);
                var rungsInFunctionBlockDiagram = selectedRungControllers.Any(r => r.IsTransitionRung);
                return ApplicationContext.CanEditConfiguration && !rungsInFunctionBlockDiagram && areRungsUnlocked;
            }
            return false;
        }

        /// <summary>
        /// Executes paste rungs command.
        /// </summary>
        public void PasteRungsCommandExecute()
        {
            if (PasteRungsCommandCanExecute())
            {
                // Pastes into the selected POU with -1 as the rung index, whereas the
                // above-selected variant passes the selected rung's RungIndex.
                _programController.PasteRungs(_programController.SelectedPouController.Pou.Id, -1);
            }
        }

        /// <summary>
        /// Executes paste rungs above selected rung command.
        /// </summary>
        public void PasteRungsAboveSelectedRungCommandExecute()
        {
            if (PasteRungsAboveSelectedRungCommandCanExecute())
            {
                _programController.PasteRungs(
                    _programController.SelectedPouController.Pou.Id,
                    _programController.GetSelectedRungController().Entity.RungIndex);
            }
        }

        /// <summary>
        /// Checks paste rungs command can execute.
        /// </summary>
        /// <returns>True if paste rungs command can be executed.</returns>
        public bool PasteRungsCommandCanExecute()
        {
            // Needs edit rights, a selected POU and no more than one selected POU.
            if (!ApplicationContext.CanEditConfiguration || _programController.SelectedPouController == null || _programController.SelectedPouControllers.Count > 1)
            {
                return false;
            }
            var rungCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<RungCopyPaste>();
            if (rungCopyPaste != null)
            {
                // Clipboard rungs are refused if any of them has an instruction line exactly equal
                // to ENDT or a ladder element of type UnusedFunctionBlock.
                var containsUnusedFunctionBlock = rungCopyPaste.Rungs.Any(
                        rung => rung.InstructionLines.Any(il => il.InstructionLine.Equals("ENDT")) || rung.LadderElements.Any(l => l.ElementType == ProgramElementTypes.UnusedFunctionBlock));
                // The target POU must also be unlocked.
                return _programController.SelectedPouController.IsUnlocked && !containsUnusedFunctionBlock && !ContainsUnknownUdfb(rungCopyPaste.Rungs);
            }
            return false;
        }

        /// <summary>
        /// Checks paste rungs above selected rung command can execute.
        /// </summary>
        /// <returns>True if paste rungs above selected rung command can be executed.</returns>
        public bool PasteRungsAboveSelectedRungCommandCanExecute()
        {
            // Adds to the general paste check that a rung is selected and that it is neither a
            // transition rung nor the init-template rung, since its RungIndex becomes the
            // insertion point.
            return PasteRungsCommandCanExecute()
                && _programController.GetSelectedRungController() != null
                && !_programController.GetSelectedRungController().IsTransitionRung
                && !_programController.GetSelectedRungController().IsInitTemplateFunctionBlocks;
        }

        /// <summary>
        /// Checks add rung objects to watch list command can execute.
        /// </summary>
        /// <returns>True if add rung objects to watch list command can be executed.</returns>
        public bool AddRungObjectsToWatchListCanExecute()
        {
            // Needs a selected, unlocked POU before deferring to the workspace's own check.
            return _programController.SelectedPouController != null
                && _programController.SelectedPouController.IsUnlocked
                && _programController.AddRungObjectsToWatchListCanExecute();
        }

        /// <summary>
        /// Executes add rung objects to watch list command.
        /// </summary>
        public void AddRungObjectsToWatchListExecute()
        {
            _programController.AddRungObjectsToWatchListExecute();
        }

        /// <summary>
        /// Releasing passes on to the base class's Dispose with true as the argument.
        /// </summary>
        public void UnsubscribeEvent()
        {
            Dispose(true);
        }
    }
}
