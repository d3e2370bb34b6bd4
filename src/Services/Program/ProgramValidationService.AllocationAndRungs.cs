/*
 * Validates user function block allocation and individual rungs, and records the results as
 * messages in the debug message service. The allocation check walks user function block instances
 * in fixed-size blocks, one block per definition. The IL and ladder validators each collect
 * messages for a rung, check whether the rung converts to the other language, and then replace
 * that rung's messages for the sources they own. CanRungBeConverted performs a full IL→ladder→IL
 * round trip without changing the rung. The methods share state through the validation switches
 * and flags, and ValidateLadderRung brackets its work with paired dirty-service deactivation
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;

using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        #region Methods

        /// <summary>
        /// Reports two kinds of error for every instance in each definition's block, from the first
        /// instance up to the last one marked Used: an instance address that is set but not known
        /// or not configured, and an instance address left empty.
        /// </summary>
        public void CheckAllocationIndexedFunctionBlock()
        {
            // While validation is disabled or suspended, this only records that a run is pending
            // and leaves the existing messages untouched.
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }

            _needToValidateLater = false;
            // Earlier messages from this source are cleared first, so each run rebuilds the full
            // set rather than adding to it.
            _debugMessageService.ClearIndexedFunctionBlockAllocationMessages();

            var numberOfDefinitions = _projectContext.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count;
            var deviceNumberOfInstance = ((DeviceObject)_projectContext.CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.UdfbInstanceMax;

            // Walks the flat instance list in steps of the per-device maximum, e.g. 3 definitions
            // with a maximum of 4 give i = 0, 4, 8, and each block is Skip(i).Take(4). If the
            // maximum is 0 the loop does not run.
            for (var i = 0; i < numberOfDefinitions * deviceNumberOfInstance; i += deviceNumberOfInstance)
            {
                var instances = _projectContext.CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Skip(i).Take(deviceNumberOfInstance);

                // A block with no Used instance is skipped. Otherwise the last Used one sets how
                // far the scan goes.
                var instanceWithValue = instances.Where(udf => udf.Used).LastOrDefault();
                if (instanceWithValue == null)
                {
                    continue;
                }

                // Treats the instance's Index as its position inside the block, so unused
                // instances that sit before the last used one are also checked.
                for (var j = 0; j <= instanceWithValue.Index; j++)
                {
                    // instances is a deferred query, so each ElementAt call enumerates Skip/Take
                    // again from the start of the list.
                    var udf = instances.ElementAt(j);

                    foreach (var ifb in udf.InstanceFunctionBlocks)
                    {
                        // Check if function block exists
                        if (!string.IsNullOrEmpty(ifb.InstanceAddress))
                        {
                            bool containsKey;
                            // The out flag, not a return value, tells whether the address is
                            // present among the PLC objects.
                            _projectContext.PlcObjects.ContainsAddress(ifb.InstanceAddress, out containsKey);
                            if (!containsKey)
                            {
                                var existingInstanceMessage = new DebugMessageViewModel(new DebugMessageViewModelBase(
                                    string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, ifb.InstanceAddress),
                                    "0",
                                    MessageLevel.Error,
                                    MessageSource.IndexedFunctionBlockAllocation,
                                    false));
                                _debugMessageService.AddMessage(existingInstanceMessage);
                            }

                            //Check if function block is configured
                            var instance = _projectContext.PlcObjects.GetPlcObject(ifb.InstanceAddress, false, true) as IConfigurableObject;
                            // The "as" cast gives null for objects that are not configurable, so
                            // only configurable objects can raise the not-configured error.
                            if ((instance != null) && !instance.IsConfigured)
                            {
                                var notConfiguredInstanceMessage = new DebugMessageViewModel(new DebugMessageViewModelBase(
                                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_NotConfiguredFunctionBlock, ifb.InstanceAddress),
                                    "0",
                                    MessageLevel.Error,
                                    MessageSource.IndexedFunctionBlockAllocation,
                                    false));
                                _debugMessageService.AddMessage(notConfiguredInstanceMessage);
                            }
                        }
                        else
                        {
                            // An empty instance address means no instance could be allocated. The
                            // message names both the template address and the owning block's
                            // address.
                            var impossibleMessage = new DebugMessageViewModel(new DebugMessageViewModelBase(
                                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.CannotAllocateIndexedFunctionBlock, ifb.TemplateAddress, udf.Address),
                                    "0",
                                MessageLevel.Error,
                                    MessageSource.IndexedFunctionBlockAllocation,
                                    false));
                            _debugMessageService.AddMessage(impossibleMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Anchors the message to the loop/condition ladder view model when there is one, and
        /// otherwise to the IL line's position in the rung. It throws when the relation has
        /// neither. It returns true in every case where it does not throw.
        /// </summary>
        private bool AddLoopConditionMessage(IlLadderIndexRelations loopCondRelation, IRungController rungController, string message)
        {
            DebugMessageViewModelBase debugViewModel = null;

            if (loopCondRelation.LadderLoopOrConditionsViewModel != null)
            {
                debugViewModel = new DebugMessageViewModelBase(
                    message,
                    loopCondRelation.LadderLoopOrConditionsViewModel,
                    MessageLevel.Error,
                    MessageSource.LoopsAndConditionsLabels,
                    true);
            }
            else if (loopCondRelation.InstructionLineViewModel != null)
            {
                int lineIndex = rungController.InstructionLines.IndexOf(loopCondRelation.InstructionLineViewModel);

                debugViewModel = new DebugMessageViewModelBase(
                    message,
                    lineIndex,
                    MessageLevel.Error,
                    MessageSource.LoopsAndConditionsLabels,
                    true,
                    true);
            }
            else
            {
                throw new InvalidOperationException();
            }

            _debugMessageService.AddRungMessage(rungController, debugViewModel);

            return true;
        }

        public void ReloadProject()
        {
            // Copying the delegate to a local first means a subscriber that detaches between the
            // null check and the call cannot cause a null invocation.
            var handler = ReloadProjectRequested;
            if (handler != null)
            {
                handler(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Online mode checks the compiled instruction list, while offline mode checks the lines as
        /// edited. The rung itself is not modified.
        /// </summary>
        public bool CanRungBeConverted(RungController rung, bool canAddExtraColumn, bool online)
        {
            var il = new List<string>();
            il.AddRange(online ? rung.Entity.CompiledInstructionList : rung.Entity.InstructionLines.Select(i => i.InstructionLine));

            if (il.Any())
            {
                // Header lines that start with the =*= or -*- markers are dropped in the same way.
                if (il[0].Trim().StartsWith("%L", System.StringComparison.OrdinalIgnoreCase) || il[0].Trim().StartsWith("=*=", System.StringComparison.OrdinalIgnoreCase) || il[0].Trim().StartsWith("-*-", System.StringComparison.OrdinalIgnoreCase))
                {
                    // do not take the first line into account if it starts with %L
                    il.RemoveAt(0);
                }
            }

            // The first pass uses the maximum column count to test convertibility at all. The
            // second pass uses the POU's own column count. A NeedExtraColumn result counts as
            // success only when canAddExtraColumn is true.
            var firstLadderConversionResult = ProgramConverter.ConvertILToLadder(il, LadderConstants.ColumnCountMax, false, rung);

            if (firstLadderConversionResult.Success || (canAddExtraColumn && firstLadderConversionResult.NeedExtraColumn))
            {
                var secondLadderConversionResult = ProgramConverter.ConvertILToLadder(il, rung.PouController.Pou.ColumnCount, false, rung);

                if (secondLadderConversionResult.Success || (canAddExtraColumn && secondLadderConversionResult.NeedExtraColumn))
                {
                    // Builds temporary view models from the ladder result and converts them back
                    // to IL. This detects IL that converts to ladder but would not come back
                    // unchanged.
                    var ladderViewModels = rung.GenerateViewModels(secondLadderConversionResult.LadderEntities, false, false);
                    var ilConversionResult = ProgramConverter.ConvertLadderToIL(ladderViewModels, rung.PouController.ColumnCount, rung, true, true);
                    // Empty lines are removed before counting, so three instructions plus one
                    // blank line give a count of 3.
                    var originalIl = il.Where(e => !string.IsNullOrEmpty(e)).ToList();

                    // These view models exist only for this check and are disposed here.
                    foreach (var ladderElementViewModel in ladderViewModels)
                    {
                        ladderElementViewModel.Dispose();
                    }
                    // Both the instruction count and the text, compared while ignoring white
                    // space, must match. For example, "LD  %I0.0" matches "LD %I0.0", but a
                    // reordered or extra instruction makes the method return false.
                    if (ilConversionResult.Success && (originalIl.Count == ilConversionResult.Instructions.Count()))
                    {
                        if (ilConversionResult.Instructions.Select(i => i.Instruction).SequenceEqual(originalIl, IgnoreWhiteSpaceComparer.Instance))
                        {
                            // L<->C conversion is possible!
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false for a null rung, a ladder-selected rung or disabled validation, which is
        /// the same value it returns when errors are found.
        /// </summary>
        public bool ValidateIlProgram(IRungController rung, bool beforeOnlineChange = false)
        {
            if (rung == null || rung.IsLadderSelected || DisableValidation)
            {
                return false;
            }

            _isInValidationProcess = true;
            var debugViewModelBaseList = ValidateRungIlProgram(rung).ToList();

            // Before an online change, the conversion check and the message replacement are
            // skipped. Only the rung IL checks and the UDF POU validation run.
            if (!beforeOnlineChange)
            {
                // Conversion is attempted only when no collected message has PreventConversion
                // set.
                if (!debugViewModelBaseList.Any(m => m.PreventConversion))
                {
                    var il = rung.Entity.InstructionLines.Select(e => e.InstructionLine).ToList();

                    if (il.Any())
                    {
                        if (il[0].Trim().StartsWith("%L", System.StringComparison.OrdinalIgnoreCase) || il[0].Trim().StartsWith("=*=", System.StringComparison.OrdinalIgnoreCase) || il[0].Trim().StartsWith("-*-", System.StringComparison.OrdinalIgnoreCase))
                        {
                            // do not take the first line into account if it starts with %L
                            il.RemoveAt(0);
                        }
                    }

                    // Errors from the maximum-width pass become rung messages. A success at
                    // maximum width is expected to also succeed at the POU's column count, and
                    // otherwise the method throws.
                    var firstConversionResult = ProgramConverter.ConvertILToLadder(il, LadderConstants.ColumnCountMax, false, rung);
                    if (!firstConversionResult.Success)
                    {
                        debugViewModelBaseList.AddRange(firstConversionResult.Errors);
                    }
                    else
                    {
                        var secondConversionResult = ProgramConverter.ConvertILToLadder(il, rung.PouController.Pou.ColumnCount, false, rung);
                        if (!secondConversionResult.Success)
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }

                // Old Conversion and InstructionsList messages are removed before the new list is
                // added, so repeated validation does not pile up duplicates.
                _debugMessageService.RemoveRungMessages(rung, MessageSource.Conversion);
                _debugMessageService.RemoveRungMessages(rung, MessageSource.InstructionsList);
                
                _debugMessageService.AddInstructionMessages(rung, debugViewModelBaseList);
            }

            ValidateUdfPouController(rung.PouController);
            
            _isInValidationProcess = false;

            // Only Error-level messages make the result false. Warnings still count as valid.
            return !debugViewModelBaseList.Any(r => r.Level == MessageLevel.Error);
        }

        public void ValidateLadderRung(RungController rung)
        {
            // Does nothing while the program is being built, for IL-selected rungs, or when
            // validation is disabled.
            if (_buildingProgram || rung == null || !rung.IsLadderSelected || DisableValidation)
            {
                return;
            }

            _debugMessageService.RemoveRungMessages(rung, MessageSource.RungConsistency);
            _debugMessageService.RemoveRungMessages(rung, MessageSource.Conversion);

            // Dirty tracking is deactivated until the matching UnStackDeactivation call below,
            // which covers the instruction rewrites in between.
            _dirtyService.StackDeactivation(false);
            var debugViewModelBaseList = new List<DebugMessageViewModelBase>();
            var messageList = ValidateLadder(rung);

            // Only the message base is kept. Each wrapper's event subscription is released right
            // away.
            foreach (var message in messageList)
            {
                debugViewModelBaseList.Add(message.MessageBase);
                message.UnsubscribeEvent();
            }

            // Grafcet rungs are rejected inside subroutines, user functions and user function
            // blocks.
            if (rung.IsGrafcet() && (rung.PouController.Pou is Subroutine || rung.PouController.Pou is UserFunctionPou || rung.PouController.Pou is UserFunctionBlockPou))
            {
                debugViewModelBaseList.Add(new DebugMessageViewModelBase(LocalizationResources.GraphsetForbidenInSubroutine, null, MessageLevel.Error, MessageSource.RungConsistency, false, true));
            }

            List<LadderInstruction> instructionLinesPlain = null;
            if (!debugViewModelBaseList.Any(m => m.PreventConversion))
            {
                // The fourth argument is true only when the rung status is not Error and no
                // Error-level message has been collected so far.
                var conversionResult = ProgramConverter.ConvertLadderToIL(rung.LadderElements.ToList(), rung.PouController.Pou.ColumnCount, rung, (rung.RungStatus != MessageLevel.Error) && debugViewModelBaseList.All(m => !(m.Level == MessageLevel.Error)), false);

                if (!conversionResult.Success)
                {
                    debugViewModelBaseList.AddRange(conversionResult.Errors);
                }
                else if (rung.RungStatus != MessageLevel.Error)
                {
                    // New IL is produced only when conversion succeeded and the rung status is not
                    // Error. Otherwise instructionLinesPlain stays null.
                    instructionLinesPlain = GetNewIlProgram(rung, conversionResult);

                    // Depth is counted per line rather than per character: a line containing ")"
                    // subtracts one and a line containing "(" adds one, so a line with both leaves
                    // the depth unchanged. For example, lines "AND(", "OR(", ")" give depths 1, 2,
                    // 1. The first line that goes over the limit adds a single error and stops the
                    // scan.
                    int nestedParentheses = 0;//Max nested parentheses count = 32
                    foreach (var instruction in instructionLinesPlain)
                    {
                        var instructionLine = instruction.Instruction;
                        if (string.IsNullOrEmpty(instructionLine))
                        {
                            continue;
                        }

                        if (instructionLine.Contains(")"))
                        {
                            nestedParentheses--;
                        }
                        if (instructionLine.Contains("("))
                        {
                            nestedParentheses++;
                        }

                        if (nestedParentheses > InstructionConstants.NestedParenthesisLimitation)
                        {
                            debugViewModelBaseList.Add(new DebugMessageViewModelBase(LocalizationResources.MaximumNestedParenthesesCountExceeded, null, MessageLevel.Error, MessageSource.RungConsistency, true, true));
                            break;
                        }
                    }

                    //Forbid MAST/JMP instruction from POST/END_REP/END_MAST label
                    if (rung.LabelType == "POST" || rung.LabelType == "-*-" || rung.LabelType == "=*=")
                    {
                        // The error applies to these label types only when the workspace has at
                        // least one grafcet controller.
                        if (ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GrafcetControllers.Any())
                        {
                            debugViewModelBaseList.Add(new DebugMessageViewModelBase(string.Format(LocalizationResources.GrafcetInstructionForbidden, rung.Label), null, MessageLevel.Error, MessageSource.RungConsistency, true, true));
                        }
                    }
                }
            }

            // The rung's IL is rewritten only for the selected rung or during validation after a
            // project load, and never while connected.
            if (rung.IsRungSelected || _runValidationAfterLoadingProject)
            {
                if (!_projectContext.ApplicationContext.IsConnected)
                {
                    // A null result, from skipped or failed conversion or an Error rung status,
                    // clears all of the rung's instructions.
                    if (instructionLinesPlain == null)
                    {
                        rung.RemoveAllInstructions();
                    }
                    else if (_runValidationAfterLoadingProject)
                    {
                        // After a project load the second argument is false, whereas an edit of
                        // the selected rung passes true.
                        rung.UpdateInstructions(instructionLinesPlain.Select(i => i.Instruction), false, true);
                    }
                    else
                    {
                        rung.UpdateInstructions(instructionLinesPlain.Select(i => i.Instruction), true, true);
                    }
                }
            }

            _debugMessageService.AddRungMessage(rung, debugViewModelBaseList);

            ValidateUdfPouController(rung.PouController);

            _dirtyService.UnStackDeactivation(false);

            // Each ladder element's messages are refreshed after the rung messages have been
            // replaced.
            foreach (var ladderElement in rung.LadderElements)
            {
                _debugMessageService.UpdateLadderMessage(rung, ladderElement);
            }
            rung.CanConvert = rung.CanConvert;
        }

        #endregion
    }
}
