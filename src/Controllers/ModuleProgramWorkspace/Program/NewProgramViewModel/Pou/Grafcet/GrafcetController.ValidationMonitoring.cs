/*
 * Turns Grafcet transitions into instruction-list text and keeps the chart's validation status and
 * monitored step addresses up to date. The text covers step tests, step deactivation and
 * activation, transition position, jumps and labels. Validation requests go to the program
 * validation service, except on a static controller. The POU status is the worst level found among
 * the validation messages and the child element controllers. `_monitoredDescriptors` holds the
 * step addresses last sent to the watch list: `UpdateMonitoredDescriptors` diffs against it and
 * replaces it, `StopMonitoring` empties it, and `UnsubscribeEvent` detaches handlers and child
 * controllers and clears the chart's messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReference;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Logic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        #region Methods

        /// <summary>
        /// Builds the automatic lines for one transition from the steps above and below it, each
        /// group sorted by step number. For example, steps 5 and 3 above and step 7 below give "AND
        /// %X3", "AND %X5", "#D 3", "#D 5", "# 7". Upstream lines are produced only when more than
        /// one step precedes the transition.
        /// </summary>
        private IEnumerable<string> GenerateGrafcetTransitionAutomaticCode(GrafcetTransition grafcetNodeTransition)
        {
            var transitionInstructions = new List<string>();
            List<GrafcetNodeStep> upPrecedentSteps = GrafcetHelper.FindElementsFrom(grafcetNodeTransition, GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().ToList();

            if (upPrecedentSteps.Count > 1)
            {
                // The query is deferred, so it runs on each of the two AddRange calls below, both
                // times over the same list in the same order.
                var upperStepNumbers = from grafcetNodeStep in upPrecedentSteps
                                       let stepNumber = grafcetNodeStep.StepIlLadderPou.StepNumber
                                       orderby stepNumber
                                       select stepNumber;
                transitionInstructions.AddRange(from stepNumber in upperStepNumbers
                                                select string.Format("{0} {1}{2}", "AND", "%X", stepNumber));

                transitionInstructions.AddRange(from stepNumber in upperStepNumbers
                                                select string.Format("{0} {1}", "#D", stepNumber));
            }

            // Any number of following steps, including one, gives one "#" line each.
            List<GrafcetNodeStep> downPrecedentSteps = GrafcetHelper.FindElementsTo(grafcetNodeTransition, GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().ToList();

            if (downPrecedentSteps.Any())
            {
                var downStepNumbers = from grafcetNodeStep in downPrecedentSteps
                                      let stepNumber = grafcetNodeStep.StepIlLadderPou.StepNumber
                                      orderby stepNumber
                                      select stepNumber;
                transitionInstructions.AddRange(from stepNumber in downStepNumbers
                                                select string.Format("{0} {1}", "#", stepNumber));
            }
            return transitionInstructions;
        }
        
        /// <summary>
        /// Strips the closing entry of a compiled transition rung in place and returns true only
        /// for an END_BLK ending. An empty list makes Last() throw.
        /// </summary>
        private bool RemoveEndElementInstructions(List<string> compiledInstruction)
        {
            if (compiledInstruction.Last().Equals("ENDT"))
            {
                // Only the final entry is removed; any earlier ENDT entry stays in the list.
                compiledInstruction.RemoveAt(compiledInstruction.Count - 1);
                return false;
            }

            // For END_BLK, both the END_BLK entry and the entry just before it are removed.
            if (compiledInstruction.Last().Equals("END_BLK"))
            {
                compiledInstruction.RemoveAt(compiledInstruction.Count - 1);
                compiledInstruction.RemoveAt(compiledInstruction.Count - 1);
                return true;
            }
            // Any other final entry is rejected, so callers must pass a rung ending in ENDT or
            // END_BLK.
            throw new InvalidOperationException("The transition rung must finished with 'ENDT' or 'END_BLK'");
        }

        private string GenerateTransitionPositionCode(int row, int column)
        {
            // For example, row 2 and column 4 give "TRANSITION 2 4".
            return string.Format("{0} {1} {2}", "TRANSITION", row, column);
        }

        private string GenerateJumpLabelTransitionCode(int labelIndex)
        {
            // For example, index 3 gives "JMP %L3", which has the same "%L3" form that the label
            // declaration below produces.
            return string.Format("{0} {1}{2}", "JMP", "%L", labelIndex);
        }

        private string GenerateLabelDeclarationTransitionCode(int labelIndex)
        {
            // For example, index 3 gives "%L3:".
            return string.Format("{0}{1}:", "%L", labelIndex);
        }
        
        /// <summary>
        /// On a static controller, this method and the two validation methods below return without
        /// calling the service.
        /// </summary>
        public void ValidateAllGrafcetController()
        {
            if (_isStaticController) return;
            _programValidationService.ValidateAllGrafcetController();
        }

        public void ValidateGrafcetController()
        {
            if (_isStaticController) return;
            _programValidationService.ValidateGrafcetController(this);
        }

        private void ValidateProgram()
        {
            if (_isStaticController) return;
            _programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
        }

        /// <summary>
        /// Raises `bgp` with a new args object that the handlers fill. If there is no handler, the
        /// messages of that fresh object come back unchanged.
        /// </summary>
        public IEnumerable<DebugMessageViewModelBase> DoValidateChart()
        {
            var validationEventArgs = new GrafcetValidationEventArgs();
            if (bgp != null)
            {
                bgp(this, validationEventArgs);
            }
            return validationEventArgs.DebugMessages;
        }

        /// <summary>
        /// Error wins over Warning, and Warning wins over Info, whether the level comes from a
        /// message or from a child controller. For example, one Warning message and one child with
        /// Error give Error. Empty messages and no children give Info.
        /// </summary>
        public void UpdatePouStatus(IList<DebugMessageViewModelBase> grafcetValidationMessages)
        {
            if (grafcetValidationMessages.Any(e => e.Level == MessageLevel.Error || e.Level == MessageLevel.NoInput) ||
                _grafcetElementControllers.Any(e => e.PouStatus == MessageLevel.Error || e.PouStatus == MessageLevel.NoInput))
            {
                PouStatus = MessageLevel.Error;
            }
            else if (grafcetValidationMessages.Any(e => e.Level == MessageLevel.Warning || e.Level == MessageLevel.CrossReferenceWarning) ||
                _grafcetElementControllers.Any(e => e.PouStatus == MessageLevel.Warning || e.PouStatus == MessageLevel.CrossReferenceWarning))
            {
                PouStatus = MessageLevel.Warning;
            }
            else
            {
                PouStatus = MessageLevel.Info;
            }
        }

        public void UpdateMonitoredDescriptors()
        {
            // Nothing changes while disconnected, and that includes `_monitoredDescriptors`.
            if (ApplicationContext.IsConnected)
            {
                // Each step in the POU is watched through its "%X<step number>" address.
                var monitoredrungrAddressesCurrentStepMonitoredAddresses = Pou.Elements
                    .OfType<GrafcetNodeStep>()
                    .Select(e => "%X" + e.StepIlLadderPou.StepNumber)
                    .ToList();

                // Addresses watched before but gone now are removed: from the live scan list when
                // in sync with the PLC, otherwise from program storage. For example, previous %X1
                // and %X2 with current %X2 and %X3 remove %X1 and add %X3.
                var stepToRemove = _monitoredDescriptors.Except(monitoredrungrAddressesCurrentStepMonitoredAddresses).ToList();
                if (stepToRemove.Any())
                {
                    if (ApplicationContext.IsSyncWithPlc)
                    {
                        WatchListHelper.Instance.DynamicallyRemoveItemsToScanList(stepToRemove);
                    }
                    else
                    {
                        WatchListHelper.Instance.RemoveItemsFromProgramStorage(stepToRemove);
                    }
                }

                // The new addresses are added along the same two paths, live scan list or program
                // storage.
                var stapToAdd = monitoredrungrAddressesCurrentStepMonitoredAddresses.Except(_monitoredDescriptors).ToList();
                if (stapToAdd.Any())
                {
                    if (ApplicationContext.IsSyncWithPlc)
                    {
                        WatchListHelper.Instance.DynamicallyAddItemsToScanList(stapToAdd, true);
                    }
                    else
                    {
                        WatchListHelper.Instance.StoreProgramItems(stapToAdd);
                    }
                }

                // The current set replaces the stored one, so the next call diffs against what was
                // just applied.
                _monitoredDescriptors.Clear();
                _monitoredDescriptors.AddRange(monitoredrungrAddressesCurrentStepMonitoredAddresses);
            }
        }

        public void StopMonitoring()
        {
            // Unlike the update, this runs without checking the connection. The list is cleared
            // even when nothing is removed.
            if (_monitoredDescriptors.Any())
            {
                if (ApplicationContext.IsSyncWithPlc)
                {
                    WatchListHelper.Instance.DynamicallyRemoveItemsToScanList(_monitoredDescriptors);
                }
                else
                {
                    WatchListHelper.Instance.RemoveItemsFromProgramStorage(_monitoredDescriptors);
                }
            }
            _monitoredDescriptors.Clear();
        }

        #endregion

        #region Override Methods

        public override void UnsubscribeEvent()
        {
            // Base handlers are detached first, then this controller's own handlers.
            base.UnsubscribeEvent();

            _pouViewModel.Renaming -= PouViewModelOnRenaming;
            _pouViewModel.RenamingComment -= PouViewModelOnRenamingComment;
            ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;

            // Each child detaches its own events before the list is cleared. After that,
            // `UpdatePouStatus` no longer counts any child status.
            foreach (PouController grafcetElementController in _grafcetElementControllers)
            {
                grafcetElementController.UnsubscribeEvent();
            }
            _grafcetElementControllers.Clear();

            // Grafcet messages from every source for this POU are cleared last.
            _debugMessageService.ClearGrafcetMessages(Pou, MessageSource.All);
        }

        #endregion
}
}
