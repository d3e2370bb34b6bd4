/*
 * Runs one validation pass over the current project and posts its findings to the debug message
 * service, with the ValidationTypes flags choosing which checks run. The checks go in a fixed
 * order: missing event POUs for digital inputs and counter thresholds, then an empty master task
 * and empty POUs, then per-rung ladder or IL validation with descriptor conversion and Grafcet
 * checks, then watch lists, UDF addresses, mapping grids, the symbol list and the infinite-loop
 * search. While the pass runs it shows a wait cursor, suspends message ordering under a private
 * key and sets the in-validation flag, and it undoes all three at the end. The static helper
 * decides whether a ladder rung's elements are valid enough for ValidateLadderRung.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        /// Several flag tests below compare against ValidationTypes.All with a bitwise AND. Such a
        /// test passes only when every bit of All is set, not when any one of them is set.
        /// </summary>
        private void DoValidation(ValidationTypes validationTypes)
        {
            // When the user has suspended validation, nothing is cleared, checked or updated. The
            // cursor and message ordering are left untouched.
            if (this.UserSuspendValidation)
            {
                this.LogDebug("User validation disabled", new object[0]);
                return;
            }
            this.LogDebug("Do validation of type " + validationTypes, new object[0]);
            // The current override cursor is saved so that the last step can restore it rather
            // than resetting it to a default.
            Cursor overrideCursor = SECursor.OverrideCursor;
            SECursor.OverrideCursor = Cursors.Wait;
            // A fresh object serves as the key for suspending debug message ordering. The same
            // instance must be passed to ActivateDebugMessageOrdering at the end.
            object key = new object();
            this._debugMessageService.DeactivateDebugMessagesOrdering(key);
            // The flag stays true for the whole pass and is cleared just before the cursor is
            // restored.
            this._isInValidationProcess = true;
            // Event checks run when every bit of Events is set, or every bit of All.
            bool shouldCheckEvents = (validationTypes & ValidationTypes.Events) == ValidationTypes.Events || (validationTypes & ValidationTypes.All) == ValidationTypes.All;
            if (shouldCheckEvents)
            {
                // Old event messages are cleared first, so each pass reports only the events that
                // are still unassigned.
                this._debugMessageService.ClearEventMessages();
                // Only CPU digital inputs whose Deactivation value is non-zero are checked. Inputs
                // whose value is zero are skipped.
                foreach (DiscretInput digitalInput in 
                    from di in this._projectContext.CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs
                    where di.Deactivation != 0
                    select di)
                {
                    // An input counts as assigned if any event POU has a LinkedEvent equal to its
                    // address. Otherwise an UnassignedEvent message is added, keyed by that
                    // address.
                    EventPou eventPou = this._projectContext.CurrentProject.SoftwareConfiguration.EventPous.FirstOrDefault((EventPou s) => s.LinkedEvent == digitalInput.Address);
                    if (eventPou == null)
                    {
                        string messageText = string.Format(CultureInfo.CurrentCulture, LocalizationResources.UnassignedEvent, new object[]
                        {
                            digitalInput.Address
                        });
                        this._debugMessageService.AddEventMessage(digitalInput.Address, messageText);
                    }
                }
                // The CPU goes first, followed by every extension module, so counters on both are
                // checked for linked event POUs.
                List<DeviceObject> devices = new List<DeviceObject>
                {
                    this._projectContext.CurrentProject.HardwareConfiguration.Plc.Cpu
                };
                devices.AddRange(this._projectContext.CurrentProject.HardwareConfiguration.Plc.Extensions.ToList<ModuleExtensionObject>());
                using (List<DeviceObject>.Enumerator deviceEnumerator = devices.GetEnumerator())
                {
                    while (deviceEnumerator.MoveNext())
                    {
                        DeviceObject deviceObject = deviceEnumerator.Current;
                        foreach (HighSpeedCounter counter in deviceObject.HighSpeedCounters)
                        {
                            foreach (Threshold threshold in counter.Thresholds)
                            {
                                // Thresholds whose ThresholdType is zero are skipped. Every other
                                // threshold needs a linked event POU.
                                if (threshold.ThresholdType != 0)
                                {
                                    // The event address joins the counter address, ".", "TH" and
                                    // the threshold index. For a counter address A and index 2
                                    // this gives "A.TH2", which is matched against each event
                                    // POU's LinkedEvent.
                                    string eventAddress = string.Concat(new object[]
                                    {
                                        counter.Address,
                                        ".",
                                        "TH",
                                        threshold.Index
                                    });
                                    if (this._projectContext.CurrentProject.SoftwareConfiguration.EventPous.FirstOrDefault((EventPou s) => s.LinkedEvent == eventAddress) == null)
                                    {
                                        string messageText = string.Format(CultureInfo.CurrentCulture, LocalizationResources.UnassignedEvent, new object[]
                                        {
                                            eventAddress
                                        });
                                        this._debugMessageService.AddEventMessage(eventAddress, messageText);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // POU checks run when every bit of PouAndRung is set, or every bit of All.
            bool shouldCheckPous = (validationTypes & ValidationTypes.PouAndRung) == ValidationTypes.PouAndRung || (validationTypes & ValidationTypes.All) == ValidationTypes.All;
            if (shouldCheckPous)
            {
                // Both the missing-POU and missing-rung message lists are cleared, so that removed
                // problems stop being reported.
                this._debugMessageService.ClearMissingPouMessages();
                this._debugMessageService.ClearMissingRungsMessages();
                // A master task with no POUs gets one missing-POU message, labelled with the
                // MastTask resource.
                if (!this._projectContext.CurrentProject.SoftwareConfiguration.MastPous.Any<ProgramOrganizationUnits>())
                {
                    this._debugMessageService.AddMissingPouMessage(LocalizationResources.MastTask, LocalizationResources.EmptyMastError);
                }
                // Grafcet POUs are left out, so only IL/ladder POUs can trigger the empty-POU
                // error.
                IEnumerable<IlLadderPou> allIlLadderPousWithoutGrafcetPous = this._projectContext.CurrentProject.SoftwareConfiguration.GetAllIlLadderPousWithoutGrafcetPous();
                using (IEnumerator<IlLadderPou> pouEnumerator = allIlLadderPousWithoutGrafcetPous.GetEnumerator())
                {
                    while (pouEnumerator.MoveNext())
                    {
                        IlLadderPou pou = pouEnumerator.Current;
                        // A POU with zero rung entities gets a missing-rung message keyed by its
                        // name.
                        if (!pou.RungEntities.Any<RungEntity>())
                        {
                            this._debugMessageService.AddMissingRungMessage(pou.Name, string.Format(LocalizationResources.EmptyPouError, pou.Name));
                        }
                    }
                }
            }
            // This test passes when validationTypes has any bit outside Events. It is false for
            // Events alone or for a value with no bits, so the rung, Grafcet and UDF controller
            // checks are skipped in those cases.
            bool shouldCheckRungs = (validationTypes | ValidationTypes.Events) != ValidationTypes.Events;
            if (shouldCheckRungs)
            {
                this._debugMessageService.ClearGrafcetListMessages();
                // Both flags build up across every rung of every IL/ladder controller. They are
                // read only after all controllers have been visited.
                bool hasGrafcet = false;
                bool hasGrafcetInitStep = false;
                // Controllers and rungs are copied into lists before the loops. The steps below
                // can modify rungs, and this way those changes do not disturb the enumeration.
                foreach (IlLadderController ilLadderController in this.ProgramController.IlLadderControllers.ToList<IlLadderController>())
                {
                    foreach (RungController rung in ilLadderController.Rungs.ToList<RungController>())
                    {
                        hasGrafcet |= rung.IsGrafcet();
                        hasGrafcetInitStep |= rung.IsGrafcetInitStep();
                        // Ladder rungs and IL rungs take different paths. Ladder rungs refresh
                        // their element configuration and may be validated. IL rungs are
                        // validated, refresh their instruction configuration and may have their
                        // lines rewritten to descriptors.
                        if (rung.IsLadderSelected)
                        {
                            // The ladder element configuration is refreshed before the jump, loop
                            // and conversion checks, so those checks see current elements.
                            rung.UpdateLadderElementsConfiguration();
                            bool shouldValidateLadder = (validationTypes & ValidationTypes.All) == ValidationTypes.All || (validationTypes & ValidationTypes.PouAndRung) == ValidationTypes.PouAndRung || (validationTypes & ValidationTypes.LabelOrSubroutine) == ValidationTypes.LabelOrSubroutine;
                            if (shouldValidateLadder)
                            {
                                rung.ValidateJumps();
                                rung.ValidateLoopAndConditions();
                                // ValidateLadderRung is reached only when no element reports an
                                // invalid expression or descriptor. Jump and loop validation still
                                // run for rungs that fail this test.
                                if (ProgramValidationService.CanLadderRungBeConverted(rung))
                                {
                                    this.ValidateLadderRung(rung);
                                }
                            }
                        }
                        else
                        {
                            bool shouldValidateIl = (validationTypes & ValidationTypes.All) == ValidationTypes.All || (validationTypes & ValidationTypes.PouAndRung) == ValidationTypes.PouAndRung || (validationTypes & ValidationTypes.LabelOrSubroutine) == ValidationTypes.LabelOrSubroutine;
                            if (shouldValidateIl)
                            {
                                this.ValidateIlProgram(rung, false);
                            }
                            // For IL rungs this refresh runs whatever the flags are. It happens
                            // after validation and before the descriptor rewrite.
                            rung.UpdateInstructionsConfiguration();
                            bool shouldCheckDescriptors = (validationTypes & ValidationTypes.Symbol) == ValidationTypes.Symbol || (validationTypes & ValidationTypes.Descriptor) == ValidationTypes.Descriptor || (validationTypes & ValidationTypes.All) == ValidationTypes.All;
                            if (shouldCheckDescriptors)
                            {
                                // Each instruction line is converted to descriptor form. Only
                                // lines whose text changes are written back, and empty lines are
                                // skipped.
                                for (int line = 0; line < rung.Entity.InstructionLines.ToList<InstructionLineEntity>().Count; line++)
                                {
                                    InstructionLineEntity instructionLineEntity = rung.Entity.InstructionLines.ToList<InstructionLineEntity>()[line];
                                    if (!string.IsNullOrEmpty(instructionLineEntity.InstructionLine))
                                    {
                                        string convertedLine = IlHelper.ConvertToDescriptors(instructionLineEntity.InstructionLine, false);
                                        if (!convertedLine.Equals(instructionLineEntity.InstructionLine))
                                        {
                                            // The view model is matched by a SerialNumber equal to
                                            // the line's position. The lambda runs at once, so it
                                            // reads the current value of line. First throws if no
                                            // view model has that serial number.
                                            rung.ModifyModelInstruction(rung.InstructionLines.First((InstructionLineViewModel il) => il.SerialNumber == line), line, convertedLine);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The UDF controller check runs once per IL/ladder controller, after all of
                    // that controller's rungs.
                    this.ValidateUdfPouController(ilLadderController);
                }
                // If at least one rung is Grafcet and none is a Grafcet init step, a single
                // warning is posted. No warning is raised when there are no Grafcet rungs at all.
                if (hasGrafcet && !hasGrafcetInitStep)
                {
                    this._debugMessageService.AddMessage(new DebugMessageViewModel(new DebugMessageViewModelBase(LocalizationResources.GrafcetListNoInitStepWarningMessage, "0", MessageLevel.Warning, MessageSource.GrafcetListConsistency, true)));
                }
                // Each Grafcet controller is validated separately from the IL/ladder rungs. This
                // also happens only when this block's flag test passes.
                foreach (GrafcetController grafcetController in this.ProgramController.GrafcetControllers.ToList<GrafcetController>())
                {
                    this.ValidateGrafcetController(grafcetController);
                }
            }
            // These two consistency checks run on every pass that gets past the suspend check,
            // whatever the flags are.
            this.CheckIlLadderStructuredRungsConsistency();
            this.CheckAllocationIndexedFunctionBlock();
            // Watch lists are revisited when every bit of Symbol, Descriptor or All is set.
            bool shouldValidateWatchLists = (validationTypes & ValidationTypes.Symbol) == ValidationTypes.Symbol || (validationTypes & ValidationTypes.Descriptor) == ValidationTypes.Descriptor || (validationTypes & ValidationTypes.All) == ValidationTypes.All;
            if (shouldValidateWatchLists)
            {
                foreach (WatchListViewModel watchListViewModel in this.ProgramController.WatchListController.WatchLists)
                {
                    foreach (WatchListItemViewModel watchListItemViewModel in watchListViewModel.WatchListItemsViewModel)
                    {
                        // Only items already marked invalid are revalidated. Valid items are not
                        // checked again.
                        if (!watchListItemViewModel.IsValid)
                        {
                            watchListItemViewModel.Validate();
                        }
                    }
                }
            }
            // UDF compiler addresses are recomputed only on a full All pass, and only while the
            // application is not connected.
            bool shouldComputeUdfAddresses = (validationTypes & ValidationTypes.All) == ValidationTypes.All && !this._projectContext.ApplicationContext.IsConnected;
            if (shouldComputeUdfAddresses)
            {
                this.ComputeUdfCompilatorAddress(this._projectContext.CurrentProject, true);
            }
            bool shouldValidateMappings = (validationTypes & ValidationTypes.All) == ValidationTypes.All;
            if (shouldValidateMappings)
            {
                this.ValidateAllMappingGrids();
            }
            bool shouldUpdateSymbols = (validationTypes & ValidationTypes.Symbol) == ValidationTypes.Symbol || (validationTypes & ValidationTypes.All) == ValidationTypes.All;
            if (shouldUpdateSymbols)
            {
                // A temporary symbol list controller is created with a null argument just to
                // refresh the symbol list, and it is disposed right after.
                using (SymbolListController symbolListController = new SymbolListController(null))
                {
                    symbolListController.UpdateSymbolsList();
                }
            }
            // The infinite-loop search runs when every bit of All or of PouAndRung is set.
            bool shouldLookForInfiniteLoops = (validationTypes & ValidationTypes.All) == ValidationTypes.All || (validationTypes & ValidationTypes.PouAndRung) == ValidationTypes.PouAndRung;
            if (shouldLookForInfiniteLoops)
            {
                this.LookForInfiniteLoops();
            }
            // Data object view models are refreshed after all checks. Then ordering is resumed
            // with the same key, the validation flag is cleared, and the saved cursor is restored.
            this.ProgramController.UpdateDataObjectsViewModel();
            this._debugMessageService.ActivateDebugMessageOrdering(key);
            this._isInValidationProcess = false;
            SECursor.OverrideCursor = overrideCursor;
        }

        /// <summary>
        /// Walks the rung's ladder elements in order and returns false at the first element whose
        /// type-specific validity flag is false. A rung with no elements, or whose elements are all
        /// valid or of unchecked types, returns true.
        /// </summary>
        private static bool CanLadderRungBeConverted(RungController rungController)
        {
            using (IEnumerator<LadderElementViewModel> enumerator = rungController.LadderElements.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LadderElementViewModel element = enumerator.Current;
                    // The type tests are chained, so each element is tested against the first
                    // matching type. Comparators use their comparison expression flag, operators
                    // their operation expression flag, and the other types their descriptor flag.
                    LadderComparatorViewModel ladderComparatorViewModel = element as LadderComparatorViewModel;
                    if (ladderComparatorViewModel != null)
                    {
                        if (!ladderComparatorViewModel.IsComparisonExpressionValid)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        LadderOperatorViewModel ladderOperatorViewModel = element as LadderOperatorViewModel;
                        if (ladderOperatorViewModel != null)
                        {
                            if (!ladderOperatorViewModel.IsOperationExpressionValid)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            LadderJumpOrCallViewModel ladderJumpOrCallViewModel = element as LadderJumpOrCallViewModel;
                            if (ladderJumpOrCallViewModel != null)
                            {
                                if (!ladderJumpOrCallViewModel.IsDescriptorValid)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                LadderContactOrCoilViewModel ladderContactOrCoilViewModel = element as LadderContactOrCoilViewModel;
                                if (ladderContactOrCoilViewModel != null)
                                {
                                    if (!ladderContactOrCoilViewModel.IsDescriptorValid)
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    LadderFunctionBlockViewModel ladderFunctionBlockViewModel = element as LadderFunctionBlockViewModel;
                                    // Unlike the tests above, the function block test is not
                                    // chained with else. A valid function block element therefore
                                    // goes on to the For and loop-or-conditions tests, which are
                                    // passed by elements that are neither type.
                                    if (ladderFunctionBlockViewModel != null && !ladderFunctionBlockViewModel.IsDescriptorValid)
                                    {
                                        return false;
                                    }
                                    LadderForViewModel ladderForViewModel = element as LadderForViewModel;
                                    if (ladderForViewModel != null)
                                    {
                                        if (!ladderForViewModel.IsDescriptorValid)
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel = element as LadderLoopOrConditionsViewModel;
                                        // An element that is not a loop-or-conditions element
                                        // counts as valid here. An element of any other type
                                        // therefore never causes a false result.
                                        bool isLoopOrConditionsValid = ladderLoopOrConditionsViewModel == null || ladderLoopOrConditionsViewModel.IsDescriptorValid;
                                        if (!isLoopOrConditionsValid)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
