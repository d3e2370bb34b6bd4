/*
 * Converts an IL instruction list into ladder entities for a grid with a given number of columns,
 * and collects conversion errors into a LadderConversionResult. A list that begins with a BLK_UDFB
 * line is rewritten first: the UDF call line, the block's input and output lines and the
 * surrounding stack lines are replaced or removed, because the block's own I/O is not converted.
 * The rewritten list is concatenated, split by parentheses and parsed, then screened by
 * CheckReversibility. TreatStackingWithoutStackInstructions then adds implicit MPS/MPP pairs
 * before the list is laid out as entities. The _columnCount, _errors and _conversionResult fields
 * are assigned afresh on every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public partial class ILtoLadderConverter
    {
        public LadderConversionResult ConvertILtoLadder(IEnumerable<string> instructionList, int columnCount, int numberOfRetry = 2)
        {
            // These fields are replaced on every call, so errors and entities from an earlier
            // conversion do not carry over into this one.
            _columnCount = columnCount;
            _errors = new List<DebugMessageViewModelBase>();
            _conversionResult = new LadderConversionResult();

            // An empty list gives an empty result with no errors.
            if (!instructionList.Any())
            {
                return _conversionResult;
            }

            var correctedInstructionList = new List<string>();

            // In case of program is function block we need to extract called user define function block input, output, and so on.
            // The input, output and function block is not customer's target but create UDFB LD instruction by additional instruction.
            if (instructionList.ElementAt(0).StartsWith("BLK_UDFB"))
            {
                // The text after the eight-character BLK_UDFB prefix is parsed as the block index,
                // so "BLK_UDFB3" gives 3. int.Parse throws if that text is not a number, and each
                // Single throws unless exactly one block and exactly one POU match.
                var blockIndex = int.Parse(instructionList.ElementAt(0).Substring("BLK_UDFB".Count()));
                var userDefineFunctionBlock = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Single(s => s.UdfbIndex == blockIndex);
                // The POU is found through the block's Index, not through its UdfbIndex.
                var userFunctionBlock = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Single(s => s.UdfbPouIndex == userDefineFunctionBlock.Index);
                new UserDefineFunctionBlockInstructionFactory(userDefineFunctionBlock);
                // This records where the UDF call line sits. Every input line adds exactly one
                // entry to correctedInstructionList, so this position is the same in both lists.
                var udfbLine = -1;

                // Either regex may be null, and then that kind of line is never rewritten.
                var inputRegex = GetInputRegex(userFunctionBlock);
                var outputRegex = GetOutputRegex(userFunctionBlock);

                var isLdUdfbFound = false;

                for (var i = 0; i < instructionList.ToList().Count; i++)
                {
                    string item = instructionList.ElementAt(i);
                    // The call name uses UdfbPouIndex minus one. For a POU index of 4, the line
                    // "UDF3" becomes "OUT_BLK_UDFB3".
                    if (item.Equals(string.Format("{0}{1}", "UDF", userFunctionBlock.UdfbPouIndex - 1)))
                    {
                        // The UDFB call becomes its closing block instruction.
                        correctedInstructionList.Add(string.Format("{0}{1}", "OUT_BLK_UDFB", userFunctionBlock.UdfbPouIndex - 1));
                        udfbLine = i;
                    }
                    else if(inputRegex != null && inputRegex.Match(item).Success)
                    {
                        var inputMatch = inputRegex.Match(item);

                        // UDFB input name need to change the instruction.
                        var udfbInput = userFunctionBlock.Inputs.First(input => string.Equals(input.MainIoName, inputMatch.Groups[MainIoName].Value, StringComparison.OrdinalIgnoreCase));
                        correctedInstructionList.Add(udfbInput.Name);
                    }
                    else if (outputRegex != null && outputRegex.Match(item).Success)
                    {
                        var outputMatch = outputRegex.Match(item);

                        // This is set once any block output is read back, and it decides whether
                        // the call line survives.
                        isLdUdfbFound = true;

                        // UDFB output name need to change the instruction.
                        var udfbOutput = userFunctionBlock.Outputs.First(output => string.Equals(output.MainIoName, outputMatch.Groups[MainIoName].Value, StringComparison.OrdinalIgnoreCase));
                        // A matched output line becomes a load of the output's name, so an output
                        // named X gives "LD X".
                        correctedInstructionList.Add(string.Format("{0} {1}", "LD", udfbOutput.Name));
                    }
                    else
                    {
                        // Other instructions are outputed.
                        correctedInstructionList.Add(item);
                    }
                }

                var indexUdfbDelete = new List<int>();
                var inputCount = userDefineFunctionBlock.UserFunctionObjects.Count;
                var outputCount = userDefineFunctionBlock.Inputs.Count;
                var stackLdInstructionCount = userDefineFunctionBlock.OutputObjects.Count();

                // If no output is read, the call line is removed too.
                if(!isLdUdfbFound)
                {
                    // No UDFB output is read: the UDFB line is removed.
                    indexUdfbDelete.Add(udfbLine);
                }

                var stackCount = 0;

                // This walks back from the call line to the nearest line that IsLD_1 accepts, and
                // stackCount ends as the distance to it. A call at 5 with that load at 3 gives 2.
                do
                {
                    stackCount++;
                } while (!InstructionConstants.IsLD_1(correctedInstructionList[udfbLine - stackCount]));

                // Deletes MPS and MPP instructions.
                for (var i = udfbLine - 1; i >= udfbLine - stackCount; i--)
                {
                    indexUdfbDelete.Add(i);
                }

                // Between UDFB and end line is digital input count and output count are needed to delete.
                for (var i = udfbLine + 1; i <= udfbLine + stackLdInstructionCount + inputCount; i++)
                {
                    indexUdfbDelete.Add(i);
                }

                // Treats the lines in downward order to keep the line order when removing.
                indexUdfbDelete = indexUdfbDelete.OrderByDescending(ii => ii).ToList();

                // Removing from the highest index first keeps the lower indexes pointing at their
                // original lines. The three ranges never overlap, so no index is removed twice.
                for (var i = 0; i < indexUdfbDelete.Count; i++)
                {
                    correctedInstructionList.RemoveAt(indexUdfbDelete.ElementAt(i));
                }
            }
            else
            {
                // A list that does not start with BLK_UDFB goes on unchanged.
                correctedInstructionList.AddRange(instructionList);
            }

            // Step 1
            var instructionWithoutEachout = ConcatInstructionList(correctedInstructionList, null);

            // Step 2
            var instructionTable = ExtractParenthesis(instructionWithoutEachout);

            // Step 3
            var instructionInstructions = TreatInstructionString(instructionTable[instructionTable.Length - 1]);

            // Step 4
            _errors.AddRange(CheckReversibility(correctedInstructionList.ToList()));
            // Steps 1 to 3 have already parsed the list, but reversibility is checked on
            // correctedInstructionList itself. Any error ends the conversion with no entities in
            // the result.
            if (_errors.Any())
            {
                _conversionResult.Errors.AddRange(_errors);
                return _conversionResult;
            }

            // If the parse gives only one assignment and its operand is empty, there is nothing to
            // draw, so an empty result is returned.
            if (instructionInstructions.Count == 1 && instructionInstructions[0].InstructionType == ILInstructions.Assignement && string.IsNullOrEmpty(instructionInstructions[0].Operand))
            {
                return _conversionResult;
            }

            // Step 5
            var commentInstructions = TreatStackingWithoutStackInstructions(instructionInstructions);

            // Step 6
            var ladderEntities = _functionBlock != null ? TreatFunctionBlock(instructionTable) : TreatArrayOfStrings(instructionTable, commentInstructions, 0, 0, false, 0);

            // Each FOR entity is given the expression of the FOR line of its own loop index (the
            // entity's Descriptor).
            foreach (var ladderEntity in ladderEntities.Where(i => i.ElementType == ProgramElementTypes.ForLoop))
            {
                // This takes the FOR lines whose loop-index group equals the entity's Descriptor.
                // When several lines match, the last one's parameters overwrite the earlier ones.
                var forInstruction = correctedInstructionList.Where(ld => ld.StartsWith(InstructionConstants.ForInstruction) && InstructionConstants.ForRegex.Match(ld).Groups[InstructionConstants.LoopOrConditionIndex].Value == ladderEntity.Descriptor);
                foreach (var s in forInstruction)
                {
                    string item;
                    string datalist;
                    string copyNumber;
                    string removeLine;
                    string copyInterval;
                    LoopCondHelper.ExtractParametersFromForExpression(s, out item, out datalist, out copyNumber, out removeLine, out copyInterval);
                    // The five parsed parts are joined with a comma and a space, always in the
                    // order item, datalist, copy number, remove line, copy interval.
                    ladderEntity.ForExpression = string.Format("{0}, {1}, {2}, {3}, {4}", item, datalist, copyNumber, removeLine, copyInterval);
                }
            }

            // _errors holds no reversibility error here, because any such error returned earlier.
            if (!ladderEntities.Any())
            {
                return _conversionResult;
            }

            var lastElementColumn = ladderEntities.Max(ld => ld.Column);

            // If any connection entity sits in the rightmost column, one more column is counted.
            // With _columnCount 11 and a connection in column 10, the count becomes 11, which is
            // above 10 and raises the too-long error.
            var hasOnlyOutputsInLastColumn = ladderEntities.Where(ld => ld.Column == lastElementColumn).Any(ld => ld.ElementType == ProgramElementTypes.Connection);

            if (hasOnlyOutputsInLastColumn)
            {
                lastElementColumn++;
            }

            if (lastElementColumn > _columnCount - 1)
            {
                //Ladder Logic will be too long, allow one more column
                if (!_errors.Any())
                {
                    _errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong), -1, MessageLevel.Output, MessageSource.Conversion, false, true));
                    // NeedExtraColumn reports that the layout needs one more column. The entities
                    // are still added to the result below.
                    _conversionResult.NeedExtraColumn = true;
                }
            }

            //Fix the wrong connections option while converting
            foreach (var entity in ladderEntities)
            {
                // Empty placeholders are left out of the result, but they still count toward the
                // row total below.
                if (entity.ElementType == ProgramElementTypes.Empty)
                {
                    continue;
                }

                if (entity.ElementType == ProgramElementTypes.Contact)
                {
                    // A contact whose chosen connections lack the Right flag is stored as
                    // ContactEdge instead.
                    if ((entity.ChosenConnection & Connections.Right) != Connections.Right)
                    {
                        entity.ElementType = ProgramElementTypes.ContactEdge;
                    }
                }

                _conversionResult.LadderEntities.Add(entity);
            }

            // Rows are zero-based, so the height is the highest row plus one. A rung that is too
            // tall only adds an error, and its entities stay in the result.
            var rows = ladderEntities.Max(ld => ld.Row) + 1;
            if (rows > Controllers.ModuleProgramWorkspace.Ladder.LadderConstants.MaxRowCount)
            {
                _errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_LadderExceedsMaxHeight, rows, Controllers.ModuleProgramWorkspace.Ladder.LadderConstants.MaxRowCount), -1, MessageLevel.Output, MessageSource.Conversion, false, true));
            }

            // The size errors gathered above are copied into the result together with the
            // entities.
            _conversionResult.Errors.AddRange(_errors);
            return _conversionResult;
        }

        /// <summary>
        /// Runs several independent checks over the raw lines and returns an empty list when none
        /// of them finds a problem. Each check stops at its first hit, so each adds at most one
        /// error, and the assignment-block check returns on its own. Errors carry the index of the
        /// offending line, except in the action check, which counts only non-blank lines.
        /// </summary>
        private static IEnumerable<DebugMessageViewModelBase> CheckReversibility(IList<string> instructionList)
        {
            var chgRevErrors = new List<DebugMessageViewModelBase>();

            // The list must not be empty, since First throws otherwise.
            var firstInstruction = instructionList.First();

            if (firstInstruction.StartsWith("[") &&
                firstInstruction.EndsWith("]") &&
                firstInstruction.Contains(":="))
            {
                chgRevErrors.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_OnlyAssignmentBlocks, 0, MessageLevel.Output, MessageSource.Conversion,
                                                               false, true));
                return chgRevErrors;
            }

            // ldActionSeparate is true while the last non-blank line was none of the load, block
            // or stack lines. A logic, closing-parenthesis, edge, IF, ELSE or FOR line met in that
            // state is reported.
            var ldActionSeparate = false;
            var lineIterator = 0;
            foreach (var item in instructionList)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    // These are literal prefix tests, so "N" catches any line that starts with N,
                    // and "OR" also catches "OR(" lines.
                    if (item.StartsWith("OR") ||
                        item.StartsWith(")") ||
                        item.StartsWith("AND") ||
                        item.StartsWith("OPER") ||
                        item.StartsWith("XOR") ||
                        item.StartsWith("N") ||
                        item.StartsWith("%L") ||
                        item.StartsWith("=*=") ||
                        item.StartsWith("-*-") ||
                        InstructionConstants.RisingInstructionRegex.IsMatch(item) ||
                        InstructionConstants.FallingInstructionRegex.IsMatch(item) ||
                        InstructionConstants.IfRegex.IsMatch(item) ||
                        InstructionConstants.ElseRegex.IsMatch(item) ||
                        InstructionConstants.ForRegex.IsMatch(item))
                    {
                        if (ldActionSeparate)
                        {
                            chgRevErrors.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_OrDirectlyAfterAction, lineIterator, MessageLevel.Output, MessageSource.Conversion,
                                                                           false, true));
                            break;
                        }
                    }
                    else if (item.StartsWith("BLK") ||
                             item.StartsWith("OUT_BLK") ||
                             item.StartsWith("END_BLK") ||
                             item.StartsWith("BLK_UDFB") ||
                             item.StartsWith("OUT_BLK_UDFB") ||
                             item.StartsWith("END_BLK_UDFB") ||
                             item.StartsWith("LD") ||
                             item.StartsWith("MPS") ||
                             item.StartsWith("MRD") ||
                             item.StartsWith("MPP"))
                    {
                        // Load, block and stack lines start a new sequence and clear the flag.
                        // They are tested only after every logic prefix above has failed.
                        ldActionSeparate = false;
                    }
                    else
                    {
                        // Any other non-blank line counts as an action.
                        ldActionSeparate = true;
                    }

                    // Blank lines are not counted, so this index can be lower than the line's real
                    // position in the list.
                    lineIterator++;
                }
            }

            // An OR line directly after a line that is exactly "MPP" is reported. Any other line,
            // including a blank one, clears the flag.
            var mppBefore = false;
            lineIterator = 0;

            foreach (var item in instructionList)
            {
                if (item.Equals("MPP"))
                {
                    mppBefore = true;
                }
                else
                {
                    if (item.StartsWith("OR"))
                    {
                        if (mppBefore)
                        {
                            chgRevErrors.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_OrDirectlyAfterMPP, lineIterator, MessageLevel.Output, MessageSource.Conversion,
                                                                           false, true));
                            break;
                        }

                    }

                    mppBefore = false;
                }

                lineIterator++;
            }

            //Check if an Or is between MPS and MPP
            var mpsBefore = false;
            lineIterator = 0;

            // countIfScope tracks open "OR(" and "AND(" groups. An OR line at depth 0 after an MPS
            // is remembered and reported, at its own index, when the next MPP arrives.
            var countIfScope = 0;
            var orMpp = false;
            var orMppLine = 0;
            foreach (var item in instructionList)
            {
                if (item.Equals("MPS"))
                {
                    mpsBefore = true;
                }
                else if (item.Equals("MPP"))
                {
                    mpsBefore = false;
                    if (orMpp)
                    {
                        chgRevErrors.Add(
                                new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_OrBetweenMpsAndMpp, orMppLine, MessageLevel.Output, MessageSource.Conversion,
                                                              false, true));
                        break;
                    }
                }
                else if (item == ")")
                {
                    countIfScope--;
                }
                else
                {
                    if (item.StartsWith("OR"))
                    {
                        if (mpsBefore && countIfScope == 0)
                        {
                            orMpp = true;
                            orMppLine = lineIterator;
                        }
                    }

                    // A depth-0 "OR(" line is first recorded as an OR above and only then opens a
                    // group.
                    if (item.StartsWith("OR(") || item.StartsWith("AND("))
                    {
                        countIfScope++;
                    }
                }

                lineIterator++;
            }

            //Check if last instruction is MRD or MPP and is preceded by a parenthesis
            var previousInstruction = string.Empty;
            lineIterator = 0;

            foreach (var item in instructionList)
            {
                // An MRD or MPP must follow an action line. If the line before it is a load,
                // logic, edge, block, stack or ")" line, the error is reported at the MRD or MPP,
                // so "LD x" followed by "MPP" fails. A blank line before it is not checked.
                if (item.Equals("MRD") || item.Equals("MPP"))
                {
                    if (!string.IsNullOrWhiteSpace(previousInstruction))
                    {
                        if (previousInstruction.StartsWith("AND") ||
                            previousInstruction.StartsWith("OPER") ||
                            previousInstruction.StartsWith("OR") ||
                            previousInstruction.StartsWith("LD") ||
                            previousInstruction.StartsWith("XOR") ||
                            previousInstruction.Equals(")") ||
                            previousInstruction.StartsWith("N") ||
                            previousInstruction.StartsWith("RISING") ||
                            previousInstruction.StartsWith("FALLING") ||
                            previousInstruction.StartsWith("%L") ||
                            previousInstruction.StartsWith("=*=") ||
                            previousInstruction.StartsWith("-*-") ||
                            previousInstruction.StartsWith("BLK") ||
                            previousInstruction.StartsWith("OUT_BLK") ||
                            previousInstruction.StartsWith("END_BLK") ||
                            previousInstruction.StartsWith("BLK_UDFB") ||
                            previousInstruction.StartsWith("OUT_BLK_UDFB") ||
                            previousInstruction.StartsWith("END_BLK_UDFB") ||
                            previousInstruction.StartsWith("MPS") ||
                            previousInstruction.StartsWith("MRD") ||
                            previousInstruction.StartsWith("MPP"))
                        {
                            chgRevErrors.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_NoActionBeforeMrdOrMpp, lineIterator, MessageLevel.Output, MessageSource.Conversion,
                                                                           false, true));
                            break;
                        }
                    }
                }

                previousInstruction = item;
                lineIterator++;
            }

            // This runs only when some line starts with BLK and a line is exactly "OUT_BLK". The
            // scan starts after the first such line.
            if (instructionList.Any(ins => ins.StartsWith("BLK")) && instructionList.Contains("OUT_BLK"))
            {
                var endOpenBlkErrorIndex = instructionList.IndexOf("OUT_BLK");
                var scopeCountEndOpenBlkError = 0;

                //Start from the OpenBlk instruction.
                for (var i = endOpenBlkErrorIndex+1 ; i < instructionList.Count(); i++)
                {
                    // Spaces are removed so that "AND (" and "OR (" also open a group. An OR at
                    // depth 0 after the block output is reported at its index in the list.
                    var instr = instructionList[i].Replace(" ", string.Empty);

                    if(instr.StartsWith("OR") && scopeCountEndOpenBlkError == 0)
                    {
                        chgRevErrors.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_OrOutsideParenthesisInFbOutput, i, MessageLevel.Output, MessageSource.Conversion,
                                                                       false, true));
                        break;
                    }

                    if (instr.StartsWith("AND(") || instr.StartsWith("OR("))
                    {
                        scopeCountEndOpenBlkError++;
                    }
                    else if (instr.Equals(")"))
                    {
                        scopeCountEndOpenBlkError--;
                    }
                }
            }

            //Check for direct access to function block instances
            var lineIter = 0;
            foreach (var item in instructionList)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    // Splitting on "%" and dropping empty parts gives exactly two words only for
                    // lines with a single "%". For example, "LD %X1" gives "LD " and "X1". Lines
                    // with no "%" or several are skipped.
                    var words = item.Split(new[] {"%"}, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 2)
                    {
                        var instructionLdType = words[0].Trim();
                        var fbInstance = "%" + words[1].Trim();

                        // An error is raised when the rebuilt operand is accepted by
                        // IsFunctionBlock, has no "." member access, and its trimmed instruction
                        // word is in FbDirectAccessInstructions.
                        if (fbInstance.IsFunctionBlock() && !fbInstance.Contains(".") &&
                            InstructionConstants.FbDirectAccessInstructions.Any(instructionLdType.Equals))
                        {
                            chgRevErrors.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_FbDirectAccessNotReversible, lineIter, MessageLevel.Output, MessageSource.Conversion,
                                                                           false, true));
                            break;
                        }
                    }
                }
                lineIter++;
            }

            //Check for useless parenthesis
            lineIter = 0;
            foreach (var item in instructionList)
            {
                // Spaces are removed and the text is upper-cased so that "and (" also counts. The
                // next line must be exactly ")" for the group to be reported as empty, and the
                // count test keeps that look-ahead inside the list.
                var refactoredInstruction = item.Replace(" ", string.Empty).ToUpperInvariant();
                if ((refactoredInstruction.StartsWith("AND(") || refactoredInstruction.StartsWith("OR(")) && instructionList.Count > lineIter + 1 && instructionList[lineIter + 1].Equals(")"))
                {
                    chgRevErrors.Add(new DebugMessageViewModelBase(LocalizationResources.ILtoLadderConversionError_UselessParenthesis, lineIter, MessageLevel.Output, MessageSource.Conversion,
                                                                   false, true));
                    break;
                }

                lineIter++;
            }

            return chgRevErrors;
        }

        /// <summary>
        /// Wraps a run of consecutive assignment or operation instructions in an MPS/MPP pair when
        /// the run is followed by an instruction whose operator is not MPP, MRD or LD-prefixed. A
        /// run followed by one of those, or ending the list, is left unchanged.
        /// </summary>
        private static List<ILOperation> TreatStackingWithoutStackInstructions(IEnumerable<ILOperation> instructionListInstructions)
        {
            var correctedInstructions = new List<ILOperation>();

            // iteration equals correctedInstructions.Count before each Add, including the two
            // inserted stack entries. That makes previousOutputInstruction the run's start
            // position in the output list.
            int iteration = 0;
            var withOutputInstructions = false;
            int previousOutputInstruction = 0;
            foreach (var instruction in instructionListInstructions)
            {
                // Only the first instruction of a run records the start position; later ones just
                // keep the run open.
                if ((instruction.InstructionType == ILInstructions.Assignement || instruction.InstructionType == ILInstructions.Operation) && !withOutputInstructions)
                {
                    withOutputInstructions = true;
                    previousOutputInstruction = iteration;
                }
                else if (instruction.InstructionType == ILInstructions.Assignement || instruction.InstructionType == ILInstructions.Operation)
                {
                    withOutputInstructions = true;
                }
                else
                {
                    // Take a load at 0, an assignment at 1, then an instruction with operator AND.
                    // MPS is inserted at 1 and MPP is appended before AND is added, which gives
                    // load, MPS, assignment, MPP, AND.
                    if (withOutputInstructions && instruction.Operator != "MPP" && instruction.Operator != "MRD" && !instruction.Operator.StartsWith("LD"))
                    {
                        correctedInstructions.Insert(previousOutputInstruction, new ILOperation { InstructionType = ILInstructions.Stack, Operator = "MPS" });
                        correctedInstructions.Add(new ILOperation { InstructionType = ILInstructions.Stack, Operator = "MPP" });
                        iteration += 2;
                    }

                    // Any instruction that is not an output ends the run, whether or not a pair
                    // was inserted.
                    withOutputInstructions = false;
                }

                correctedInstructions.Add(instruction);
                iteration++;
            }

            return correctedInstructions;
        }
    }
}
