/*
 * Validates function block operands in a ladder instruction and collects any problems as results
 * in ResultsHelper. Apply walks the instruction's operands and sends each one to
 * CheckFunctionBlock. For a binary instruction these are both sides plus the operands of an
 * expression on the right; for a unary instruction they are the operands of its expression.
 * CheckFunctionBlock reports indexed blocks against the project's management level and flags
 * descriptors that do not exist, are not allocated or lack an extension. It then uses
 * CheckFunctionBlockParameterExistence to match the extension against what each block type
 * accepts, before checking configuration and word size. A final pass over the left operand of
 * assignments reports writes into read-only extensions, and Apply returns ResultsHelper.Results
 * once every check has added its results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using System.Diagnostics.CodeAnalysis;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// This class handles the function block rule.
    /// </summary>
    public class FunctionBlockRule : Rule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlockRule"/> class.
        /// </summary>
        public FunctionBlockRule()
        {
            // Uses RuleAbout.None for the inherited IsRelevantFor value; no other state is set
            // here, since each check reads the operand and the shared SoMachineBasicContext
            // directly.
            IsRelevantFor = RuleAbout.None;
        }

        /// <summary>
        /// Apply the function block rule on a binary instruction
        /// </summary>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Runs the base Rule handling before any check here; results added below go through
            // ResultsHelper, and its Results list is what this method hands back.
            base.Apply(binaryInstruction);

            // A valid binary instruction has its left and right operands checked; a valid unary
            // instruction goes to the else branch, and anything else gets no operand checks,
            // though the left-extension check below still runs and returns early for it.
            if (binaryInstruction.IsValidBinaryInstruction)
            {
                // Both sides are checked, so a function block used as the assignment target is
                // validated the same way as one read on the right.
                CheckFunctionBlock(binaryInstruction.LeftOperand);
                CheckFunctionBlock(binaryInstruction.RightOperand);

                // When the right side is itself an expression, its inner operands are checked too;
                // only this one level is walked here.
                if (binaryInstruction.RightOperand.IsExpression)
                {
                    // A binary expression exposes a left and right operand, while a non-binary one
                    // keeps its operands in the SingleOperand collection iterated below.
                    if (binaryInstruction.RightOperand.Expression.IsBinary)
                    {
                        CheckFunctionBlock(binaryInstruction.RightOperand.Expression.LeftOperand);
                        CheckFunctionBlock(binaryInstruction.RightOperand.Expression.RightOperand);
                    }
                    else
                    {
                        // Each operand of the non-binary expression is checked in turn; an empty
                        // collection adds nothing.
                        foreach (ComposedOperand operand in binaryInstruction.RightOperand.Expression.SingleOperand)
                        {
                            CheckFunctionBlock(operand);
                        }
                    }
                }
            }
            else if (binaryInstruction.IsValidUnaryInstruction)
            {
                // Both null checks guard a unary instruction with no operand or with an operand
                // that is not an expression; in either case nothing is checked.
                if (binaryInstruction.SingleOperand != null && binaryInstruction.SingleOperand.Expression != null)
                {
                    foreach (ComposedOperand operand in binaryInstruction.SingleOperand.Expression.SingleOperand)
                    {
                        CheckFunctionBlock(operand);
                    }
                }
            }

            // Runs for every instruction, including unary ones, because the method itself returns
            // early for anything that is not a valid non-comparison binary instruction.
            CheckFunctionBlockLeftExtension(binaryInstruction);

            // Holds every result added by the checks above, in the order they were added.
            return ResultsHelper.Results;
        }

        /// <summary>
        /// Check the function block rule on a simple operand
        /// </summary>
        private void CheckFunctionBlock(SimpleOperand simpleOperand)
        {
            // Operands that are null, invalid or not function blocks are ignored, so callers can
            // pass any operand without testing it first.
            if (simpleOperand != null && simpleOperand.IsValid && simpleOperand.IsFunctionBlock)
            {
                // Indexed function blocks are handled entirely here: a result is always added, and
                // which one depends on whether the current project's management level supports
                // indexed blocks.
                if (simpleOperand.OperandType == SimpleOperandType.IndexedFunctionBlock)
                {
                    bool supportsIndexedFunctionBlocks =
                        JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsIndexedFunctionBlocks(
                            SoMachineBasicContext.Instance.CurrentProject.ManagementLevel);
                    if (supportsIndexedFunctionBlocks)
                    {
                        ResultsHelper.AddResult(
                            LadderValidationStates.ExtentionWithIndexedFunctionBlockDetected,
                            simpleOperand.ToString(UseSymbols));
                    }
                    else
                    {
                        ResultsHelper.AddResult(
                            LadderValidationStates.ExtentionWithIndexedFunctionBlockNotAllowed,
                            simpleOperand.ToString(UseSymbols));
                    }

                    // Stops here so indexed blocks never reach the descriptor, extension or
                    // configuration checks below.
                    return;
                }

                // A non-null block from OperandHelper ends the check with nothing reported,
                // because all the remaining checks sit inside the null branch.
                var functionBlock =
                    OperandHelper.GetFunctionBlock(simpleOperand.FunctionBlock);

                if (functionBlock == null)
                {
                    bool isAllocated;
                    // ContainsAddress reports through isAllocated whether an existing address is
                    // allocated; a missing address and an unallocated one give different results,
                    // and neither stops the checks that follow.
                    if (!SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(
                        simpleOperand.FunctionBlock.BaseVariable, out isAllocated))
                    {
                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantDescriptor,
                            simpleOperand.ToString(UseSymbols));
                    }
                    else if (!isAllocated)
                    {
                        ResultsHelper.AddResult(
                            LadderValidationStates.NonAllocatedDescriptor,
                            simpleOperand.ToString(UseSymbols));
                    }

                    // Without an extension there is nothing for
                    // CheckFunctionBlockParameterExistence to match, so BlkExtensionNotFound is
                    // added and the check ends.
                    if (!simpleOperand.FunctionBlock.HasExtension)
                    {
                        ResultsHelper.AddResult(
                            LadderValidationStates.BlkExtensionNotFound,
                            simpleOperand.ToString(UseSymbols));
                        return;
                    }

                    // Configuration and word-size checks run only when the extension is one the
                    // block type accepts; otherwise CheckFunctionBlockParameterExistence has
                    // already added its own result.
                    if (CheckFunctionBlockParameterExistence(simpleOperand))
                    {
                        // The full function block text is used both to look up the PLC object and
                        // as the message argument for the results below.
                        var functionblockAddress = simpleOperand.FunctionBlock.ToString();
                        var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(
                            functionblockAddress, false, true);

                        // Only objects implementing IConfigurableObject are checked for
                        // configuration; any other object, or a null lookup, goes straight to the
                        // word-size check.
                        var configurableFunctionBlock = plcObject as IConfigurableObject;
                        if (configurableFunctionBlock != null)
                        {
                            if (!configurableFunctionBlock.IsConfigured)
                            {
                                ResultsHelper.AddResult(
                                    LadderValidationStates.InvalidNotConfiguredFunctionBlock,
                                    new string[] { functionblockAddress });

                                // An unconfigured block stops here, so it is not also reported for
                                // a word-size mismatch.
                                return;
                            }
                        }

                        // Word-size checking applies only to blocks implementing
                        // IDoubleWordFunctionBlock.
                        var functionblock = plcObject as IDoubleWordFunctionBlock;
                        if (functionblock != null)
                        {
                            // The helper decides from the operand type, the address and the
                            // block's UseDoubleWord setting whether the extension's width fits the
                            // configuration.
                            bool compatible = OperandTypeHelpers.IsFbExtensionCompatibleWithConfig(
                                simpleOperand.OperandType,
                                functionblockAddress,
                                functionblock.UseDoubleWord);

                            // The message names the width in use that does not match. A
                            // double-word block used through an incompatible extension is reported
                            // as a single-word expression, and a single-word block as a
                            // double-word expression. A compatible pair adds nothing.
                            if (functionblock.UseDoubleWord && !compatible)
                            {
                                ResultsHelper.AddResult(
                                    LadderValidationStates.InvalidFunctionBlockSingleWordExpression,
                                    new string[] { functionblockAddress });

                                return;
                            }
                            else if (!functionblock.UseDoubleWord && !compatible)
                            {
                                ResultsHelper.AddResult(
                                    LadderValidationStates.InvalidFunctionBlockDoubleWordExpression,
                                    new string[] { functionblockAddress });
                            }
                        }
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Check if write extension is used in the left operand with a read only extension
        /// </summary>
        private void CheckFunctionBlockLeftExtension(BinaryInstruction expression)
        {
            // Only assignments are checked: invalid binary instructions and comparisons return
            // before anything is looked up.
            if (!expression.IsValidBinaryInstruction)
            {
                return;
            }

            if (expression.IsValidComparison)
            {
                return;
            }

            // Check write operand on the left
            if (!expression.LeftOperand.IsFunctionBlock)
            {
                return;
            }

            // Together with the function block test above, this limits the switch below to left
            // operands that name a block extension.
            if (!expression.LeftOperand.FunctionBlock.HasExtension)
            {
                return;
            }

            // Left operands that OperandHelper resolves to a function block are left out, in the
            // same way CheckFunctionBlock skips them.
            if (OperandHelper.GetFunctionBlock(expression.LeftOperand.FunctionBlock) != null)
            {
                return;
            }

            if (expression.IsValidBinaryInstruction && !expression.IsValidComparison &&
                expression.LeftOperand.IsFunctionBlock && expression.LeftOperand.FunctionBlock.HasExtension)
            {
                // The switch decides by block type which extensions are read-only; types in the
                // first group, and types not listed at all, add no result.
                switch (expression.LeftOperand.OperandType)
                {
                    // For these block types this check accepts a write to any extension.
                    case SimpleOperandType.ScheduleFunctionBlock:
                    case SimpleOperandType.LifoFifoRegisterFunctionBlock:
                    case SimpleOperandType.DrumControllerFunctionBlock:
                    case SimpleOperandType.ShiftBitRegisterFunctionBlock:
                    case SimpleOperandType.FastCounterFunctionBlock:
                    case SimpleOperandType.PulseFunctionBlock:
                    case SimpleOperandType.PulseWidthModulationFunctionBlock:
                    case SimpleOperandType.MessageFunctionBlock:
                    case SimpleOperandType.GenericFunctionBlock:
                    case SimpleOperandType.UserDefineFunctionBlock:
                    case SimpleOperandType.IndexedFunctionBlock:
                    case SimpleOperandType.FastCounterFunctionBlockDoubleValue:
                        break;

                    case SimpleOperandType.TimerFunctionBlock:
                        // For a timer only the V extension is read-only. The match is exact and
                        // case-sensitive, so a write to P passes, and the result carries the base
                        // variable and the extension.
                        var timerReadOnlyExtension = new string[] { "V" };
                        if (timerReadOnlyExtension.Any(item => item.Equals(expression.LeftOperand.FunctionBlock.Extension)))
                        {
                            ResultsHelper.AddResult(
                                LadderValidationStates.WriteIntoBlkReadonlyExtension,
                                new string[]
                                {
                                    expression.LeftOperand.FunctionBlock.BaseVariable,
                                    expression.LeftOperand.FunctionBlock.Extension
                                });
                        }

                        break;

                    case SimpleOperandType.CounterFunctionBlock:
                        // Counters treat V as read-only in the same way as timers.
                        var counterReadOnlyExtension = new string[] { "V" };
                        if (counterReadOnlyExtension.Any(item => item.Equals(expression.LeftOperand.FunctionBlock.Extension)))
                        {
                            ResultsHelper.AddResult(
                                LadderValidationStates.WriteIntoBlkReadonlyExtension,
                                new string[]
                                {
                                    expression.LeftOperand.FunctionBlock.BaseVariable,
                                    expression.LeftOperand.FunctionBlock.Extension
                                });
                        }

                        break;

                    // A step counter is read-only as a whole: any extended left operand is
                    // reported, with the full block text as the argument rather than the base
                    // variable and extension.
                    case SimpleOperandType.StepCounterFunctionBlock:
                        ResultsHelper.AddResult(
                            LadderValidationStates.WriteIntoBlkReadonly,
                            expression.LeftOperand.FunctionBlock.ToString());
                        break;

                    case SimpleOperandType.HighSpeedCounterFunctionBlock:
                    case SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue:
                        // For high-speed counters both C and CD are read-only; V, P, S0 and the
                        // other accepted extensions pass.
                        var hscWriteReadOnlyExtension = new string[] { "C", "CD" };
                        if (hscWriteReadOnlyExtension.Any(item => item.Equals(expression.LeftOperand.FunctionBlock.Extension)))
                        {
                            ResultsHelper.AddResult(
                               LadderValidationStates.WriteIntoBlkReadonlyExtension,
                               new string[]
                                {
                                    expression.LeftOperand.FunctionBlock.BaseVariable,
                                    expression.LeftOperand.FunctionBlock.Extension
                                });
                        }

                        break;

                    case SimpleOperandType.FrequencyGenerator:
                    case SimpleOperandType.FrequencyGeneratorDoubleValue:
                        // For frequency generators only ERRORID is read-only, so a write to FREQ
                        // passes.
                        if ("ERRORID" == expression.LeftOperand.FunctionBlock.Extension)
                        {
                            ResultsHelper.AddResult(
                               LadderValidationStates.WriteIntoBlkReadonlyExtension,
                               new string[]
                                    {
                                        expression.LeftOperand.FunctionBlock.BaseVariable,
                                        expression.LeftOperand.FunctionBlock.Extension
                                    });
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Returns true when the operand's extension exists for its block type, and returns false
        /// after adding a result when it does not. Each listed type checks membership in a fixed
        /// list using exact, case-sensitive matching, and a null extension never matches. Types
        /// without a case return true with nothing added, as do user-defined or indexed blocks
        /// whose PLC object cannot be found.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity")]
        private bool CheckFunctionBlockParameterExistence(SimpleOperand simpleOperand)
        {
            switch (simpleOperand.OperandType)
            {
                case SimpleOperandType.TimerFunctionBlock:
                    {
                        // Timers accept only P and V; any other extension, such as T, gives
                        // InexistantSubDescriptor with the base variable and extension as
                        // arguments.
                        string[] timerExtension = new string[] { "P", "V" };
                        if (timerExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                        return false;
                    }

                case SimpleOperandType.CounterFunctionBlock:
                    {
                        // Counters use the same two extensions as timers.
                        string[] timerExtension = new string[] { "P", "V" };
                        if (timerExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                        return false;
                    }

                case SimpleOperandType.LifoFifoRegisterFunctionBlock:
                    {
                        string[] timerExtension = new string[] { "I", "O" };
                        if (timerExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    // Reached only after the error was added inside the block, because a matching
                    // extension returns true earlier.
                    return false;

                case SimpleOperandType.DrumControllerFunctionBlock:
                    {
                        // Drum controllers accept only S.
                        string[] drumControllerExtension = new string[] { "S" };
                        if (drumControllerExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.ShiftBitRegisterFunctionBlock:
                    {
                        int bitPosition;
                        // The extension here is a bit index rather than a name; int.TryParse fails
                        // on null, empty or non-numeric text, and that is reported as a missing
                        // sub-descriptor.
                        if (!int.TryParse(simpleOperand.FunctionBlock.Extension, out bitPosition))
                        {
                            ResultsHelper.AddResult(
                                LadderValidationStates.InexistantSubDescriptor,
                                new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });

                            return false;
                        }

                        // Indexes 0 through 15 are accepted. For extension 16 the parse succeeds
                        // but the range check fails, so ValueOutOfBounds is added with the operand
                        // text and bounds built as the base variable followed by .0 and .15. A
                        // signed value such as -1 also parses and is reported the same way.
                        if (bitPosition >= 0 && bitPosition <= 15)
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.ValueOutOfBounds,
                            new string[]
                                {
                                    simpleOperand.ToString(UseSymbols),
                                    simpleOperand.FunctionBlock.BaseVariable + "." + 0,
                                    simpleOperand.FunctionBlock.BaseVariable + "." + 15
                                });
                    }

                    return false;

                case SimpleOperandType.StepCounterFunctionBlock:
                    {
                        int bitPosition;
                        if (!int.TryParse(simpleOperand.FunctionBlock.Extension, out bitPosition))
                        {
                            ResultsHelper.AddResult(
                                LadderValidationStates.InexistantSubDescriptor,
                                new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                            return false;
                        }

                        // Step counters use the same pattern with indexes 0 through 255; 255
                        // passes, while 256 is reported with bounds ending in .0 and .255.
                        if (bitPosition >= 0 && bitPosition <= 255)
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.ValueOutOfBounds,
                            new string[]
                            {
                                simpleOperand.ToString(UseSymbols),
                                simpleOperand.FunctionBlock.BaseVariable + "." + 0,
                                simpleOperand.FunctionBlock.BaseVariable + "." + 255
                            });
                    }

                    return false;

                case SimpleOperandType.FastCounterFunctionBlock:
                case SimpleOperandType.FastCounterFunctionBlockDoubleValue:
                    {
                        // Both fast counter types share one list, so the single-word type also
                        // accepts the D extensions here; word size is judged separately by
                        // IsFbExtensionCompatibleWithConfig in CheckFunctionBlock.
                        var fastCounterExtension = new string[] { "V", "VD", "P", "PD" };
                        if (fastCounterExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.HighSpeedCounterFunctionBlock:
                case SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue:
                    {
                        // High-speed counters accept eleven extensions: the plain and D-suffixed
                        // forms of V, P, S0, S1 and C, together with T.
                        var hscExtension = new string[] { "V", "VD", "P", "PD", "S0", "S1", "S0D", "S1D", "C", "CD", "T" };
                        if (hscExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.PulseFunctionBlock:
                case SimpleOperandType.PulseFunctionBlockDoubleValue:
                    {
                        // Both pulse types accept N, ND and P.
                        var pulseExtension = new string[] { "N", "ND", "P" };
                        if (pulseExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.PulseWidthModulationFunctionBlock:
                    {
                        // Pulse width modulation blocks accept R and P.
                        var pulseWidthExtension = new string[] { "R", "P" };
                        if (pulseWidthExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.MessageFunctionBlock:
                    {
                        // Message blocks accept only V.
                        var messageExtension = new string[] { "V" };
                        if (messageExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.FrequencyGenerator:
                case SimpleOperandType.FrequencyGeneratorDoubleValue:
                    {
                        // Frequency generators accept FREQ and ERRORID here, although
                        // CheckFunctionBlockLeftExtension rejects writes to ERRORID.
                        var freqGenExtension = new string[] { "FREQ", "ERRORID" };
                        if (freqGenExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.ScheduleFunctionBlock:
                    {
                        // Schedule blocks accept these nine names, matched exactly.
                        var scheduleExtension = new string[]
                        {
                            "STARTDAY",
                            "ENDDAY",
                            "STARTMONTH",
                            "ENDMONTH",
                            "STARTHOUR",
                            "ENDHOUR",
                            "STARTMIN",
                            "ENDMIN",
                            "DOW"
                        };
                        if (scheduleExtension.Any(item => item.Equals(simpleOperand.FunctionBlock.Extension)))
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.UserDefineFunctionBlock:
                    {
                        // The base variable is looked up as a user-defined function block; if the
                        // object is missing or of another type, the extension is accepted without
                        // further checks.
                        var functionblock =
                            SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(
                            simpleOperand.FunctionBlock.BaseVariable, false, true)
                            as UserDefineFunctionBlock;
                        if (functionblock == null)
                        {
                            return true;
                        }

                        // An extension matches a parameter whose DisplayedAddress, minus its first
                        // character, equals it exactly. SingleOrDefault returns null when none
                        // match, which leads to the error below, and throws if more than one
                        // parameter matches.
                        var parameter = functionblock.Parameters.SingleOrDefault(
                            p => p.DisplayedAddress.Substring(1) == simpleOperand.FunctionBlock.Extension);

                        if (parameter != null)
                        {
                            return true;
                        }

                        ResultsHelper.AddResult(
                            LadderValidationStates.InexistantSubDescriptor,
                            new string[] { simpleOperand.FunctionBlock.BaseVariable, simpleOperand.FunctionBlock.Extension });
                    }

                    return false;

                case SimpleOperandType.IndexedFunctionBlock:
                {
                    // Indexed blocks resolve to a TemplateFunctionBlock; when no template is
                    // found, the extension is accepted.
                    TemplateFunctionBlock functionBlock = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(
                        simpleOperand.FunctionBlock.BaseVariable,
                        false,
                        true) as TemplateFunctionBlock;
                    if (functionBlock == null)
                    {
                        return true;
                    }

                    // The extension must appear in the template's word or double-word extension
                    // list, and the error names the template address rather than the base
                    // variable.
                    if (functionBlock.ExtensionsWord.Concat(functionBlock.ExtensionsDoubleWord)
                        .Contains(simpleOperand.FunctionBlock.Extension))
                    {
                        return true;
                    }

                    ResultsHelper.AddResult(
                        LadderValidationStates.InexistantSubDescriptor,
                        new string[] { functionBlock.TemplateAddress, simpleOperand.FunctionBlock.Extension });
                }

                    return false;
            }

            // Operand types with no case above, such as generic blocks, are accepted.
            return true;
        }
    }
}
