/*
 * Gathers the watch-list addresses used by a ladder or IL rung and drives the watch-list,
 * ladder-change, full-screen and convert-all commands for the program workspace.
 * GetAllRungControllerDescriptors walks a rung's elements or instruction lines and collects
 * addresses. It removes duplicates, maps them to the internal user-function format and can drop
 * entries that resolve to user-function objects. AddRungObjectsToWatchListExecute and
 * GetIlLadderControllerDescriptors consume that list. ConvertAll and the command methods act
 * through SelectedPouController, so they temporarily switch or read the currently selected POU
 * controller.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ServiceProcess;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;

#endregion using

// ReSharper disable InconsistentNaming
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region Public Functions

        /// <summary>
        /// Converts every IL/ladder POU of the current project by making each one the selected POU
        /// in turn and calling its own conversion, then restores the previous POU and rung
        /// selection.
        /// </summary>
        public void ConvertAll(string language)
        {
            // The POU and rung are captured before the loop because the loop overwrites
            // SelectedPouController.
            var selectedPou = SelectedPouController.Pou;
            var selectedRung = GetSelectedRungController();
            // The wait cursor is cleared only after the loop and the reselection finish.
            SECursor.OverrideCursor = Cursors.Wait;
            // Starts true and is passed to every conversion until the first POU fails to convert
            // or has no controller; from then on every later POU is converted with false.
            bool convertionWithLinkError = true;
            foreach (var pou in CurrentProject.SoftwareConfiguration.GetAllIlLadderPous())
            {
                var pouController = GetPouController(pou);
                // The conversion runs on the selected POU controller, so each POU must be selected
                // before it is converted.
                SelectedPouController = pouController;
                // If the controller is null, the short-circuit skips the conversion call and only
                // the flag is cleared.
                if (SelectedPouController == null ||
                    !pouController.ConvertSelectedPouExecute(language, convertionWithLinkError, false))
                {
                    convertionWithLinkError = false;
                }
            }

            // Reselects the POU that was active before the loop, looked up again through
            // GetPouController.
            SelectedPouController = GetPouController(selectedPou);

            // Refresh rung controller, because when we convert all programs, the displayed "Select rung" when ladder
            // program is shown is not the previously selected
            if (SelectedPouController is IlLadderController && selectedRung != null)
            {
                ((IlLadderController)SelectedPouController).SelectedRung =
                    ((IlLadderController)SelectedPouController).Rungs.FirstOrDefault(
                        r => r.Entity.Id == selectedRung.Entity.Id);
            }

            // Restores the default cursor.
            SECursor.OverrideCursor = null;
        }

        /// <summary>
        /// Enabled only when editing is allowed, a ladder POU with a rung whose status is not None
        /// is selected, and the selected watch list is still below
        /// WatchListController.WatchListMaxSize entries.
        /// </summary>
        public bool AddRungObjectsToWatchListCanExecute()
        {
            var ilLadderController = SelectedPouController as IlLadderController;
            return ApplicationContext.CanEditProgram
                   && ilLadderController != null
                   && ilLadderController.SelectedRung != null
                   && ilLadderController.SelectedRung.RungStatus != MessageLevel.None
                   && _watchListController.SelectedWatchList != null
                   && _watchListController.SelectedWatchList.WatchListItemsViewModel.Count < WatchListController.WatchListMaxSize;
        }

        /// <summary>
        /// The cast assumes AddRungObjectsToWatchListCanExecute returned true, which guarantees the
        /// selected POU is an IlLadderController.
        /// </summary>
        public void AddRungObjectsToWatchListExecute()
        {
            var ilLadderController = (IlLadderController)SelectedPouController;

            // false excludes descriptors that resolve to user-function objects, so only
            // monitorable addresses are offered to the watch list.
            var descriptors = GetRungControllerDescriptors(ilLadderController.SelectedRung, false);
            // Takes at most WatchListMaxSize descriptors; the per-item CanExecute check below can
            // still reject entries once the list fills up.
            foreach (var descriptor in descriptors.Take(Math.Min(WatchListController.WatchListMaxSize, descriptors.Count())))
            {
                // Expressions already in the watch list are skipped, so running the command twice
                // on the same rung adds nothing new.
                if (!_watchListController.SelectedWatchList.WatchListItemsViewModel.Any(v => v.Expression == descriptor) && _watchListController.AddNewObjectToWatchListCommandCanExecute(descriptor))
                {
                    _watchListController.AddNewObjectToWatchListCommandExecute(descriptor, null);
                }
            }

            // The watch list is brought into view after adding only when a view is attached.
            if (AttachedView != null)
            {
                AttachedView.ShowWatchList();
            }
        }

        /// <summary>
        /// Gets the descriptors of a rung with the format in the POU
        /// </summary>
       private IEnumerable<string> GetRungControllerDescriptors(IRungController rungController, bool addNonMonitorableElement)
       {
           // Deduplicates again after the user-function conversion, because two different
           // user-format strings can map to the same internal form.
           return GetAllRungControllerDescriptors(rungController, addNonMonitorableElement).Distinct();
       }

        /// <summary>
        /// Gets all rung controllers descriptor, i.e. all monitored objects, including body, body for branch, etc.
        /// </summary>
        /// <param name="rungController">Rung controller</param>
        /// <param name="addNonMonitorableElement">If true add all objects involved in a rung, else, only monitorable objects</param>
        public IEnumerable<string> GetAllRungControllerDescriptors(IRungController rungController, bool addNonMonitorableElement)
        {
            // The list is filled in element order and deduplicated later, so the first occurrence
            // of each address keeps its position.
            var descriptors = new List<string>();

            // A null rung yields an empty sequence instead of throwing.
            if(rungController == null) return descriptors;

            // Ladder rungs are read from their graphical elements, IL rungs from their instruction
            // lines in the else branch.
            if(rungController.IsLadderSelected)
            {
                // Connectors carry no objects. Elements are ordered by right edge (Column +
                // Width), then by Row. For example, an element at column 2 with width 1 (edge 3)
                // comes before one at column 0 with width 4 (edge 4).
                foreach (var ladderElement in rungController.LadderElements.Where(e => !e.IsConnector).OrderBy(e => e.Column + e.Width).ThenBy(e => e.Row))
                {
                    if(ladderElement.IsFunctionBlock)
                    {
                        // Elements flagged as function blocks that are not
                        // LadderFunctionBlockViewModel contribute nothing.
                        var ladderFunctionBlock = ladderElement as LadderFunctionBlockViewModel;
                        if (ladderFunctionBlock != null)
                        {
                            descriptors.AddRange(MonitoringHelper.GetFunctionBlockParameters(ladderFunctionBlock.Descriptor, false));
                        }
                    }
                    else
                    {
                        var ladderInstuctionViewModel = ladderElement as LadderBinaryInstructionViewModel;
                        if (ladderInstuctionViewModel != null)
                        {
                            // This list is passed empty to GetMonitoredObjects below; whatever
                            // that call returns is expanded through TreatMultiples.
                            var partsDescriptorsOnly = new List<string>();

                            // for function blocks we have to go in detail of monitored objetcs rather than using the Descriptor of a Binaryinstruction
                            var ladderOperatorViewModel = ladderInstuctionViewModel as LadderOperatorViewModel;
                            // For operators and comparators, only non-constant monitored objects
                            // that have a BaseObject contribute. Their addresses are sorted with
                            // AddressComparer before being appended.
                            if (ladderOperatorViewModel != null)
                            {
                                descriptors.AddRange(ladderOperatorViewModel.MonitoredObjects
                                    .Where(m => !m.IsConstant && m.BaseObject != null)
                                    .SelectMany(m => m.Addresses)
                                    .OrderBy(d => d, AddressComparer.Instance));
                            }
                            else
                            {
                                var ladderComparatorViewModel = ladderInstuctionViewModel as LadderComparatorViewModel;
                                if (ladderComparatorViewModel != null)
                                {
                                    descriptors.AddRange(ladderComparatorViewModel.MonitoredObjects
                                                                 .Where(m => !m.IsConstant && m.BaseObject != null)
                                                                 .SelectMany(m => m.Addresses)
                                                                 .OrderBy(d => d, AddressComparer.Instance));
                                }
                            }

                            // The objects returned here are used only to read their Expression,
                            // and their value-refresh subscriptions are released right after.
                            var monitorableObjects = MonitoringHelper.GetMonitoredObjects(partsDescriptorsOnly, rungController, true, true, true);

                            foreach (var monitoredObject in monitorableObjects.Where(e => e.BaseObject != null))
                            {
                                var expression = monitoredObject.Expression;
                                // Upper-cases with the invariant culture. When TreatMultiples
                                // returns parts, those parts replace the expression; when it
                                // returns none, the raw expression is kept.
                                var multiples = WatchListHelper.TreatMultiples(expression.ToUpper(System.Globalization.CultureInfo.InvariantCulture), false).ToList(); // this method is also useful for splitting an expression in its literal parts and so expanding function blocks, structures, arrays, etc. into their atomic elements

                                if (multiples.Any())
                                {
                                    descriptors.AddRange(multiples);
                                }
                                else
                                {
                                    descriptors.Add(expression);
                                }
                            }

                            // unsubscribe event for values refresh
                            foreach (var obj in monitorableObjects)
                            {
                                obj.UnsubscribeEvent();
                            }
                        }
                        else
                        {
                            // FOR elements add the loop counter whenever the PLC object table
                            // knows its address.
                            var forViewModel = ladderElement as LadderForViewModel;
                            if (forViewModel != null)
                            {
                                bool addressInfo;
                                if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(forViewModel.LoopCounter, out addressInfo))
                                {
                                    descriptors.Add(forViewModel.LoopCounter);
                                }

                                // Start, end and step are added only when they begin with "%MW"
                                // and exist in the object table, so literal numbers in these
                                // fields are skipped.
                                if (forViewModel.StartValue.StartsWith("%MW") && SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(forViewModel.StartValue, out addressInfo))
                                {
                                    descriptors.Add(forViewModel.StartValue);
                                }

                                if (forViewModel.EndValue.StartsWith("%MW") && SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(forViewModel.EndValue, out addressInfo))
                                {
                                    descriptors.Add(forViewModel.EndValue);
                                }

                                if (forViewModel.IncrementationStep.StartsWith("%MW") && SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(forViewModel.IncrementationStep, out addressInfo))
                                {
                                    descriptors.Add(forViewModel.IncrementationStep);
                                }
                            }
                            else
                            {
                                // Any other device-based element contributes the addresses of its
                                // non-null, non-constant monitored objects that have a BaseObject.
                                // Elements matching none of these types add nothing.
                                var deviceBasedLadderElementViewModel = ladderElement as DeviceBasedLadderElementViewModel;
                                if (deviceBasedLadderElementViewModel != null)
                                {
                                    foreach (var monitoredObject in deviceBasedLadderElementViewModel.MonitoredObjects)
                                    {
                                        if (monitoredObject != null && !monitoredObject.IsConstant && monitoredObject.BaseObject != null)
                                        {
                                           descriptors.AddRange(monitoredObject.Addresses);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // IL lines are processed in SerialNumber order, and each line's non-constant
                // addresses are sorted with AddressComparer.
                foreach (var ilInstruction in rungController.InstructionLines.OrderBy(i => i.SerialNumber))
                {
                    descriptors.AddRange(ilInstruction.MonitoredObjects.Where(m => !m.IsConstant && m.BaseObject != null).SelectMany(m => m.Addresses).OrderBy(d => d, AddressComparer.Instance));
                    
                    var partsDescriptor = new List<string>();
                    // GetMonitoredObjects is called again for every instruction line with an empty
                    // parts list and the same rung controller. Its expanded results are appended,
                    // and duplicates are removed after the loop.
                    var monitorableObjects = MonitoringHelper.GetMonitoredObjects(partsDescriptor, rungController, true, true, true);

                    foreach (var monitoredObject in monitorableObjects.Where(e => e.BaseObject != null))
                    {
                        var expression = monitoredObject.Expression;
                        var multiples = WatchListHelper.TreatMultiples(expression.ToUpper(System.Globalization.CultureInfo.InvariantCulture), false).ToList(); // this method is also useful for splitting an expression in its literal parts and so expanding function blocks, structures, arrays, etc. into their atomic elements

                        if (multiples.Any())
                        {
                            descriptors.AddRange(multiples);
                        }
                        else
                        {
                            descriptors.Add(expression);
                        }
                    }

                    // unsubscribe event for values refresh
                    foreach (var obj in monitorableObjects)
                    {
                        obj.UnsubscribeEvent();
                    }
                }
            }
            

            // Duplicates across elements or lines are removed here before conversion, keeping the
            // first occurrence.
            descriptors = descriptors.Distinct().ToList();
            // An empty relation object is used when the rung has no POU controller, so the
            // conversion below still gets a non-null relation set.
            var udfRelations = new UserFunctionPouRelation();
            if (rungController.PouController != null)
            {
                // Relations are looked up by the owning POU's Id through the service locator.
                udfRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(rungController.PouController.Pou.Id, false);
            }
            // This is a deferred LINQ query; the conversion runs each time the returned sequence
            // is enumerated.
            IEnumerable<string> convertedDescriptor = descriptors.Select(d => InstructionValidator.UserToInternalUdfFormat(d, udfRelations, true));
            // When only monitorable entries are wanted, each converted descriptor is resolved to
            // its PLC object. Entries that resolve to a UserFunctionObject are dropped, and all
            // others are kept, including ones that resolve to no object.
            if (!addNonMonitorableElement)
            {
                var monitorableDescriptors = new List<string>();
                foreach (var d in convertedDescriptor)
                {
                    // The context is fetched from the service locator once per descriptor.
                    var plcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(d, false, true);
                    if (!(plcObject is UserFunctionObject))
                        monitorableDescriptors.Add(d);
                }
                return monitorableDescriptors;
            }
            return convertedDescriptor;
        }

        /// <summary>
        /// Collects descriptors from every rung of the POU except the listed rung Ids, with
        /// non-monitorable elements included.
        /// </summary>
        public IEnumerable<string> GetIlLadderControllerDescriptors(IlLadderController ilLadderController, IEnumerable<Guid> exludedRungIds)
        {
            var descriptors = new List<string>();
            // A rung is excluded when its Entity.Id equals any Guid in exludedRungIds; an empty
            // exclusion list keeps every rung.
            var rungs = ilLadderController.Rungs.Where(r => !exludedRungIds.Any(i => i == r.Entity.Id));

            foreach (var rungController in rungs)
            {
                descriptors.AddRange(GetRungControllerDescriptors(rungController, true));
            }

            // The merged result has no duplicates and no null or empty strings.
            return descriptors.Distinct().Where(e => !string.IsNullOrEmpty(e));
        }

        /// <summary>
        /// Determines whether this instance can execute send ILLadder command.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public bool SendLadderChangesCanExecute()
        {
            var LlLadderController = SelectedPouController as IlLadderController;
            // Returns false whenever the selected POU is not an IL/ladder controller.
            return LlLadderController != null && LlLadderController.SendLadderChangesCanExecute();
        }

        /// <summary>
        /// Sends the ladder changes execute.
        /// </summary>
        public void SendLadderChangesExecute()
        {
            var ilLadderController = SelectedPouController as IlLadderController;
            if (ilLadderController != null)
            {
                ilLadderController.SendLadderChangesExecute();
            }
        }

        /// <summary>
        /// Determines whether this instance can undo the ladder changes.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public bool UndoLadderChangesCanExecute()
        {
            var ilLadderController = SelectedPouController as IlLadderController;
            return ilLadderController != null && ilLadderController.UndoLadderChangesCanExecute();
        }

        /// <summary>
        /// Undoes the ladder changes.
        /// </summary>
        public void UndoLadderChangesExecute()
        {
            var ilLadderController = SelectedPouController as IlLadderController;
            if (ilLadderController != null)
            {
                ilLadderController.UndoLadderChangesExecute();
            }
        }

        /// <summary>
        /// True only when connected, program editing is allowed, the project's management level
        /// supports online configuration changes, and the selected ladder POU has no changes that
        /// can still be undone.
        /// </summary>
        public bool CanSendConfigurationModificationOnline()
        {
            // We need here project which is fulfilled with
            // 1. Management Level corresponding to HW Apps only
            // 2. Project config without any program modification
            return ApplicationContext.IsConnected
                && ApplicationContext.CanEditProgram
                && Supports.SupportsModifConfigFbOnline(this.CurrentProject.ManagementLevel)
                && !UndoLadderChangesCanExecute(); // No un-sent ladder change
        }

        #endregion Public Functions

        #region Events

        /// <summary>
        /// Raised by SetFullScreenExecute after each
        /// toggle.
        /// </summary>
        public event EventHandler<OldValueNewValueChangingEventArgs<bool>> FullscreenModeChange;

        #endregion Events

        #region Properties

        public bool IsFullscreenMode
        {
            // The setter raises the property change notification even when the value does not
            // change.
            get { return _isFullscreenMode; }
            set
            {
                _isFullscreenMode = value;
                RaisePropertyChanged("IsFullscreenMode");
            }
        }

        #endregion Properties

        #region Fullscreen Commands

        /// <summary>
        /// This command switches the displayed content between fullscreen mode and the normal one.
        /// </summary>
        public void SetFullScreenExecute()
        {
            if (AttachedView != null)
            {
                // The view toggles itself and returns the resulting state, which becomes the new
                // property value. Without an attached view, neither the property nor the event
                // changes.
                IsFullscreenMode = AttachedView.ChangeFullScreenMode();

                if (FullscreenModeChange != null)
                {
                    // The old value is reported as the negation of the new one, so for example a
                    // switch into full screen is raised as (false, true).
                    FullscreenModeChange(this, new OldValueNewValueChangingEventArgs<bool>(!IsFullscreenMode, IsFullscreenMode));
                }
            }
        }

        #endregion Fullscreen Commands

        #region Private Functions

        /// <summary>
        /// Returns the selected rung of the current IL/ladder controller, or null when the selected
        /// POU is of another kind or no POU is selected.
        /// </summary>
        public RungController GetSelectedRungController()
        {
            return SelectedPouController is IlLadderController ? ((IlLadderController) SelectedPouController).SelectedRung : null;
        }

        #endregion Private Functions
    }
}
// ReSharper restore InconsistentNaming
