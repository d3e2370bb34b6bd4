/*
 * Validates Grafcet program units and hides or restores symbol display on IL rungs.
 * ValidateGrafcetController(GrafcetController) clears the three message sources for the
 * controller's Pou. It then collects messages from the step checks, the step and transition
 * sub-Pou checks and the chart check, posts them, and updates the Pou status from the combined
 * list. Every validation method checks the shared DisableValidation/UserSuspendValidation guard
 * and records through _needToValidateLater whether work was skipped. DeactivateSymbolsInRungIl
 * fills _rungWithSymbolIl, and ActivateSymbolsInRungIl reads it, so the two are meant to be called
 * as a pair in that order.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using Automation.SoMachineBasic.Business.Resources;
    using Automation.SoMachineBasic.Business.Services.Project;
    using Automation.SoMachineBasic.Entities;
    using Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using Automation.SoMachineBasic.Entities.Program;
    using Automation.SoMachineBasic.Entities.Program.Pou;
    using Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using CommonLocalizationResources = Common.CommonResources.LocalizationResources;
    using PersistenceLayer;

    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        /// Turns off symbol display on IL rungs that are not in ladder view and currently show
        /// symbols. It records their entity ids so ActivateSymbolsInRungIl can turn symbols back on
        /// for exactly those rungs.
        /// </summary>
        public void DeactivateSymbolsInRungIl()
        {
            var pouControllers = ProgramController.PouControllers;
            // Clearing first means a later restore covers only the rungs hidden by this call; ids
            // from an earlier call are dropped.
            _rungWithSymbolIl.Clear();
            // The loop runs over a copied list of the Pou controllers rather than the live
            // collection.
            foreach (var element in pouControllers.ToList())
            {
                // Controllers that are not IL/ladder controllers have no rungs to change and are
                // skipped.
                var ilLadder = element as IlLadderController;
                if (ilLadder == null)
                {
                    continue;
                }
                foreach (var rung in ilLadder.Rungs)
                {
                    // Rungs in ladder view or already hiding symbols are not recorded, so the
                    // restore leaves them as they are.
                    if (rung.IsLadderSelected || !rung.DisplaySymbols)
                    {
                        continue;
                    }

                    _rungWithSymbolIl.Add(rung.Entity.Id);
                    rung.DisplaySymbols = false;
                }
            }
        }

        /// <summary>
        /// Restores symbols for rungs recorded by the last DeactivateSymbolsInRungIl call. The id
        /// list is not cleared here, so calling this again re-applies the same set.
        /// </summary>
        public void ActivateSymbolsInRungIl()
        {
            var pouControllers = ProgramController.PouControllers;

            foreach (var element in pouControllers.ToList())
            {
                var ilLadder = element as IlLadderController;
                if (ilLadder == null)
                {
                    continue;
                }

                foreach (var rung in ilLadder.Rungs)
                {
                    // Matching is by entity id. A rung removed since deactivation is simply not
                    // visited, and a new rung never matches.
                    if (_rungWithSymbolIl.Any(id => id == rung.Entity.Id))
                    {
                        rung.DisplaySymbols = true;
                    }
                }
            }
        }

        /// <summary>
        /// Validate all Grafcet Pous
        /// </summary>
        public void ValidateAllGrafcetController()
        {
            // Each controller runs its own validation; nothing is collected or returned here.
            foreach (var grafcetController in ProgramController.GrafcetControllers)
            {
                grafcetController.ValidateGrafcetController();
            }
        }

        /// <summary>
        /// Validate Grafcet Controlleur associated to the grafcetNodeId id
        /// </summary>
        public void ValidateGrafcetController(Guid grafcetNodeId)
        {
            // Picks the first Grafcet controller whose Pou holds an element with this id. If no
            // Pou holds it, nothing is validated.
            var ctrl = ProgramController.GrafcetControllers.FirstOrDefault(g => g.Pou.Elements.Any(e => e.Id == grafcetNodeId));
            if (ctrl != null)
            {
                ctrl.ValidateGrafcetController();
            }
        }

        public void ValidateGrafcetController(GrafcetController grafcetController)
        {
            // While validation is disabled or suspended, the run is only marked as owed. Existing
            // messages are not cleared, so old results stay visible until a later run.
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            _needToValidateLater = false;

            // These are the three sources the checks below produce, so clearing them first keeps a
            // re-run from duplicating messages.
            _debugMessageService.ClearGrafcetMessages(grafcetController.Pou, MessageSource.PouConsistency);
            _debugMessageService.ClearGrafcetMessages(grafcetController.Pou, MessageSource.GrafcetElementValidation);
            _debugMessageService.ClearGrafcetMessages(grafcetController.Pou, MessageSource.GrafcetConsistency);

            // Messages are posted in the order gathered: step checks, then sub-Pou checks, then
            // chart checks.
            var debugMessages = new List<DebugMessageViewModelBase>();
            debugMessages.AddRange(ValidateGrafcetNodeStep(grafcetController.CurrentProject,grafcetController.Pou));
            debugMessages.AddRange(ValidateGrafcetNodeIlLadderPou(grafcetController));
            debugMessages.AddRange(ValidateGrafcetChart(grafcetController));

            foreach (var message in debugMessages)
            {
                _debugMessageService.AddGrafcetMessage(grafcetController.Pou, message);
            }

            // The Pou status is derived from the same combined list that was posted.
            grafcetController.UpdatePouStatus(debugMessages);
        }

        /// <summary>
        /// Like every helper here, this repeats the guard, so it returns an empty result and marks
        /// the run as owed even when called directly.
        /// </summary>
        private IEnumerable<DebugMessageViewModelBase> ValidateGrafcetChart(GrafcetController grafcetController)
        {
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return new List<DebugMessageViewModelBase>();
            }
            _needToValidateLater = false;

            return grafcetController.DoValidateChart();
        }

        private IEnumerable<DebugMessageViewModelBase> ValidateGrafcetNodeStep(ProjectDescriptor projectDescriptor, GrafcetPou pou)
        {
            var debugMessages = new List<DebugMessageViewModelBase>();
            // The step list is built before the guard, but it is only used after the guard passes.
            var grafcetNodeSteps = pou.Elements.OfType<GrafcetNodeStep>().ToList();

            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return debugMessages;
            }
            _needToValidateLater = false;

            // An empty chart yields a single error, and no other step check runs, including the
            // initial-step warnings.
            if (grafcetNodeSteps.Count == 0)
            {
                debugMessages.Add(new DebugMessageViewModelBase(
                    LocalizationResources.Grafcet_IsEmpty,
                    "0", // To be displayed first
                    MessageLevel.Error,
                    MessageSource.GrafcetConsistency,
                    true)); // To display message directly in the debug list and not apply any filter on it.                            
            }
            else
            {
                // Reachability starts from the initial step, or from the first step if none is
                // initial. Any step not among the collected linked elements is reported. Example:
                // with 4 steps and only 3 reached from the start, the fourth gets one
                // non-connected error. With a single step, the check is skipped.
                if (grafcetNodeSteps.Count > 1)
                {
                    // Test only if we have more than one node to avoid spending our time when not needed
                    var grafcetNodeStep = grafcetNodeSteps.FirstOrDefault(e => e.IsInitialStep) ?? grafcetNodeSteps.First();
                    List<IGrafcetElement> children = new List<IGrafcetElement>();
                    GrafcetHelper.FindAllLinkedElements(grafcetNodeStep, GrafcetElementType.Step, children);
                    if (children.Count != grafcetNodeSteps.Count)
                    {
                        var elementsNotLink = grafcetNodeSteps.Except(children);
                        foreach (var element in elementsNotLink)
                        {
                            // The cast holds because the elements come from grafcetNodeSteps.
                            GrafcetNodeStep gns = (GrafcetNodeStep)element;
                            debugMessages.Add(new DebugMessageViewModelBase(string.Format(LocalizationResources.Grafcet_NonConnectedStep, gns.StepIlLadderPou.StepNumber),
                                gns,
                                MessageLevel.Error,
                                MessageSource.GrafcetElementValidation));
                        }
                    }
                }

                // Zero initial steps gives one warning and two or more gives a different warning,
                // so 2 initial steps yields the too-many warning. Exactly one yields nothing.
                var initialSteps = grafcetNodeSteps.Where(e => e.IsInitialStep).ToList();
                if (!initialSteps.Any())
                {
                    debugMessages.Add(new DebugMessageViewModelBase(
                        LocalizationResources.GrafcetNoInitStepWarningMessage,
                        "0", // To be displayed first
                        MessageLevel.Warning,
                        MessageSource.GrafcetConsistency,
                        true)); // To display message directly in the debug list and not apply any filter on it.                            
                }
                else if (initialSteps.Count() > 1)
                {
                    debugMessages.Add(new DebugMessageViewModelBase(
                        LocalizationResources.GrafcetTooMuchInitStepsWarningMessage,
                        "0", // To be displayed first
                        MessageLevel.Warning,
                        MessageSource.GrafcetConsistency,
                        true)); // To display message directly in the debug list and not apply any filter on it.                            
                }
                // Each step gets a range/duplicate check; steps that pass return null and are
                // filtered out.
                debugMessages.AddRange(grafcetNodeSteps.Select(s => IsExistingGrafcetStep(projectDescriptor, s)).Where(message => message != null));


            }
            return debugMessages;
        }


        /// <summary>
        /// Returns at most one message per step. The range check comes first, so an out-of-range
        /// step number never also gets an already-defined message.
        /// </summary>
        private DebugMessageViewModelBase IsExistingGrafcetStep(ProjectDescriptor projectDescriptor, GrafcetNodeStep grafcetNodeStep)
        {
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return null;
            }
            _needToValidateLater = false;

            if (!ProjectDescriptorUtils.IsValidGrafcetStep(projectDescriptor, grafcetNodeStep.StepIlLadderPou.StepNumber))
            {
                // The CPU's technical configuration supplies the maximum Grafcet bit count shown
                // in the out-of-range message.
                var cpu = (DeviceObject)projectDescriptor.HardwareConfiguration.Plc.Cpu;
                return new DebugMessageViewModelBase(
                    string.Format(CommonLocalizationResources.GrafcetStepOutOfRange, grafcetNodeStep.StepIlLadderPou.StepNumber, cpu.TechnicalConfiguration.GrafcetBitsMax),
                    grafcetNodeStep, MessageLevel.Error, MessageSource.GrafcetElementValidation);
            }

            // The duplicate lookup receives both the step number and the step's own IL/ladder Pou.
            if (ProjectDescriptorUtils.IsExistingGrafcetStep(projectDescriptor, grafcetNodeStep.StepIlLadderPou.StepNumber, grafcetNodeStep.StepIlLadderPou))
            {
                return new DebugMessageViewModelBase(
                    string.Format(CommonLocalizationResources.GrafcetStepAlreadyDefined, grafcetNodeStep.StepIlLadderPou.StepNumber),
                    grafcetNodeStep, MessageLevel.Error, MessageSource.GrafcetElementValidation);
            }

            return null;
        }

        /// <summary>
        /// Matches each IL/ladder element controller to a step and to a transition by Pou id. A
        /// controller matching both can add two messages, and one matching neither adds none.
        /// </summary>
        private IEnumerable<DebugMessageViewModelBase> ValidateGrafcetNodeIlLadderPou(GrafcetController grafcetController)
        {
            var retValue = new List<DebugMessageViewModelBase>();

            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return retValue;
            }

            _needToValidateLater = false;
            // Steps and transitions are listed once, outside the loop, rather than once per
            // controller.
            var grafcetNodeSteps = grafcetController.Pou.GetElementsOfType<GrafcetNodeStep>().ToList();
            var grafcetTransitions = grafcetController.Pou.GetElementsOfType<GrafcetTransition>().ToList();
            foreach (var grafcetElementController in grafcetController.GrafcetElementControllers.OfType<IlLadderController>())
            {
                var grafcetNodeStep = grafcetNodeSteps.FirstOrDefault(s => s.StepIlLadderPou.Id == grafcetElementController.Pou.Id);
                if (grafcetNodeStep != null)
                {
                    var debugMessage = ValidateGrafcetStepNodeIlLadderPou(grafcetNodeStep, grafcetElementController);
                    if (debugMessage != null)
                    {
                        retValue.Add(debugMessage);
                    }
                }

                var grafcetTransition = grafcetTransitions.FirstOrDefault(s => s.TransitionPou.Id == grafcetElementController.Pou.Id);
                if (grafcetTransition != null)
                {
                    var debugMessage = ValidateGrafcetTransitionNodeIlLadderPou(grafcetTransition, grafcetElementController);
                    if (debugMessage != null)
                    {
                        retValue.Add(debugMessage);
                    }
                }
            }

            return retValue;
        }

        private DebugMessageViewModelBase ValidateGrafcetStepNodeIlLadderPou(GrafcetNodeStep grafcetNodeStep, IlLadderController grafcetNodePouController)
        {
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return null;
            }
            _needToValidateLater = false;

            // A step Pou is reported only when its status is Error and it has at least one rung;
            // an errored step Pou with no rungs produces no message.
            if (grafcetNodePouController.PouStatus == MessageLevel.Error && grafcetNodePouController.Rungs.Any())
            {
                return new DebugMessageViewModelBase(
                    LocalizationResources.GrafcetStepPouInvalid,
                    grafcetNodeStep, MessageLevel.Error, MessageSource.PouConsistency);
            }

            return null;
        }

        private DebugMessageViewModelBase ValidateGrafcetTransitionNodeIlLadderPou(GrafcetTransition grafcetTransition, IlLadderController grafcetNodePouController)
        {
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return null;
            }
            _needToValidateLater = false;

            // Unlike steps, a transition Pou is reported on Error status whether or not it has
            // rungs.
            if (grafcetNodePouController.PouStatus == MessageLevel.Error)
            {
                return new DebugMessageViewModelBase(
                    LocalizationResources.GrafcetTransitionPouInvalid,
                    grafcetTransition, MessageLevel.Error, MessageSource.PouConsistency);
            }

            return null;
        }
    }
}
