/*
 * Expands bracketed macro calls in IL source into plain instruction lines, and tidies the program
 * after hardware configuration. SearchForMacro parses a line into a MacroInstruction.
 * GetCorrespondingInstructions looks that function up in the shared CommXmlDoc and DriveXmlDoc
 * documents. It then passes each template line through ReplaceValuesInInstructions, which fills in
 * memory-word symbols, the network address, the parameter and the port-specific names.
 * CreateMacroInstructions writes the resulting lines into rungs through AddInstructionInRung and
 * InsertInstructionInRung. EditIlAfterHardwareConfiguration removes empty rungs and POUs, then
 * calls EditIlModuleIndex and EditWatchlistModuleIndex on what remains.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
    using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    public partial class TwidoProjectHelper
    {
        #region Methods

        /// <summary>
        /// Create macro instructions.
        /// </summary>
        /// <param name="startingIndex"> The starting index.
        /// </param>
        /// <param name="newInstructions"> The newInstructions
        /// </param>
        /// <param name="pou"> The pou
        /// </param>
        /// <param name="currentRung"> The currentRung
        /// </param>
        /// <returns>
        /// An int
        /// </returns>
        private static int CreateMacroInstructions(int startingIndex, IEnumerable<string> newInstructions, IlLadderPou pou, RungEntity currentRung)
        {
            // The return value only follows insertions into the rung passed in. Once a new rung is
            // created it stops changing. Example: with startingIndex 3 and lines "AND x" and "ST
            // y", they go in at positions 3 and 4, and 5 is returned.
            var newStartingIndex = startingIndex;
            var index = startingIndex;
            // A comment line is remembered here and becomes the name of the next rung, but only if
            // the very next line is an LD. Any other line clears isComment, so the pending comment
            // is dropped.
            var isComment = false;
            var comment = String.Empty;
            var canModifyStartingIndex = true;

            foreach (var instruction in newInstructions)
            {
                // A line that starts with the comment marker is never stored as an instruction;
                // only its extracted text is kept for naming a rung.
                if (instruction.StartsWith(CommentStartString, StringComparison.Ordinal))
                {
                    isComment = true;

                    // StartsWith already proved the marker is at position 0, so commentIndex is 0
                    // here and the whole line is passed to ExtractContentOfComment.
                    var commentIndex = instruction.IndexOf(CommentStartString, StringComparison.Ordinal);
                    var commentContent = instruction.Substring(commentIndex);
                    var extractedComment = ExtractContentOfComment(commentContent);
                    comment = extractedComment;
                }
                else if (instruction.StartsWith("LD", StringComparison.Ordinal))
                {
                    // An LD opens a rung. If the current rung already holds lines, a new empty
                    // rung is inserted directly after it in the POU and becomes the target for the
                    // following lines. From then on the returned index is frozen.
                    if (currentRung.InstructionLines.Count > 0)
                    {
                        var currentRungIndex = pou.RungEntities.IndexOf(currentRung);
                        currentRung = new RungEntity();
                        canModifyStartingIndex = false;
                        pou.RungEntities.Insert(currentRungIndex + 1, currentRung);
                    }

                    index = 1;

                    AddInstructionInRung(currentRung, instruction);

                    if (isComment)
                    {
                        currentRung.Name = comment;
                    }

                    isComment = false;
                }
                else
                {
                    // A non-LD line is inserted at the running position, so each such line lands
                    // after the previous one, starting at startingIndex or at 1 after an LD.
                    InsertInstructionInRung(currentRung, index, instruction);

                    if (canModifyStartingIndex)
                    {
                        newStartingIndex = index + 1;
                    }

                    index++;
                    isComment = false;
                }
            }

            return newStartingIndex;
        }

        public static IEnumerable<MacroFunctionTypeEnum> GetComFunctionTypeEnums
        {
            get
            {
                // A new list is built on every read, so callers can change the result without
                // affecting later reads.
                return new List<MacroFunctionTypeEnum> { MacroFunctionTypeEnum.CRd1B, MacroFunctionTypeEnum.CRd1W, MacroFunctionTypeEnum.CWr1B, MacroFunctionTypeEnum.CWr1W, MacroFunctionTypeEnum.CRdnW, MacroFunctionTypeEnum.CWrnW };
            }
        }

        public static IEnumerable<MacroFunctionTypeEnum> GetDriveFunctionTypeEnums
        {
            get
            {
                return new List<MacroFunctionTypeEnum> { MacroFunctionTypeEnum.DManager, MacroFunctionTypeEnum.DRunFwd, MacroFunctionTypeEnum.DRunRev, MacroFunctionTypeEnum.DStop, MacroFunctionTypeEnum.DSelectSpeed, MacroFunctionTypeEnum.DClearErr };
            }
        }

        /// <summary>
        /// Each flag bit adds its group independently. With both Com and Drive set, the Com types
        /// come first and the Drive types follow. With neither set, the list is empty.
        /// </summary>
        private static IEnumerable<MacroFunctionTypeEnum> GetMacroFunctionAllowedToBeConverted(MacroConversionFlag conversionFlag)
        {
            var macroFunctionAllowedToBeConverted = new List<MacroFunctionTypeEnum>();

            if ((conversionFlag & MacroConversionFlag.Com) == MacroConversionFlag.Com)
            {
                macroFunctionAllowedToBeConverted.AddRange(GetComFunctionTypeEnums);
            }

            if ((conversionFlag & MacroConversionFlag.Drive) == MacroConversionFlag.Drive)
            {
                macroFunctionAllowedToBeConverted.AddRange(GetDriveFunctionTypeEnums);
            }

            return macroFunctionAllowedToBeConverted;
        }

        /// <summary>
        /// Inserts an instruction at a given index.
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="index">The index.</param>
        /// <param name="instruction">The instruction.</param>
        private static void InsertInstructionInRung(RungEntity rung, int index, string instruction)
        {
            // A trailing comment is split from the instruction: the text before the marker becomes
            // the line, and the extracted content goes into Comment.
            var commentIndex = instruction.IndexOf(CommentStartString);
            if (commentIndex == -1)
            {
                // Without a comment, the line is checked and stored exactly as given, with no
                // trimming.
                CheckInstructionBeforeToAddToRung(instruction);
                rung.InstructionLines.Insert(index, new InstructionLineEntity() { InstructionLine = instruction });
            }
            else
            {
                var commentContent = instruction.Substring(commentIndex);
                var extractedComment = ExtractContentOfComment(commentContent);
                // A line that is only a comment is stored as "NOP" so that it still has an
                // instruction to carry the comment. Otherwise the comment text is removed by
                // Replace, which drops every occurrence of that substring, and the rest is
                // trimmed.
                var instructionWithoutComment = commentIndex == 0 ? "NOP" : instruction.Replace(commentContent, String.Empty);
                CheckInstructionBeforeToAddToRung(instructionWithoutComment);
                rung.InstructionLines.Insert(index, new InstructionLineEntity() { InstructionLine = instructionWithoutComment.Trim(), Comment = extractedComment });
            }
        }

        /// <summary>
        /// Adds an instruction at the end of the rung.
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="instruction">The instruction.</param>
        private static void AddInstructionInRung(RungEntity rung, string instruction)
        {
            // Same splitting as InsertInstructionInRung, but the line is appended to the end of
            // the rung. CreateMacroInstructions uses this for the LD that starts a rung.
            var commentIndex = instruction.IndexOf(CommentStartString);
            if (commentIndex == -1)
            {
                CheckInstructionBeforeToAddToRung(instruction);
                rung.InstructionLines.Add(new InstructionLineEntity() { InstructionLine = instruction });
            }
            else
            {
                var commentContent = instruction.Substring(commentIndex);
                var extractedComment = ExtractContentOfComment(commentContent);
                var instructionWithoutComment = commentIndex == 0 ? "NOP" : instruction.Replace(commentContent, String.Empty);
                CheckInstructionBeforeToAddToRung(instructionWithoutComment);
                rung.InstructionLines.Add(new InstructionLineEntity() { InstructionLine = instructionWithoutComment.Trim(), Comment = extractedComment });
            }
        }

        /// <summary>
        /// Only a line of exactly 4 or 5 single-space-separated tokens, with "[" first and "]"
        /// last, is read as a macro. Example: "[ NAME 2 7 ]" sets the type from NAME,
        /// InstanceNumber to 2 and Parameter1 to 7. Double spaces produce empty tokens and change
        /// the count, so such a line fails the test.
        /// </summary>
        private static MacroInstruction SearchForMacro(string instruction)
        {
            var macroInstruction = new MacroInstruction();
            var words = instruction.Split(' ');
            if (words.Length >= 4 && words.Length <= 5)
            {
                if (words.First() == "[" && words.Last() == "]")
                {
                    macroInstruction.Type = GetFunctionTypeAccordingFunctionName(words[1]);
                    if (macroInstruction.Type != MacroFunctionTypeEnum.NotAMacro)
                    {
                        int intValue;
                        // A token that does not parse as an int leaves InstanceNumber or
                        // Parameter1 as the new MacroInstruction set them; no error is raised.
                        if (int.TryParse(words[2], out intValue))
                        {
                            macroInstruction.InstanceNumber = intValue;
                        }

                        if (words.Length > 4)
                        {
                            if (int.TryParse(words[3], out intValue))
                            {
                                macroInstruction.Parameter1 = intValue;
                            }
                        }
                    }
                }
            }

            return macroInstruction;
        }

        private static IEnumerable<string> GetCorrespondingInstructions(ProjectDescriptor projectDescriptor, Macro macro, MacroInstruction macroInstruction, MacroFunction function)
        {
            var correspondingInstructions = new List<string>();

            // Both documents must have a TWIDO_MDF root with an MDF_FUNCTION_LIST. If either
            // fails, the result is empty, even when the function is described only in the other
            // one.
            if (CommXmlDoc == null || CommXmlDoc.DocumentElement == null || CommXmlDoc.DocumentElement.Name != "TWIDO_MDF" || CommXmlDoc.DocumentElement["MDF_FUNCTION_LIST"] == null)
            {
                return correspondingInstructions;
            }

            if (DriveXmlDoc == null || DriveXmlDoc.DocumentElement == null || DriveXmlDoc.DocumentElement.Name != "TWIDO_MDF" || DriveXmlDoc.DocumentElement["MDF_FUNCTION_LIST"] == null)
            {
                return correspondingInstructions;
            }

            var functionName = GetFunctionNameAccordingFunctionType(macroInstruction.Type);
            var networkName = GetNetworkNameAccordingNetworkType(macro.NetworkType);

            // Every function with the matching name and every profile for the matching network
            // adds its lines, so several matches are concatenated. Lines from the comm document
            // come before lines from the drive document.
            foreach (XmlNode functionNode in CommXmlDoc.DocumentElement["MDF_FUNCTION_LIST"].ChildNodes)
            {
                // In the comm document a function without MDF_SYMBOLS_LIST is skipped entirely. In
                // the drive document below, the symbol list is optional and defaults to empty.
                if (functionNode.Name != "MDF_FUNCTION" ||
                    functionNode["MDF_FUNCTION_NAME"] == null ||
                    functionNode["MDF_FUNCTION_NAME"].InnerText != functionName ||
                    functionNode["MDF_SYMBOLS_LIST"] == null ||
                    functionNode["MDF_PROFILE_LIST"] == null)
                {
                    continue;
                }

                var symbols = GetSymbolsOfMdfMacro(functionNode);

                foreach (XmlNode profileNode in functionNode["MDF_PROFILE_LIST"].ChildNodes)
                {
                    if (profileNode["MDF_NETWORK"] == null ||
                        profileNode["MDF_NETWORK"].InnerText != networkName ||
                        profileNode["MDF_PROFILE_SOURCECODE"] == null)
                    {
                        continue;
                    }

                    foreach (XmlNode instructionNode in profileNode["MDF_PROFILE_SOURCECODE"].ChildNodes)
                    {
                        // Only MDF_INSTRUCTION children are taken, in document order, and each is
                        // processed separately before being added.
                        if (instructionNode.Name != "MDF_INSTRUCTION")
                        {
                            continue;
                        }

                        correspondingInstructions.Add(ReplaceValuesInInstructions(projectDescriptor, instructionNode.InnerText, function, symbols, macro, macroInstruction));
                    }
                }
            }

            foreach (XmlNode functionNode in DriveXmlDoc.DocumentElement["MDF_FUNCTION_LIST"].ChildNodes)
            {
                if (functionNode.Name != "MDF_FUNCTION" ||
                    functionNode["MDF_FUNCTION_NAME"] == null ||
                    functionNode["MDF_FUNCTION_NAME"].InnerText != functionName ||
                    functionNode["MDF_PROFILE_LIST"] == null)
                {
                    continue;
                }

                var symbols = new List<string>();
                if (functionNode["MDF_SYMBOLS_LIST"] != null)
                {
                    symbols = GetSymbolsOfMdfMacro(functionNode);
                }

                foreach (XmlNode profileNode in functionNode["MDF_PROFILE_LIST"].ChildNodes)
                {
                    if (profileNode["MDF_NETWORK"] == null ||
                        profileNode["MDF_NETWORK"].InnerText != networkName ||
                        profileNode["MDF_PROFILE_SOURCECODE"] == null)
                    {
                        continue;
                    }

                    foreach (XmlNode instructionNode in profileNode["MDF_PROFILE_SOURCECODE"].ChildNodes)
                    {
                        if (instructionNode.Name != "MDF_INSTRUCTION")
                        {
                            continue;
                        }

                        correspondingInstructions.Add(ReplaceValuesInInstructions(projectDescriptor, instructionNode.InnerText, function, symbols, macro, macroInstruction));
                    }
                }
            }

            return correspondingInstructions;
        }

        /// <summary>
        /// The caller must ensure MDF_SYMBOLS_LIST exists, because it is dereferenced without a
        /// check. Symbols whose address is missing or empty are skipped, and the rest keep document
        /// order.
        /// </summary>
        private static List<string> GetSymbolsOfMdfMacro(XmlNode functionNode)
        {
            var symbols = new List<string>();
            if (functionNode["MDF_SYMBOLS_LIST"].ChildNodes.Count > 0)
            {
                foreach (XmlNode symbolNode in functionNode["MDF_SYMBOLS_LIST"].ChildNodes)
                {
                    if (symbolNode.Name != "MDF_SYMBOL" || symbolNode["MDF_SYMBOL_ADDRESS"] == null || string.IsNullOrEmpty(symbolNode["MDF_SYMBOL_ADDRESS"].InnerText))
                    {
                        continue;
                    }

                    symbols.Add(symbolNode["MDF_SYMBOL_ADDRESS"].InnerText);
                }
            }

            return symbols;
        }

        private static string ReplaceValuesInInstructions(ProjectDescriptor projectDescriptor, string instruction, MacroFunction function, List<string> symbols, Macro macro, MacroInstruction macroInstruction)
        {
            var instructionWithSymbolReplaced = instruction;

            // Comment lines are returned unchanged, so placeholders inside them are never
            // substituted.
            if (instructionWithSymbolReplaced.StartsWith(CommentStartString, StringComparison.Ordinal))
            {
                return instructionWithSymbolReplaced;
            }

            // Each token produced by splitting on InstructionSeparators is compared against the
            // known placeholders. The replacements are applied to the full string, so separators
            // and other text are preserved.
            var instructionExploded = instructionWithSymbolReplaced.Split(InstructionSeparators, StringSplitOptions.None);
            foreach (var instructionWord in instructionExploded)
            {
                uint relativeIndex;
                if (instructionWord.StartsWith(DynamicMwString, StringComparison.Ordinal) && uint.TryParse(instructionWord.Replace(DynamicMwString, string.Empty), out relativeIndex))
                {
                    // A dynamic memory-word token holds an offset from the function's base
                    // address. Example: Address 100 and offset 3 give absolute word 103. If the
                    // project has 103 or fewer memory words, the token is left as it is.
                    var absoluteIndex = (uint)function.Address + relativeIndex;
                    if (projectDescriptor.SoftwareConfiguration.MemoryWords.Count > absoluteIndex)
                    {
                        var symbol = projectDescriptor.SoftwareConfiguration.MemoryWords[(int)absoluteIndex].Symbol;
                        // If word 103 has no symbol, StaticMwString is formatted with 103 and used
                        // instead.
                        if (string.IsNullOrEmpty(symbol))
                        {
                            symbol = string.Format(StaticMwString, absoluteIndex);
                        }

                        // The token must be followed by a separator, so that the offset is matched
                        // as a whole token rather than as the prefix of a longer one. Only the
                        // first such match is replaced. Only the group whose value equals the
                        // token is replaced; the whole-match group also contains the separator, so
                        // it normally does not qualify.
                        var regex = new Regex(string.Format("({0}){1}", instructionWord, RegexInstructionSeparators));
                        var match = regex.Match(instructionWithSymbolReplaced);
                        if (match.Success)
                        {
                            foreach (Group group in match.Groups)
                            {
                                if (string.Equals(group.Value, instructionWord, StringComparison.OrdinalIgnoreCase))
                                {
                                    instructionWithSymbolReplaced = instructionWithSymbolReplaced.Remove(group.Index, group.Length);
                                    instructionWithSymbolReplaced = instructionWithSymbolReplaced.Insert(group.Index, symbol);
                                }
                            }
                        }
                        else
                        {
                            // With no separator after it, as when the token ends the line, every
                            // occurrence of the token text is replaced.
                            instructionWithSymbolReplaced = instructionWithSymbolReplaced.Replace(instructionWord, symbol);
                        }
                    }
                }
                else if (instructionWord == DynamicSymbolAddress)
                {
                    // The symbol-address placeholder becomes the macro's network address written
                    // as a decimal number.
                    instructionWithSymbolReplaced = instructionWithSymbolReplaced.Replace(instructionWord, macro.NetworkAddress.ToString());
                }
                else if (instructionWord == DynamicParameter1)
                {
                    var value = 0;

                    // The parameter is shifted for the two multi-word functions. Example:
                    // Parameter1 4 gives 11 for CRdnW and 13 for CWrnW. Every other function type
                    // uses Parameter1 unchanged.
                    if (function.MacroFunctionType == MacroFunctionTypeEnum.CRdnW)
                    {
                        value = macroInstruction.Parameter1 + 7;
                    }
                    else if (function.MacroFunctionType == MacroFunctionTypeEnum.CWrnW)
                    {
                        value = macroInstruction.Parameter1 + 9;
                    }
                    else
                    {
                        value = macroInstruction.Parameter1;
                    }

                    instructionWithSymbolReplaced = instructionWithSymbolReplaced.Replace(instructionWord, value.ToString());
                }
                else if (instructionWord == DynamicExchange || instructionWord == DynamicMessage)
                {
                    var messageOrExchangeString = instructionWord == DynamicExchange ? StaticExchange : StaticMessage;
                    // Only ModbusPort1 and ModbusPort2 are substituted, with 1 or 2 formatted into
                    // the exchange or message pattern. For any other network type the placeholder
                    // stays in the line.
                    switch (macro.NetworkType)
                    {
                        case MacroNetworkTypeEnum.ModbusPort1:
                            instructionWithSymbolReplaced = instructionWithSymbolReplaced.Replace(instructionWord, string.Format(messageOrExchangeString, 1));
                            break;
                        case MacroNetworkTypeEnum.ModbusPort2:
                            instructionWithSymbolReplaced = instructionWithSymbolReplaced.Replace(instructionWord, string.Format(messageOrExchangeString, 2));
                            break;
                    }
                }
            }

            return instructionWithSymbolReplaced;
        }

        /// <summary>
        /// Edits the il after hardware configuration.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        private static void EditIlAfterHardwareConfiguration(ProjectDescriptor projectDescriptor)
        {
            // The periodic POU is only adjusted when the project comes from an upload. A single
            // rung whose lines are all empty removes the POU and clears the fast-task subroutine;
            // because All is true for no lines, a rung with zero lines counts as empty too.
            // Otherwise the POU is given the first free SR number.
            var periodicPou = projectDescriptor.SoftwareConfiguration.PeriodicPous.FirstOrDefault();
            if (periodicPou != null && _fromUpload)
            {
                if (periodicPou.RungEntities.Count == 1)
                {
                    if (periodicPou.RungEntities.First().InstructionLines.All(i => string.IsNullOrEmpty(i.InstructionLine)) && projectDescriptor.SoftwareConfiguration.PeriodicPous.Contains(periodicPou))
                    {
                        projectDescriptor.SoftwareConfiguration.PeriodicPous.Remove(periodicPou);
                        projectDescriptor.SoftwareConfiguration.FastTask.FastTaskSubroutine = null;
                    }
                    else
                    {
                        periodicPou.Number = SubroutineHelper.GetFirstAvailableSrNumber(projectDescriptor);
                    }
                }
                else
                {
                    periodicPou.Number = SubroutineHelper.GetFirstAvailableSrNumber(projectDescriptor);
                }
            }

            // Empty rungs are gathered into a list before any are removed, because removing from
            // RungEntities while it is being enumerated would throw. The pass covers the IL/Ladder
            // MAST POUs and all subroutines.
            foreach (var pou in projectDescriptor.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().Concat(projectDescriptor.SoftwareConfiguration.AllSubroutines))
            {
                // Only rungs with zero lines count as empty here; a rung whose lines are all blank
                // strings is kept.
                var emptyRungs = pou.RungEntities.Where(r => r.InstructionLines.Count == 0).ToList();
                foreach (var emptyRung in emptyRungs)
                {
                    pou.RungEntities.Remove(emptyRung);
                }
            }

            // Removing the MAST POU if no rung inside.
            var emptyMasts = projectDescriptor.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().Where(p => p.RungEntities.Count == 0).ToList();
            // This runs after rung pruning, so a MAST POU that lost all its rungs in the previous
            // pass is removed here as well.
            foreach (var emptyMast in emptyMasts)
            {
                projectDescriptor.SoftwareConfiguration.MastPous.Remove(emptyMast);
            }

            // Removing the Periodic POU if no rung inside.
            var emptyPeriodics = projectDescriptor.SoftwareConfiguration.PeriodicPous.Where(p => p.RungEntities.Count == 0).ToList();
            foreach (var emptyPeriodic in emptyPeriodics)
            {
                projectDescriptor.SoftwareConfiguration.PeriodicPous.Remove(emptyPeriodic);
            }

            // Removing the Event POU if no rung inside.
            var emptyEvents = projectDescriptor.SoftwareConfiguration.EventPous.Where(p => p.RungEntities.Count == 0).ToList();
            foreach (var emptyEvent in emptyEvents)
            {
                projectDescriptor.SoftwareConfiguration.EventPous.Remove(emptyEvent);
            }

            // Removing the Free POU if no rung inside.
            var emptyFrees = projectDescriptor.SoftwareConfiguration.FreePous.Where(p => p.RungEntities.Count == 0).ToList();
            foreach (var emptyFree in emptyFrees)
            {
                projectDescriptor.SoftwareConfiguration.FreePous.Remove(emptyFree);
            }

            // Edition of the POU task (MAST, PERIODIC, EVENT OR FREE) of all the POUS
            foreach (var pou in projectDescriptor.SoftwareConfiguration.MastPous)
            {
                // The module-index edits run only after all removals, so they see only the POUs
                // that remain.
                EditIlModuleIndex(pou);
            }

            foreach (var periodic in projectDescriptor.SoftwareConfiguration.PeriodicPous)
            {
                EditIlModuleIndex(periodic);
            }

            foreach (var event0 in projectDescriptor.SoftwareConfiguration.EventPous)
            {
                EditIlModuleIndex(event0);
            }

            foreach (var free in projectDescriptor.SoftwareConfiguration.FreePous)
            {
                EditIlModuleIndex(free);
            }

            // Edition of the Watchlist task
            foreach (var watchlist in projectDescriptor.SoftwareConfiguration.WatchLists)
            {
                // Watchlists are passed through EditWatchlistModuleIndex last, after all POU
                // removals.
                EditWatchlistModuleIndex(watchlist);
            }
        }

        #endregion
    }
}
