/*
 * Converts Twido IL text while a project is being converted. Instruction lines are split into
 * their instruction and any comment, and the rack index is stripped from I/O operands. The code
 * also finds which macro families the mast program uses (CANopen, COM or drive) and replaces the
 * allowed macros in mast rungs with generated instruction sequences. Edits are made in place on
 * the rung instruction collections, using the shared static _macrosList for macro definitions and
 * _report for messages. DManager functions become new free POU subroutines called through an SR
 * line, and allowed macros found in subroutines are only reported as warnings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using static JaldeMex.Automation.SoMachineBasic.Entities.SoftwareConfiguration;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    ///  Class to help in the conversion process of Twido project to Somachine.
    /// </summary>
    public partial class TwidoProjectHelper
    {
        #region Communication macros equipments

        /// <summary>
        /// Separates the instructions and comments.
        /// </summary>
        /// <param name="rung">The rung.</param>
        private static void SeparateInstructionsAndComments(RungEntity rung)
        {
            // New lines are collected in a separate list and swapped in afterwards, because the
            // source collection cannot be changed while it is being enumerated; lines whose
            // InstructionLine is null are filtered out and so are dropped from the rung.
            List<InstructionLineEntity> newLines = new List<InstructionLineEntity>();
            // If a comment is just after an instruction, it should have occurred no other type of comment
            foreach (InstructionLineEntity line in rung.InstructionLines.Where(i => i.InstructionLine != null))
            {
                // Only comment
                var lineComment = string.Empty;
                var instructionWithoutComment = string.Empty;
                // A line that is only a comment keeps a NOP in its instruction slot, so the
                // comment still has an instruction line to attach to.
                if (line.InstructionLine.StartsWith(CommentStartString, StringComparison.Ordinal))
                {
                    int indexComment = line.InstructionLine.IndexOf(CommentStartString);
                    string commentOri = line.InstructionLine.Substring(indexComment);
                    lineComment = ExtractContentOfComment(commentOri);
                    instructionWithoutComment = line.InstructionLine.Replace(commentOri, "NOP");
                }
                // Instruction with comment
                else if (line.InstructionLine.Contains(CommentStartString))
                {
                    // The comment is taken from its first marker to the end of the line, so any
                    // text after a closing marker also goes into the comment.
                    int indexComment = line.InstructionLine.IndexOf(CommentStartString);
                    string commentOri = line.InstructionLine.Substring(indexComment);
                    lineComment = ExtractContentOfComment(commentOri);
                    instructionWithoutComment = line.InstructionLine.Replace(commentOri, string.Empty);
                }
                else
                {
                    lineComment = string.Empty;
                    instructionWithoutComment = line.InstructionLine;
                }
                // Format operands otherwise they'll be considered as words or array elements
                var instructionFormated = FormatInstruction(instructionWithoutComment);
                // The check runs on the formatted text, after the comment has been removed and the
                // rack indexes stripped.
                CheckInstructionBeforeToAddToRung(instructionFormated);
                var newLine = new InstructionLineEntity { InstructionLine = instructionFormated, Comment = lineComment };
                newLines.Add(newLine);
            }

            // Clearing and re-adding keeps the same collection instance, so existing references to
            // rung.InstructionLines still see the rebuilt lines.
            rung.InstructionLines.Clear();
            foreach (var newLine in newLines)
            {
                rung.InstructionLines.Add(newLine);
            }
        }

        /// <summary>
        /// Formats the instruction by removing the rack index of its I/O operands.
        /// </summary>
        /// <param name="instruction">The instruction.</param>
        /// <returns>The formatted instruction.</returns>
        private static string FormatInstruction(string instruction)
        {
            string formatedInstruction = instruction.Trim();
            // A lone "$" becomes an empty instruction and skips operand formatting.
            if (formatedInstruction == "$")
            {
                formatedInstruction = string.Empty;
            }
            else
            {
                // "%I" also matches inside "%IW", and "%Q" inside "%QW", so one operand can be
                // visited by two prefixes; stripping the rack index a second time only works if
                // RemoveRackIndex tolerates input that has already been stripped.
                foreach (string prefix in new[] { "%I", "%IW", "%QW", "%Q" })
                {
                    if (!formatedInstruction.Contains(prefix))
                    {
                        continue;
                    }

                    // Every space-separated token from the first occurrence of the prefix to the
                    // end is passed to RemoveRackIndex, not only the tokens that carry the prefix.
                    string[] operands = formatedInstruction.Substring(formatedInstruction.IndexOf(prefix)).Split(' ');
                    foreach (string operand in operands.Where(s => !string.IsNullOrEmpty(s)))
                    {
                        string operandWithoutRack = TopologicalAdressingHelper.RemoveRackIndex(operand);
                        // Replace acts on every occurrence of the token in the whole instruction,
                        // so a repeated operand is rewritten everywhere in one step.
                        formatedInstruction = formatedInstruction.Replace(operand, operandWithoutRack);
                    }
                }
            }

            // Only spaces are trimmed here; the text was fully trimmed earlier, but the
            // replacements above can change its ends.
            return formatedInstruction.TrimStart(' ').TrimEnd(' ');
        }

        /// <summary>
        /// Extracts the content of comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <returns>Content of the comment without anti-slashs *)</returns>
        private static string ExtractContentOfComment(string comment)
        {
            // This drops the first two characters, which assumes the text starts with the
            // two-character comment opener (the caller passes a substring that starts at
            // CommentStartString).
            comment = comment.Remove(0, 2);
            // A comment without a closing marker is still accepted; only a trailing "*)" is cut.
            // For example, "(* abc *)" becomes " abc " and then "abc" after trimming.
            if (comment.EndsWith("*)"))
            {
                comment = comment.Remove(comment.Length - 2, 2);
            }

            comment = comment.TrimStart(' ').TrimEnd(' ');

            // The trimmed text goes through the code-page conversion before it is stored as the
            // line comment.
            return GetLocalizedStringFromCodePage(comment);
        }

        /// <summary>
        /// Determines whether [the specified project descriptor] [project contains macro].
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <returns>
        /// Flag.
        /// </returns>
        private static MacroConversionFlag ProjectContainsMacro(ProjectDescriptor projectDescriptor)
        {
            // Flags are OR-combined, so a program that uses both COM and drive macros returns Com
            // | Drive. If no macro is found, the result stays None.
            MacroConversionFlag flag = MacroConversionFlag.None;

            // Only mast POUs are scanned here, so macros that appear only in subroutines do not
            // set any flag.
            foreach (IlLadderPou pou in projectDescriptor.SoftwareConfiguration.MastPous.OfType<IlLadderPou>())
            {
                foreach (RungEntity rung in pou.RungEntities.ToList())
                {
                    foreach (InstructionLineEntity instruction in rung.InstructionLines)
                    {
                        Macro macro;
                        MacroInstruction macroInstruction = SearchForMacro(instruction.InstructionLine);

                        if (macroInstruction.Type != MacroFunctionTypeEnum.NotAMacro)
                        {
                            // Only the first macro definition with the matching instance number
                            // decides whether the instruction counts as CANopen.
                            macro = _macrosList.FirstOrDefault(m => m.Number == macroInstruction.InstanceNumber);
                            // The CANopen check comes first. A COM or drive instruction whose
                            // instance belongs to a CANopen macro sets only the Canopen flag.
                            if (macro != null && macro.NetworkType == MacroNetworkTypeEnum.CanOpen)
                            {
                                flag = flag | MacroConversionFlag.Canopen;
                            }
                            else if (GetComFunctionTypeEnums.Contains(macroInstruction.Type))
                            {
                                flag = flag | MacroConversionFlag.Com;
                            }

                            else if (GetDriveFunctionTypeEnums.Contains(macroInstruction.Type))
                            {
                                flag = flag | MacroConversionFlag.Drive;
                            }
                        }
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Replaces the macros in program.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="conversionFlag">The conversion flag.</param>
        private static void ReplaceMacrosInProgram(ProjectDescriptor projectDescriptor, MacroConversionFlag conversionFlag)
        {
            // The flag limits which macro function types may be converted; all other macros are
            // left unchanged.
            var allowedTypes = GetMacroFunctionAllowedToBeConverted(conversionFlag);
            // Read and replace in mast
            foreach (IlLadderPou pou in projectDescriptor.SoftwareConfiguration.MastPous.OfType<IlLadderPou>())
            {
                // The rungs are snapshotted with ToList, so the loop does not depend on the live
                // RungEntities collection.
                var rungs = pou.RungEntities.ToList();

                foreach (RungEntity rung in rungs)
                {
                    ReplaceMacroInRung(projectDescriptor, rung, pou, allowedTypes);
                }
            }

            // Read only in subroutines
            foreach (Subroutine subroutine in projectDescriptor.SoftwareConfiguration.AllSubroutines.ToList())
            {
                // Subroutine rungs are only scanned: an allowed macro found here is reported and
                // never replaced.
                var subroutineRungList = subroutine.RungEntities.ToList();

                foreach (var rung in subroutineRungList)
                {
                    ObservableCollectionExtended<InstructionLineEntity> instructionLines = rung.InstructionLines;

                    foreach (InstructionLineEntity instruction in instructionLines)
                    {
                        MacroInstruction macroInstruction = SearchForMacro(instruction.InstructionLine);

                        // COM Macro in subroutine
                        if ((macroInstruction.Type != MacroFunctionTypeEnum.NotAMacro) && allowedTypes.Contains(macroInstruction.Type))
                        {
                            // The warning gives the subroutine number and the rung index so the
                            // user can find and convert the macro by hand.
                            _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoMacroInSubroutine, subroutine.Number, rung.RungIndex), true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the macro in rung.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="rung">The rung.</param>
        /// <param name="pou">The pou.</param>
        /// <param name="allowedTypes">The allowed types.</param>
        private static void ReplaceMacroInRung(ProjectDescriptor projectDescriptor, RungEntity rung, IlLadderPou pou, IEnumerable<MacroFunctionTypeEnum> allowedTypes)
        {
            // firstPass makes the MPS/MPP stack restructuring below run at most once per rung, on
            // the first non-DManager replacement.
            bool firstPass = true;
            // The count is re-read on every pass because lines are inserted and removed while the
            // loop runs.
            for (int i = 0; i < rung.InstructionLines.Count; i++)
            {
                MacroInstruction macroInstruction = SearchForMacro(rung.InstructionLines[i].InstructionLine);

                if ((macroInstruction.Type != MacroFunctionTypeEnum.NotAMacro) && allowedTypes.Contains(macroInstruction.Type))
                {
                    // CANopen macros are excluded here even when their function type is allowed.
                    foreach (Macro macro in _macrosList.Where(macro => (macro.NetworkType != MacroNetworkTypeEnum.CanOpen) && (macro.Number == macroInstruction.InstanceNumber)))
                    {
                        foreach (MacroFunction function in macro.FunctionList.Where(function => function.MacroFunctionType == macroInstruction.Type))
                        {
                            IEnumerable<string> instructions = GetCorrespondingInstructions(projectDescriptor, macro, macroInstruction, function);
                            if (instructions.Any())
                            {
                                // The POU's position in the mast list is used as its number in the
                                // report messages.
                                int rungPouNumber = projectDescriptor.SoftwareConfiguration.MastPous.IndexOf(pou);

                                // D manager is to be generated in a subroutine
                                if (function.MacroFunctionType == MacroFunctionTypeEnum.DManager)
                                {
                                    //// Create a subroutine and add step instructions in
                                    var availableSroutineIndexes = SubroutineHelper.GetAvailableSrNumbers(projectDescriptor);
                                    // If no SR number is free, the error is reported and the break
                                    // leaves the function loop, so this macro line stays in the
                                    // rung unchanged.
                                    if (!availableSroutineIndexes.Any())
                                    {
                                        _report.Add(new ReportMessage(DeviceMessageLevel.Error, string.Format(LocalizationResources.TwidoMacroConversionNoAvailableSubroutine, GetFunctionNameAccordingFunctionType(macroInstruction.Type)), true));
                                        break;
                                    }

                                    var subroutineIndex = availableSroutineIndexes.FirstOrDefault();
                                    // The subroutine name comes from the macro line itself:
                                    // brackets are removed, the text is trimmed and spaces become
                                    // underscores, so "[A B]" gives "A_B".
                                    string subroutineLadel = rung.InstructionLines[i].InstructionLine.Replace("[", string.Empty).Replace("]", string.Empty).Trim().Replace(' ', '_');
                                    string altName = subroutineLadel;
                                    int counter = 0;
                                    // A name already used by a free POU, compared without regard
                                    // to case, gets a counter suffix: "A_B" becomes "A_B_0", then
                                    // "A_B_1", until the name is unique.
                                    while (projectDescriptor.SoftwareConfiguration.FreePous.Any(p => p.Name.Equals(altName, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        altName = subroutineLadel + "_" + counter++;
                                    }

                                    // The macro line is swapped for an SR call at the same index,
                                    // so the rest of the rung keeps its order.
                                    rung.InstructionLines.RemoveAt(i);
                                    InsertInstructionInRung(rung, i, string.Format("{0}{1}", "SR", subroutineIndex));
                                    var freePou = new FreePou(subroutineIndex) { PouIndex = -1, Name = altName, SectionNumber = -1 };
                                    var newPouRung = new RungEntity { Name = string.Empty };
                                    freePou.RungEntities.Add(newPouRung);
                                    // The generated instructions start at index 0 of the new POU's
                                    // single empty rung.
                                    CreateMacroInstructions(0, instructions, freePou, newPouRung);
                                    projectDescriptor.SoftwareConfiguration.FreePous.Add(freePou);
                                    _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.TwidoMacroConversionInSeveralRungs, GetFunctionNameAccordingFunctionType(macroInstruction.Type), rungPouNumber, pou.RungEntities.IndexOf(rung), freePou.Name), true));
                                    // After a DManager replacement, i is not decremented, so the
                                    // loop moves on past the inserted SR line.
                                    break;
                                }

                                // lineToMove is remembered because the MPS/MPP insertions below
                                // shift indexes, and i must be found again afterwards.
                                if (firstPass)
                                {
                                    var lineToMove = rung.InstructionLines[i];
                                    var lines = rung.InstructionLines.ToList();
                                    var lastLine = lines[lines.Count - 1];

                                    // A trailing END_BLK is not treated as the last operation; the
                                    // line before it is compared instead.
                                    if (lastLine.InstructionLine.Equals("END_BLK", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        lastLine = lines[lines.Count - 2];
                                    }

                                    // The snapshot of lines is walked while the live collection is
                                    // edited, so j tracks the live position of each snapshot line.
                                    int j = 0;
                                    foreach (InstructionLineEntity ilLine in lines)
                                    {
                                        string instruction = ilLine.InstructionLine;
                                        MacroInstruction macro2 = SearchForMacro(instruction);
                                        bool isNeedMove = macro2.Type != MacroFunctionTypeEnum.NotAMacro &&
                                                          macro2.Type != MacroFunctionTypeEnum.DManager;
                                        if (isNeedMove)
                                        {
                                            // Is the last operation?
                                            if (lastLine == ilLine)
                                            {
                                                // j is the position in the live collection, which
                                                // grows by two for each MPS/MPP pair inserted. So j
                                                // - 1 is the line before the macro. If the last line
                                                // is the first line, there is no line before it.
                                                var il = j > 0 ? ILtoLadderConverter.TreatInstructionStringStatic(rung.InstructionLines[j - 1].InstructionLine, true).FirstOrDefault() : null;
                                                // Does the last operation need to be move first (Affectation or math operation). STAND_ALONE hack!
                                                if (il != null && (il.InstructionType == Business.ProgramConversion.ILInstructions.Assignement ||
                                                    (il.InstructionType == Business.ProgramConversion.ILInstructions.Operation && !il.IsComparison)))
                                                {
                                                    // When the line before the final macro is an
                                                    // assignment, or an operation that is not a
                                                    // comparison, the whole rung is handed to
                                                    // FillRungWithStackInstruction instead of getting an
                                                    // MPS/MPP pair.
                                                    FillRungWithStackInstruction(rung, rung.InstructionLines.ToList());
                                                }
                                            }
                                            else
                                            {
                                                // For lines [A, X, B, Y], where X and Y are macros
                                                // and Y is last, X at j=1 gets MPS at 1 and MPP at
                                                // 3, giving [A, MPS, X, MPP, B, Y]. Then j becomes 3
                                                // and the j++ below makes it 4, which is B's live
                                                // index.
                                                rung.InstructionLines.Insert(j, new InstructionLineEntity { InstructionLine = "MPS" });
                                                rung.InstructionLines.Insert(j + 2, new InstructionLineEntity { InstructionLine = "MPP" });
                                                j += 2;
                                            }
                                        }

                                        j++;
                                    }
                                    // Insertions only push lines forward, so the search for the
                                    // moved macro line can start at the old i.
                                    for (int k = i; k < rung.InstructionLines.Count; k++)
                                    {
                                        if (rung.InstructionLines[k] == lineToMove)
                                        {
                                            i = k;
                                            break;
                                        }
                                    }
                                    firstPass = false;
                                }

                                // The macro line is removed before its generated instructions are
                                // inserted at the same position.
                                rung.InstructionLines.RemoveAt(i);
                                // i takes the index that CreateMacroInstructions returns for the
                                // rung after the insertion.
                                i = CreateMacroInstructions(i, instructions, pou, rung);

                                _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.TwidoMacroConversionInOneRung, GetFunctionNameAccordingFunctionType(macroInstruction.Type), rungPouNumber, pou.RungEntities.IndexOf(rung), rungPouNumber, pou.RungEntities.IndexOf(rung)), true));
                                // The decrement cancels the loop's i++, so the line at the
                                // returned index is examined next.
                                i--;
                                // Only one function replaces a given macro line; the break stops
                                // any further matching function from acting on the changed index.
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
