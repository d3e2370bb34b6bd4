/*
 * Validates one parsed IL instruction against the current project and returns an
 * InstructionValidationResult. The result starts valid and gains at most one error, because every
 * failing check adds its message and returns at once. Checks run in a fixed order: whole-line
 * checks on fullValue (edge counts, schedule fields), then per-token structural rules (subroutine
 * calls, Grafcet steps, ENDT, IF/THEN/ELSE/ENDIF/FOR/ENDFOR placement, transition-rung limits),
 * then per-word operand checks, and finally operation or comparison validation of the whole
 * instruction. Services come from the service locator, and project data from
 * SoMachineBasicContext.Instance.CurrentProject, whose management level gates several features.
 * SR, # and %X words end validation early even when they pass.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
    using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
    using Microsoft.Practices.ServiceLocation;
    using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using Entities = JaldeMex.Automation.SoMachineBasic.Entities;

    /// <summary>
    /// Utility class to validate instruction in order to check it doesnt depass object limitations like counted pou blocks ....
    /// </summary>
    public static partial class InstructionValidator
    {
        /// <summary>
        /// Check the instruction with the given text (unique label)
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="fullValue">The full value.</param>
        /// <param name="useSymbol">The flag for compile with symbols.</param>
        /// <param name="rungController">The current rung controller.</param>
        /// <param name="fullRungInstructions">The full instructions collection.</param> 
        /// <returns>An InstructionValidationResult</returns>           
        private static InstructionValidationResult ExternalCheck(ILText text, string fullValue, bool useSymbol, IRungController rungController, IEnumerable<string> fullRungInstructions)
        {
            // Resolved from the rung's POU controller only when a rung controller is given. With
            // null, every type test on currentPou below is false and the Grafcet controller
            // lookups guarded by currentPou != null are skipped, so POU-kind rules do not apply.
            ProgramOrganizationUnits currentPou = null;
            if (rungController != null)
            {
                currentPou = rungController.PouController.Pou;
            }

            // The result is bound to the rung controller, which may be null, and carries the IL
            // text being checked.
            InstructionValidationResult result = new InstructionValidationResult(rungController)
            {
                IlText = text
            };

            // Marked valid before any check runs. Each failing check below adds exactly one
            // message and returns immediately, so the first failing rule in source order decides
            // the outcome and this method never adds a second error.
            result.SetIsValid();
            // Without a service locator no check runs at all, and the result built above is
            // returned still marked valid.
            if ((ServiceLocator.Current != null))
            {
                // Every operand lookup and the final operation and comparison checks go through
                // this service. If it cannot be resolved, the instruction is rejected at once
                // instead of being passed unchecked.
                IValidationService validation = ServiceLocator.Current.GetInstance<IValidationService>();
                if (validation == null)
                {
                    result.AddError(LocalizationResources.CannotValidateInstruction_ValidationServiceNotFound, false);
                    return result;
                }

                // Edge checks apply only when the full line begins with RISING or FALLING in that
                // exact case. The current project's management level must support edges before
                // their indexes are examined.
                bool isRisingFalling = fullValue.StartsWith("RISING") || fullValue.StartsWith("FALLING");
                if (isRisingFalling)
                {
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsRisingFalling(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                    {
                        string compatibilityIssue = LocalizationResources.RisingFallingFunctionnalLevelError;
                        result.AddError(compatibilityIssue, false);
                        return result;
                    }

                    IRisingFallingHandler risingFallingHandler = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();
                    // Both indexes are extracted from the same line and compared with one shared
                    // limit. An index equal to the limit already fails: if the limit were 4,
                    // indexes 0 to 3 would pass and 4 would be rejected.
                    bool isOverMaxRisingCount = risingFallingHandler.ExtractIndexFromLine(ProgramElementTypes.Rising, fullValue) >= PlcObjectLimitationConstants.RisingFallingLimitation;
                    bool isOverMaxFallingCount = risingFallingHandler.ExtractIndexFromLine(ProgramElementTypes.Falling, fullValue) >= PlcObjectLimitationConstants.RisingFallingLimitation;
                    if (isOverMaxRisingCount || isOverMaxFallingCount)
                    {
                        string tooManyRisingFallingAddressError = string.Format(LocalizationResources.TooManyRisingFallingError, PlcObjectLimitationConstants.RisingFallingLimitation);
                        result.AddError(tooManyRisingFallingAddressError, false);
                        return result;
                    }
                }

                // A project whose level lacks runtime schedule support may still reference
                // schedule blocks. The line is rejected only when the regex finds one of the
                // listed fields after a %SCH index, so plain block use passes.
                bool instructionContainsSchedule = fullValue.Contains("%SCH"); // Check if rung contains schedule block
                if (instructionContainsSchedule && !JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsRuntimeSchedule(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                {
                    Regex scheduleBlockIndexRegex = new Regex(@"%SCH\d+.(STARTDAY|STARTMONTH|STARTHOUR|STARTMIN|ENDDAY|ENDMONTH|ENDHOUR|ENDMIN|DOW)");
                    if (scheduleBlockIndexRegex.IsMatch(fullValue))
                    {
                        string conditionsLoopsScheduleBlockExtensionsCompatibilityIssue = LocalizationResources.ScheduleBlockExtensionsFunctionnalLevelError;
                        result.AddError(conditionsLoopsScheduleBlockExtensionsCompatibilityIssue, false);
                        return result;
                    }
                }

                // Set once any token mentions READ_FB or WRITE_FB, and never cleared. Because it
                // is updated token by token inside the loop, it relaxes the not-configured
                // function block check only for words in that token or in later tokens, not in
                // earlier ones.
                bool containsDwodInterface = false;
                ////checking objects instance
                foreach (KeyValuePair<string, string> pair in text.Text)
                {
                    // Tokens are compared in upper case from here on, so most prefix tests below
                    // behave the same whatever case the user typed.
                    string pairValue = pair.Value.ToUpperInvariant();
                    if (pairValue.Contains("READ_FB") || pairValue.Contains("WRITE_FB"))
                    {
                        containsDwodInterface = true;
                    }

                    // A token beginning with SR is treated as a subroutine call. The subroutine
                    // must exist, and it must still appear in the project's FreePous list,
                    // otherwise it is reported as already used. Whether it passes or not,
                    // validation stops at this token, so later tokens and the operation and
                    // comparison checks never run for an SR instruction.
                    if (pairValue.StartsWith("SR", StringComparison.OrdinalIgnoreCase))
                    {
                        bool labelExists = ProjectDescriptorUtils.IsExistingSubroutine(SoMachineBasicContext.Instance.CurrentProject, pairValue);
                        if (!labelExists)
                        {
                            result.AddError(
                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInexistantLabelOrSubroutine, pairValue),
                                true);
                            return result;
                        }

                        ////Check if the subroutine was not used 
                        ObservableCollection<FreePou> allSr = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.FreePous;
                        // Each FreePous entry is cast to Subroutine, so the list must hold only
                        // subroutines here. The match compares "SR" plus the subroutine number
                        // with the token, ignoring case: number 3 matches the token SR3.
                        FreePou sr = allSr.FirstOrDefault(
                                s =>
                                string.Equals(
                                    "SR" + ((Subroutine) s).Number,
                                    pairValue,
                                    StringComparison.OrdinalIgnoreCase));

                        // No matching entry means the subroutine exists but is absent from
                        // FreePous, which this rule reports as already used.
                        if (sr == null)
                        {
                            result.AddError(
                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderSubroutineAlreadyUsed, pairValue), false);
                            return result;
                        }

                        return result;
                    }

                    // Step declaration tokens are barred outright from subroutines and from user
                    // function or function block POUs. In other POUs they are barred when the
                    // POU's workspace controller is a transition or step controller. Tokens that
                    // pass fall through to the later checks.
                    if (pairValue.StartsWith("-*-", StringComparison.OrdinalIgnoreCase) ||
                        pairValue.StartsWith("=*=", StringComparison.OrdinalIgnoreCase))
                    {
                        if (currentPou is Subroutine || currentPou is UserFunctionPou || currentPou is UserFunctionBlockPou)
                        {
                            result.AddError(LocalizationResources.GraphsetForbidenInSubroutine, false);
                            return result;
                        }

                        if (currentPou != null)
                        {
                            // The controller is fetched from the workspace by POU id, so this rule
                            // depends on the controller type registered for that POU, not on the
                            // POU entity type.
                            PouController currentPouController =  ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetPouController(currentPou.Id);
                            if (currentPouController is TransitionPouController)
                            {
                                result.AddError(LocalizationResources.GrafcetStepDeclarationForbiddenTransitionRung, false);
                                return result;
                            }

                            if (currentPouController is StepPouController)
                            {
                                result.AddError(LocalizationResources.GrafcetStepDeclarationForbiddenStepPou, false);
                                return result;
                            }
                        }
                    }

                    // Step activation (#) and deactivation (#D) tokens get the same transition and
                    // step controller restriction as declarations. The subroutine restriction for
                    // these tokens is applied further down, after the transition-rung checks.
                    if (pairValue.StartsWith("#", StringComparison.OrdinalIgnoreCase) ||
                        pairValue.StartsWith("#D", StringComparison.OrdinalIgnoreCase))
                    {
                        if (currentPou != null)
                        {
                            PouController currentPouController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetPouController(currentPou.Id);
                            if (currentPouController is TransitionPouController)
                            {
                                result.AddError(LocalizationResources.GrafcetStepActivationDeactivationForbiddenTransitionRung, false);
                                return result;
                            }

                            if (currentPouController is StepPouController)
                            {
                                result.AddError(LocalizationResources.GrafcetStepActivationDeactivationForbiddenStepPou, false);
                                return result;
                            }
                        }
                    }

                    // ENDT is valid only when the parent POU is a transition; with no rung
                    // controller this first rule is skipped. The last non-empty rung line must be
                    // ENDT, END_BLK, an END_BLK_UDFB form or MULTIFB. For a rung ["LD 1", "ENDT",
                    // ""] the last non-empty line is ENDT, so it passes.
                    if (pairValue.StartsWith("ENDT", StringComparison.OrdinalIgnoreCase))
                    {
                        if (rungController != null && rungController.ParentPouType != PouType.Transition)
                        {
                            result.AddError(LocalizationResources.InvalidGrafcetEndtTransitionUsage, false);
                            return result;
                        }

                        if (fullRungInstructions.Any() &&
                            !fullRungInstructions.Last(i => !string.IsNullOrEmpty(i)).Equals("ENDT") &&
                            !fullRungInstructions.Last(i => !string.IsNullOrEmpty(i)).Equals("END_BLK") &&
                            !fullRungInstructions.Last(i => !string.IsNullOrEmpty(i)).StartsWith("END_BLK_UDFB") &&
                            !fullRungInstructions.Last(i => !string.IsNullOrEmpty(i)).Equals("MULTIFB"))
                        {
                            result.AddError(LocalizationResources.InvalidOtherFinalInstruction, false);
                            return result;
                        }

                        // Counts exact, case-sensitive ENDT lines over the whole rung, so a second
                        // ENDT line anywhere fails the rule even when placement is otherwise
                        // correct.
                        if (fullRungInstructions.Count(i => i.Equals("ENDT")) > 1)
                        {
                            result.AddError(LocalizationResources.InvalidNonUniqueEndtInstruction, false);
                            return result;
                        }
                    }

                    // The prefix tests only pre-select candidates. The shared loop and condition
                    // regex below must also match before any of these rules apply, and a token
                    // that fails that regex passes through this section unchecked.
                    bool isConditionLoop = pairValue.StartsWith("IF") ||
                        pairValue.StartsWith("THEN") ||
                        pairValue.StartsWith("ELSE") ||
                        pairValue.StartsWith("ENDIF") ||
                        pairValue.StartsWith("FOR") ||
                        pairValue.StartsWith("ENDFOR");
                    if (isConditionLoop)
                    {
                        Match match = InstructionConstants.LoopsAndConditionsRegex.Match(pairValue);
                        if (match.Success)
                        {
                            // Loops and conditions need a management level that supports them and
                            // are never allowed in a transition rung. The level check runs first,
                            // so an unsupported level reports its own error even inside a
                            // transition rung.
                            if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsLoopsConditions(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                            {
                                string loopCondCompatibilityIssue = LocalizationResources.LoopCondFunctionnalLevelError;
                                result.AddError(loopCondCompatibilityIssue, false);
                                return result;
                            }

                            if (rungController != null && rungController.IsTransitionRung)
                            {
                                string loopCondTransitionCompatibilityIssue = LocalizationResources.LoopCondInTransitionRung;
                                result.AddError(loopCondTransitionCompatibilityIssue, false);
                                return result;
                            }

                            // The index captured by the regex must parse and lie in [0,
                            // AllLabelsLimitation). A value equal to the limit is rejected, and a
                            // capture that does not parse is also reported as out of bounds.
                            string index = match.Groups["loopOrConditionIndex"].Value;
                            if (!int.TryParse(index, out int loopOrConditionIndex) || loopOrConditionIndex < 0 || loopOrConditionIndex >= PlcObjectLimitationConstants.AllLabelsLimitation)
                            {
                                string errorMessage = string.Format(LocalizationResources.OutOfBoundIndexError, PlcObjectLimitationConstants.AllLabelsLimitation);
                                result.AddError(errorMessage, false);
                                return result;
                            }

                            // IF must open the rung. After empty lines are dropped, the first line
                            // may be a BLK line or the IF line itself. It may also be an LD line
                            // ending in " 1" when the next line starts BLK_UDFB or MULTIFB.
                            // secondInstr is the first line whose text differs from the first one,
                            // while the MULTIFB case uses the actual second element. ["LD 1",
                            // "MULTIFB X", "IF ..."] passes; ["LD A", "IF ..."] fails.
                            if (pairValue.StartsWith("IF", StringComparison.OrdinalIgnoreCase) &&
                                fullRungInstructions.Any() &&
                                InstructionConstants.IfRegex.IsMatch(pairValue))
                            {
                                IEnumerable<string> cleanedRung = fullRungInstructions.Where(i => !string.IsNullOrEmpty(i));
                                string firstInstr = cleanedRung.FirstOrDefault();
                                string secondInstr = cleanedRung.FirstOrDefault(i => i != firstInstr);

                                bool canHaveMFBAfterIf = cleanedRung.Count() > 1 && (firstInstr.StartsWith("LD") && firstInstr.EndsWith(" 1") && (cleanedRung.ElementAt(1).StartsWith("MULTIFB")));

                                if (firstInstr != null && !firstInstr.StartsWith("BLK") && !(secondInstr != null && firstInstr.StartsWith("LD") && firstInstr.EndsWith(" 1") && secondInstr.StartsWith("BLK_UDFB")) && !(canHaveMFBAfterIf) && !InstructionConstants.IfRegex.IsMatch(firstInstr))
                                {
                                    result.AddError(LocalizationResources.IfMustBeFirstError, false);
                                    return result;
                                }
                            }

                            // THEN must close the rung. The last non-empty line has to be an
                            // END_BLK form (which also covers END_BLK_UDFB), a MULTIFB line, or
                            // the THEN itself; ["LD A", "THEN ..."] passes because THEN is last.
                            if (pairValue.StartsWith("THEN", StringComparison.OrdinalIgnoreCase) &&
                                fullRungInstructions.Any() &&
                                InstructionConstants.ThenRegex.IsMatch(pairValue))
                            {
                                var lastInstr = fullRungInstructions.LastOrDefault(i => !string.IsNullOrEmpty(i));

                                if (lastInstr != null && !lastInstr.StartsWith("END_BLK") && !lastInstr.StartsWith("END_BLK_UDFB") && !lastInstr.StartsWith("MULTIFB") && !InstructionConstants.ThenRegex.IsMatch(lastInstr))
                                {
                                    result.AddError(LocalizationResources.ThenMustBeLastError, false);
                                    return result;
                                }
                            }

                            // ELSE follows the same first-line rule as IF, using the ELSE regex.
                            // It is accepted only at the head of the rung, after a BLK line, or
                            // after an LD ... 1 line followed by BLK_UDFB or MULTIFB.
                            if (pairValue.StartsWith("ELSE", StringComparison.OrdinalIgnoreCase) &&
                                fullRungInstructions.Any() &&
                                InstructionConstants.ElseRegex.IsMatch(pairValue))
                            {
                                IEnumerable<string> cleanedRung = fullRungInstructions.Where(i => !string.IsNullOrEmpty(i));
                                string firstInstr = cleanedRung.FirstOrDefault();
                                string secondInstr = cleanedRung.FirstOrDefault(i => i != firstInstr);

                                bool canHaveMFBAfterELSE = cleanedRung.Count() > 1 && (firstInstr.StartsWith("LD") && firstInstr.EndsWith(" 1") && (cleanedRung.ElementAt(1).StartsWith("MULTIFB")));

                                if (firstInstr != null && !firstInstr.StartsWith("BLK") && !(secondInstr != null && firstInstr.StartsWith("LD") && firstInstr.EndsWith(" 1") && secondInstr.StartsWith("BLK_UDFB")) && (!(canHaveMFBAfterELSE)) && !InstructionConstants.ElseRegex.IsMatch(firstInstr))
                                {
                                    result.AddError(LocalizationResources.ElseMustBeFirstError, false);
                                    return result;
                                }
                            }

                            // ENDIF tolerates only its own line and LD lines ending in " 1". ["LD
                            // 1", "ENDIF"] passes, while ["LD A", "ENDIF"] fails because "LD A"
                            // does not end in " 1".
                            if (pairValue.StartsWith("ENDIF", StringComparison.OrdinalIgnoreCase) &&
                                fullRungInstructions.Any() &&
                                InstructionConstants.EndIfRegex.IsMatch(pairValue))
                            {
                                // If multiple instruction at same time, ENDIF must be alone
                                if (fullRungInstructions.Any(
                                    i => !string.IsNullOrEmpty(i) && (!i.StartsWith("LD") || !i.EndsWith(" 1")) && !InstructionConstants.EndIfRegex.IsMatch(i)))
                                {
                                    result.AddError(string.Format(LocalizationResources.AloneInItsRungError, "ENDIF"), false);
                                    return result;
                                }
                            }

                            // FOR follows the same first-line rule as IF and ELSE, with the FOR
                            // regex deciding whether the first line is the FOR itself.
                            if (pairValue.StartsWith("FOR", StringComparison.OrdinalIgnoreCase) &&
                                fullRungInstructions.Any() &&
                                InstructionConstants.ForRegex.IsMatch(pairValue))
                            {
                                IEnumerable<string> cleanedRung = fullRungInstructions.Where(i => !string.IsNullOrEmpty(i));
                                string firstInstr = cleanedRung.FirstOrDefault();
                                string secondInstr = cleanedRung.FirstOrDefault(i => i != firstInstr);

                                bool canHaveMFBAfterFor = cleanedRung.Count() > 1 && (firstInstr.StartsWith("LD") && firstInstr.EndsWith(" 1") && (cleanedRung.ElementAt(1).StartsWith("MULTIFB")));

                                if (firstInstr != null && !firstInstr.StartsWith("BLK") && !(secondInstr != null && firstInstr.StartsWith("LD") && firstInstr.EndsWith(" 1") && secondInstr.StartsWith("BLK_UDFB")) && (!(canHaveMFBAfterFor)) && !InstructionConstants.ForRegex.IsMatch(firstInstr))
                                {
                                    result.AddError(LocalizationResources.ForMustBeFirstError, false);
                                    return result;
                                }
                            }

                            // ENDFOR accepts any LD line whatever its operand, so ["LD A",
                            // "ENDFOR"] passes. Any other non-empty line fails.
                            if (pairValue.StartsWith("ENDFOR", StringComparison.OrdinalIgnoreCase) &&
                                fullRungInstructions.Any() &&
                                InstructionConstants.EndForRegex.IsMatch(pairValue))
                            {
                                // If multiple instruction at same time, ENDFOR must be alone
                                if (fullRungInstructions.Any(
                                    i => !string.IsNullOrEmpty(i) && !i.StartsWith("LD") && !InstructionConstants.EndForRegex.IsMatch(i)))
                                {
                                    result.AddError(string.Format(LocalizationResources.AloneInItsRungError, "ENDFOR"), false);
                                    return result;
                                }
                            }

                            ////THEN cannot be in the last column of any rung
                            if (pairValue.StartsWith("THEN", StringComparison.OrdinalIgnoreCase))
                            {
                                // Only lines whose index the rung controller does not flag through
                                // InstructionContainsIndexNotToBeValidated are kept; with a null
                                // rung controller nothing is collected and the check passes. A
                                // kept line that begins with a step action, ST, STN, R, S or [, or
                                // that equals END, ENDC or ENDCN, rejects the THEN. The trailing
                                // spaces in prefixes such as "S " keep longer mnemonics that
                                // merely begin with S or R from matching.
                                var cleanedRung = new List<string>();
                                for (int instructionLinesCount = 0; instructionLinesCount < fullRungInstructions.Count(); instructionLinesCount++)
                                {
                                    if (rungController != null && !rungController.InstructionContainsIndexNotToBeValidated(instructionLinesCount))
                                    {
                                        cleanedRung.Add(fullRungInstructions.ElementAt(instructionLinesCount));
                                    }
                                }

                                bool hasRestrictedInstruction = cleanedRung.Any(
                                        instr => instr.StartsWith("# ", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.StartsWith("#D ", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.StartsWith("ST ", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.StartsWith("STN ", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.StartsWith("R ", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.StartsWith("S ", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.Equals("END", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.Equals("ENDC", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.Equals("ENDCN", StringComparison.InvariantCultureIgnoreCase)
                                        || instr.StartsWith("["));
                                if (hasRestrictedInstruction)
                                {
                                    result.AddError(LocalizationResources.NoElementAllowedInLastColumn, false);
                                    return result;
                                }
                            }

                            ////IF, ELSE and FOR cannot be in the first column of a multi-branch rung
                            bool isMultiBranchLoops = pairValue.StartsWith("IF", StringComparison.OrdinalIgnoreCase) ||
                                pairValue.StartsWith("ELSE", StringComparison.OrdinalIgnoreCase) ||
                                pairValue.StartsWith("FOR", StringComparison.OrdinalIgnoreCase);
                            if (isMultiBranchLoops)
                            {
                                var instr = fullRungInstructions.FirstOrDefault(i => i.Equals(pairValue));
                                if (instr != null)
                                {
                                    int countLabelInstruction = fullRungInstructions.ToList().IndexOf(instr);
                                    if (fullRungInstructions.Count() > countLabelInstruction + 2)
                                    {
                                        string subInstr = fullRungInstructions.ElementAt(countLabelInstruction + 1);
                                        if ((subInstr.StartsWith("OR ")) || (subInstr.StartsWith("OR(")))
                                        {
                                            // The keyword named in the message is chosen by
                                            // prefix, falling back to FOR when the token begins
                                            // with neither IF nor ELSE.
                                            string word = pairValue.StartsWith("IF", StringComparison.OrdinalIgnoreCase) ? "IF"
                                                : pairValue.StartsWith("ELSE", StringComparison.OrdinalIgnoreCase) ? "ELSE"
                                                : "FOR";

                                            result.AddError(string.Format(LocalizationResources.NoElementAllowedInFirstColumn, word), false);
                                            return result;
                                        }
                                    }
                                }                                
                            }
                        }
                    }

                    // Inside a transition rung, instructions that end a rung, such as NOP, END, S, R,
                    // JMP, step actions or bracketed assignments, may only appear as ENDT.
                    bool isTransitionRungRestrictedInstruction = rungController != null && rungController.ParentPouType == PouType.Transition;

                    if (isTransitionRungRestrictedInstruction)
                    {
                        // The whole instruction is upper-cased and parsed as a binary instruction
                        // only to read its operator. A line wrapped in [ and ] whose operator is
                        // Sets or None counts as restricted by itself, independent of the
                        // name-based tests.
                        string instruction = text.InstructionText.ToUpperInvariant();
                        BinaryInstruction binInstruction = new BinaryInstruction(instruction, false);
                        bool isMatchOpenCloseBracketsWithDwOrW = fullValue.TrimEnd().EndsWith("]") && fullValue.TrimStart().StartsWith("[") && (binInstruction.BinaryInstructionOperator == BinaryInstructionOperator.Sets || binInstruction.BinaryInstructionOperator == BinaryInstructionOperator.None);
                        List<string> restrictedInstructions = new List<string>
                        {
                            "NOP",
                            "END"
                        };
                        // A token equal to the whole instruction is restricted when it begins with
                        // NOP or END. This also catches ENDT and other END-prefixed words, and
                        // ENDT itself is let through by the final test.
                        bool isRestrictedMatchingOperator = pairValue.Equals(instruction) && restrictedInstructions.Any(pairValue.StartsWith);
                        List<string> suffixInstructions = new List<string>
                        {
                            "S",
                            "R",
                            "JMP",
                            "#",
                            "#D"
                        };
                        // When the token is only part of the instruction, the original-case
                        // instruction text is tested for the listed prefixes. S and R are single
                        // letters, so any instruction text beginning with them matches. END_BLK,
                        // END_BLK_UDFB forms and texts ending in Status are exempt from both
                        // name-based tests but not from the bracket test.
                        bool isRestrictedSuffixOperator = !pairValue.Equals(instruction) && suffixInstructions.Any(text.InstructionText.StartsWith);
                        bool isNotBlock = !instruction.Equals("END_BLK") && !instruction.StartsWith("END_BLK_UDFB") && !instruction.EndsWith("Status", StringComparison.OrdinalIgnoreCase);

                        // The condition groups as ((matching or suffix) and not a block) or
                        // bracketed. Once it holds, only an ENDT token escapes the error.
                        if ((isRestrictedMatchingOperator || isRestrictedSuffixOperator) && isNotBlock || isMatchOpenCloseBracketsWithDwOrW)
                        {
                            if (!pairValue.Equals("ENDT"))
                            {
                                result.AddError(LocalizationResources.InvalidOtherFinalInstruction, false);
                                return result;
                            }
                        }
                    }

                    // From here a # token ends validation of the instruction whether or not it
                    // passes. With exactly two tokens it is rejected in subroutines and in user
                    // function or function block POUs. When a second token parses as an integer
                    // (invariant culture), that step number must exist in the project; a
                    // non-numeric second token is not checked.
                    if (pairValue.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                    {
                        if ((currentPou is Subroutine || currentPou is UserFunctionPou || currentPou is UserFunctionBlockPou) && text.Text.Count == 2)
                        {
                            result.AddError(LocalizationResources.GraphsetForbidenInSubroutine, false);
                            return result;
                        }

                        if (text.Text.Count >= 2)
                        {
                            var labelText = text.Text[1].Value;
                            if (!string.IsNullOrEmpty(labelText) && int.TryParse(labelText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) && !ProjectDescriptorUtils.IsExistingGrafcetStep(SoMachineBasicContext.Instance.CurrentProject, value))
                            {
                                result.AddError(string.Format(CultureInfo.CurrentCulture, CommonResources.LocalizationResources.GrafcetStepUndefined, value), true);
                                return result;
                            }
                        }

                        return result;
                    }

                    // Each word obtained from this token's text is checked in turn and classified
                    // by the first kind that fits: %L label, :X bit extraction, other colon
                    // addressing, bracketed expression, or plain PLC object. The event-POU rule at
                    // the end of the loop applies to every kind.
                    var operators = pair.Value;
                    List<string> instructionLabels = new List<string> { "%" };
                    IEnumerable<string> words = UtilParseString(operators, instructionLabels, " ", new List<string> { "\"" });
                    foreach (string word in words)
                    {
                        bool isLabel = word.StartsWith("%L", StringComparison.OrdinalIgnoreCase);
                        bool isBitAccess = word.ToUpperInvariant().Contains(":X");
                        bool isAddressing = word.Contains(":") && !word.ToUpperInvariant().Contains(":X");
                        if (isLabel)
                        {
                            // A label definition must carry a number in [0, RungLabelLimitation),
                            // parsed with the current culture, so a number equal to the limit is
                            // rejected. A label reference matching LabelRegex must exist in the
                            // project. A %L word matching neither regex passes unchecked.
                            if (InstructionConstants.LabelDefinitionRegex.IsMatch(word))
                            {
                                string valueString = InstructionConstants.LabelDefinitionRegex.Match(word).Groups["number"].Value;

                                bool isValidLabel = int.TryParse(valueString, NumberStyles.Integer, CultureInfo.CurrentCulture, out int value)
                                                    && value >= 0 // value less than 0 already ruled out by %L pattern 
                                                    && value < PlcObjectLimitationConstants.RungLabelLimitation;

                                if (!isValidLabel)
                                {
                                    result.AddError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidLabel, word), false);
                                    return result;
                                }
                            }
                            else if (InstructionConstants.LabelRegex.IsMatch(word))
                            {
                                bool labelExists = ProjectDescriptorUtils.IsExistingLabel(SoMachineBasicContext.Instance.CurrentProject, word);
                                if (!labelExists)
                                {
                                    result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInexistantLabelOrSubroutine, word),
                                        true);
                                    return result;
                                }
                            }
                        }
                        else if (isBitAccess)
                        {
                            // The word is split on ":X", so A:X3 yields address A and bit 3.
                            // Checks run only when a numeric bit index follows. The address must
                            // resolve to a PLC object, and usage rules apply if the word appears
                            // in the full line. Write instructions may not target read-only
                            // addresses, and the bit must lie in [0, BitExtractionLimitation). A
                            // non-numeric bit part skips all of these.
                            string[] bitFunctionTokens = word.Split(new[] { ":X" }, StringSplitOptions.RemoveEmptyEntries);
                            string address = bitFunctionTokens[0];

                            if (bitFunctionTokens.Length > 1 && int.TryParse(bitFunctionTokens[1], out int bitFunctionIndex))
                            {
                                BasePlcObject bitFunctionAddress = validation.GetPlcObject(address);
                                if (bitFunctionAddress == null)
                                {
                                    result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor, address), false);
                                    return result;
                                }

                                if (fullValue.Contains(word))
                                {
                                    // Usage rules are consulted only when the exact word occurs in
                                    // fullValue. Each listed error type maps to one message, and
                                    // any other error type returned is ignored.
                                    AddressErrorType errorType = ValidationService.IsAllowedInProgram(address, rungController);
                                    if (errorType == AddressErrorType.DiscretIoMultipleUsage)
                                    {
                                        // The reported usage is the first one that differs from
                                        // the plain user-logic usage, which identifies what
                                        // already holds the IO.
                                        string usageType = bitFunctionAddress.Usages.FirstOrDefault(u => !u.Equals(CommonResources.LocalizationResources.UserLogicUsage));
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_IoAlreadyUsed, word, usageType), false);
                                        return result;
                                    }

                                    if (errorType == AddressErrorType.OutOfUdfPouUsing)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.UdfAddressExternalUsingForbiden, word), false);
                                        return result;
                                    }

                                    if (errorType == AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, bitFunctionAddress.Address), false);
                                        return result;
                                    }

                                    if (errorType == AddressErrorType.TooMuchUdfbInstance)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.TooMuchUdfbInstanceErrorMessage, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax), false);
                                        return result;
                                    }
                                }

                                // With more than one token, a first token starting with ST, STN, S
                                // or R marks a write. The address part is then rejected when the
                                // catalogue entry of the project's CPU lists it as a read-only
                                // system object, or when the IO scanner helper marks it read-only.
                                if (text.Text.Count > 1)
                                {
                                    var firstWord = text.Text[0].Value.ToUpperInvariant();
                                    if (firstWord.StartsWith("ST") || firstWord.StartsWith("STN") || firstWord.StartsWith("S") || firstWord.StartsWith("R"))
                                    {
                                        ISoMachineBasicContext context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                                        ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                                        Device cpu = catalogueService.GetCatalogueItem(context.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                                        if (cpu != null && cpu.SystemObjectsReadOnly.Any(s => s.Equals(address)))
                                        {
                                            result.AddError(
                                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.SystemObjectReadOnly, address), false);
                                            return result;
                                        }

                                        if (IoScannerHelper.IsAddressReadOnly(address))
                                        {
                                            result.AddError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.IoScannerAddressReadOnly, address), false);
                                            return result;
                                        }
                                    }
                                }

                                // Checked last, after the lookup and usage rules, so an unknown
                                // address is reported before an out-of-range bit. If the limit
                                // were 16, the message would name the range X0 to X15.
                                if (bitFunctionIndex < 0 || bitFunctionIndex >= PlcObjectLimitationConstants.BitExtractionLimitation)
                                {
                                    result.AddError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderValueOutOfBounds, "X" + bitFunctionIndex, "X0", "X" + (PlcObjectLimitationConstants.BitExtractionLimitation - 1)), false);
                                    return result;
                                }
                            }
                        }
                        else if (isAddressing)
                        {
                            // When the word splits into exactly two parts, a numeric count after
                            // the colon must lie in 1 to 255, so 0 or 256 is rejected. A
                            // non-numeric count skips this test and goes on to the range checks.
                            string[] funcExp = word.Split(':');
                            if (funcExp.Length == 2 && int.TryParse(funcExp[1], out int arraySize) && (arraySize <= 0 || arraySize > 255))
                            {
                                result.AddError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidArrayLength), false);
                                return result;
                            }

                            // The operand mask decides how the addressed range is expanded: IO
                            // addresses, IO scanner addresses, or any other indexed object. Every
                            // element of the range is then validated on its own.
                            string variable = AddressParser.ItsOperandMask(word);
                            if (AddressParser.IsTheAddressAnIo(variable))
                            {
                                AddressParser.ExtractIndexFromVariable(word, out int busIndex);
                                AddressParser.ExtractLastIndexFromVariable(word, out int lastIndex);
                                AddressParser.ExtractLastLastIndexFromVariable(word, out int limitationIndex);

                                // Channels run from lastIndex for limitationIndex entries, capped
                                // at 255, so lastIndex 2 with limitationIndex 4 checks channels 2
                                // to 5. Each channel must be a valid descriptor with a PLC object,
                                // free of conflicting uses, and allocated. With limitationIndex 0
                                // or less the loop body never runs.
                                int maxIndexLimitation = lastIndex + Math.Min(limitationIndex, 255) - 1;
                                for (int channelIndex = lastIndex; channelIndex <= maxIndexLimitation; channelIndex++)
                                {
                                    string value = variable + busIndex + $".{channelIndex}";
                                    bool isValid = ProjectDescriptorUtils.IsValidDescriptor(value, out bool isAnAddallocated);

                                    BasePlcObject valueObject = validation.GetPlcObject(value);
                                    if (valueObject == null || !isValid)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, value), false);
                                        return result;
                                    }

                                    // A channel is unavailable to user logic when the IO provider
                                    // manager has a discrete IO at its address, or when any usage
                                    // text names %FC, %HSC, %PLS, %PWM or the alarm usage.
                                    if (valueObject != null &&
                                        (IoProviderManager.Instance.GetDiscretIoUsingAddress(valueObject.Address).Any() ||
                                        valueObject.Usages.Any(
                                        u =>
                                            u.Contains("%FC") ||
                                            u.Contains("%HSC") ||
                                            u.Contains("%PLS/%PWM") ||
                                            u.Contains("%PLS") ||
                                            u.Contains("%PWM") ||
                                            u.Contains(Common.CommonResources.LocalizationResources.AlarmUsage))))
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidIOUsing, value), false);
                                        return result;
                                    }

                                    if (!isAnAddallocated)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, value), false);
                                        return result;
                                    }
                                }
                            }
                            else if (AddressParser.IsTheAddressIoScanner(variable))
                            {
                                // Four indexes are read from positions 0 to 3. The last two give
                                // the first place and the count of places, so {1, 2, 5, 3} checks
                                // places 5, 6 and 7 of the address built from indexes 1 and 2. An
                                // invalid place reports the address bound when
                                // GetLimitationFollowingAddress returns a non-zero limit, and an
                                // inexistent descriptor otherwise.
                                AddressParser.ExtractIndexesFromVariable(word, new[] { 0, 1, 2, 3 }, out int[] bmeConfig);
                                for (int places = bmeConfig[2]; places < bmeConfig[2] + bmeConfig[3]; places++)
                                {
                                    string value = string.Format(variable + @"{0}.{1}.{2}", bmeConfig[0], bmeConfig[1], places);
                                    if (!ProjectDescriptorUtils.IsValidDescriptor(value, out bool isAnAddallocated))
                                    {
                                        int addressLimitation = AddressParser.GetLimitationFollowingAddress(value);
                                        if (addressLimitation != 0)
                                        {
                                            result.AddError(
                                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidOperandAddressOverMaxBound, value, addressLimitation), false);
                                        }
                                        else
                                        {
                                            result.AddError(
                                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, value), false);
                                        }

                                        return result;
                                    }

                                    if (!isAnAddallocated)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, value), false);
                                        return result;
                                    }
                                }
                            }
                            else
                            {
                                ////check if address description is valid
                                AddressParser.ExtractIndexFromVariable(word, out int mwBusIndex);
                                AddressParser.ExtractLastIndexFromVariable(word, out int nbreadressing);

                                // For double-sized objects the range spans two indexes per
                                // element, and every index in between is checked: start 10 with 3
                                // elements checks 10 to 14 (10 + 2 * 2). The single-sized form
                                // checks 10 to 12. A count of 0 gives an empty range in both
                                // forms.
                                int arrayMaxIndex = AddressParser.IsTheAddressDouble(variable) ? mwBusIndex + (2 * (nbreadressing - 1)) : mwBusIndex + nbreadressing - 1;
                                for (int arrayIndex = mwBusIndex; arrayIndex <= arrayMaxIndex; arrayIndex++)
                                {
                                    string value = variable + arrayIndex;
                                    if (!ProjectDescriptorUtils.IsValidDescriptor(value, out bool isAnAddallocated))
                                    {
                                        int addressLimitation = AddressParser.GetLimitationFollowingAddress(value);
                                        if (addressLimitation != 0)
                                        {
                                            result.AddError(
                                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidOperandAddressOverMaxBound, value, addressLimitation), false);
                                        }
                                        else
                                        {
                                            result.AddError(
                                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, value), false);
                                        }

                                        return result;
                                    }

                                    if (!isAnAddallocated)
                                    {
                                        result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, value), false);
                                        return result;
                                    }
                                }
                            }
                        }
                        else if (word.Contains("[") && word.Contains("]"))
                        {
                            // A bracketed word must form a valid descriptor. When it is a
                            // memory-bit index operand, the project's management level must also
                            // support that operand type.
                            if (!ProjectDescriptorUtils.IsValidDescriptor(word, out _))
                            {
                                result.AddError(
                                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor, word.ToUpperInvariant()), false);
                                return result;
                            }

                            bool isMemoryBitIndex = OperandTypeHelpers.ItsOperandType(word) == SimpleOperandType.MemoryBitIndex;
                            bool supportMemoryBitIndex = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMemoryBitIndex(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel);
                            if (isMemoryBitIndex && !supportMemoryBitIndex)
                            {
                                result.AddError(
                                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.MemoryBitIndexUsingError, word.ToUpperInvariant()), false);
                                return result;
                            }
                        }
                        else
                        {
                            // Any other word must resolve to a PLC object through the validation
                            // service. Function block operands and ordinary objects then follow
                            // separate rules.
                            BasePlcObject baseObject = validation.GetPlcObject(word);
                            if (baseObject == null)
                            {
                                result.AddError(
                                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor, word.ToUpperInvariant()), false);
                                return result;
                            }

                            var plcAddressType = OperandTypeHelpers.ItsOperandType(word);
                            if (OperandTypeHelpers.IsFunctionBlock(plcAddressType))
                            {
                                // For function block operands the usage check runs without
                                // requiring the word in fullValue. Blocks tied to a motion task
                                // table are rejected. Unconfigured blocks are rejected unless a
                                // READ_FB or WRITE_FB token has been seen.
                                AddressErrorType errorType = ValidationService.IsAllowedInProgram(word, rungController);
                                if (errorType == AddressErrorType.DiscretIoMultipleUsage)
                                {
                                    string usageType = baseObject.Usages.FirstOrDefault(u => !u.Equals(CommonResources.LocalizationResources.UserLogicUsage));
                                    result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_IoAlreadyUsed, word, usageType), false);
                                    return result;
                                }

                                if (errorType == AddressErrorType.MotionTaskTableMultipleUsage)
                                {
                                    result.AddError(LocalizationResources.FunctionBlockUsedByMotionTable, false);
                                    return result;
                                }

                                IConfigurableObject configurable = baseObject as IConfigurableObject;
                                if (configurable != null && !configurable.IsConfigured && !containsDwodInterface)
                                {
                                    result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_NotConfiguredFunctionBlock, word), false);
                                    return result;
                                }

                                // A manually allocated block must be present in the context's PLC
                                // object store and allocated there. ContainsAddress reports
                                // presence through its return value and allocation through its out
                                // parameter.
                                IAllocatedManually manuallyAllocatedBaseObject = baseObject as IAllocatedManually;
                                if (manuallyAllocatedBaseObject != null)
                                {
                                    bool allocated = true;
                                    bool contains = SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(baseObject.Address, out allocated);
                                    if (!contains)
                                    {
                                        result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, word), false);
                                        return result;
                                    }

                                    if (!allocated)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, word), false);
                                        return result;
                                    }
                                }

                                HighSpeedCounter hsc = baseObject as HighSpeedCounter;
                                if (hsc != null)
                                {
                                    // For a high-speed counter, .R needs reflex output 0 activated
                                    // and .S needs reflex output 1. The message names the output,
                                    // such as "0 (word)" for a .R word. The .M extension is
                                    // allowed only on a counter of FrequencyMeter type.
                                    if ((word.EndsWith(".R") && !hsc.ReflexOutputs.Any(ro => ro.Index == 0 && ro.Activated)) || (word.EndsWith(".S") && !hsc.ReflexOutputs.Any(ro => ro.Index == 1 && ro.Activated)))
                                    {
                                        string ro = string.Empty;
                                        if (word.EndsWith(".R"))
                                        {
                                            ro = $"0 ({word})";
                                        }
                                        else
                                        {
                                            ro = $"1 ({word})";
                                        }

                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_NotConfiguredReflexOutput, ro), false);
                                        return result;
                                    }

                                    if (word.EndsWith(".M") && hsc.Type != HscTypeEnum.FrequencyMeter)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_OnlyForFrequencyMeter, word), false);
                                        return result;
                                    }
                                }

                                IDoubleWordFunctionBlock doubleWordObject = baseObject as IDoubleWordFunctionBlock;
                                if (doubleWordObject != null)
                                {
                                    SimpleOperandType operandType = OperandTypeHelpers.ItsOperandType(word);
                                    // The block's double-word setting and the word's extension
                                    // must agree. Which of the two messages is raised depends on
                                    // the direction of the mismatch between UseDoubleWord and the
                                    // compatibility result.
                                    bool isFbExtensionCompatibleWithConfig = OperandTypeHelpers.IsFbExtensionCompatibleWithConfig(operandType, word, doubleWordObject.UseDoubleWord);
                                    if (doubleWordObject.UseDoubleWord && !isFbExtensionCompatibleWithConfig)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidSingleWordDescriptor, word), false);
                                        return result;
                                    }

                                    if (!doubleWordObject.UseDoubleWord && isFbExtensionCompatibleWithConfig)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDoubleWordDescriptor, word), false);
                                        return result;
                                    }
                                }
                            }
                            else
                            {
                                // Ordinary objects must exist in the context's PLC object store.
                                // Allocation and usage rules apply only when the exact word occurs
                                // in fullValue, and the messages report the object's address
                                // rather than the typed word.
                                bool isAllocated = true;
                                bool exists = SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(baseObject.Address, out isAllocated);
                                if (!exists)
                                {
                                    result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, baseObject.Address), false);
                                    return result;
                                }

                                if (fullValue.Contains(word) && !isAllocated)
                                {
                                    result.AddError(
                                        string.Format(CultureInfo.CurrentCulture, Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, baseObject.Address), false);
                                    return result;
                                }

                                if (fullValue.Contains(word))
                                {
                                    AddressErrorType errorType = ValidationService.IsAllowedInProgram(word, rungController);
                                    if (errorType == AddressErrorType.DiscretIoMultipleUsage)
                                    {
                                        string usageType = baseObject.Usages.FirstOrDefault(u => !u.Equals(CommonResources.LocalizationResources.UserLogicUsage));
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_IoAlreadyUsed, word, usageType), false);
                                        return result;
                                    }

                                    if (errorType == AddressErrorType.OutOfUdfPouUsing)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.UdfAddressExternalUsingForbiden, word), false);
                                        return result;
                                    }

                                    if (errorType == AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, baseObject.Address), false);
                                        return result;
                                    }

                                    if (errorType == AddressErrorType.TooMuchUdfbInstance)
                                    {
                                        result.AddError(
                                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.TooMuchUdfbInstanceErrorMessage, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax), false);
                                        return result;
                                    }
                                }

                                // A word beginning with %X followed by an integer is a step
                                // reference, so %X12 checks step 12, which must exist in the
                                // project. Validation ends here either way, so later words and the
                                // final operation and comparison checks are skipped.
                                if (word.StartsWith("%X") && int.TryParse(word.Replace("%X", string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int stepIndex))
                                {
                                    if (!ProjectDescriptorUtils.IsExistingGrafcetStep(SoMachineBasicContext.Instance.CurrentProject, stepIndex))
                                    {
                                        result.AddError(string.Format(CultureInfo.CurrentCulture, CommonResources.LocalizationResources.GrafcetStepUndefined, word), false);
                                    }

                                    return result;
                                }

                                // Write protection for ordinary objects applies when there is more
                                // than one token and the first starts with ST, STN, S or R. A
                                // system bit that the CPU catalogue entry lists as read-only is
                                // rejected, as is any address the IO scanner helper marks
                                // read-only. Unlike the bit-extraction path, the catalogue list is
                                // consulted only for system-bit operands.
                                if (text.Text.Count > 1)
                                {
                                    var firstWord = text.Text[0].Value.ToUpperInvariant();
                                    if (firstWord.StartsWith("ST") || firstWord.StartsWith("STN") || firstWord.StartsWith("S") || firstWord.StartsWith("R"))
                                    {
                                        ISoMachineBasicContext context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                                        ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                                        Device cpu = catalogueService.GetCatalogueItem(context.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                                        if (OperandTypeHelpers.ItsOperandType(baseObject.Address) == SimpleOperandType.SystemBit && cpu != null && cpu.SystemObjectsReadOnly.Any(s => s.Equals(baseObject.Address)))
                                        {
                                            result.AddError(
                                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.SystemObjectReadOnly, baseObject.Address), false);
                                            return result;
                                        }

                                        if (IoScannerHelper.IsAddressReadOnly(baseObject.Address))
                                        {
                                            result.AddError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.IoScannerAddressReadOnly, baseObject.Address), false);
                                            return result;
                                        }
                                    }
                                }
                            }
                        }

                        // In an event POU with a non-empty linked event, every word of every kind
                        // must also be accepted by IsValidForSubroutine, checked on its upper-case
                        // form.
                        Entities.Program.Pou.EventPou eventPou = currentPou as Entities.Program.Pou.EventPou;
                        if (eventPou != null && !string.IsNullOrEmpty(eventPou.LinkedEvent) && !ValidationService.IsValidForSubroutine(OperandTypeHelpers.ItsOperandType(word.ToUpperInvariant()), word.ToUpperInvariant()))
                        {
                            result.AddError(
                                string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_CanNotUseIoModuleInSubroutine, word.ToUpperInvariant()), false);
                            return result;
                        }
                    }
                }

                // Reached only after all tokens pass. Spaces are removed so the bracketed PID,
                // EXCH, INC and DEC forms are recognised however they are spaced; an operator
                // token containing := also marks an operation.
                string rungInstructionWithoutSpacing = text.InstructionText.Replace(" ", string.Empty);
                var isOperationRung = text.Text.Any(dic => dic.Value.Contains(":=") && InstructionConstants.IsRegexOperatorType(dic.Key));

                if (isOperationRung || rungInstructionWithoutSpacing.StartsWith("[PID") || rungInstructionWithoutSpacing.StartsWith("[EXCH") || rungInstructionWithoutSpacing.StartsWith("[INC") || rungInstructionWithoutSpacing.StartsWith("[DEC"))
                {
                    // Operation rungs go to the validation service after CleanBlockExpression. The
                    // method returns here even when the message is empty, so an operation rung
                    // never reaches the comparison check.
                    string operationMessage = validation.ValidateOperation(CleanBlockExpression(text.InstructionText), useSymbol);
                    if (!string.IsNullOrEmpty(operationMessage))
                    {
                        result.AddError(operationMessage, false);
                    }

                    return result;
                }

                // Any operator token containing <, > or = counts as a comparison, since the longer
                // operators in the list all contain one of these characters.
                var isComparisonRung = text.Text.Any(dic => InstructionConstants.IsRegexOperatorType(dic.Key) && (dic.Value.Contains(">")
                                || dic.Value.Contains(">=")
                                || dic.Value.Contains("=")
                                || dic.Value.Contains("<=")
                                || dic.Value.Contains("<")
                                || dic.Value.Contains("<>")));

                // A comparison is validated unless the space-free instruction matches the FOR
                // regex. A non-empty message from the service becomes the error, and the result is
                // returned either way.
                if (isComparisonRung && !InstructionConstants.ForRegex.IsMatch(rungInstructionWithoutSpacing))
                {
                    string comparisonMessage = validation.ValidateComparison(CleanBlockExpression(text.InstructionText), useSymbol);
                    if (!string.IsNullOrEmpty(comparisonMessage))
                    {
                        result.AddError(comparisonMessage, false);
                    }
                }
            }

            // Reached when no check failed, when the comparison check added its message, or when
            // no service locator was available.
            return result;
        }
    }
}
