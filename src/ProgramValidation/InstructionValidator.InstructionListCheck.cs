/*
 * Validates one rung written as a list of instruction-list lines and returns its diagnostics, each
 * tied to an instruction index or to -1 for the rung as a whole. A single pass walks the lines in
 * order, skipping NOPs and blanks, and keeps running state: open parenthesis groups, MPS depth,
 * the number of loads, the current SR section, and, for a BLK … OUT_BLK … END_BLK block, its
 * inputs, its outputs and the loads still waiting to feed an input. Block descriptions come from
 * the function block factory or from the catalogue of IInstructionValidatorManager, reached
 * through the service locator. The expected input and output orders are kept in class-level lists.
 * After the pass, rung-wide rules are applied: balanced parentheses and stacks, allowed first and
 * last instructions, block order, the single-load rule, labels, the project's multiple-block
 * setting, and where IF/ELSE/FOR and THEN/ENDIF/ENDFOR may appear. The caller's list is changed in
 * place, because trailing blank entries are removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;

    public static partial class InstructionValidator
    {
        #region Private Methods

        #region Instructions validation

        /// <summary>
        /// This method validate the list of instructions with all the rules defined in the class.
        /// </summary>
        /// <param name="values">The instructions list.</param>
        /// <param name="rungController">The rung controller.</param>
        /// <returns>The list of ValidationMessage</returns>
        private static List<DebugMessageViewModelBase> IsValidInstructionsList(List<string> values, IRungController rungController)
        {
            // Collects every diagnostic in the order the issues are found; each entry carries the
            // offending instruction index, or -1 for rung-wide findings.
            var debugMessages = new List<DebugMessageViewModelBase>();

            // Receives one entry per JMP instruction, holding the instruction text itself; after
            // the loop only its count is read, and any jump lets the rung hold several loads.
            var additionalDebugMessages = new List<DebugMessageViewModelBase>();

            // Label names seen on the rung, stored without their trailing character and handed to
            // CheckLabelInstructions after the loop.
            var labelInstructions = new List<string>();

            // Names of the block opened by the last BLK line: a predefined or classic block adds
            // one name, a UDFB may add several parts, and END_BLK clears the list. The per-input
            // and per-output checks run only while it holds exactly one name.
            var blockNames = new List<string>();

            // Uppercased input lines matched for the current block, in written order; compared
            // with OrderedFbInputs after the loop.
            var fbInputs = new List<string>();

            // Uppercased output load lines matched for the current block, in written order;
            // compared with the expected output order after the loop.
            var fbOutputs = new List<string>();

            // Text of the last SR section header, such as SR3:. It is never cleared here, so every
            // SR call after a header is tested as a nested call.
            var currentSr = string.Empty;

            // The BLK line of the open block; it is emptied at OUT_BLK or END_BLK, so the
            // block-content rules apply only between BLK and that point.
            var currentBlock = string.Empty;

            // Last non-empty, non-NOP instruction after cleaning; blank lines and NOPs do not
            // replace it.
            var previousInstruction = string.Empty;

            // Set while processing an instruction that acts (jump, END, SR call, or a non-logic
            // line after OUT_BLK); it is copied into hasPreviousAction at the start of the next
            // entry.
            var isAction = false;

            // Becomes true at the first BLK line and stays true for the rest of the rung, which
            // switches the end-of-rung checks to the block rules.
            var hasBlock = false;

            // True once OUT_BLK has been passed for the current block: from then on an LD reads a
            // block output instead of being a load that feeds an input. Each new BLK resets it.
            var loadFound = false;

            // Set when a UDFB block line contains %MSG; it selects OrderedMessageOutputs for the
            // final output order check and is not reset.
            var isMessageBlock = false;

            // True when the previous line was a matched block input, so an AND or MPS right after
            // it reuses that input's load instead of needing a new one.
            var hasPreviousFbInput = false;

            // Whether the entry before the current one was an action; used to require an action
            // between two block outputs and before END_BLK after MPP.
            var hasPreviousAction = false;

            // Set at the first matched block output and not reset afterwards; an action after
            // OUT_BLK with no output loaded yet is an error.
            var hasOut = false;

            // Limits the input-without-load error to one report per rung.
            var hasPreviousInputWithoutLoadError = false;

            // Limits the parenthesis nesting error to one report per rung.
            var hasPreviousErrorInExcessParens = false;

            // Opening lines still open, innermost on top. Only a bare (, an AND( line or an OR(
            // line pushes, and a ) line pops.
            var parenthesesList = new Stack<string>();

            // Current MPS depth: MPS adds one and MPP subtracts one. An LD, OUT_BLK or END_BLK met
            // while it is non-zero reports the missing MPP and resets it to zero.
            var stackCount = 0;

            // Number of LD lines plus the IF, ELSE and FOR lines that match their patterns. JMPC
            // and ENDC need at least one, JMP and END need none, and more than one is rejected
            // unless jumps or SR headers appear.
            var loadCount = 0;

            // Count of SR section headers; any header lifts the one-load rule.
            var srCount = 0;

            // Balance of loads waiting to feed block inputs. Each LD, MPP or MRD before OUT_BLK
            // adds one, as does each AND or MPS that reuses an input's load; each input that does
            // not directly follow another input spends one. Example: BLK %TM0, LD %I0.0, then an
            // input line matching the pattern gives 1, then 0, so OUT_BLK raises no warning.
            var nextFbLoadCount = 0;

            // Remove the trailing empty instructions
            while (values.Count != 0 && string.IsNullOrWhiteSpace(values[values.Count - 1]))
            {
                // The caller's list is modified here. Because whitespace-only entries are dropped,
                // the last element is also the last non-empty instruction, which the index
                // values.Count - 1 used after the loop relies on.
                values.RemoveAt(values.Count - 1);
            }

            // Stays 0 when no real instruction exists, so messages about the first instruction
            // then point at index 0.
            var indexFirstInstruction = 0;

            // The first entry that is neither empty nor NOP, taken raw before cleaning; the
            // first-instruction rules after the loop test this text.
            var firstInstruction = values.FirstOrDefault(v => !string.IsNullOrEmpty(v) && !v.Trim().Equals("NOP", StringComparison.OrdinalIgnoreCase));

            if (firstInstruction == null)
            {
                firstInstruction = string.Empty;
            }
            else
            {
                // IndexOf returns the first equal string, which is the same entry FirstOrDefault
                // picked.
                indexFirstInstruction = values.IndexOf(firstInstruction);
            }

            // Last non-empty entry, NOP included; it drives the END_BLK ending rule, the
            // last-storage rule and the closing-statement rule.
            var lastInstruction = values.Any(i => string.IsNullOrEmpty(i) == false) ? values.Last(i => string.IsNullOrEmpty(i) == false) : string.Empty;

            // After trimming, a rung counts as empty when nothing remains or when its only line is
            // a bare LD. In that case validation stops with a single error at index -1.
            if (!values.Any() || values.Count == 1 && (string.IsNullOrEmpty(values[0]) || values[0].Equals("LD", StringComparison.InvariantCultureIgnoreCase)))
            {
                // If the rung is empty display an error message
                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.LadderEmptyRung, -1, MessageLevel.Error, MessageSource.InstructionsList, false, true, false));

                // The rung is empty no more validation is needed
                return debugMessages;
            }

            // Loops onto each instruction to check
            for (var i = 0; i < values.Count; i++)
            {
                var instruction = values[i];

                // The helper returns a value whose Instruction property holds the text to
                // validate; when that text is null or empty, only the action flags below are
                // updated for this entry.
                var twoCharsValue = Utils.ConvertTwoCharsIntoGuid(instruction, false);

                var instructionOrigin = twoCharsValue.Instruction;

                if (!string.IsNullOrEmpty(instructionOrigin) && instructionOrigin.Trim().Equals("NOP", StringComparison.OrdinalIgnoreCase))
                {
                    // Report the NOP instruction
                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_NOP, i, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                    // continue runs before the action flags are updated, so a NOP leaves
                    // hasPreviousAction and previousInstruction as they were.
                    continue;
                }

                // Indicates if the previous instruction is an action
                hasPreviousAction = isAction;

                // Blank entries also pass through here, so a blank line between an action and the
                // next instruction clears hasPreviousAction for that next instruction.
                isAction = false;

                if (!string.IsNullOrEmpty(instructionOrigin))
                {
                    // Remove leading spaces for the element
                    var cleanedOriginInstruction = Utils.CleanInstruction(instructionOrigin);

                    // Indicates if there is an error for this instruction
                    var hasError = CheckImmediateInstructionError(previousInstruction, cleanedOriginInstruction);

                    // CheckImmediateInstructionError returns an empty string when the pair of
                    // instructions is acceptable, and any other text becomes the message itself.
                    // When it reports, the END_BLK test below is skipped for this line.
                    if (hasError.Length > 0)
                    {
                        // If there is an error for this instruction
                        debugMessages.Add(new DebugMessageViewModelBase(hasError, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                    }

                    // END_BLK instruction
                    else if (cleanedOriginInstruction.StartsWith("END_BLK", StringComparison.OrdinalIgnoreCase) || cleanedOriginInstruction.StartsWith("END_BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                    {
                        // This instruction must be preceded by an action instruction
                        if (previousInstruction.StartsWith("OR") || previousInstruction.StartsWith("AND") || previousInstruction.StartsWith("XOR") || previousInstruction.StartsWith("LD") || previousInstruction.Equals(")") || previousInstruction.Equals("N") || previousInstruction.StartsWith("RISING") || previousInstruction.StartsWith("FALLING"))
                        {
                            // END_BLK right after an LD, AND, OR or XOR line, a ), an N, or a
                            // RISING or FALLING line means no action came in between, which is
                            // reported as a warning.
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_EndBlockNotPrecededByAction, i, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                        }
                    }

                    // Rules that apply from the first BLK on; because hasBlock is never reset,
                    // they also run on lines after END_BLK.
                    if (hasBlock)
                    {
                        // A function block cannot be nested in a block
                        var split = cleanedOriginInstruction.Split(new[] { "%" }, StringSplitOptions.RemoveEmptyEntries);
                        // Splitting on % yields two parts for a single-operand line: LD %TM1
                        // becomes LD and %TM1. A direct-access instruction on a whole block
                        // address with no dotted member means an FB nested in a block, whereas
                        // %TM1.Q is not flagged.
                        if (split.Length == 2)
                        {
                            var instruc = split[0].Trim();
                            var baseAd = "%" + split[1].Trim();

                            // InstructionConstants.FbDirectAccessInstructions decides which
                            // instructions count; the comparison with the instruction part is
                            // exact and case-sensitive.
                            if (InstructionConstants.FbDirectAccessInstructions.Any(instruc.Equals) && OperandTypeHelpers.IsFunctionBlock(baseAd) && !baseAd.Contains("."))
                            {
                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.IlValidation_Rule38_FbCannotBeNested, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                            }
                        }

                        // Valid instructions for BLK expression
                        if (!string.IsNullOrEmpty(currentBlock) && !currentBlock.StartsWith("BLK_UDFB"))
                        {
                            // Content rules apply only while a non-UDFB block is open, before
                            // OUT_BLK or END_BLK empties currentBlock.
                            hasError = CheckBlockInstruction(cleanedOriginInstruction);

                            if (hasError.Length > 0)
                            {
                                debugMessages.Add(new DebugMessageViewModelBase(hasError, i, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                            }
                        }

                        // For single FB block
                        if (blockNames.Count == 1)
                        {
                            // An AND or MPS right after an input reuses that input's load, so it
                            // adds to the balance and clears the flag; any other line is tested as
                            // an input of the single block.
                            if ((cleanedOriginInstruction.StartsWith("AND") || cleanedOriginInstruction.StartsWith("MPS")) && hasPreviousFbInput)
                            {
                                // The previous input load is shared with the next input
                                nextFbLoadCount++;
                                hasPreviousFbInput = false;
                            }
                            else
                            {
                                // Keep only the Fb name (without address)
                                var baseAddress = string.Empty;
                                // Trailing digits are removed only when the first digit is not at
                                // position 0. For example, %TM0 becomes %TM, while a name without
                                // digits, or one that starts with a digit, is used as it is.
                                if (blockNames[0].IndexOfAny("0123456789".ToCharArray()) > 0)
                                {
                                    baseAddress = blockNames[0].TrimEnd("0123456789".ToCharArray());
                                }
                                else
                                {
                                    baseAddress = blockNames[0];
                                }

                                var udfRelations = new UserFunctionPouRelation();
                                // Without a rung controller the relation object stays newly
                                // created, so UserToInternalUdfFormat receives no POU relations.
                                if (rungController != null)
                                {
                                    udfRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(rungController.PouController.Pou.Id, false);
                                }

                                baseAddress = UserToInternalUdfFormat(baseAddress, udfRelations, true);

                                // Check if the FB have an input
                                var function = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AllRegisteredFunctionBlockInstructions.FirstOrDefault(fb => fb.BaseAddress == baseAddress);
                                // The first registered FB with this base address supplies the
                                // input pattern. When no FB is found, or the FB has no inputs, the
                                // input checks are skipped and hasPreviousFbInput keeps its value.
                                if (function != null && function.Inputs.Any())
                                {
                                    var inputFound = false;

                                    var functionRegex = function.GetFunctionBlockInputRegex();

                                    var regMatch = functionRegex.Match(cleanedOriginInstruction);
                                    if (regMatch.Success)
                                    {
                                        inputFound = true;
                                        fbInputs.Add(cleanedOriginInstruction.ToUpperInvariant());

                                        if (!hasPreviousFbInput)
                                        {
                                            // Only the first input in a run of adjacent inputs
                                            // spends a load. For example, LD %I0.0 followed by two
                                            // input lines in a row lowers the balance once, from 1
                                            // to 0.
                                            nextFbLoadCount--;

                                            // A negative balance means there are more input runs
                                            // than loads; the flag keeps this to a single error
                                            // per rung.
                                            if (nextFbLoadCount < 0 && !hasPreviousInputWithoutLoadError)
                                            {
                                                // The input is not preceded by a load
                                                hasPreviousInputWithoutLoadError = true;
                                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidFunctionBlockInputWithoutLoad, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                                            }
                                        }
                                    }

                                    // Any non-input line in the single block resets the flag, so
                                    // only directly adjacent inputs share a load.
                                    hasPreviousFbInput = inputFound;
                                }
                            }
                        }
                    }

                    // "(" is in the current instruction
                    if (cleanedOriginInstruction.Contains("("))
                    {
                        // A bare ( is pushed so that its ) still balances, but it is reported as
                        // an error at once.
                        if (cleanedOriginInstruction.Trim().Equals("("))
                        {
                            // Contains only the opened parenthesis, we add it to the list of opened parentheses
                            parenthesesList.Push(cleanedOriginInstruction);

                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidOpeningParenthesis, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                        }

                        // Only AND( and OR( open a tracked group together with their operator;
                        // other text containing ( is not pushed.
                        if (cleanedOriginInstruction.Trim().StartsWith("AND(") ||
                            cleanedOriginInstruction.Trim().StartsWith("OR("))
                        {
                            // Contains an opened parenthesis with its operator
                            parenthesesList.Push(cleanedOriginInstruction);
                        }
                    }

                    // ")" is the current instruction
                    if (cleanedOriginInstruction.Trim().Equals(")"))
                    {
                        // An unmatched ) is reported, and the stack is left unchanged.
                        if (parenthesesList.Count <= 0)
                        {
                            // There is no opened parenthesis in the list
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidClosingParenthesis, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                        }
                        else
                        {
                            parenthesesList.Pop();
                        }
                    }

                    // Verification that there is no more than 32 nested parentheses
                    if (parenthesesList.Count > 32 && !hasPreviousErrorInExcessParens)
                    {
                        // Parenthesis counter is greater than 32
                        hasPreviousErrorInExcessParens = true;
                        // Index -1 ties the message to the rung; the flag prevents a repeat while
                        // the depth stays above 32.
                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.MaximumNestedParenthesesCountExceeded, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                    }

                    // MPS is the current instruction
                    if (cleanedOriginInstruction.StartsWith("MPS"))
                    {
                        // It is a start of stack instruction
                        stackCount++;
                    }

                    // MPP is the current instruction
                    if (cleanedOriginInstruction.StartsWith("MPP"))
                    {
                        // Check that we do not receive a MPP without a MPS before
                        if (stackCount <= 0)
                        {
                            // End of stack without a start of stack
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidEndStackInstruction, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                        }

                        // It an end of stack instruction
                        stackCount--;

                        // The stacked load is used by the next input
                        if (hasBlock && blockNames.Count == 1 && !loadFound)
                        {
                            // Before OUT_BLK in a single block, the value restored by MPP or MRD
                            // counts as one more load available to the next input.
                            nextFbLoadCount++;
                        }
                    }

                    // MRD is the current instruction
                    if (cleanedOriginInstruction.StartsWith("MRD"))
                    {
                        // Check that we receive a MRD after a MPS or a MRD
                        if (stackCount == 0)
                        {
                            // Misuse of middle stack instruction
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidMiddleStackInstruction, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                        }

                        // The stacked load is used by the next input
                        if (hasBlock && blockNames.Count == 1 && !loadFound)
                        {
                            // Same load accounting as for MPP: the value read back by MRD can feed
                            // the next input.
                            nextFbLoadCount++;
                        }
                    }

                    // No flag limits this check, so the message is added again for each further
                    // instruction processed while the depth stays above
                    // InstructionConstants.NestedStackLimitation.
                    if (stackCount > InstructionConstants.NestedStackLimitation)
                    {
                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.MaximumNestedStackCountExceeded, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                    }

                    // Load instruction or structured statement
                    if (cleanedOriginInstruction.StartsWith("LD", StringComparison.OrdinalIgnoreCase) ||
                        (cleanedOriginInstruction.StartsWith("IF", StringComparison.OrdinalIgnoreCase) && InstructionConstants.IfRegex.IsMatch(cleanedOriginInstruction)) ||
                        (cleanedOriginInstruction.StartsWith("ELSE", StringComparison.OrdinalIgnoreCase) && InstructionConstants.ElseRegex.IsMatch(cleanedOriginInstruction)) ||
                        (cleanedOriginInstruction.StartsWith("FOR", StringComparison.OrdinalIgnoreCase) && InstructionConstants.ForRegex.IsMatch(cleanedOriginInstruction)))
                    {
                        // IF, ELSE and FOR lines are counted as loads here in the same way as LD,
                        // so they also take part in the JMPC, ENDC and one-load rules.
                        loadCount++;

                        if (hasBlock && blockNames.Count == 1)
                        {
                            // After OUT_BLK an LD must read one of the block's outputs; before
                            // OUT_BLK it is a load waiting for an input.
                            if (loadFound)
                            {
                                // Keep only the Fb name (without address)
                                var baseAddress = string.Empty;
                                if (blockNames[0].IndexOfAny("0123456789".ToCharArray()) > 0)
                                {
                                    baseAddress = blockNames[0].TrimEnd("0123456789".ToCharArray());
                                }
                                else
                                {
                                    baseAddress = blockNames[0];
                                }

                                var udfRelations = new UserFunctionPouRelation();
                                if (rungController != null)
                                {
                                    udfRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(rungController.PouController.Pou.Id, false);
                                }

                                baseAddress = UserToInternalUdfFormat(baseAddress, udfRelations, true);

                                // Check if the FB have an output
                                var function = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AllRegisteredFunctionBlockInstructions.FirstOrDefault(fb => fb.BaseAddress == baseAddress);
                                // The output pattern of the first registered FB with this base
                                // address decides whether the LD is an output; when no such FB
                                // exists or it has no outputs, the line is not checked.
                                if (function != null && function.Outputs.Any())
                                {
                                    var outputFound = false;

                                    // Indicates if the instruction has an output for the right Fb
                                    var functionRegex = function.GetFunctionBlockOutputRegex();

                                    var regMatch = functionRegex.Match(cleanedOriginInstruction);
                                    if (regMatch.Success)
                                    {
                                        hasOut = true;
                                        outputFound = true;
                                        fbOutputs.Add(cleanedOriginInstruction.ToUpperInvariant());

                                        // The first output must directly follow OUT_BLK or an
                                        // OUT_BLK_UDFB line, and each later output needs an action
                                        // in between, as in OUT_BLK, LD <output>, ST %Q0.0, LD
                                        // <next output>.
                                        if (fbOutputs.Count == 1)
                                        {
                                            // If the current instruction is the first output, check that it follows OUT_BLK
                                            if (string.IsNullOrEmpty(previousInstruction) || (!previousInstruction.Equals("OUT_BLK") && !previousInstruction.StartsWith("OUT_BLK_UDFB")))
                                            {
                                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidInstructionBeforeFirstBlockOutput, i, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                                            }
                                        }
                                        else if (!hasPreviousAction)
                                        {
                                            // There is no action between 2 outputs
                                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.MissingActionAfterBlockOutput, i, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                                        }
                                    }

                                    // An LD after OUT_BLK that matches none of the block's outputs
                                    // is an error.
                                    if (!outputFound)
                                    {
                                        // The instruction using output FB is incorrect
                                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidFunctionBlockOutput, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                                    }
                                }
                            }
                            else
                            {
                                // A load before OUT_BLK waits to be consumed by an input.
                                nextFbLoadCount++;
                            }
                        }

                        // Indicates if a stacking instruction is ongoing
                        if (stackCount > 0)
                        {
                            // A new load while MPS is still open means the stack was never closed.
                            // The depth is reset so that the end-of-rung check does not report the
                            // same problem again.
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidEndStackInstructionMissing, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));

                            // Reset the stack
                            stackCount = 0;
                        }
                    }

                    // JMP instruction
                    else if (cleanedOriginInstruction.StartsWith("JMP", StringComparison.OrdinalIgnoreCase))
                    {
                        isAction = true; // Indicates that the instruction is an action
                        // Only the number of these entries is read after the loop; a single jump
                        // is enough to allow several loads on the rung.
                        additionalDebugMessages.Add(new DebugMessageViewModelBase(cleanedOriginInstruction, i, MessageLevel.Error, MessageSource.InstructionsList, false, true, false));

                        // Jump rules are skipped when there is no rung controller and in user
                        // function POUs.
                        if (rungController != null && !(rungController.PouController is UserFunctionPouController))
                        {
                            // JMPC needs a condition, and so at least one earlier load; an
                            // unconditional jump is wrong after any load.
                            if (cleanedOriginInstruction.StartsWith("JMPC", StringComparison.OrdinalIgnoreCase))
                            {
                                // A conditional jump needs a previous load
                                if (loadCount == 0)
                                {
                                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidConditionalJump, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                                }
                            }
                            else if (loadCount != 0)
                            {
                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidJump, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                            }
                        }
                    }

                    // END instruction
                    else if (cleanedOriginInstruction.StartsWith("END", StringComparison.OrdinalIgnoreCase) &&
                             !cleanedOriginInstruction.Contains("END_BLK") &&
                             !cleanedOriginInstruction.Contains("END_BLK_UDFB") &&
                             !cleanedOriginInstruction.Contains("ENDIF") &&
                             !cleanedOriginInstruction.Contains("ENDFOR"))
                    {
                        // END_BLK, ENDIF and ENDFOR lines also start with END but are excluded by
                        // the condition above.
                        isAction = true; // Indicates that the instruction is an action

                        // ENDC needs an earlier load. A plain END is wrong after a load, while
                        // lines starting with ENDT are exempt from that rule.
                        if (cleanedOriginInstruction.StartsWith("ENDC", StringComparison.OrdinalIgnoreCase))
                        {
                            // A conditional end needs a previous load
                            if (loadCount == 0)
                            {
                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidConditionalEnd, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                            }
                        }
                        else if (loadCount != 0 && !cleanedOriginInstruction.StartsWith("ENDT", StringComparison.OrdinalIgnoreCase))
                        {
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidEnd, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                        }
                    }

                    // %L labels
                    else if (cleanedOriginInstruction.StartsWith("%L", StringComparison.OrdinalIgnoreCase))
                    {
                        // Keep the label name without the ending character
                        var labelName = cleanedOriginInstruction.Trim();
                        // Drops the final character, so %L5: is stored as %L5.
                        labelInstructions.Add(labelName.Substring(0, labelName.Length - 1));
                    }

                    // SR part instruction
                    else if (cleanedOriginInstruction.StartsWith("SR", StringComparison.OrdinalIgnoreCase) && cleanedOriginInstruction.EndsWith(":", StringComparison.OrdinalIgnoreCase))
                    {
                        // SR part
                        currentSr = cleanedOriginInstruction;
                        // Any SR header lifts the one-load rule checked after the loop.
                        srCount++;
                    }

                    // SR call instruction
                    else if (cleanedOriginInstruction.StartsWith("SR", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.EndsWith(":", StringComparison.OrdinalIgnoreCase))
                    {
                        isAction = true; // Indicates that the instruction is an action

                        // A subroutine call inside an existing subroutine is not allowed
                        if (!string.IsNullOrEmpty(currentSr))
                        {
                            // The header text SR3: becomes SR3 and is compared, ignoring case,
                            // with SR followed by each periodic POU's number; each POU tested is
                            // cast to Subroutine. The call is reported only when such a subroutine
                            // exists in the current project.
                            var existingSubroutineInProject = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.PeriodicPous.FirstOrDefault(s => string.Equals("SR" + ((Subroutine)s).Number, currentSr.Replace(":", string.Empty), StringComparison.OrdinalIgnoreCase));
                            if (existingSubroutineInProject != null)
                            {
                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidSubroutineNestedCall, i, MessageLevel.Error, MessageSource.InstructionsList, false, true, false));
                            }
                        }
                    }

                    // BLK instructions
                    else if (cleanedOriginInstruction.StartsWith("BLK", StringComparison.OrdinalIgnoreCase) || cleanedOriginInstruction.StartsWith("BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                    {
                        // Remember the block instruction
                        currentBlock = cleanedOriginInstruction;

                        // BLK found needs to remember temp infos
                        hasBlock = true;

                        // A new block starts on its inputs; OUT_BLK sets this flag again.
                        loadFound = false;
                        // The BLK line is formatted and reduced to the block name that drives the
                        // three lookups below.
                        var fbName = GetBlockName(Utils.FormatInstruction(cleanedOriginInstruction), rungController);
                        // A null result means the name is not a predefined FB. In that case it is
                        // handled below as a classic block or a user-defined FB.
                        var functionBlock = FunctionBlockFactoryManager.Instance.CreateSingle(fbName);
                        // The classic blocks (%TM, %C, %R …) are known by the instruction factory
                        // registered under their base address.
                        var classicBlock = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AllRegisteredFunctionBlockInstructions.FirstOrDefault(fb => fb.BaseAddress == fbName.TrimEnd("0123456789".ToCharArray()) && fb.ProgramElementType != ProgramElementTypes.UserDefineFunctionBlock && fb.ProgramElementType != ProgramElementTypes.InstanceUserDefineFunctionBlock);

                        // Check if we have a predefined fb
                        if (functionBlock != null)
                        {
                            // Sort the inputs of the function
                            OrderedFbInputs = new List<string>();

                            // A factory FB takes precedence over a registered classic block and
                            // over the UDFB path; its uppercased input names define the expected
                            // input order.
                            foreach (var input in functionBlock.Inputs)
                            {
                                OrderedFbInputs.Add(input.VisibleName.ToUpperInvariant());
                            }

                            // Outputs are stored as LD followed by the uppercased name, so the
                            // order check can compare them directly with the output load lines.
                            OrderedFbOutputs = new List<string>();
                            foreach (var fbOutput in functionBlock.Outputs)
                            {
                                OrderedFbOutputs.Add("LD " + fbOutput.VisibleName.ToUpperInvariant());
                            }

                            // A predefined or classic block contributes exactly one name, which
                            // enables the single-block checks.
                            blockNames.Add(fbName);
                        }
                        else if (classicBlock != null)
                        {
                            // For a classic block, the registered input and output lists supply
                            // the expected orders in the same forms.
                            OrderedFbInputs = classicBlock.Inputs.Select(input => input.ToUpperInvariant()).ToList();
                            OrderedFbOutputs = classicBlock.Outputs.Select(output => "LD " + output.ToUpperInvariant()).ToList();
                            blockNames.Add(fbName);
                        }

                        // It's a UDFB
                        else
                        {
                            // For a UDFB, the expected orders come from every function block input
                            // and output the manager knows, not from this one block.
                            OrderedFbInputs = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().GetAllFunctionBlockInputs().ToList();
                            OrderedFbOutputs =
                                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().GetAllFunctionBlockOutputs().
                                Select(o => string.Format("LD {0}", o)).ToList();

                            // Element types whose base address is a part of the UDFB
                            var fbTargeted = new List<ProgramElementTypes>
                            {
                                ProgramElementTypes.IL_LD_AR,
                                ProgramElementTypes.IL_LD_AR_NOT,
                                ProgramElementTypes.IL_AND_AR,
                                ProgramElementTypes.IL_AND_AR_NOT,
                                ProgramElementTypes.IL_OR_AR,
                                ProgramElementTypes.IL_OR_AR_NOT,
                                ProgramElementTypes.IL_XOR_AR,
                                ProgramElementTypes.IL_XOR_AR_NOT,
                                ProgramElementTypes.IL_LD_FB_OUTPUT,
                                ProgramElementTypes.IL_ST_AR,
                                ProgramElementTypes.IL_ST_AR_NOT,
                                ProgramElementTypes.BLK_UDFB
                            };

                            // Base addresses of the UDFB-related ladder elements, passed to
                            // UtilParseString as the known parts used to split the block name.
                            var elementsInRungFb = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElements.OfType<LadderFunctionBlockProgramElement>().Where(l => fbTargeted.Contains(l.ElementType) && string.IsNullOrEmpty(l.BaseAddress) == false).Select(l => l.BaseAddress);

                            // Separate BLK line into valid components
                            var functionBlockInstruction = IlHelper.ConvertToDescriptors(fbName, false);
                            // Splitting on dots, with quotes given as the exclusion list, can
                            // yield several parts, each added to blockNames. With more than one
                            // part the single-block checks are skipped, and the multiple-block
                            // rule after the loop can apply.
                            var splitedName = UtilParseString(functionBlockInstruction, elementsInRungFb, ".", new List<string> { "\"" });
                            foreach (var elment in splitedName)
                            {
                                blockNames.Add(elment);
                                // currentBlock holds the whole BLK line here, so %MSG anywhere in
                                // it marks a message block.
                                if (currentBlock.Contains("%MSG"))
                                {
                                    // It is use to validate an UDFB with message block
                                    isMessageBlock = true;
                                }
                            }
                        }
                    }

                    // OUT_BLK or END_BLK instruction
                    else if (cleanedOriginInstruction.StartsWith("OUT_BLK", StringComparison.OrdinalIgnoreCase) || cleanedOriginInstruction.StartsWith("OUT_BLK_UDFB") || cleanedOriginInstruction.StartsWith("END_BLK", StringComparison.OrdinalIgnoreCase) || cleanedOriginInstruction.StartsWith("END_BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                    {
                        // OUT_BLK or END_BLK with no BLK earlier in the rung is an error.
                        if (!hasBlock)
                        {
                            // Add an error message
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidOutOrEndBlkWithoutBlk, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                        }

                        // Indicates if a stacking instruction is ongoing
                        if (stackCount > 0)
                        {
                            // An MPS still open at a block boundary is reported, and the depth is
                            // reset.
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidEndStackInstructionMissing, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));

                            // Reset the stack
                            stackCount = 0;
                        }

                        // Check that each load is used by an input
                        if (!loadFound && nextFbLoadCount != 0)
                        {
                            // Before OUT_BLK, a non-zero balance means a load fed no input or
                            // inputs outnumbered loads; once OUT_BLK has passed, the balance is no
                            // longer checked.
                            debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidBlockInputText, i, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                        }

                        // The block is a TM, FC, HSC, PLS or PWM
                        if (currentBlock.Contains("%TM") || currentBlock.Contains("%FC") || currentBlock.Contains("%HSC") || currentBlock.Contains("%PLS") || currentBlock.Contains("%PWM"))
                        {
                            // Check that an INPUT is present
                            if (!fbInputs.Contains("IN"))
                            {
                                // fbInputs holds whole uppercased input lines, so this test
                                // succeeds only when an input line reads exactly IN. Because
                                // OUT_BLK empties currentBlock, the check runs at OUT_BLK, or at
                                // an END_BLK reached without OUT_BLK. Index -1 is used because no
                                // single line is at fault.
                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.FunctionBlockInInputNotConnected, -1, MessageLevel.Warning, MessageSource.InstructionsList, false, true, false));
                            }
                        }

                        // MPP was the previous instruction
                        if (!hasPreviousAction && previousInstruction.Contains("MPP"))
                        {
                            // Only END_BLK directly after MPP, with no action in between, is
                            // warned; OUT_BLK after MPP is accepted.
                            if (cleanedOriginInstruction.StartsWith("END_BLK", StringComparison.OrdinalIgnoreCase) || cleanedOriginInstruction.StartsWith("END_BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                            {
                                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.MissingActionAfterBlockOutput, i, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                            }
                        }

                        // Clearing here ends the block-content rules and the IN check for this
                        // block.
                        currentBlock = string.Empty;

                        // The outputs of the block come next
                        if (cleanedOriginInstruction.StartsWith("OUT_BLK", StringComparison.OrdinalIgnoreCase) || cleanedOriginInstruction.StartsWith("OUT_BLK_UDFB"))
                        {
                            // From here on, an LD is treated as a block output and other non-logic
                            // lines as actions.
                            loadFound = true;
                        }
                    }

                    // Any other instruction after OUT_BLK is an action
                    else if (loadFound && !cleanedOriginInstruction.StartsWith("AND", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.StartsWith("OR", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.StartsWith("XOR", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.Equals("N", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.Equals("RISING", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.Equals("FALLING", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.Equals("MPS", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.Equals("MRD", StringComparison.OrdinalIgnoreCase) && !cleanedOriginInstruction.Equals("MPP", StringComparison.OrdinalIgnoreCase))
                    {
                        isAction = true; // Indicates that the instruction is an action
                    }

                    if (isAction)
                    {
                        // For single FB block
                        if (hasBlock && blockNames.Count == 1)
                        {
                            // Inside a single block after OUT_BLK, an action before any output has
                            // been loaded is an error, and its text includes the action
                            // instruction.
                            if (loadFound && !hasOut)
                            {
                                debugMessages.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.MissingOutputBeforeAction, cleanedOriginInstruction), i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                            }
                        }
                    }

                    // Runs after this line's push or pop, so an opening line is checked as part of
                    // its own group, and a ) line is checked only when an outer group remains
                    // open.
                    if (parenthesesList.Count > 0)
                    {
                        // Check that we are in a parenthesis
                        hasError = CheckParenthesisContains(cleanedOriginInstruction, parenthesesList);
                        if (hasError.Length > 0)
                        {
                            debugMessages.Add(new DebugMessageViewModelBase(hasError, i, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                        }
                    }

                    // Updated only for non-empty instructions, so the next line's checks see the
                    // last real instruction.
                    previousInstruction = cleanedOriginInstruction;

                    // The block is finished
                    if (cleanedOriginInstruction.StartsWith("END_BLK", StringComparison.OrdinalIgnoreCase) || cleanedOriginInstruction.StartsWith("END_BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                    {
                        // Clearing ends the single-block state, so the order checks after the loop
                        // see only the inputs and outputs collected after the last END_BLK.
                        blockNames.Clear();
                        fbInputs.Clear();
                        fbOutputs.Clear();
                    }
                }
            }

            // Any group left on the stack means a missing ), reported once for the rung.
            if (parenthesesList.Count != 0)
            {
                // Not all the parenthesis are closed, so we display an error
                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidClosingParenthesisMissing, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
            }

            // An MPS still open at the end of the rung is reported at index -1.
            if (stackCount > 0)
            {
                debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidEndStackInstructionMissing, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
            }

            // Block rungs are checked against placement and order rules; rungs without any BLK get
            // the plain first-instruction and one-load rules in the else branch.
            if (hasBlock)
            {
                // Check if the first instruction of the block is correct
                if (!firstInstruction.Contains("BLK") &&
                    (values.Count <= 1 || values[1] == null || !values[1].StartsWith("BLK_UDFB")) &&
                    (!firstInstruction.StartsWith("%L") && !firstInstruction.StartsWith("=*=") && !firstInstruction.StartsWith("-*-") || values.Count > 1 && values[1] != null && !values[1].Contains("BLK") && !values[1].Contains("BLK_UDFB")))
                {
                    // Accepted when the first instruction contains BLK, when the second entry
                    // starts with BLK_UDFB, or when the first is a %L, =*= or -*- line that is
                    // either alone or followed by an entry containing BLK; so %L1:, BLK %TM0
                    // passes. values[1] is the raw second entry, not the next non-NOP one.
                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidBlockFirstInstructionText, 0, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                }

                // A block rung must end with END_BLK or an END_BLK_UDFB line, tested on the last
                // non-empty entry without cleaning.
                if (string.IsNullOrEmpty(lastInstruction) || !(lastInstruction.StartsWith("END_BLK") || lastInstruction.StartsWith("END_BLK_UDFB")))
                {
                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidBlockLastInstructionText, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                }

                // Check FB inputs
                if (!OrderedFbInputs.Where(io => fbInputs.Contains(io)).SequenceEqual(fbInputs))
                {
                    // Filtering the expected order down to the inputs actually used, then
                    // comparing it with the written list, catches misordered, repeated or unknown
                    // inputs. With expected IN, R, writing R, IN filters to IN, R and differs, and
                    // writing IN, IN filters to IN and also differs.
                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidBlockInputsOrder, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                }

                // Check FB outputs
                if (isMessageBlock)
                {
                    // Message blocks are compared against OrderedMessageOutputs instead of the
                    // output order set at BLK.
                    if (!OrderedMessageOutputs.Where(io => fbOutputs.Contains(io)).SequenceEqual(fbOutputs))
                    {
                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidBlockOutputsOrder, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                    }
                }
                else if (!OrderedFbOutputs.Where(io => fbOutputs.Contains(io)).SequenceEqual(fbOutputs))
                {
                    // Same filtered comparison for outputs, using the LD-prefixed forms stored at
                    // BLK; these class-level lists hold whatever the last BLK of the rung
                    // assigned.
                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidBlockOutputsOrder, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                }
            }
            else
            {
                // Without a block, the first real instruction must be an LD, a label, an SR
                // header, a jump, an END-type line other than exactly ENDT, a step marker, or an
                // IF, ELSE or FOR line matching its pattern.
                if (!firstInstruction.StartsWith("LD", StringComparison.OrdinalIgnoreCase) && !firstInstruction.StartsWith("%L", StringComparison.OrdinalIgnoreCase) && !(firstInstruction.StartsWith("SR", StringComparison.OrdinalIgnoreCase) && firstInstruction.EndsWith(":", StringComparison.OrdinalIgnoreCase)) && (!firstInstruction.StartsWith("END", StringComparison.OrdinalIgnoreCase) || firstInstruction.Equals("ENDT", StringComparison.OrdinalIgnoreCase)) && !firstInstruction.StartsWith("JMP", StringComparison.OrdinalIgnoreCase) && !firstInstruction.StartsWith("=*=", StringComparison.OrdinalIgnoreCase) && !firstInstruction.StartsWith("-*-", StringComparison.OrdinalIgnoreCase) && !(firstInstruction.StartsWith("IF", StringComparison.OrdinalIgnoreCase) && InstructionConstants.IfRegex.IsMatch(firstInstruction)) && !(firstInstruction.StartsWith("ELSE", StringComparison.OrdinalIgnoreCase) && InstructionConstants.ElseRegex.IsMatch(firstInstruction)) && !(firstInstruction.StartsWith("FOR", StringComparison.OrdinalIgnoreCase) && InstructionConstants.ForRegex.IsMatch(firstInstruction)))
                {
                    // A rung made only of bracketed assignments containing := and of NOPs is
                    // accepted whatever it starts with; for example, [%MW0 := 5] alone raises no
                    // error.
                    if (values.All(inst => inst.StartsWith("[") && inst.EndsWith("]") && inst.Contains(":=") || inst.Equals("NOP", StringComparison.OrdinalIgnoreCase)) == false)
                    {
                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidFirstInstruction, indexFirstInstruction, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                    }
                }

                // More than one load is an error unless a JMP appeared or an SR header exists. For
                // example, LD %I0.0, ST %Q0.0, LD %I0.1, ST %Q0.1 gives loadCount 2 and is
                // reported at the first instruction.
                if (loadCount > 1 && additionalDebugMessages.Count < 1 && srCount == 0)
                {
                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidOnlyOneLoadPossible, indexFirstInstruction, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                }
            }

            // Verifiying all labels
            var errorLabels = CheckLabelInstructions(labelInstructions);
            // Each text returned by CheckLabelInstructions becomes an error for the whole rung.
            foreach (var label in errorLabels)
            {
                debugMessages.Add(new DebugMessageViewModelBase(label, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
            }

            // Two or more names still in blockNames, or more than one END_BLK or OUT_BLK line
            // (exact text, or the UDFB forms by prefix), mean several blocks on one rung. This is
            // an error unless the project's management level supports blocks in series.
            if (blockNames.Count > 1 || values.Count(s => s.Equals("END_BLK") || s.StartsWith("END_BLK_UDFB")) > 1 || values.Count(s => s.Equals("OUT_BLK") || s.StartsWith("OUT_BLK_UDFB")) > 1)
            {
                if (!Supports.SupportsMultiFbInSerial(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                {
                    // Add an error message
                    debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidMultipleBlockExist, -1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                }
            }

            if (!string.IsNullOrEmpty(lastInstruction) && !hasBlock)
            {
                // A rung without a block must not end on a step marker: a lone marker and a marker
                // after other lines get different messages. values.Count - 1 is the index of
                // lastInstruction here, since trailing blanks were removed.
                if (lastInstruction.StartsWith("=*=") || lastInstruction.StartsWith("-*-"))
                {
                    if (values.Count == 1)
                    {
                        // A step alone is present on the rung
                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidLabelNextInstruction, indexFirstInstruction, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                    }
                    else
                    {
                        // A step declaration in last position
                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidGrafcetStepDeclarationInLastInstruction, values.Count - 1, MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                    }
                }
                else
                {
                    // Allowed starts of a final instruction, compared case-sensitively; R, S, ST
                    // and STN carry a trailing space, so longer words such as RISING do not match
                    // them.
                    var prefix = new List<string>
                                     {
                                        "R ",
                                        "S ",
                                        "ST ",
                                        "STN ",
                                        "JMP",
                                        "NOP",
                                        "END",
                                        "#",
                                        "#D",
                                        "SR",
                                        "THEN",
                                        "ENDIF",
                                        "ENDFOR",
                                        "INIT_INSTANCES"
                                     };
                    // A final line matching none of these prefixes and not wrapped in [ ] gets a
                    // warning at the last index; for example, a rung ending in AND %I0.1 is
                    // reported.
                    if (prefix.Any(lastInstruction.StartsWith) == false && (!lastInstruction.StartsWith("[") || !lastInstruction.EndsWith("]")))
                    {
                        debugMessages.Add(new DebugMessageViewModelBase(LocalizationResources.InvalidLastNonStorageInstruction, values.Count - 1, MessageLevel.Warning, MessageSource.InstructionsList, true, true, false));
                    }
                }
            }

            // Opening IF, ELSE and FOR lines, found by case-sensitive prefix and pattern; the
            // query is lazy and runs again for Count and for First.
            var openingStatements = values.Where(v =>
                                        v.StartsWith("IF") && InstructionConstants.IfRegex.IsMatch(v) ||
                                        v.StartsWith("ELSE") && InstructionConstants.ElseRegex.IsMatch(v) ||
                                        v.StartsWith("FOR") && InstructionConstants.ForRegex.IsMatch(v));

            // The position rule applies only when exactly one opening statement exists.
            if (openingStatements.Count() == 1)
            {
                // The first entry whose text differs from firstInstruction and is neither empty
                // nor NOP; because it is compared by value, repeats of the first text are skipped
                // too.
                var nextInstruction = values.FirstOrDefault(v =>
                                                  v != firstInstruction &&
                                                  string.IsNullOrEmpty(v) == false &&
                                                  v.Trim().Equals("NOP", StringComparison.OrdinalIgnoreCase) == false);

                // The opening statement must be the first instruction unless the rung starts with
                // BLK, or starts with an LD ending in " 1" whose next distinct instruction starts
                // with BLK_UDFB. values.IndexOf points the message at the statement's first
                // occurrence.
                if (firstInstruction.StartsWith("BLK") == false &&
                    (nextInstruction == null || !firstInstruction.StartsWith("LD") || !firstInstruction.EndsWith(" 1") || !nextInstruction.StartsWith("BLK_UDFB")) &&
                    firstInstruction != openingStatements.First())
                {
                    debugMessages.Add(new DebugMessageViewModelBase("Must be the first instruction of the rung", values.IndexOf(openingStatements.First()), MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
                }
            }

            var closingStatements = values.Where(
                                        v =>
                                        v.StartsWith("THEN") && InstructionConstants.ThenRegex.IsMatch(v) ||
                                        v.StartsWith("ENDIF") && InstructionConstants.EndIfRegex.IsMatch(v) ||
                                        v.StartsWith("ENDFOR") && InstructionConstants.EndForRegex.IsMatch(v));

            // When exactly one THEN, ENDIF or ENDFOR exists, it must be the last non-empty entry,
            // unless the rung ends with END_BLK.
            if (closingStatements.Count() == 1 &&
                !lastInstruction.StartsWith("END_BLK") &&
                !lastInstruction.StartsWith("END_BLK_UDFB") &&
                lastInstruction != closingStatements.First())
            {
                debugMessages.Add(new DebugMessageViewModelBase("Must be the last instruction of the rung", values.IndexOf(closingStatements.First()), MessageLevel.Error, MessageSource.InstructionsList, true, true, false));
            }

            // Errors and warnings are returned together in one list, told apart by their
            // MessageLevel.
            return debugMessages;
        }

        #endregion

        #endregion
    }
}
