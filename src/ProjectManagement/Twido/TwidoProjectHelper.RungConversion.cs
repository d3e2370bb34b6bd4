/*
 * Rewrites Twido instruction lists into SoMachine form at rung level. It turns label and
 * conditional-jump lines into numbered FOR/ELSE/ENDIF/ENDFOR/THEN markers, using a list of label
 * relations, and collapses a UDF call sequence into one bracketed call expression. It also inserts
 * MPS/MRD/MPP stack instructions where a rung branches after its outputs, and tidies the rungs
 * copied into a grafcet step. Other methods add an instruction line (recording its address unless
 * the static _fromUpload flag is set), move trailing comments to the next rung, and turn a rung's
 * leading comment lines into its name and main comment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// Helper for Twido project
    /// </summary>
    public partial class TwidoProjectHelper
    {
        #region Twido to SoMachine global conversion

        /// <summary>
        /// Converts the Twido for loop and jump if condition intructions into SoMachine instructions
        /// </summary>
        /// <param name="loopCondLabelRelations"></param>
        /// <param name="instruction"></param>
        /// <returns></returns>
        private static string ConvertToLoopOrCond(IEnumerable<LoopCondLabelRelation> loopCondLabelRelations, string instruction)
        {
            // Only label lines ("%L...") and conditional jumps ("JMPC...") can be rewritten; every
            // other instruction falls through and is returned unchanged.
            if (instruction.StartsWith("%L") || instruction.StartsWith("JMPC"))
            {
                // Both patterns are tried, but the label match is checked first, so a line
                // matching both is treated as a label definition.
                Match labelDefinitionMatch = InstructionConstants.LabelDefinitionRegex.Match(instruction);
                Match jumpDefinitionMatch = InstructionConstants.NegativeJumpDefinitionRegex.Match(instruction);

                LoopCondLabelRelation foundLoopCondLabelRelation;

                // For labels like "%L32 NOP :" (FOR loop, IF)
                if (labelDefinitionMatch.Success)
                {
                    // The "number" group gives the label number, e.g. "%L32 NOP :" yields 32,
                    // which is looked up in the relations.
                    int labelIndex = int.Parse(labelDefinitionMatch.Groups["number"].Value);

                    // SingleOrDefault throws if two relations share the label; when none matches,
                    // the result is null and the original instruction is returned.
                    foundLoopCondLabelRelation = loopCondLabelRelations.SingleOrDefault(x => x.Label == labelIndex);
                    if (foundLoopCondLabelRelation != null)
                    {
                        // The marker text is the relation type's keyword with the relation's Index
                        // appended, e.g. a BaseElse relation with Index 3 gives "ELSE3".
                        switch (foundLoopCondLabelRelation.Type)
                        {
                            case ProgramElementTypes.BaseElse:
                                return string.Format("{0}{1}", "ELSE", foundLoopCondLabelRelation.Index);
                            case ProgramElementTypes.BaseEndif:
                                return string.Format("{0}{1}", "ENDIF", foundLoopCondLabelRelation.Index);
                            case ProgramElementTypes.BaseFor:
                                // A FOR marker needs the loop details only a ForLabelRelation
                                // carries; a BaseFor relation of another class raises
                                // InvalidOperationException.
                                ForLabelRelation convertedLoopCondLabelRelation = foundLoopCondLabelRelation as ForLabelRelation;
                                if (convertedLoopCondLabelRelation != null)
                                {
                                    // Produces "FOR" plus the Index, then the counter, start
                                    // value, sign, end value and step in parentheses,
                                    // comma-separated and in that order.
                                    return string.Format("{0}{1} ({2},{3},{4},{5},{6})", "FOR", convertedLoopCondLabelRelation.Index, convertedLoopCondLabelRelation.LoopCounter,
                                        convertedLoopCondLabelRelation.StartValue, convertedLoopCondLabelRelation.Sign, convertedLoopCondLabelRelation.EndValue, convertedLoopCondLabelRelation.IncrementationStep);
                                }
                                throw new InvalidOperationException();
                            case ProgramElementTypes.BaseNext:
                                return string.Format("{0}{1}", "ENDFOR", foundLoopCondLabelRelation.Index);
                            default:
                                // A label relation of any type other than ELSE, ENDIF, FOR or NEXT
                                // is rejected with an exception.
                                throw new InvalidOperationException();
                        }
                    }
                }
                // For jump definitions : "JMPC %L32" (IF)
                else if (jumpDefinitionMatch.Success)
                {
                    // A jump whose target label is an ELSE or ENDIF relation opens the IF:
                    // relation Index 5 gives "THEN5". Jumps to other label types or unknown labels
                    // are left unchanged.
                    int labelIndex = int.Parse(jumpDefinitionMatch.Groups["number"].Value);

                    foundLoopCondLabelRelation = loopCondLabelRelations.SingleOrDefault(x => x.Label == labelIndex);
                    if (foundLoopCondLabelRelation != null)
                    {
                        switch (foundLoopCondLabelRelation.Type)
                        {
                            case ProgramElementTypes.BaseElse:
                            case ProgramElementTypes.BaseEndif:
                                return string.Format("{0}{1}", "THEN", foundLoopCondLabelRelation.Index);
                        }
                    }
                }
            }

            // Returns an unmodified instruction if not found
            return instruction;
        }

        /// <summary>
        /// Building of the UDF call expression from Twido UDF call instructions
        /// </summary>
        /// <param name="instructionValidatorManager"></param>
        /// <param name="projectDescriptor"></param>
        /// <param name="allInstructions"></param>
        /// <returns></returns>
        private static string BuildFromUdfCallExpression(IInstructionValidatorManager instructionValidatorManager, ProjectDescriptor projectDescriptor, IEnumerable<string> allInstructions)
        {
            string output;

            // Builds a copy of the instructions with one outer "[" and "]" pair stripped from each
            // bracketed line, so all lines are parsed alike.
            var copyAllInstructions = new List<string>();
            foreach (var instruction in allInstructions)
            {
                var sanInstruction = instruction;
                if (sanInstruction.StartsWith("[") && sanInstruction.EndsWith("]"))
                {
                    sanInstruction = Utils.ReplaceFirstOccurrence(sanInstruction, "[", "");
                    sanInstruction = Utils.ReplaceLastOccurrence(sanInstruction, "]", "");
                }
                copyAllInstructions.Add(sanInstruction);
            }


            // Exactly one instruction must start with "UDF"; none or several makes Single throw.
            var udfCallInstruction = copyAllInstructions.Single(i => i.StartsWith("UDF"));

            // The call is matched to a user function by comparing the whole instruction with "UDF"
            // plus PouIndex minus one. A function with PouIndex 3 matches "UDF2".
            var udfPou = projectDescriptor.SoftwareConfiguration.UserFunctionPous.Single(udf => udfCallInstruction == "UDF" + (udf.PouIndex - 1));

            // Gets the arguments
            int parametersCount = udfPou.Parameters.Count();
            // Stored as 0 or 1 so it can be added directly into the expected instruction count.
            int hasReturnValue = (udfPou.ReturnValue == null) ? 0 : 1;

            // UDF call instruction, udf arguments, return value for assignment
            if (copyAllInstructions.Count() != parametersCount + 1 + hasReturnValue)
            {
                // For example, a function with 2 parameters and a return value needs exactly 4
                // instructions: two argument lines, the call, and the result line.
                throw new InvalidOperationException();
            }

            List<string> calledUdfArguments = new List<string>();

            if (parametersCount > 0)
            {
                // The first parametersCount instructions are argument assignments; the right
                // operand of each becomes the call argument at the same position.
                foreach (var argumentInstruction in copyAllInstructions.GetRange(0, parametersCount))
                {
                    var argument = new BinaryInstruction(instructionValidatorManager, argumentInstruction);
                    if (argument.RightOperand == null)
                    {
                        throw new InvalidOperationException();
                    }
                    calledUdfArguments.Add(argument.RightOperand.ToString(false));
                }
            }

            // Return value assignment (last instruction)
            string returnValue = string.Empty;
            if (hasReturnValue > 0)
            {
                // The last instruction stores the result, so its left operand is the variable the
                // call is assigned to.
                var resultInstruction = new BinaryInstruction(instructionValidatorManager, copyAllInstructions.Last());
                if (resultInstruction.LeftOperand == null)
                {
                    throw new InvalidOperationException();
                }
                returnValue = resultInstruction.LeftOperand.ToString(false);
            }

            // With no return value, returnValue stays empty and only the bare call is emitted.
            if (!string.IsNullOrEmpty(returnValue))
            {
                // For example, target %MW5, function MyFunc and arguments %MW1, %MW2 give "%MW5 :=
                // MyFunc(%MW1, %MW2)".
                output = string.Format("{0} := {1}({2})", returnValue,
                    udfPou.Name, string.Join(", ", calledUdfArguments));
            }
            else
            {
                output = string.Format("{0}({1})",
                    udfPou.Name, string.Join(", ", calledUdfArguments));
            }

            // The expression is wrapped as "[ ... ]", e.g. "[ MyFunc(%MW1) ]" when there is no
            // return value.
            return string.Format("[ {0} ]", output);
        }

        /// <summary>
        /// Adds missing stack instructions in the project
        /// </summary>
        /// <param name="projectDescriptor">the project descriptor in parameter</param>
        private static void AddMissingStackInstruction(ProjectDescriptor projectDescriptor)
        {
            List<InstructionLineEntity> instrLines;
            // Visits the IL/Ladder POUs of the master task and every free, event and periodic POU,
            // one rung at a time.
            foreach (IlLadderPou pou in projectDescriptor.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().Concat(projectDescriptor.SoftwareConfiguration.FreePous).Concat(projectDescriptor.SoftwareConfiguration.EventPous).Concat(projectDescriptor.SoftwareConfiguration.PeriodicPous))
            {
                foreach (RungEntity rungEntity in pou.RungEntities)
                {
                    // Takes a snapshot of the lines, so the filler can insert into the rung's own
                    // list while looping over the unchanged copy.
                    instrLines = rungEntity.InstructionLines.ToList();
                    if (instrLines.Any())
                    {
                        // Specific case of "[ name := SR1 !SET1 !RESET1]" : we skip it (in case of "set and reset" functional block)
                        if (instrLines.First().InstructionLine.StartsWith("[")
                            && instrLines.First().InstructionLine.EndsWith("]")
                            && instrLines.First().InstructionLine.Contains(":="))
                        {
                            continue;
                        }

                        // Any rung containing a NOP line, such as a label line, is left without
                        // stack instructions.
                        if (instrLines.Any(inst => inst.InstructionLine.Contains("NOP")))
                        {
                            continue;
                        }
                        FillRungWithStackInstruction(rungEntity, instrLines);
                    }
                }
            }
        }

        /// <summary>
        /// Fill rung with stack instructions
        /// </summary>
        /// <param name="rungEntity">rung entity</param>
        /// <param name="rungInstructions">rung instructions</param>
        private static void FillRungWithStackInstruction(RungEntity rungEntity, IList<InstructionLineEntity> rungInstructions)
        {
            // If the start of the rung is considered as a comment
            bool isConsideredAsComment = false;

            // index tracks the current instruction's position in the live rung list. It is
            // increased by each insertion so it stays aligned with the snapshot being enumerated.
            int index = 0;
            foreach (InstructionLineEntity instruction in rungInstructions)
            {
                string instructionLine = instruction.InstructionLine;
                // When we have a loop if or label or comment
                if (!string.IsNullOrWhiteSpace(instructionLine))
                {
                    // A recognised macro, other than a DManager one, is treated like a
                    // continuation instruction below.
                    MacroInstruction macro = SearchForMacro(instructionLine);
                    // Continuation lines (OR, AND, XOR, closing parenthesis, anything starting
                    // with N, edge detection, labels, comment markers, macros) reuse the current
                    // logic result.
                    if (instructionLine.StartsWith("OR") || instructionLine.StartsWith(")") || instructionLine.StartsWith("AND") || instructionLine.StartsWith("XOR")
                        || instructionLine.StartsWith("N") || instructionLine.StartsWith("RISING") || instructionLine.StartsWith("FALLING") ||
                        instructionLine.StartsWith("%L") || instructionLine.StartsWith("=*=") || instructionLine.StartsWith("-*-") || macro.Type != MacroFunctionTypeEnum.NotAMacro &&
                        macro.Type != MacroFunctionTypeEnum.DManager)
                    {
                        // The flag is set only after output-like lines, so a continuation
                        // following outputs means the result must be saved with MPS and restored
                        // with MPP.
                        if (isConsideredAsComment)
                        {
                            // We retrieve the instructions list before this instruction
                            var instructions = rungEntity.InstructionLines.Take(index).ToList();
                            int indexOfBeginOfStack = -1;
                            // Walks backward from the line just before the continuation to find
                            // where the run of output instructions begins.
                            for (int i = index - 1; i >= 0; i--)
                            {
                                string indInstr = instructions[i].InstructionLine;
                                ILOperation ilBeginStack = ILtoLadderConverter.TreatInstructionStringStatic(indInstr, true).FirstOrDefault();
                                if (ilBeginStack != null)
                                {
                                    if (ilBeginStack.InstructionType == ILInstructions.Assignement
                                        || (ilBeginStack.InstructionType == ILInstructions.Operation && !ilBeginStack.IsComparison))
                                    {
                                        // The lowest position reached so far in the run of
                                        // assignments or non-comparison operations becomes the MPS
                                        // position.
                                        indexOfBeginOfStack = i;
                                        if (i > 0)
                                        {
                                            // When two such outputs are adjacent, MRD is inserted
                                            // before the later one so it rereads the saved result;
                                            // index moves by one because the live list grew.
                                            ILOperation ilEndPreviousInstr = ILtoLadderConverter.TreatInstructionStringStatic(instructions[i - 1].InstructionLine, true).FirstOrDefault();
                                            if (ilEndPreviousInstr != null && (ilEndPreviousInstr.InstructionType == ILInstructions.Assignement
                                                || (ilEndPreviousInstr.InstructionType == ILInstructions.Operation && !ilEndPreviousInstr.IsComparison)))
                                            {
                                                rungEntity.InstructionLines.Insert(i, new InstructionLineEntity { InstructionLine = "MRD" });
                                                index++;
                                            }
                                        }
                                    }
                                    else if (ilBeginStack.InstructionType == ILInstructions.None || ilBeginStack.InstructionType == ILInstructions.Stack)
                                    {
                                        // MPP is inserted before the continuation line first, so
                                        // the MPS inserted at the earlier position does not shift
                                        // the index just used.
                                        rungEntity.InstructionLines.Insert(index, new InstructionLineEntity { InstructionLine = "MPP" });
                                        // MPS goes at the start of the output run, or just after
                                        // the None/Stack line when no output was found.
                                        rungEntity.InstructionLines.Insert(indexOfBeginOfStack != -1 ? indexOfBeginOfStack : i + 1, new InstructionLineEntity { InstructionLine = "MPS" });
                                        // Example: live LD, ST, AND with index 2. If ST is classed
                                        // as an assignment and LD as None or Stack, the list
                                        // becomes LD, MPS, ST, MPP, AND. index becomes 4 and the
                                        // closing increment brings it to 5.
                                        index += 2;
                                        break;
                                    }
                                }
                            }
                        }
                        isConsideredAsComment = false;
                    }
                    else if (instructionLine.StartsWith("BLK") || instructionLine.StartsWith("OUT_BLK") || instructionLine.StartsWith("END_BLK") || instructionLine.StartsWith("BLK_UDFB") || instructionLine.StartsWith("OUT_BLK_UDFB") || instructionLine.StartsWith("END_BLK_UDFB") ||
                        instructionLine.StartsWith("LD") || instructionLine.StartsWith("MPS") || instructionLine.StartsWith("MRD") || instructionLine.StartsWith("MPP"))
                    {
                        // Block, load and stack instructions close the output run without needing
                        // a stack fix-up.
                        isConsideredAsComment = false;
                    }
                    else
                    {
                        // Any other non-blank line, typically an output, marks the position so a
                        // later continuation triggers the stack fix-up.
                        isConsideredAsComment = true;
                    }
                }
                // Blank lines leave the flag unchanged but still advance index so it tracks the
                // snapshot.
                index++;
            }
        }

        /// <summary>
        /// Prepares rungs for a grafcet step and appends them, in order, to the step's IL/Ladder
        /// POU. An empty list adds nothing.
        /// </summary>
        private static void ManageRungsForGrafcetSteps(List<RungEntity> rungsList, GrafcetNodeStep grafcetNodeStep)
        {
            if (rungsList.Any())
            {
                var firstRung = rungsList.First();
                // A first rung of exactly three lines whose second line is "LD 1" and third is
                // "NOP" is the standard step-instruction rung and is dropped.
                if (firstRung.InstructionLines.Count == 3)
                {
                    var secondRung = firstRung.InstructionLines[1];
                    var thirdRung = firstRung.InstructionLines[2];
                    if (!string.IsNullOrEmpty(secondRung.InstructionLine) && !string.IsNullOrEmpty(thirdRung.InstructionLine))
                    {
                        // Splitting with RemoveEmptyEntries and rejoining with one space means "LD
                        // 1" also matches "LD 1".
                        var second = secondRung.InstructionLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (second.Count() == 2)
                        {
                            string secondRungToCompare = string.Format("{0} {1}", second[0], second[1]);
                            bool stepActivityIsEqualTo1 = secondRungToCompare.Equals("LD" + " 1");
                            bool thirdRungIsNop = thirdRung.InstructionLine.Equals("NOP");
                            // removing the rung that is the "step instructions" for standard grafcet step
                            if (stepActivityIsEqualTo1)
                            {
                                if (thirdRungIsNop)
                                {
                                    // If that rung was the only one, the method returns before
                                    // appending anything to the step POU.
                                    rungsList.Remove(firstRung);
                                    if (rungsList.Count == 0)
                                    {
                                        // if there is not (no more) source
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                var firstlyRungRemaining = rungsList.First();
                // The remaining first rung loses its label, and a leading "=*=" or "-*-" marker
                // line is removed below.
                firstlyRungRemaining.Label = string.Empty;

                if (firstlyRungRemaining.InstructionLines.Any())
                {
                    if (firstlyRungRemaining.InstructionLines[0].InstructionLine.StartsWith("=*=") || firstlyRungRemaining.InstructionLines[0].InstructionLine.StartsWith("-*-"))
                    {
                        firstlyRungRemaining.InstructionLines.RemoveAt(0);
                    }
                }
            }
            // Casts StepIlLadderPou to IlLadderPou and adds each rung to its RungEntities in list
            // order.
            rungsList.AsEnumerable().ToList().ForEach(((JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.IlLadderPou)grafcetNodeStep.StepIlLadderPou).RungEntities.Add);
        }

        /// <summary>
        /// check for object inconsistency at rung instruction level
        /// </summary>
        /// <param name="instruction">instruction</param>
        private static void CheckInstructionBeforeToAddToRung(string instruction)
        {
            // Addresses are recorded for the inconsistency check only when the program is not
            // being uploaded.
            if (!_fromUpload)
            {
                SystemObjectInconsistency.AddNewAddress(instruction);
            }
        }

        /// <summary>
        /// Put instruction in rung
        /// </summary>
        /// <param name="rung">rung</param>
        /// <param name="instruction">instruction</param>
        /// <param name="index">index</param>
        /// <returns>instruction line entity</returns>
        private static InstructionLineEntity AddRungInstruction(RungEntity rung, string instruction, int index = -1)
        {
            // A null instruction adds nothing, skips the address check and returns null.
            if (instruction == null)
            {
                return null;
            }
            // Check for inconsistency in rung instructions
            CheckInstructionBeforeToAddToRung(instruction);

            InstructionLineEntity instructionLineEntity = new InstructionLineEntity { InstructionLine = instruction };
            // The default index -1 appends at the end; any other value inserts at that position,
            // shifting later lines.
            if (index != -1)
            {
                rung.InstructionLines.Insert(index, instructionLineEntity);
            }
            else
            {
                rung.InstructionLines.Add(instructionLineEntity);
            }
            return instructionLineEntity;
        }

        /// <summary>
        /// Move comment of the end of a rung to the beginning of the next one
        /// </summary>
        /// <param name="rungsList">The rungs list</param>
        private static void MoveCommentsOfEndOfRung(List<RungEntity> rungsList)
        {
            // The last rung is skipped because it has no following rung to receive comments.
            for (int i = 0; i < (rungsList.Count - 1); i++)
            {
                // Scans backward from the rung's end. Trailing comments are moved one by one, each
                // inserted at position 0 of the next rung, so their original order is kept: C1, C2
                // arrive as C1, C2.
                for (int j = rungsList[i].InstructionLines.Count - 1; j >= 0; j--)
                {
                    // Comments at the end of a rung are put in the beginning of the next rung, set/reset labels are skipped
                    if (rungsList[i].InstructionLines[j].InstructionLine != null && rungsList[i].InstructionLines[j].InstructionLine.StartsWith(CommentStartString, StringComparison.Ordinal))
                    {
                        rungsList[i + 1].InstructionLines.Insert(0, rungsList[i].InstructionLines[j]);
                        rungsList[i].InstructionLines.RemoveAt(j);
                    }
                    else if (rungsList[i].InstructionLines[j].InstructionLine == null || !rungsList[i].InstructionLines[j].InstructionLine.StartsWith("SR", StringComparison.Ordinal) || !rungsList[i].InstructionLines[j].InstructionLine.EndsWith(":", StringComparison.Ordinal))
                    {
                        // Scanning stops at the first line that is null, or that is neither a
                        // comment nor an "SR...:" label, so only truly trailing comments move.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Extract rung comment from uploaded rung
        /// </summary>
        /// <param name="rung"></param>
        private static void ExtractTitleAndMainComment(RungEntity rung)
        {
            // Collects the leading comment lines, skipping null lines and "%L" label lines, until
            // the first real instruction.
            List<string> comments = new List<string>();
            foreach (InstructionLineEntity instructionLine in rung.InstructionLines)
            {
                if (instructionLine.InstructionLine != null && instructionLine.InstructionLine.StartsWith(CommentStartString, StringComparison.Ordinal))
                {
                    comments.Add(instructionLine.InstructionLine);
                }
                else if (instructionLine.InstructionLine != null && !instructionLine.InstructionLine.StartsWith("%L", StringComparison.Ordinal))
                {
                    // Stop at the first line which should not be a comment
                    break;
                }
            }
            if (comments.Count > 0)
            {
                // The first comment's content becomes the rung name. The rest are joined with
                // single spaces as the main comment, so contents A, B, C give name "A" and main
                // comment "B C".
                rung.Name = ExtractContentOfComment(comments[0]);
                if (comments.Count > 1)
                {
                    StringBuilder mainCommentBuilder = new StringBuilder();
                    for (int i = 1; i < comments.Count; i++)
                    {
                        mainCommentBuilder.Append(ExtractContentOfComment(comments[i]));
                        mainCommentBuilder.Append(" ");
                    }
                    rung.MainComment = mainCommentBuilder.ToString().TrimEnd(' ');
                }

                // If 'label' is present, we don't remove it
                int indexFirstComment = 0;
                // A label at position 0 stays in place, so comment removal starts after it.
                if (rung.InstructionLines.Any() && rung.InstructionLines[0].InstructionLine != null && rung.InstructionLines[0].InstructionLine.StartsWith("%L", StringComparison.Ordinal))
                {
                    indexFirstComment = 1;
                }

                // We remove comments to not uploaded them as normal instructions
                for (int i = 0; i < comments.Count; i++)
                {
                    // Each pass removes the first remaining comment line after any leading label,
                    // so label and null lines between the comments are kept.
                    int commentIndex = indexFirstComment;
                    // Every collected comment is still in the list, so this search always finds a
                    // comment line before running past the end.
                    while (rung.InstructionLines[commentIndex].InstructionLine == null || !rung.InstructionLines[commentIndex].InstructionLine.StartsWith(CommentStartString, StringComparison.Ordinal))
                    {
                        commentIndex++;
                    }
                    rung.InstructionLines.RemoveAt(commentIndex);
                }
            }
        }
        #endregion
    }
}
