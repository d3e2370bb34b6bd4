/*
 * Checks ladder and Instruction List rungs and turns rule breaches into debug messages, as part of
 * the partial ProgramValidationService. CheckStrangeLadder looks down a ladder column from an
 * element that has only a downward connection and warns when it meets a matching upward
 * connection, which would make the power flow run in reverse. ValidateRungIlProgram first runs
 * per-line checks that write IsValid, ValidationMessage and HasWarning on each instruction line,
 * and can also set or clear the rung's label. It then runs InstructionValidator over the whole
 * list and merges the per-line results into that message list. Because of that order, the flags
 * set in the first pass decide which extra messages the second pass adds.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using ProgramValidation;
    using Controllers;
    using Controllers.ModuleProgramWorkspace;
    using Controllers.ModuleProgramWorkspace.Debug;
    using Controllers.ModuleProgramWorkspace.IL;
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Controllers.ModuleProgramWorkspace.Program.Pou;
    using Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
    using Entities;
    using Entities.Program;
    using Entities.Program.Pou;
    using Entities.Program.Pou.Grafcet;
    using Entities.Program.Pou.UserFunction;
    using Resources;
    using Microsoft.Practices.ServiceLocation;

    /// <summary>
    ///     Provides methods for program validation.
    /// </summary>
    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        ///     Validates LD strange cases.
        /// </summary>
        /// <param name="element">LD element to validate</param>
        /// <param name="rungController">Rung that the element belongs to</param>
        /// <returns>A message for the debug if the element does not follow the validation rule</returns>
        private static IEnumerable<DebugMessageViewModel> CheckStrangeLadder(LadderElementViewModel element, RungController rungController)
        {
            // The result has no entries when the element is not a reverse-flow case, and at most
            // one entry otherwise.
            var messageList = new List<DebugMessageViewModel>();

            // Only elements whose connection set is exactly LowerOutput or exactly LowerInput are
            // checked; combined flags fail the equality test and are skipped.
            if (element.Connections == Connections.LowerOutput || element.Connections == Connections.LowerInput)
            {
                // For a vertical downflow, searches for an element near this one wich is an empty wire
                // with a vertical upflow.
                var upFlow = element.Connections & ~Connections.InputOrLowerInput | Connections.UpperOutput;
                // Operator precedence applies & before |, so this is (Connections &
                // ~InputOrLowerInput) | UpperOutput. The input-side bits are cleared and the upper
                // output bit is added, which gives the flags the facing element must have.
                int upperRow = element.Row + 1;
                var targetElement = rungController.LadderElements.GetItemFromCell(upperRow, element.Column);

                // Plain wires carrying both horizontal flow and an upper output are pass-through
                // segments, so the scan moves further down past them until it reaches some other
                // element or an empty cell.
                while (targetElement != null
                       && targetElement.ElementType == ProgramElementTypes.Wire
                       && targetElement.Connections == (Connections.InputOutput | Connections.UpperOutput))
                {
                    // upperRow is incremented before the lookup, so each pass reads the next row
                    // down in the same column.
                    targetElement = rungController.LadderElements.GetItemFromCell(++upperRow, element.Column);
                }

                // A warning is raised only when the first element that is not a pass-through wire
                // has exactly the upFlow flags. A null cell, or any other flag set, ends the check
                // with no message.
                if (targetElement != null && targetElement.Connections == upFlow)
                {
                    // If upFlow carries DownwardFlow, the starting element is reported; otherwise
                    // the lower element that was found is reported.
                    var errorElement = upFlow.HasFlag(Connections.DownwardFlow) ? element : targetElement;
                    messageList.Add(new DebugMessageViewModel(new DebugMessageViewModelBase(
                                                                  LocalizationResources.LadderInvalidReverseFlow,
                                                                  errorElement,
                                                                  MessageLevel.Warning,
                                                              MessageSource.RungConsistency)));
                }
            }

            return messageList;
        }

        /// <summary>
        ///     Validates an IL rung by checking against the language's syntax and semantics.
        /// </summary>
        /// <param name="rungController">The rung controller holding the pou text</param>
        /// <returns>
        ///     A collection of <see cref="DebugMessageViewModelBase" />.
        /// </returns>
        private IEnumerable<DebugMessageViewModelBase> ValidateRungIlProgram(IRungController rungController)
        {
            var isFirstInstruction = true;

            // Lines with empty text, and lines marked as being removed, take no part in
            // validation, in index calculations or in the list checker.
            var instructions =
                rungController.InstructionLines.Where(
                    i => !string.IsNullOrEmpty(i.InstText) && !i.IsBeingRemoved).ToList();

            // Finds the last index whitout END_BLK or END_BLK_UDFB before
            var lastInstructionIndex = instructions.Count - 1;
            // With zero or one instruction the index is left as it is, so a single-line rung never
            // has a trailing END_BLK dropped.
            if (lastInstructionIndex > 0)
            {
                if (!string.IsNullOrEmpty(instructions.Last().InstText))
                {
                    if (instructions.Last().InstText.Contains("END_BLK") || instructions.Last().InstText.Contains("END_BLK_UDFB"))
                    {
                        lastInstructionIndex--;
                    }
                }
            }

            for (var i = 0; i < instructions.Count; i++)
            {
                var instruction = instructions.ElementAt(i);
                // Lines the rung controller reports as not to be validated skip every per-line
                // check, and they also do not use up the first-instruction slot for rule MD-40/44.
                if (!rungController.InstructionContainsIndexNotToBeValidated(instruction.SerialNumber))
                {
                    // Runs the general instruction check before the POU-specific rules below.
                    // Those rules rely on its result: the label checks act only when IsValid is
                    // true.
                    this.ValidateInstruction(rungController, instruction);

                    // If there is an instruction reference to another pou or task
                    // this is an invalid IL
                    if (!string.IsNullOrEmpty(instruction.InstText))
                    {
                        // StartsWith("JMP") already matches JMPC and JMPCN. So inside a
                        // UserFunctionPou any jump whose text contains %L takes this branch, and
                        // the jump-position rule further down is not applied to it.
                        if (rungController.PouController != null && rungController.PouController.Pou is UserFunctionPou &&
                            ((instruction.InstText.StartsWith("JMP") && instruction.InstText.Contains("%L")) ||
                             (instruction.InstText.StartsWith("JMPC") && instruction.InstText.Contains("%L")) ||
                             (instruction.InstText.StartsWith("JMPCN") && instruction.InstText.Contains("%L"))))
                        {
                            // Example: "JMP %L5" splits into "JMP " and "5". int.TryParse accepts
                            // "5", so the jump to a numbered label is rejected inside the user
                            // function POU.
                            var instParameters = instruction.InstText.Split(new[] { "%L" }, StringSplitOptions.None);

                            if (instParameters.Count() > 1 && int.TryParse(instParameters[1], out _))
                            {
                                instruction.IsValid = false;
                                instruction.ValidationMessage = LocalizationResources.SubroutineUsingInUdfPouMessage;
                            }
                        }
                        else if (instruction.InstText.StartsWith("JMP") && instructions.IndexOf(instruction) != lastInstructionIndex)
                        {
                            // Any other JMP must sit at lastInstructionIndex. A JMP placed before
                            // a trailing END_BLK is allowed because of the adjustment above.
                            instruction.IsValid = false;
                            instruction.ValidationMessage = LocalizationResources.JumpNotLastInstruction;
                            // HasWarning set here is read in the final loop, where it turns this
                            // message into MessageLevel.Error instead of Warning.
                            instruction.HasWarning = true;
                        }
                        else if (instruction.InstText.StartsWith("SR"))
                        {
                            // Every free POU of the current project is cast to Subroutine in the
                            // match below. The text "SR" plus its number is compared with the
                            // whole instruction text, ignoring case, so "sr3" matches subroutine
                            // 3.
                            var pous = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.FreePous;
                            var subroutine = pous.FirstOrDefault(
                                    s => string.Equals("SR" + ((Subroutine)s).Number, instruction.InstText, StringComparison.OrdinalIgnoreCase));

                            // When no free POU matches, or the rung has no POU controller, the SR
                            // call gets no rule from this branch.
                            if (subroutine != null && rungController.PouController != null)
                            {
                                // An SR call is rejected inside a Subroutine POU unless that POU
                                // is also a PeriodicPou. It is also rejected inside a user
                                // function POU.
                                if (rungController.PouController.Pou is Subroutine &&
                                    !(rungController.PouController.Pou is PeriodicPou))
                                {
                                    instruction.IsValid = false;
                                    instruction.ValidationMessage = LocalizationResources.InvalidSubroutineNestedCall;
                                }
                                else if (rungController.PouController.Pou is UserFunctionPou)
                                {
                                    instruction.IsValid = false;
                                    instruction.ValidationMessage = LocalizationResources.SubroutineUsingInUdfPouMessage;
                                }
                            }
                        }
                        else if (ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GrafcetControllers.Any())
                        {
                            // This branch is reached only when at least one Grafcet controller
                            // exists in the workspace. Set or reset instructions whose text
                            // contains %X are then rejected.
                            if (instruction.InstText.StartsWith("S" + " ") || instruction.InstText.StartsWith("R" + " "))
                            {
                                if (instruction.InstText.Contains("%X"))
                                {
                                    instruction.IsValid = false;
                                    instruction.ValidationMessage = LocalizationResources.LadderRungInvalidGrafcetInstruction;
                                }
                            }

                            // POST, and lines starting with -*- or =*=, are rejected while Grafcet
                            // controllers exist; the message quotes the source text without
                            // separators.
                            if (instruction.InstText.Trim().StartsWith("POST", StringComparison.OrdinalIgnoreCase) ||
                                instruction.InstText.Trim().StartsWith("-*-", StringComparison.OrdinalIgnoreCase) ||
                                instruction.InstText.Trim().StartsWith("=*=", StringComparison.OrdinalIgnoreCase))
                            {
                                if (ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GrafcetControllers.Any())
                                {
                                    instruction.IsValid = false;
                                    instruction.ValidationMessage = string.Format(LocalizationResources.GrafcetInstructionForbidden, instruction.SourceWithoutSeparators);
                                }
                            }
                        }
                    }

                    // Rule MD-40/44
                    if (isFirstInstruction && !string.IsNullOrEmpty(instruction.InstText) &&
                        !instruction.InstText.Equals("NOP", StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the first non-empty line that is not NOP gets this block; after it,
                        // the flag is false for the rest of the rung.
                        isFirstInstruction = false;

                        // In a Program POU, a first line starting with %L, -*- or =*= is treated
                        // as a label definition. Any other first line clears the rung label.
                        if (rungController.ParentPouType == PouType.Program)
                        {
                            if (instruction.InstText.Trim().StartsWith("%L", StringComparison.OrdinalIgnoreCase) ||
                                instruction.InstText.Trim().StartsWith("-*-", StringComparison.OrdinalIgnoreCase) ||
                                instruction.InstText.Trim().StartsWith("=*=", StringComparison.OrdinalIgnoreCase))
                            {
                                // Only lines that are still valid are handled as labels, so a
                                // label line already rejected by ValidateInstruction leaves the
                                // rung label untouched.
                                if (instruction.IsValid != null && instruction.IsValid.Value)
                                {
                                    // A label on the first rung of the POU is rejected and the
                                    // rung label is cleared. The first rung must start with
                                    // executable code instead.
                                    if (rungController.IsFirstRungOfPou)
                                    {
                                        instruction.IsValid = false;
                                        instruction.ValidationMessage = string.Format(
                                            CultureInfo.CurrentCulture,
                                            LocalizationResources.LdOrBlkMustFollowLabelOrSubroutineDefinition);
                                        rungController.Label = string.Empty;
                                    }
                                    else
                                    {
                                        // The label is the text before the first colon, with "!"
                                        // and spaces removed. A space is then put back after a -*-
                                        // or =*= marker. Example: "%L 12:" becomes "%L12", and
                                        // "-*- 2" becomes "-*-2" and then "-*- 2".
                                        var label = instruction.InstText.Trim().Split(new[] { ":" }, StringSplitOptions.None)[0].Replace("!", string.Empty).Replace(" ", string.Empty).Replace("-*-", "-*- ").Replace("=*=", "=*= ");
                                        // The second argument is false, and the out flag reports a
                                        // clash with a label already in use. In that case the line
                                        // is rejected and the clashing label is named in the
                                        // message.
                                        rungController.UpdateEntityLabel(label, false, out var isLabelAlreayUsed);
                                        if (isLabelAlreayUsed)
                                        {
                                            instruction.IsValid = false;
                                            instruction.ValidationMessage = string.Format(
                                                CultureInfo.CurrentCulture,
                                                LocalizationResources.LadderRungLabelAlreayUsed, label);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                rungController.Label = string.Empty;
                                if (rungController.IsFirstRungOfPou)
                                {
                                    // On the first rung of a Program POU the first line must start
                                    // with LD or BLK (which also covers BLK_UDFB), or be an IF
                                    // that IfRegex matches.
                                    if (!instruction.InstText.Trim().StartsWith("LD", StringComparison.OrdinalIgnoreCase) &&
                                        !instruction.InstText.Trim().StartsWith("BLK", StringComparison.OrdinalIgnoreCase) &&
                                        !instruction.InstText.Trim().StartsWith("BLK_UDFB", StringComparison.OrdinalIgnoreCase) &&
                                        !(instruction.InstText.Trim().StartsWith("IF", StringComparison.OrdinalIgnoreCase) && InstructionConstants.IfRegex.IsMatch(instruction.InstText.Trim())))
                                    {
                                        instruction.IsValid = false;
                                        instruction.ValidationMessage = string.Format(
                                            CultureInfo.CurrentCulture,
                                            LocalizationResources.LdOrBlkMustFollowLabelOrSubroutineDefinition);
                                    }
                                }
                            }
                        }
                        else if (rungController.ParentPouType == PouType.Function)
                        {
                            // In a Function POU only %L counts as a label. The -*- and =*= markers
                            // fall into the else branch and must then satisfy the LD/BLK rule.
                            if (instruction.InstText.Trim().StartsWith("%L", StringComparison.OrdinalIgnoreCase))
                            {
                                if (instruction.IsValid != null && instruction.IsValid.Value)
                                {
                                    if (rungController.IsFirstRungOfPou)
                                    {
                                        instruction.IsValid = false;
                                        instruction.ValidationMessage = string.Format(
                                            CultureInfo.CurrentCulture,
                                            LocalizationResources.LabelDefinitionForbiddenFirstRungStepPou);
                                        rungController.Label = string.Empty;
                                    }
                                    else
                                    {
                                        // Same label extraction as for programs, without the
                                        // marker spacing, because only %L labels reach this point.
                                        var label = instruction.InstText.Trim().Split(new[] { ":" }, StringSplitOptions.None)[0].Replace("!", string.Empty).Replace(" ", string.Empty);
                                        rungController.UpdateEntityLabel(label, false, out var isLabelAlreayUsed);
                                        if (isLabelAlreayUsed)
                                        {
                                            instruction.IsValid = false;
                                            instruction.ValidationMessage = string.Format(
                                                CultureInfo.CurrentCulture,
                                                LocalizationResources.LadderRungLabelAlreayUsed, label);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                rungController.Label = string.Empty;
                                if (rungController.IsFirstRungOfPou)
                                {
                                    if (!instruction.InstText.Trim().StartsWith("LD", StringComparison.OrdinalIgnoreCase) &&
                                        !instruction.InstText.Trim().StartsWith("BLK", StringComparison.OrdinalIgnoreCase) &&
                                        !instruction.InstText.Trim().StartsWith("BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                                    {
                                        instruction.IsValid = false;
                                        instruction.ValidationMessage = string.Format(
                                            CultureInfo.CurrentCulture,
                                            LocalizationResources.LdOrBlkMustFollowLabelOrSubroutineDefinition);
                                    }
                                }
                            }
                        }
                        else if (rungController.ParentPouType == PouType.Transition)
                        {
                            // In a Transition POU any valid %L label on the first line is
                            // rejected, whichever rung it is in, and the rung label is cleared.
                            if (instruction.InstText.Trim().StartsWith("%L", StringComparison.OrdinalIgnoreCase))
                            {
                                if (instruction.IsValid != null && instruction.IsValid.Value)
                                {
                                    instruction.IsValid = false;
                                    instruction.ValidationMessage = string.Format(
                                        CultureInfo.CurrentCulture,
                                        LocalizationResources.LabelDefinitionForbiddenTransitionRung);
                                    rungController.Label = string.Empty;
                                }
                            }
                            else
                            {
                                // Non-label first lines of a transition clear the label, and on
                                // the first rung they must start with LD or BLK, with no IF form
                                // allowed.
                                rungController.Label = string.Empty;
                                if (rungController.IsFirstRungOfPou)
                                {
                                    if (!instruction.InstText.Trim().StartsWith("LD", StringComparison.OrdinalIgnoreCase) &&
                                        !instruction.InstText.Trim().StartsWith("BLK", StringComparison.OrdinalIgnoreCase) &&
                                        !instruction.InstText.Trim().StartsWith("BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                                    {
                                        instruction.IsValid = false;
                                        instruction.ValidationMessage = string.Format(
                                            CultureInfo.CurrentCulture,
                                            LocalizationResources.LdOrBlkMustFollowLabelOrSubroutineDefinition);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The list checker receives the text of every filtered line, including the ones
            // skipped by the per-line checks. Its messages form the base of the returned
            // collection.
            var instCheckMessages = InstructionValidator.IsValidInstructionList(instructions.Select(instr => instr.InstText).ToList(), rungController);

            if (instructions.Any())
            {
                foreach (var instruction in instructions)
                {
                    // A null IsValid is treated like false, so lines with no verdict also get a
                    // message.
                    if (instruction.IsValid == null || !instruction.IsValid.Value)
                    {
                        // A line already holding a Warning-level message from the list checker
                        // does not get a second one from its own ValidationMessage.
                        if (!string.IsNullOrEmpty(instruction.InstText) && !instCheckMessages.Any(e => e.InstructionLine == instruction.SerialNumber && e.Level == MessageLevel.Warning))
                        {
                            // A lone "LD" is not reported when the rung has fewer than two
                            // non-empty lines; this count reads all InstructionLines, including
                            // those being removed. Any other invalid line is always reported.
                            if (!instruction.InstText.Trim().Equals("LD", StringComparison.OrdinalIgnoreCase) ||
                                rungController.InstructionLines.Count(i => !string.IsNullOrEmpty(i.InstText)) >= 2)
                            {
                                // The level is reversed relative to the flag name: lines with
                                // HasWarning become Error, and all others become Warning. The
                                // fourth argument is the negation of IsReversible.
                                instCheckMessages.Add(new DebugMessageViewModelBase(instruction.ValidationMessage, instruction.SerialNumber, instruction.HasWarning ? MessageLevel.Error : MessageLevel.Warning, MessageSource.InstructionsList, !instruction.IsReversible, true));
                            }
                        }
                    }
                }
            }
            else if (SoMachineBasicContext.Instance.ApplicationContext.IsConnected && instCheckMessages.Count == 1)
            {
                // With no instructions, while the application is connected, a single checker
                // message is replaced by a copy with Warning level and Conversion source. Its text
                // and line number are kept.
                var message = instCheckMessages.First();
                instCheckMessages.Clear();
                instCheckMessages.Add(new DebugMessageViewModelBase(message.Message, message.InstructionLine, MessageLevel.Warning, MessageSource.Conversion, true, true));
            }

            // The returned list holds the checker messages plus any per-line messages added above.
            return instCheckMessages;
        }
    }
}
