/*
 * Syntax rules for instruction-list lines, and parsing of those lines into named parts. The
 * private checks each take one instruction and return an empty string when it is accepted, or a
 * localized error message when it is not. The label check returns one message for each repeated
 * label. SyntaxCheck, SyntaxBlockCheck and SyntaxSymbolCheck match text against regexes from
 * factories got through the service locator and copy the named groups into an ILText. The two UDF
 * methods swap names for the values of a relation dictionary in both directions, as whole words.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;


    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

    using Microsoft.Practices.ServiceLocation;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents the instruction validator.
    /// </summary>
    public static partial class InstructionValidator
    {
        /// <summary>
        /// Checks the immediate instruction error.
        /// </summary>
        /// <param name="previousInstruction">The previous instruction.</param>
        /// <param name="currentInstruction">The current instruction.</param>
        /// <returns>The resulted instruction.</returns>
        private static string CheckImmediateInstructionError(string previousInstruction, string currentInstruction)
        {
            // An empty result means the pair is accepted; each branch sets at most one message.
            var result = string.Empty;

            // A null previous instruction marks the first line of a sequence, which must open with
            // a load, a label, a block, a subroutine, a separator, END/ENDT, an unconditional jump
            // or an IF/ELSE/FOR form. For example, "JMP %L1" passes, while "JMPC %L1" fails
            // because the JMPC test overrides the JMP allowance.
            if (previousInstruction == null)
            {
                if (!currentInstruction.StartsWith("LD", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("%L", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("BLK", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("BLK_UDFB", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("SR", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("=*=", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("-*-", StringComparison.OrdinalIgnoreCase) && !currentInstruction.Equals("END", StringComparison.OrdinalIgnoreCase) && !currentInstruction.Equals("ENDT", StringComparison.OrdinalIgnoreCase) && (!currentInstruction.StartsWith("JMP", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("JMPC", StringComparison.OrdinalIgnoreCase)) && (!InstructionConstants.IfRegex.IsMatch(currentInstruction) && !InstructionConstants.ElseRegex.IsMatch(currentInstruction) && !InstructionConstants.ForRegex.IsMatch(currentInstruction)))
                {
                    result = Resources.LocalizationResources.InvalidFirstInstruction;
                }
            }
            else if (previousInstruction.StartsWith("%L", StringComparison.OrdinalIgnoreCase) || previousInstruction.StartsWith("=*=", StringComparison.OrdinalIgnoreCase) || previousInstruction.StartsWith("-*-", StringComparison.OrdinalIgnoreCase))
            {
                // After a label or separator line, only a load or a block start may follow.
                if (!currentInstruction.StartsWith("LD", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("BLK", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                {
                    result = Resources.LocalizationResources.InvalidLabelNextInstruction;
                }
            }
            else
            {
                // A block-opening line must be followed by LD, MULTIFB, or a line that both starts
                // with IF/ELSE/FOR and matches that construct's regex. Any other line returns at
                // once, so the label check below is skipped.
                if (previousInstruction.StartsWith("BLK", StringComparison.OrdinalIgnoreCase) || previousInstruction.StartsWith("BLK_UDFB", StringComparison.OrdinalIgnoreCase))
                {
                    if (!currentInstruction.StartsWith("LD", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("MULTIFB", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!currentInstruction.StartsWith("IF", StringComparison.OrdinalIgnoreCase) || !InstructionConstants.IfRegex.IsMatch(currentInstruction))
                        {
                            if (!currentInstruction.StartsWith("ELSE", StringComparison.OrdinalIgnoreCase) || !InstructionConstants.ElseRegex.IsMatch(currentInstruction))
                            {
                                if (!currentInstruction.StartsWith("FOR", StringComparison.OrdinalIgnoreCase) || !InstructionConstants.ForRegex.IsMatch(currentInstruction))
                                {
                                    result = Resources.LocalizationResources.InvalidBlockFollowingLoad;
                                    return result;
                                }
                            }
                        }
                    }
                }

                // The previous instruction is non-null here, so this skips only an empty string.
                // Any non-empty predecessor makes a label, separator or "SR...:" definition
                // invalid, because these must open their sequence.
                if (!string.IsNullOrEmpty(previousInstruction))
                {
                    if (currentInstruction.StartsWith("%L", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("=*=", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("-*-", StringComparison.OrdinalIgnoreCase) || (currentInstruction.StartsWith("SR") && currentInstruction.EndsWith(":")))
                    {
                        result = Resources.LocalizationResources.LabelDefinitionMustBeFirstInstruction;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the parenthesis contains.
        /// </summary>
        /// <param name="currentInstruction">The current instruction.</param>
        /// <param name="parenthesis">The parenthesis.</param>
        /// <returns>The result of the check.</returns>
        private static string CheckParenthesisContains(string currentInstruction, Stack<string> parenthesis)
        {
            // The parenthesis stack holds the open parenthesised lines, and it is only read here.
            string result = string.Empty;

            // Operate and edge instructions are rejected only when some open entry, after
            // trimming, starts with "AND(". These return at once, ahead of the general tests.
            if (parenthesis.Any(i => i.Trim().StartsWith("AND(", StringComparison.OrdinalIgnoreCase)))
            {
                if (currentInstruction.StartsWith("OPER ", StringComparison.OrdinalIgnoreCase))
                {
                    return Resources.LocalizationResources.InvalidOperateInsideParenthesis;
                }
                if (currentInstruction.StartsWith("RISING", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("FALLING", StringComparison.OrdinalIgnoreCase))
                {
                    return Resources.LocalizationResources.InvalidRisingFallingInsideParenthesis;
                }
            }

            // The test order decides the message. A line starting with uppercase "JMP" gets the
            // statement message here, and only other casings reach the action test below.
            if (currentInstruction.StartsWith("%L") || currentInstruction.StartsWith("SR") || currentInstruction.StartsWith("JMP") || currentInstruction.StartsWith("BLK") || currentInstruction.StartsWith("BLK_UDFB"))
            {
                result = Resources.LocalizationResources.InvalidStatementInsideParenthesis;
            }
            else if (currentInstruction.StartsWith("ST ", StringComparison.OrdinalIgnoreCase) || (currentInstruction.StartsWith("S ", StringComparison.OrdinalIgnoreCase) && currentInstruction.Length > 2) || (currentInstruction.StartsWith("R ", StringComparison.OrdinalIgnoreCase) && currentInstruction.Length > 2) || currentInstruction.StartsWith("[", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("#", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("JMP", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("END", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("ENDT", StringComparison.OrdinalIgnoreCase))
            {
                result = Resources.LocalizationResources.InvalidActionInsideParenthesis;
            }
            else if (currentInstruction.StartsWith("MPS") || currentInstruction.StartsWith("MRD") || currentInstruction.StartsWith("MPP"))
            {
                result = Resources.LocalizationResources.InvalidStackInsideParenthesis;
            }

            return result;
        }

        /// <summary>
        /// Checks the block instruction.
        /// </summary>
        /// <param name="currentInstruction">The current instruction.</param>
        /// <returns>The checking result.</returns>
        private static string CheckBlockInstruction(string currentInstruction)
        {
            // Lines checked here are inside a function block. Stores, jumps, subroutines, "#"
            // lines, ENDT and END forms are rejected, except the END forms that close a block, IF
            // or FOR.
            var result = string.Empty;

            if (currentInstruction.StartsWith("ST ", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("JMP", StringComparison.OrdinalIgnoreCase) || (currentInstruction.StartsWith("END", StringComparison.OrdinalIgnoreCase) && !currentInstruction.Equals("END_BLK", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("END_BLK_UDFB", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("ENDIF", StringComparison.OrdinalIgnoreCase) && !currentInstruction.StartsWith("ENDFOR", StringComparison.OrdinalIgnoreCase)) || currentInstruction.StartsWith("SR", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("#", StringComparison.OrdinalIgnoreCase) || currentInstruction.StartsWith("ENDT", StringComparison.OrdinalIgnoreCase))
            {
                result = Resources.LocalizationResources.InvalidBlockContent;
            }

            // A bracketed line is an expression. It is rejected when it contains ":=" or any unary
            // expression text, and this overwrites the message above with the same one.
            if (currentInstruction.StartsWith("[", StringComparison.OrdinalIgnoreCase))
            {
                if (currentInstruction.Contains(":=") || InstructionConstants.UnaryExpressions.Values.Any(currentInstruction.Contains))
                {
                    result = Resources.LocalizationResources.InvalidBlockContent;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the label instructions.
        /// </summary>
        /// <param name="labels">The labels.</param>
        /// <returns>The error related to label checking.</returns>
        private static IEnumerable<string> CheckLabelInstructions(List<string> labels)
        {
            // Duplicates are found by sorting the caller's list in place and comparing neighbours,
            // so the list order changes after the call.
            var result = new List<string>();

            labels.Sort();
            // Stopping at Count - 1 keeps the index + 1 access in range, and an empty or one-item
            // list yields no messages. For example, ["%L2","%L1","%L2"] sorts to
            // ["%L1","%L2","%L2"] and gives one message ending in "%L2". A label seen three times
            // gives two messages.
            for (var index = 0; index < labels.Count - 1; index++)
            {
                if (labels[index] == labels[index + 1])
                {
                    result.Add(Resources.LocalizationResources.InvalidLabelNotUnique + labels[index]);
                }
            }

            return result;
        }

        /// <summary>
        /// The syntax check of the value.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>The ilText result.</returns>
        public static ILText SyntaxCheck(string value)
        {
            // The ILText starts from the raw value. It gets named parts only if some factory's
            // regex matches.
            var ilText = new ILText(value);
            var val = value;

            // Factories are tried in registration order, and the first match wins because of the
            // break below, so an earlier, broader regex hides later ones.
            foreach (var instructionFactory in ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AllRegisteredInstructions)
            {
                var match = instructionFactory.GetRegex().Match(val);
                if (match.Success)
                {
                    foreach (var groupName in instructionFactory.FormatName)
                    {
                        // A group absent from the match yields an empty string after trimming and
                        // is skipped, so only the parts actually present are added.
                        var matched = match.Groups[groupName].ToString().Trim();
                        if (!string.IsNullOrEmpty(matched))
                        {
                            ilText.AddText(groupName, string.Format("{0}", matched));
                        }
                    }

                    break;
                }
            }

            return ilText;
        }

        public static string UserToInternalUdfFormat(string instructionvalue, Dictionary<string, string> udfRelations, bool applyUpperCase)
        {
            if (applyUpperCase)
            {
                // Uppercasing happens before the lookup, so the dictionary keys must already be in
                // the case the text ends up in.
                instructionvalue = Utils.ApplyUpperCaseOnString(instructionvalue, false);
            }

            // Only keys found as plain substrings join the pattern. This also keeps the
            // alternation non-empty, so removing the first character below always drops a leading
            // "|".
            if(udfRelations.Keys.Any(a=> instructionvalue.Contains(a)))
            {
                StringBuilder sb = new StringBuilder();
                // Longer names come first in the alternation, so the longer candidate is tried
                // first at a given position. For example, with "MOTOR" and "MOTOR1" in "CAL
                // MOTOR1", "MOTOR1" is matched and swapped whole.
                foreach (var userFb in udfRelations.Keys.Where(a => instructionvalue.Contains(a)).OrderByDescending(a => a.Length))
                {
                    sb.AppendFormat("|{0}", userFb);
                }

                sb.Remove(0, 1);
                // The trailing group requires end of text or a character outside [A-Za-z0-9_]
                // after the name, so "FB" inside "FB2" is not replaced. The leading lookbehind
                // likewise keeps "FB" inside "XFB" from being replaced. Names are inserted
                // unescaped, so regex metacharacters in them change the pattern.
                var rgx = new Regex(string.Format("(?<![A-Za-z0-9_])(?<{1}>({0}))($|[^A-Za-z0-9_])", sb.ToString(), "address"));

                if (rgx.IsMatch(instructionvalue))
                {
                    // The match includes the trailing delimiter character. Replacing the name
                    // inside the match keeps that delimiter, and the group value is always a key,
                    // so the dictionary lookup finds it.
                    return rgx.Replace(instructionvalue, match =>
                    {
                        var adrEntry = match.Groups["address"].Value;
                        return match.Value.Replace(adrEntry, udfRelations[adrEntry]);
                    });
                }
            }

            return instructionvalue;
        }

        public static string InternalUdfToUserFormat(string instructionvalue, Dictionary<string, string> udfRelations, bool applyUpperCase)
        {
            if (applyUpperCase)
            {
                instructionvalue = Utils.ApplyUpperCaseOnString(instructionvalue, false);
            }

            // The lookup runs in reverse: values found in the text are collected and swapped back
            // to their keys.
            if(udfRelations.Values.Any(a=> instructionvalue.Contains(a)))
            {
                StringBuilder sb = new StringBuilder();
                foreach (var udfAdr in udfRelations.Values.Where(a => instructionvalue.Contains(a)).OrderByDescending(a => a.Length))
                {
                    sb.AppendFormat("|{0}", udfAdr);
                }

                sb.Remove(0, 1);
                // This pattern checks only the character after the name, not the one before it.
                var rgx = new Regex(string.Format("(?<{1}>({0}))($|[^A-Za-z0-9_])", sb.ToString(), "address"));

                if (rgx.IsMatch(instructionvalue))
                {
                    return rgx.Replace(instructionvalue, match =>
                    {
                        var udfAddress = match.Groups["address"].Value;

                        // When several keys share the matched value, the first pair in enumeration
                        // order supplies the user name.
                        return match.Value.Replace(udfAddress, udfRelations.First(r => r.Value == udfAddress).Key);
                    });
                }
            }

            return instructionvalue;
        }
           

        /// <summary>
        /// The syntax block check of the value.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="blockName">The block name.</param>
        /// <param name="isInBlock">Is in block behavior flag.</param>
        /// <returns>The ilText result.</returns>
        public static ILText SyntaxBlockCheck(string value, string blockName, bool isInBlock)
        {
            var ilText = new ILText(value);
            // Runs of two or more spaces become one space, so the factory regexes only need to
            // allow single spaces. The ILText still keeps the unaltered value.
            var regex = new Regex("[ ]{2,}", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            var tmpValue = regex.Replace(value, " ");
            
            // Trailing digits are stripped only when a digit appears after the first character.
            // For example, "TM12" becomes "TM", while "9X1" has its first digit at index 0 and is
            // left unchanged.
            if (blockName.IndexOfAny("0123456789".ToCharArray()) > 0)
            {
                blockName = blockName.TrimEnd(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
            }

            // The base name is compared with "==", so it must match BaseAddress exactly, including
            // case. With no matching factory, the ILText holds only the value.
            IFunctionBlockInstructionsBaseFactory functionBlock =
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().
                   AllRegisteredFunctionBlockInstructions.FirstOrDefault(fb => fb.BaseAddress == blockName);

            if (functionBlock != null)
            {
                // isInBlock selects the input regex, and false selects the output regex. A factory
                // lacking the chosen side adds no parts.
                if (isInBlock && functionBlock.Inputs.Any())
                {
                    var inputRegex = functionBlock.GetFunctionBlockInputRegex();
                    var inputMatch = inputRegex.Match(tmpValue);
                    if (inputMatch.Success)
                    {
                        foreach (var groupName in functionBlock.FormatName)
                        {
                            // Formatting a group gives its captured value without trimming, unlike
                            // SyntaxCheck. Groups that did not take part give an empty string and
                            // are skipped.
                            var matched = string.Format("{0}", inputMatch.Groups[groupName]);
                            if (!string.IsNullOrEmpty(matched))
                            {
                                ilText.AddText(groupName, matched);
                            }
                        }
                    }
                }
                else if (!isInBlock && functionBlock.Outputs.Any())
                {
                    var outputRegex = functionBlock.GetFunctionBlockOutputRegex();
                    var outputMatch = outputRegex.Match(tmpValue);
                    if (outputMatch.Success)
                    {
                        foreach (var groupName in functionBlock.FormatName)
                        {
                            var matched = string.Format("{0}", outputMatch.Groups[groupName]);
                            if (!string.IsNullOrEmpty(matched))
                            {
                                ilText.AddText(groupName, matched);
                            }
                        }
                    }
                }
            }

            return ilText;
        }

        /// <summary>
        /// The syntax symbol check of the value.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>The ilText result.</returns>
        public static ILText SyntaxSymbolCheck(string value)
        {
            var ilText = new ILText(value);
            // The text is uppercased with the invariant culture before matching, so symbol lookups
            // see uppercase operands.
            value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            var newValue = string.Empty;

            // Bracketed expressions lose every space, while other lines only have space runs
            // collapsed to one.
            if (value.Contains("["))
            {
                value = Regex.Replace(value, " ", string.Empty);
            }
            else
            {
                var baseRegex = new Regex("[ ]{2,}", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                value = baseRegex.Replace(value, " ");
            }


            if (ServiceLocator.Current != null)
            {
                var validationService = ServiceLocator.Current.GetInstance<IValidationService>();

                // Without a validation service, symbols cannot be resolved, so an emptied ILText
                // is returned.
                if (validationService == null)
                {
                    ilText.Clear();
                    return ilText;
                }

                //if operand is symbol, the symbol must be check
                foreach (var instructionFactory in ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AllRegisteredInstructions)
                {
                    var match = instructionFactory.GetSymbolRegex().Match(value);
                    if (match.Success)
                    {
                        // newValue is rebuilt for each matching factory, so only the parts of the
                        // last factory tried end up in it.
                        var exitLoop = false;
                        newValue = string.Empty;

                        foreach (var groupName in instructionFactory.FormatName)
                        {
                            var matched = string.Format("{0}", match.Groups[groupName]);
                            if (!string.IsNullOrEmpty(matched))
                            {
                                // The part is stored as written, before any symbol below is
                                // replaced by its descriptor, so only newValue carries the
                                // descriptor.
                                ilText.AddText(groupName, matched);

                                // Operand groups not starting with "%" are treated as symbols.
                                // They are accepted when both services know them and the name is
                                // not a keyword, or when they are a number or a string.
                                if (groupName.Contains("Operand") && !matched.StartsWith("%"))
                                {
                                    if (validationService.IsValidSymbol(matched) && ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsValidSymbol(matched) && !ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(matched))
                                    {
                                        matched = validationService.GetDescriptor(matched);
                                    }
                                    else if (!OperandTypeHelpers.IsNumber(matched) && !OperandTypeHelpers.IsString(matched))
                                    {
                                        // An unresolvable operand clears every part gathered so
                                        // far and moves on to the next factory, so a later regex
                                        // can still accept the line.
                                        ilText.Clear();
                                        exitLoop = true;
                                        break;
                                    }
                                }

                                newValue = newValue + " " + matched;
                            }
                        }

                        if (exitLoop)
                        {
                            continue;
                        }

                        // The first factory whose operands all resolve ends the search.
                        break;
                    }
                }
            }

            if (ilText.Length > 0)
            {
                // When ILText.Length is positive, InstructionText is replaced by the rebuilt,
                // space-joined parts with descriptors in place of symbols.
                ilText.InstructionText = newValue.Trim();
            }

            return ilText;
        }
    }
}
