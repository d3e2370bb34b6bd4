using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        /// Validates the comparison expression.
        /// </summary>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="ladderComparatorViewModel">The ladder comparator view model to validate.</param>
        /// <param name="useSymbol">
        /// Indicates whether symbols of device variables or instances must be taken into account or not.
        /// False by default.
        /// </param>
        public void ValidateComparisonExpression(RungEntity rungEntity,
            LadderComparatorViewModel ladderComparatorViewModel, bool useSymbol = false)
        {
            string comparisonExpression = ladderComparatorViewModel.ComparisonExpression;

            if (useSymbol)
            {
                comparisonExpression = ladderComparatorViewModel.SymbolComparisonExpression;
            }

            // The parser is run on the block's entity Id rather than on the expression string. The
            // local expression text is only used in the fallback engine call when the parse fails
            // without errors.
            InstructionsParseResult parseResult =
                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().Run(ladderComparatorViewModel.Entity.Id,
                    useSymbol);

            // ComparisonInstruction is rebuilt before the suspend check, so it always matches the
            // latest parse, even when validation is deferred.
            ladderComparatorViewModel.ComparisonInstruction =
                MultiOperandHelper.BuildBinaryInstructions(parseResult.Instructions, useSymbol);

            #region Disable validation handling

            // In case the validation is suspended, the validation must be considered as valid and we must leave.
            // The validationState contains only one result.State and no element list as it is not used for comparison
            // operators.
            if (DisableValidation || UserSuspendValidation)
            {
                // While suspended, neither flag is set. That way no comparison or operation path
                // is assumed until a real validation runs.
                ladderComparatorViewModel.IsComparisonInstruction = false;
                ladderComparatorViewModel.IsOperationInstruction = false;
                ladderComparatorViewModel.ValidationState =
                    new List<RuleResult>
                    {
                        new RuleResult
                        {
                            State = LadderValidationStates.Valid,
                            Elements = null
                        }
                    };

                // This tells the service that this block was accepted without checking and must be
                // validated again once validation is resumed.
                _needToValidateLater = true;

                // Usages and monitored objects are deliberately left untouched while validation is
                // suspended.
                return;
            }

            #endregion

            // Cleared before checking, so the flag reflects only the most recent call.
            _needToValidateLater = false;

            #region Parser error handling

            // If the parser succeeded then we check if it is a function allowed using params in the current management
            // level, else is a normal validation of the comparison expression using the VM/CE engine.
            // Else, if the parser failed for syntax or business errors.
            if (parseResult.Success)
            {
                // If any capability check fails, this stays true. The block then keeps the error
                // state and skips the dispatch below.
                bool isError = false;

                // String and operation-everywhere expressions are not allowed in transitions.
                if (ladderComparatorViewModel.ParentRung.IsTransitionRung)
                {
                    // On a transition rung, string and operation-everywhere expressions are
                    // rejected regardless of the controller level. If the string check below also
                    // fails, its StringsNotAllowed state replaces this one.
                    if (((parseResult.Type & InstructionType.String) == InstructionType.String) ||
                        ((parseResult.Type & InstructionType.OperationEveryWhere) == InstructionType.OperationEveryWhere))
                    {
                        ladderComparatorViewModel.ValidationState =
                            new List<RuleResult>
                            {
                                new RuleResult
                                {
                                    State = LadderValidationStates.InvalidComparisonFormat,
                                    Elements = null
                                }
                            };
                        isError = true;
                    }
                }
                // The checks form an else-if chain. Only one capability check applies, with String
                // taking precedence over OperationEveryWhere, and OperationEveryWhere over
                // MultiOperandComparison.
                if ((parseResult.Type & InstructionType.String) == InstructionType.String)
                {
                    // Check if strings are supported by the PLC level
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsStrings(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                    {
                        List<RuleResult> errors = new List<RuleResult>
                        {
                            new RuleResult
                            {
                                State = LadderValidationStates.StringsNotAllowed,
                                Elements = null
                            }
                        };

                        ladderComparatorViewModel.ValidationState = errors;
                        isError = true;
                    }
                }
                else if ((parseResult.Type & InstructionType.OperationEveryWhere) == InstructionType.OperationEveryWhere)
                {
                    // Check if OpererationEveryWhere are supported by the PLC level when there is more than one
                    // instruction in the comparison expression.
                    if ((parseResult.Instructions.Count > 1) &&
                        (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsOperEverywhere(SoMachineBasicContext.Instance.CurrentProject.
                                                                              ManagementLevel)))
                    {
                        List<RuleResult> errors = new List<RuleResult>();
                        errors.Add(new RuleResult
                                   {
                                       State = LadderValidationStates.LadderMultiOperandOperationEverywhereNotAllowed,
                                       Elements = null
                                   });

                        ladderComparatorViewModel.ValidationState = errors;
                        isError = true;
                    }
                }
                else if ((parseResult.Type & InstructionType.MultiOperandComparison) ==
                         InstructionType.MultiOperandComparison)
                {
                    // Check if MultiOperand operator are supported by the PLC level when there is more than one
                    // instruction in the comparison expression.
                    if ((parseResult.Instructions.Count > 1) &&
                        (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMultiOpComp(
                            SoMachineBasicContext.Instance.CurrentProject.ManagementLevel)))
                    {
                        List<RuleResult> errors = new List<RuleResult>();

                        errors.Add(new RuleResult
                                   {
                                       State = LadderValidationStates.MultiOperandComparisonBlockIsNotAllowed,
                                       Elements = null
                                   });

                        ladderComparatorViewModel.ValidationState = errors;
                        isError = true;
                    }
                }

                if (!isError)
                {
                    // MultiOperandComparison is tested first. An expression that also carries the
                    // OperationEveryWhere or String flag is therefore handled as a comparison
                    // here.
                    if ((parseResult.Type & InstructionType.MultiOperandComparison) == InstructionType.MultiOperandComparison)
                    {
                        // If the type of the operation returned by the parser is IsMultiOperandComparison,
                        // then the binary instruction must not be validated using the VM/CE engine.
                        ladderComparatorViewModel.IsComparisonInstruction = true;
                        ladderComparatorViewModel.IsOperationInstruction = false;
                        ladderComparatorViewModel.ValidationState =
                            new List<RuleResult>
                            {
                                new RuleResult
                                {
                                    State = LadderValidationStates.Valid
                                }
                            };
                    }
                    else if (((parseResult.Type & InstructionType.OperationEveryWhere) == InstructionType.OperationEveryWhere)
                        || ((parseResult.Type & InstructionType.String) == InstructionType.String)
                            )
                    {
                        // If the type of the operation returned by the parser is OperationEveryWhere or can
                        // be an Operator (arithmetic) string[x] then the binary instruction must not be validated using the VM/CE engine.
                        ladderComparatorViewModel.IsComparisonInstruction = false;
                        ladderComparatorViewModel.IsOperationInstruction = true;
                        ladderComparatorViewModel.ValidationState =
                            new List<RuleResult>
                            {
                                new RuleResult
                                {
                                    State = LadderValidationStates.Valid
                                }
                            };
                    }
                    else
                    {
                        // In any other case, then the binary instruction must be validated using the VM/CE engine.
                        ladderComparatorViewModel.IsComparisonInstruction = true;
                        ladderComparatorViewModel.IsOperationInstruction = false;
                        // A successful parse is assumed to yield at least one instruction. Only
                        // the first one is sent to the engine.
                        ladderComparatorViewModel.ValidationState =
                            ServiceLocator.Current.GetInstance<ValidationService>()
                                .ValidateComparisonExpression(new BinaryInstruction(parseResult.Instructions.First(),
                                    useSymbol));
                    }
                }
            }
            else
            {
                // A failed parse leaves the block as neither a comparison nor an operation.
                ladderComparatorViewModel.IsComparisonInstruction = false;
                ladderComparatorViewModel.IsOperationInstruction = false;

                // Parser errors are shown as they are. The engine is consulted only when the parse
                // failed without reporting any error.
                if (parseResult.Errors.Any())
                {
                    ladderComparatorViewModel.ValidationState = parseResult.Errors;
                }
                else
                {
                    // Else, if the parser found no syntax or business error, and the binary instruction is not a
                    // function accepting parameters, then use the VM/CE engine to check the comparison expression.
                    ladderComparatorViewModel.ValidationState =
                        ServiceLocator.Current.GetInstance<ValidationService>()
                            .ValidateComparisonExpression(new BinaryInstruction(comparisonExpression, useSymbol));
                }
            }

            #endregion

            #region Update binary instruction usages

            // If the binary instruction is valid then the wich use of the instruction elements must be updated and
            // the monitored objects are updated.
            // Else, if at least one of the element is a ProgramVariableEntity type error, an error will then be
            // displayed on the comparison expression. The instruction is not validated, but we still
            // want to give the detail of which entries are refering to a program variable entity.
            // Else the binary instruction is not validated and the element usages and monitored objects are cleared.
            if (ladderComparatorViewModel.IsComparisonExpressionValid)
            {
                // The third argument is false only for string expressions. Every other type passes
                // true.
                if ((parseResult.Type & InstructionType.String) == InstructionType.String)
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                        .UpdateMultiOperandBinaryInstructionsUsages(ladderComparatorViewModel,
                            ladderComparatorViewModel.ComparisonInstruction, false);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                        .UpdateMultiOperandBinaryInstructionsUsages(ladderComparatorViewModel,
                            ladderComparatorViewModel.ComparisonInstruction, true);
                }

                // Monitored objects are cleared before being re-added, so entries from a previous
                // expression do not remain.
                ladderComparatorViewModel.ClearMonitoredObjects();

                // Monitored variables are always taken from the plain expression, not the symbol
                // one, even when useSymbol is true.
                var inputsOuputVariables = MultiOperandHelper.ManageExpression(ladderComparatorViewModel.ComparisonExpression);

                ladderComparatorViewModel.AddMonitoredObjects(
                    MonitoringHelper.GetMonitoredObjects(inputsOuputVariables, ladderComparatorViewModel.ParentRung, true, true, false));
            }
            else if (
                ladderComparatorViewModel.ValidationState.FirstOrDefault(
                    item => item.State == LadderValidationStates.InvalidInputOrOutputUsing) != null)
            {
                if ((parseResult.Type & InstructionType.String) == InstructionType.String)
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                        .UpdateMultiOperandBinaryInstructionsUsages(ladderComparatorViewModel,
                            ladderComparatorViewModel.ComparisonInstruction, false);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                    .UpdateMultiOperandBinaryInstructionsUsages(ladderComparatorViewModel,
                        ladderComparatorViewModel.ComparisonInstruction, true);
                }
            }
            else
            {
                // An empty list removes every usage that this block held previously.
                ladderComparatorViewModel.ClearMonitoredObjects();

                //Even if validation is invalid, update the usages with empty list
                ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                    .UpdateMultiOperandBinaryInstructionsUsages(ladderComparatorViewModel,
                        new List<BinaryInstruction>(), true);
            }

            #endregion
        }

        /// <summary>
        /// Same flow as ValidateComparisonExpression, for arithmetic operation blocks. It covers
        /// deferral when validation is suspended, capability checks against the management level, a
        /// dispatch between the parser result and the VM/CE engine, and then the update of usages
        /// and monitored objects. There is no transition-rung check, and the
        /// IsComparisonInstruction and IsOperationInstruction flags are not set.
        /// </summary>
        public void ValidateOperationExpression(RungEntity rungEntity,
            LadderOperatorViewModel ladderOperatorViewModel, bool useSymbol = false)
        {
            string operationExpression = useSymbol
                ? ladderOperatorViewModel.SymbolOperationExpression
                : ladderOperatorViewModel.OperationExpression;

            // As with comparisons, parsing works from the entity Id. operationExpression is only
            // used in the final engine fallback.
            InstructionsParseResult parseResult =
                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().Run(ladderOperatorViewModel.Entity.Id,
                    useSymbol);

            // This is rebuilt before the suspend check so it follows the latest parse.
            ladderOperatorViewModel.OperationInstruction =
                MultiOperandHelper.BuildBinaryInstructions(parseResult.Instructions, useSymbol);

            #region Disable validation handling

            // In case the validation is suspended, the validation must be considered as valid and we must leave.
            // The validationState contains only one result.State and no element list as it is not used for operation
            // operators.
            if (DisableValidation || UserSuspendValidation)
            {
                ladderOperatorViewModel.ValidationState =
                    new List<RuleResult>
                    {
                        new RuleResult
                        {
                            State = LadderValidationStates.Valid,
                            Elements = null
                        }
                    };

                // Marks the block for validation again when validation resumes.
                _needToValidateLater = true;

                return;
            }

            #endregion

            #region Parser error handling

            // Cleared only once validation actually runs.
            _needToValidateLater = false;

            // If the parser succeeded then we check if it is a function allowed using params in the current management
            // level, else is a normal validation of the operation expression using the VM/CE engine.
            // Else, if the parser failed for syntax or business errors.
            if (parseResult.Success)
            {
                bool isError = false;
                // String takes precedence over MultiOperandOperation. Only one of the two
                // capability checks runs.
                if ((parseResult.Type & InstructionType.String) == InstructionType.String)
                {
                    // Check if strings are supported by the PLC level
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsStrings(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                    {
                        List<RuleResult> errors = new List<RuleResult>();

                        errors.Add(new RuleResult
                                   {
                                       State = LadderValidationStates.StringsNotAllowed,
                                       Elements = null
                                   });

                        ladderOperatorViewModel.ValidationState = errors;
                        isError = true;
                    }
                }
                else if ((parseResult.Type & InstructionType.MultiOperandOperation) ==
                         InstructionType.MultiOperandOperation)
                {
                    // Check if MultiOperand operator are supported by the PLC level when there is more than one
                    // instruction in the operation expression.
                    if ((parseResult.Instructions.Count > 1) &&
                        (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMultiOpOper(
                            SoMachineBasicContext.Instance.CurrentProject.ManagementLevel)))
                    {
                        List<RuleResult> errors = new List<RuleResult>
                        {
                            new RuleResult
                            {
                                State = LadderValidationStates.MultiOperandOperationBlockIsNotAllowed,
                                Elements = null
                            }
                        };

                        ladderOperatorViewModel.ValidationState = errors;
                        isError = true;
                    }
                }

                if (!isError)
                {
                    // Multi-operand and string operations are accepted here without an engine
                    // check. Only plain operations reach the VM/CE engine.
                    if ((parseResult.Type & InstructionType.MultiOperandOperation) == InstructionType.MultiOperandOperation
                        || ((parseResult.Type & InstructionType.String) == InstructionType.String)                        
                        )
                    {
                        // If the type of the operation returned by the parser is IsMultiOperandOperation or String,
                        // then the binary instruction must not be validated using the VM/CE engine.
                        ladderOperatorViewModel.ValidationState = new List<RuleResult> { new RuleResult { State = LadderValidationStates.Valid } };
                    }
                    else
                    {
                        // In any other case, then the binary instruction must be validated using the VM/CE engine.
                        ladderOperatorViewModel.ValidationState =
                            ServiceLocator.Current.GetInstance<ValidationService>()
                                .ValidateOperationExpression(new BinaryInstruction(parseResult.Instructions.First(),
                                    useSymbol));
                    }
                }
            }
            else if (parseResult.Errors.Any())
            {
                // Parser errors take priority over the engine fallback.
                ladderOperatorViewModel.ValidationState = parseResult.Errors;
            }
            else
            {
                // Else, if the parser found no syntax or business error, and the binary instruction is not a
                // function accepting parameters, then use the VM/CE engine to check the operation expression.
                ladderOperatorViewModel.ValidationState =
                    ServiceLocator.Current.GetInstance<ValidationService>()
                        .ValidateOperationExpression(new BinaryInstruction(operationExpression, useSymbol));
            }

            #endregion

            #region Update binary instruction usages

            // If the binary instruction is valid then the element usages must be updated and the monitored objects are
            // updated.
            // Else, if at least one of the element is a ProgramVariableEntity type error, an error will then be
            // displayed on the operation expression. The instruction is not validated, but we still
            // want to give the detail of which entries are refering to a program variable entity.
            // Else the binary instruction is not validated and the element usages and monitored objects are cleared.
            if (ladderOperatorViewModel.IsOperationExpressionValid)
            {
                // As for comparisons, only string expressions pass false as the third argument.
                if ((parseResult.Type & InstructionType.String) == InstructionType.String)
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                        .UpdateMultiOperandBinaryInstructionsUsages(ladderOperatorViewModel,
                            ladderOperatorViewModel.OperationInstruction, false);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                    .UpdateMultiOperandBinaryInstructionsUsages(ladderOperatorViewModel,
                        ladderOperatorViewModel.OperationInstruction, true);
                }
                

                ladderOperatorViewModel.ClearMonitoredObjects();

                // Monitoring always uses the plain OperationExpression, whatever the value of
                // useSymbol.
                var inputsOuputVariables = MultiOperandHelper.ManageExpression(ladderOperatorViewModel.OperationExpression);

                ladderOperatorViewModel.AddMonitoredObjects(
                    MonitoringHelper.GetMonitoredObjects(inputsOuputVariables, ladderOperatorViewModel.ParentRung, true, true, false));
            }
            else if (
                ladderOperatorViewModel.ValidationState.FirstOrDefault(
                    item => item.State == LadderValidationStates.InvalidInputOrOutputUsing) != null)
            {
                // Usages are kept for input/output usage errors so the referenced entries can be
                // reported. Monitored objects are not touched.
                if ((parseResult.Type & InstructionType.String) == InstructionType.String)
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                        .UpdateMultiOperandBinaryInstructionsUsages(ladderOperatorViewModel,
                            ladderOperatorViewModel.OperationInstruction, false);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                    .UpdateMultiOperandBinaryInstructionsUsages(ladderOperatorViewModel,
                        ladderOperatorViewModel.OperationInstruction, true);
                }


            }
            else
            {
                // The usages are emptied and monitoring is cleared for any other invalid result.
                ladderOperatorViewModel.ClearMonitoredObjects();

                //Even if validation is invalid, update the usages with empty list
                ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                    .UpdateMultiOperandBinaryInstructionsUsages(ladderOperatorViewModel,
                        new List<BinaryInstruction>(), true);
            }

            #endregion
        }

        /// <summary>
        /// Validates loop, jump or condition blocks. The descriptor must be an integer index within
        /// the label limit, and loops and conditions other than For need level support. Label and
        /// symbol usages are then updated. While suspended, the ValidationState from before is left
        /// as it is.
        /// </summary>
        public void ValidateLadderLoopOrConditionsExpression(RungEntity rungEntity,
            LadderLoopOrConditionsViewModel loopOrConditionsViewModel, bool useSymbol = false)
        {
            #region Disable validation handling

            // In case the validation is suspended, the validation must be considered as valid and we must leave.
            if (DisableValidation || UserSuspendValidation)
            {
                // Only the deferral flag is set. Neither the state nor the usages change until
                // validation resumes.
                _needToValidateLater = true;

                return;
            }

            #endregion

            _needToValidateLater = false;

            // This is null for every block that is not a For view model. The descriptor branch
            // below then falls back to Valid.
            var loopOrCondition = loopOrConditionsViewModel as LadderForViewModel;

            // For blocks are exempt from the level check. Any other loop or condition block is
            // rejected when the level lacks SupportsLoopsConditions.
            if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsLoopsConditions(_projectContext.CurrentProject.ManagementLevel) &&
                loopOrConditionsViewModel.ElementType != ProgramElementTypes.LadderFor)
            {
                loopOrConditionsViewModel.ValidationState =
                    LoopsOrConditionsValidationState.FunctionnalLevelError;
            }
            else if (!String.IsNullOrEmpty(loopOrConditionsViewModel.Descriptor))
            {
                int index;
                // A non-numeric descriptor is an InvalidDescriptor. A numeric one is then
                // range-checked.
                if (int.TryParse(loopOrConditionsViewModel.Descriptor, out index))
                {
                    // Valid indexes run from 0 to AllLabelsLimitation - 1. With a limit of 64, for
                    // example, 64 and -1 are both out of bounds.
                    if ((index < 0)
                        || (index >= PlcObjectLimitationConstants.AllLabelsLimitation))
                    {
                        loopOrConditionsViewModel.ValidationState =
                            LoopsOrConditionsValidationState.OutOfBoundIndexError;
                    }
                    else if (loopOrCondition != null)
                    {
                        // For a For block, the view model's own IsValid decides the outcome once
                        // the index is within range.
                        if (loopOrCondition.IsValid)
                        {
                            loopOrConditionsViewModel.ValidationState = LoopsOrConditionsValidationState.Valid;
                        }
                        else
                        {
                            loopOrConditionsViewModel.ValidationState = LoopsOrConditionsValidationState.InvalidDescriptor;
                        }
                    }
                    else
                    {
                        loopOrConditionsViewModel.ValidationState = LoopsOrConditionsValidationState.Valid;
                    }
                }
                else
                {
                    loopOrConditionsViewModel.ValidationState = LoopsOrConditionsValidationState.InvalidDescriptor;
                }
            }
            else
            {
                // A null or empty descriptor is always invalid.
                loopOrConditionsViewModel.ValidationState = LoopsOrConditionsValidationState.InvalidDescriptor;
            }

            //For For-Loop default state will be valid and no special validation condition is needed to check Left and right side variables
            if (loopOrConditionsViewModel.ElementType == ProgramElementTypes.LadderFor)
            {
                // A For block ends up Valid whatever the descriptor checks above decided. This
                // means For blocks always reach the usage update below.
                loopOrConditionsViewModel.ValidationState = LoopsOrConditionsValidationState.Valid;
            }

            #region Update the device based ladder element usages

            if (loopOrConditionsViewModel.ValidationState == LoopsOrConditionsValidationState.Valid)
            {
                var parseResult =
                    ServiceLocator.Current.GetInstance<IInstructionParserEngine>()
                        .Run(loopOrConditionsViewModel.Entity.Id, useSymbol);

                // With a failed parse, usages are replaced by an empty list, even though the block
                // state is Valid.
                if (parseResult.Success)
                {
                    string loopVariable, startValue, direction, endValue, stepValue;
                    // The For parameter extraction is applied to the first instruction for every
                    // block type, not only for For blocks. Direction is read but is not part of
                    // the usage list.
                    LoopCondHelper.ExtractParametersFromForExpression(parseResult.Instructions.First(),
                        out loopVariable, out startValue, out direction, out endValue, out stepValue);
                    var instructionValues = new List<string> { loopVariable, startValue, endValue, stepValue };
                    // Only values starting with "%" are kept as usages. Literals, empty values and
                    // nulls are dropped. For example, loop values of %MW0, 0, 10 and an empty step
                    // give just %MW0.
                    var labelAndSymbols = new List<string>(
                            instructionValues.Where(v => !string.IsNullOrEmpty(v) && v.StartsWith("%")));

                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                        .UpdateDeviceBasedLadderElementViewModelUsages(loopOrConditionsViewModel, labelAndSymbols);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                        .UpdateDeviceBasedLadderElementViewModelUsages(loopOrConditionsViewModel, new List<string>());
                }
            }

                // Even if validation is invalid, update the ladder element usages.
                // By this, already assigned labels becomes unused in case of invalid inputs given for jump, so that
                // already used labels in such invalid jump statements can be re-used. (JIRA-5469)
            else
            {
                // Clearing the usages of an invalid block releases any labels it held, so those
                // labels can be assigned to other jumps again.
                ServiceLocator.Current.GetInstance<IProgramUsagesService>()
                    .UpdateDeviceBasedLadderElementViewModelUsages(loopOrConditionsViewModel, new List<string>());
            }

            #endregion
        }
    }
}
