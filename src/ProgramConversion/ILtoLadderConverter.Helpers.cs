/*
 * Helpers for turning instruction list text into ladder entities. GetInputRegex and GetOutputRegex
 * build anchored regexes that recognise `ST`/`LD` lines naming a user function block's inputs or
 * outputs. GetElementType maps an IL operator to a ladder element type, and
 * GetFunctionBlockTypeFromDescriptor does the same for a function block address.
 * CreateLadderEntity builds each cell through the IInstructionValidatorManager resolved from the
 * ServiceLocator, and the descriptor lookup reads the current project from SoMachineBasicContext.
 * ConcatInstructionList joins instructions into one character sequence, the kind of input
 * ExtractParenthesis takes and splits into one `LD` instruction per parenthesised group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public partial class ILtoLadderConverter
    {
        #region Methods

        /// <summary>
        /// Returns null when the block has no inputs; otherwise the pattern is
        /// `^(\s*(ST)\s*)(\s*(?&lt;G&gt;A|B)\s*)$`, where G is the value of MainIoName and A, B are
        /// the inputs' MainIoName values. Because `\s*` allows zero spaces, `STA` matches as well
        /// as `ST A`, and the anchors reject any trailing text.
        /// </summary>
        public Regex GetInputRegex(UserFunctionBlockPou userFunctionBlockPou)
        {
            if (userFunctionBlockPou.Inputs.Any())
            {
                var patternSteps = new List<string>();
                var patternBuilder = new StringBuilder();

                // Alternatives are appended in descending order of the inputs' Name length, which
                // fixes the order in which the alternation tries them.
                foreach (var input in userFunctionBlockPou.Inputs.OrderByDescending(i => i.Name.Length))
                {
                    patternBuilder.AppendFormat("{0}|", input.MainIoName);
                }

                // Drops the trailing `|` left by the loop; the Any() check above guarantees at
                // least one entry, so the buffer is never empty here.
                patternBuilder.Remove(patternBuilder.Length - 1, 1);

                patternSteps.Add(string.Format("\\s*{0}\\s*", string.Format("({0})", "ST")));
                patternSteps.Add(string.Format("\\s*{0}\\s*", string.Format("(?<{0}>{1})", MainIoName, patternBuilder)));

                var pattern = string.Empty;

                // Each step is wrapped in its own group and concatenated in list order, so the
                // operator group must come before the named IO group.
                foreach (var regex in patternSteps)
                {
                    pattern += string.Format("({0})", regex);
                }

                return new Regex(string.Format("^{0}$", pattern));
            }

            return null;
        }

        /// <summary>
        /// Mirror of GetInputRegex for outputs: matches `LD` followed by one output's MainIoName,
        /// captured in the MainIoName group, and returns null when the block has no outputs.
        /// </summary>
        public Regex GetOutputRegex(UserFunctionBlockPou userFunctionBlockPou)
        {
            if (userFunctionBlockPou.Outputs.Any())
            {
                var patternSteps = new List<string>();
                var patternBuilder = new StringBuilder();

                foreach (var output in userFunctionBlockPou.Outputs.OrderByDescending(o => o.Name.Length))
                {
                    patternBuilder.AppendFormat("{0}|", output.MainIoName);
                }

                patternBuilder.Remove(patternBuilder.Length - 1, 1);
                patternSteps.Add(string.Format("\\s*{0}\\s*", string.Format("({0})", "LD")));
                patternSteps.Add(string.Format("\\s*{0}\\s*", string.Format("(?<{0}>{1})", MainIoName, patternBuilder)));

                var pattern = string.Empty;

                foreach (var regex in patternSteps)
                {
                    pattern += string.Format("({0})", regex);
                }

                return new Regex(string.Format("^{0}$", pattern));
            }

            return null;
        }

        /// <summary>
        /// True for every action element type except StartOperation.
        /// </summary>
        private static bool IsLastColumnElement(ProgramElementTypes elementType)
        {
            return ProgramElementTypeHelper.IsAction(elementType) && elementType != ProgramElementTypes.StartOperation;
        }

        /// <summary>
        /// Builds one ladder cell at (row, column). The requested type may be overridden by the
        /// descriptor, the factory supplies ElementType and ElementName, and the descriptor is then
        /// routed into exactly one of ComparisonExpression, OperationExpression, Descriptor or
        /// Symbol, depending on the final type.
        /// </summary>
        private static LadderEntity CreateLadderEntity(int row, int column, ProgramElementTypes type, string descriptor, Connections chosenConnection = Connections.None, ConversionFlag conversionFlag = ConversionFlag.None)
        {
            // A literal `1` becomes a dotted vertical line unless the element is an IO (`#`/`#D`)
            // element, while a literal `0` becomes a dash-dot line for every type, IO types
            // included.
            if (descriptor == "1" && (type != ProgramElementTypes.StartIoD && type != ProgramElementTypes.StartIo))
            {
                type = ProgramElementTypes.StartVerticalLineDotted;
            }
            else if (descriptor == "0")
            {
                type = ProgramElementTypes.StartVerticalDashDot;
            }

            // Actions left without a connection default to IsLastValidatedRung; an explicit
            // connection passed by the caller is kept.
            if (ProgramElementTypeHelper.IsAction(type) && chosenConnection == Connections.None)
            {
                chosenConnection = Connections.IsLastValidatedRung;
            }

            var elementToConvert = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElementFactory(type, descriptor);
            var ladderEntity = new LadderEntity
                                                {
                                                    Column = column,
                                                    Row = row,
                                                    ElementType = elementToConvert.ElementType,
                                                    ElementName = elementToConvert.ElementName,
                                                    ChosenConnection = chosenConnection,
                                                    ConversionFlag = conversionFlag
                                                };

            if (type == ProgramElementTypes.StartComparison)
            {
                ladderEntity.ComparisonExpression = descriptor;
            }
            else if (type == ProgramElementTypes.StartOperation)
            {
                ladderEntity.OperationExpression = descriptor;
            }
            else if (type == ProgramElementTypes.StartIf)
            {
                // The keyword prefix is cut off, so `IF %M0` stores ` %M0`. A descriptor shorter
                // than its keyword, or null, makes Substring throw, so callers must pass the full
                // keyword text for these five types.
                ladderEntity.Descriptor = descriptor.Substring("IF".Length);
            }
            else if (type == ProgramElementTypes.StartThen)
            {
                ladderEntity.Descriptor = descriptor.Substring("THEN".Length);
            }
            else if (type == ProgramElementTypes.StartElse)
            {
                ladderEntity.Descriptor = descriptor.Substring("ELSE".Length);
            }
            else if (type == ProgramElementTypes.StartEndIf)
            {
                ladderEntity.Descriptor = descriptor.Substring("ENDIF".Length);
            }
            else if (type == ProgramElementTypes.StartEndFor)
            {
                ladderEntity.Descriptor = descriptor.Substring("ENDFOR".Length);
            }
            else if (string.IsNullOrEmpty(descriptor) || descriptor.Contains('%') || type == ProgramElementTypes.StartJump
                     || type == ProgramElementTypes.StartJumpN || type == ProgramElementTypes.StartRising || type == ProgramElementTypes.StartFalling)
            {
                ladderEntity.Descriptor = descriptor;
            }
            else if (type == ProgramElementTypes.StartIo || type == ProgramElementTypes.StartIoD)
            {
                // IO elements without a `%` get the `%X` prefix, so descriptor `5` becomes `%X5`.
                ladderEntity.Descriptor = string.IsNullOrEmpty(descriptor) ? string.Empty : "%X" + descriptor;
            }
            else
            {
                // Anything else, such as a plain symbol name, goes to Symbol rather than
                // Descriptor.
                ladderEntity.Symbol = descriptor;
            }

            return ladderEntity;
        }

        /// <summary>
        /// Resolves which function block kind an address belongs to, returning None when nothing
        /// matches. The checks run in a fixed order, and the first match wins when a descriptor
        /// contains several addresses.
        /// </summary>
        public static ProgramElementTypes GetFunctionBlockTypeFromDescriptor(string descriptor)
        {
            var instrValidator = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>();
            var functionBlockList = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item != null);
            if (functionBlockList != null)
            {
                // Configured function blocks are matched when their BaseAddress appears anywhere
                // in the descriptor. Cast throws if any configured entry does not implement
                // IFunctionBlock.
                var fbObject = functionBlockList.Cast<IFunctionBlock>().FirstOrDefault(item => descriptor.Contains(item.BaseAddress));
                if (fbObject != null) return fbObject.ProgramElementType;
            }

            if (SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
            {
                // Template function blocks of every user function block POU are matched by address
                // prefix, and the first one in POU order wins.
                var indexedFbList = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SelectMany(p => p.TemplateFunctionBlocks);
                if (indexedFbList.Any(indexedFb => descriptor.StartsWith(indexedFb.Address)))
                {
                    return indexedFbList.First(indexedFb => descriptor.StartsWith(indexedFb.Address)).Type;
                }

                // A descriptor that starts with a user function block's own base address is
                // reported as the user function block itself.
                if (SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any(udfb => descriptor.StartsWith(udfb.BaseAddress)))
                {
                    return ProgramElementTypes.UserFunctionBlock;
                }
            }

            // Fallback substring checks on standard address prefixes. `%HSC`, `%FC` and `%SC` do
            // not contain `%C`, so the Counter check does not swallow them.
            if (descriptor.Contains("%HSC"))
            {
                return ProgramElementTypes.HighSpeedCounter;
            }

            if (descriptor.Contains("%SBR"))
            {
                return ProgramElementTypes.SubRoutine;
            }

            if (descriptor.Contains("%PLS"))
            {
                return ProgramElementTypes.PulseTrain;
            }

            if (descriptor.Contains("%DR"))
            {
                return ProgramElementTypes.Drum;
            }

            if (descriptor.Contains("%SC"))
            {
                return ProgramElementTypes.ShiftBitRegister;
            }

            if (descriptor.Contains("%C"))
            {
                return ProgramElementTypes.Counter;
            }

            if (descriptor.Contains("%FC"))
            {
                return ProgramElementTypes.FastCounter;
            }

            if (descriptor.Contains("%TM"))
            {
                return ProgramElementTypes.Timer;
            }

            if (descriptor.Contains("%R"))
            {
                return ProgramElementTypes.Register;
            }

            if (descriptor.Contains("%PWM"))
            {
                return ProgramElementTypes.PulseWidthModulation;
            }

            if (descriptor.Contains("%MSG"))
            {
                return ProgramElementTypes.SerialMessage;
            }

            if (descriptor.Contains("%FREQGEN"))
            {
                return ProgramElementTypes.FreqencyGeneration;
            }

            return ProgramElementTypes.None;
        }

        /// <summary>
        /// Joins the instructions into one space-separated sequence. Each instruction is trimmed,
        /// runs of spaces collapse to one, and a space before `(` is removed before upper-casing.
        /// For example, `["LD  %I0", "AND (  %M1"]` gives `LD %I0 AND( %M1`, before
        /// ApplyUpperCaseOnString. Protected string content is swapped out first so none of these
        /// edits touch it.
        /// </summary>
        private static IEnumerable<char> ConcatInstructionList(IList<string> instructionList, IList<int> sharedInstrIndexes = null)
        {
            //replace string by Guids which represent string
            var twoCharComversion = Utils.ConvertTwoCharsIntoGuid(instructionList.ToArray());
            var instructionsString =
                twoCharComversion.Instruction.Aggregate(string.Empty,
                                                        (current, instruction) => current + (" " + Utils.ApplyUpperCaseOnString(Regex.Replace(Regex.Replace(instruction.Trim(), "[ ]+", " "), " \\(", "("), false)));
            //put back original string instead of Guids
            return Utils.ConvertBackTwoCharsIntoGuid(twoCharComversion.ConvertedExpression, instructionsString.Trim());
        }

        /// <summary>
        /// Counts occurrences of c by repeated IndexOf from just past the last hit; `a(b(c` with
        /// `(` gives 2, and an empty string gives 0.
        /// </summary>
        private static int GetNbOfChar(string str, char c)
        {
            int start = -1;
            int occurrences = 0;
            while ((start = str.IndexOf(c, start + 1)) >= 0)
            {
                occurrences++;
            }
            return occurrences;
        }

        /// <summary>
        /// Splits nested parentheses into separate instructions, innermost first. Each group
        /// becomes an `LD`/`LDN`/`LDR`/`LDF` line and is replaced in its parent by ` $i`, where i
        /// is its index in the result. The last element holds the remaining top-level text.
        /// </summary>
        public static string[] ExtractParenthesis(IEnumerable<char> instructionString)
        {
            var finalString = string.Empty;
            int squareBracketsCounter = 0;

            //replace string by Guids which represent string
            var twoCharComversion = Utils.ConvertTwoCharsIntoGuid(instructionString);

            var concatAllString = twoCharComversion.Instruction.SelectMany(ii => ii);
            var openBracket = concatAllString.Count(e => e == '[');
            var closeBracket = concatAllString.Count(e => e == ']');

            // Unbalanced square brackets return a one-element array whose only entry is null, not
            // an exception.
            if (openBracket != closeBracket)
            {
                return new string[1];
            }

            foreach (var c in twoCharComversion.Instruction)
            {
                foreach (var cc in c)
                {
                    if (cc == '[')
                    {
                        ++squareBracketsCounter;
                        finalString += cc;
                        continue;
                    }

                    if (cc == ']')
                    {
                        --squareBracketsCounter;
                        finalString += cc;
                        continue;
                    }

                    // Parentheses inside square brackets are turned into braces so the grouping
                    // loop below does not split them. They are turned back after splitting, and
                    // any braces already in the input come back as parentheses too.
                    if (cc == '(' && squareBracketsCounter != 0)
                    {
                        finalString += '{';
                        continue;
                    }

                     if (cc == ')' && squareBracketsCounter != 0)
                    {
                        finalString += '}';
                        continue;
                    }

                    if (cc == '"')
                    {
                        finalString += "\"";
                        continue;
                    }

                    finalString += cc;
                }
            }

            var finished = false;
            // One slot per `(` plus one for the remainder. Each iteration removes one `(` and
            // inserts none, so the loop fills exactly the slots before the last.
            var instructionArray = new string[GetNbOfChar(finalString, '(') + 1];
            var tempString = finalString;
            var i = 0;
            while (!finished)
            {
                if (tempString.Contains("("))
                {
                    // The last `(` is the innermost open group, and its nearest `)` closes it.
                    // Without a `)`, the group runs to the end of the string.
                    int startPosition = tempString.LastIndexOf('(');
                    int indexClose = tempString.Substring(startPosition).IndexOf(')');
                    if (indexClose < 0) indexClose = tempString.Length - startPosition - 1;
                    int endPosition = startPosition + indexClose;
                    string currentParenthesis = tempString.Substring(startPosition, endPosition - startPosition + 1).TrimEnd(')');
                    string noParenthesisString = currentParenthesis.TrimStart('(');
                    // Leading modifiers glue onto LD, so `(N %M1)` yields `LDN %M1`. Plain content
                    // such as `( %M2 )` yields `LD %M2`.
                    if (noParenthesisString.StartsWith("N ") || noParenthesisString.StartsWith("R ") || noParenthesisString.StartsWith("F "))
                    {
                        instructionArray[i] = ("LD" + noParenthesisString).Trim();
                    }
                    else
                    {
                        instructionArray[i] = ("LD " + noParenthesisString.Trim()).Trim();
                    }
                    // For `LD %I0 AND( %M1 OR( %M2 ) )`, the first pass stores `LD %M2` and leaves
                    // `LD %I0 AND( %M1 OR $0 )`. The second pass stores `LD %M1 OR $0` and leaves
                    // `LD %I0 AND $1`, which fills the last slot.
                    tempString = tempString.Remove(startPosition, endPosition - startPosition + 1);
                    tempString = tempString.Insert(startPosition, " $" + i);
                    i++;
                }
                else
                {
                    finished = true;
                }
            }

            instructionArray[instructionArray.Length - 1] = tempString;
            // replace curly brackets back by parentheses
            for (int index = 0; index < instructionArray.Length; index++)
            {
                instructionArray[index] = instructionArray[index].Replace('{', '(');
                instructionArray[index] = instructionArray[index].Replace('}', ')');
            }

            //put back original string instead of Guids
            return Utils.ConvertBackTwoCharsIntoGuid(twoCharComversion.ConvertedExpression, instructionArray);
        }

        /// <summary>
        /// Keyword operators are recognised first by a cheap StartsWith test followed by the full
        /// regex. Every other operator needs an exact, case-sensitive match in the switch, and an
        /// unknown one gives None.
        /// </summary>
        private static ProgramElementTypes GetElementType(ILOperation operation)
        {
            if (operation.Operator.StartsWith("RISING") && InstructionConstants.RisingInstructionRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartRising;
            }

            if (operation.Operator.StartsWith("FALLING") && InstructionConstants.FallingInstructionRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartFalling;
            }

            if (operation.Operator.StartsWith("IF") && InstructionConstants.IfRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartIf;
            }

            if (operation.Operator.StartsWith("THEN") && InstructionConstants.ThenRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartThen;
            }

            if (operation.Operator.StartsWith("ELSE") && InstructionConstants.ElseRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartElse;
            }

            if (operation.Operator.StartsWith("ENDIF") && InstructionConstants.EndIfRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartEndIf;
            }

            // `ENDFOR` does not start with `FOR`, so the FOR check cannot capture it; ENDFOR is
            // recognised by its own check below.
            if (operation.Operator.StartsWith("FOR") && InstructionConstants.ForRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartFor;
            }

            if (operation.Operator.StartsWith("ENDFOR") && InstructionConstants.EndForRegex.IsMatch(operation.Operator))
            {
                return ProgramElementTypes.StartEndFor;
            }

            switch (operation.Operator)
            {
                case "XOR":
                    {
                        return ProgramElementTypes.StartBlockXor;
                    }
                case "XORR":
                    {
                        return ProgramElementTypes.StartBlockRisingXor;
                    }
                case "XORN":
                    {
                        return ProgramElementTypes.StartBlockNXor;
                    }
                case "XORF":
                    {
                        return ProgramElementTypes.StartBlockFallingXor;
                    }
                // Load, AND and OR forms share one contact type per modifier; the operator's
                // position in the rung distinguishes them, not the element type.
                case "LD":
                case "AND":
                case "OR":
                    {
                        return ProgramElementTypes.StartInput;
                    }
                case "LDR":
                case "ANDR":
                case "ORR":
                    {
                        return ProgramElementTypes.StartInputRising;
                    }
                case "LDN":
                case "ANDN":
                case "ORN":
                    {
                        return ProgramElementTypes.StartInputNegated;
                    }
                case "LDF":
                case "ANDF":
                case "ORF":
                    {
                        return ProgramElementTypes.StartInputFalling;
                    }
                case "ST":
                    {
                        return ProgramElementTypes.StartOutput;
                    }
                case "STN":
                    {
                        return ProgramElementTypes.StartOutputNegated;
                    }
                case "S":
                    {
                        return ProgramElementTypes.StartOutputSet;
                    }
                case "R":
                    {
                        return ProgramElementTypes.StartOutputReset;
                    }
                case "#D":
                    {
                        return ProgramElementTypes.StartIoD;
                    }
                case "#":
                    {
                        return ProgramElementTypes.StartIo;
                    }
                case "N":
                    {
                        return ProgramElementTypes.StartIsEqual;
                    }
                case "OPE":
                    {
                        return ProgramElementTypes.StartOperation;
                    }
                // `END` and `ENDC` map to the same element, while `ENDCN` has its own type.
                case "END":
                case "ENDC":
                    {
                        return ProgramElementTypes.StartEnd;
                    }
                case "ENDCN":
                    {
                        return ProgramElementTypes.StartEndC;
                    }
                case "ENDT":
                    {
                        return ProgramElementTypes.StartEndST;
                    }
                // `JMP`, `JMPC` and an empty operator all give StartJump; only `JMPCN` gives the
                // negated jump.
                case "JMP":
                    {
                        return ProgramElementTypes.StartJump;
                    }
                case "JMPC":
                    {
                        return ProgramElementTypes.StartJump;
                    }
                case "JMPCN":
                    {
                        return ProgramElementTypes.StartJumpN;
                    }
                case "":
                    {
                        return ProgramElementTypes.StartJump;
                    }
                case "INIT_INSTANCES":
                    {
                        return ProgramElementTypes.StartInitInstance;
                    }
            }

            return ProgramElementTypes.None;
        }
        #endregion
    }
}
