/*
 * Turns the difference between an old and a new instruction-list program into an ordered list of
 * InstructionModification steps, each an insert, delete or replace at a line index that assumes
 * every earlier step has already been applied. HasChanges only reports whether DiffEngine, given
 * space-normalized DiffList copies of both programs, finds any change. ComputeLadderChanges
 * handles adding, deleting and updating a whole rung, and ComputeIlChanges does the same for a
 * block at a given line of a larger program. Adds, deletes and multi-line updates first place a
 * label and a JMP to it, numbered from lastUsedLabel, then insert or remove instructions between
 * them, then remove that scaffold. For ladder changes, VerifyResult can replay the steps on a copy
 * of the old program and compare the outcome with the new one.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;


    /// <summary>
    /// program's modification computation
    /// </summary>
    public static class ProgramComparator
    {
        /// <summary>
        /// Check the instructions list is had changes
        /// </summary>
        /// <param name="oldIlProgram">text string of old program's instruction list</param>
        /// <param name="newIlProgram">string of new program's instruction list</param>
        /// <returns>has changes or not</returns>
        public static bool HasChanges(IList<string> oldIlProgram, IList<string> newIlProgram)
        {
            // Collects every change found. Only its count and the first entry's text decide the
            // result, so the index arithmetic below does not change what is returned.
            var array = new List<InstructionModification>();
            // DiffList strips spaces before wrapping each line in a TextLine. If a line holds
            // exactly two double quotes, only the spaces outside the quoted part are removed;
            // otherwise every space is removed. So 'AND  %M1' and 'AND %M1' become the same text.
            var oldProgramDiff = new DiffList(oldIlProgram);
            var newProgramDiff = new DiffList(newIlProgram);
            var diffEngine = new DiffEngine();
            // ProcessDiff has to run before DiffReport, which returns the spans walked below.
            diffEngine.ProcessDiff(oldProgramDiff, newProgramDiff);
            var diffResult = diffEngine.DiffReport();

            var nbDelete = 0;
            var nbAdd = 0;

            foreach (DiffResultSpan diffResultSpan in diffResult)
            {
                switch (diffResultSpan.Status)
                {
                    //Delete Rung : we don't consider update because don't change beginning of rung (just ':' and 'JMP %L'+LastUsedLabel)
                    case DiffResultSpanStatus.DeleteSource:
                        for (var i = 0; i < diffResultSpan.Length; i++)
                        {
                            // The deleted text comes from the normalized DiffList copy, so it has
                            // no spaces outside quotes. Inserts and replaces below take their text
                            // raw from the input lists instead.
                            var oldInstruction = ((TextLine)oldProgramDiff.GetByIndex(diffResultSpan.SourceIndex + i)).Line;
                            // A deleted line's index is moved back by the lines already deleted
                            // and forward by the lines already inserted. For example, after a
                            // delete of 1 line and an insert of 2, a delete at source index 7 is
                            // recorded at 7 - 1 + 2 = 8.
                            array.Add(new InstructionModification(oldInstruction, diffResultSpan.SourceIndex - nbDelete + nbAdd, ModificationType.Delete, ModificationProgress.None));
                        }

                        nbDelete += diffResultSpan.Length; //update number of delete to compute next indexes
                        break;
                    //Add Rung
                    //Replace implicatly insert and delete need by umsgenerate, management of replace type for SBM and LIU generators
                    case DiffResultSpanStatus.AddDestination:
                        for (var i = 0; i < diffResultSpan.Length; i++)
                        {
                            // Each added line is recorded at its own index in the new program.
                            var index = diffResultSpan.DestIndex + i;
                            var newInstruction = newIlProgram[index];
                            array.Add(new InstructionModification(newInstruction, index, ModificationType.Insert, ModificationProgress.None));
                        }

                        nbAdd += diffResultSpan.Length;//update number of add to compute next indexes
                        break;
                    // Replace spans leave the line count unchanged, so neither counter moves. The
                    // old text is kept in BackupInstruction.
                    case DiffResultSpanStatus.Replace:
                        for (var i = 0; i < diffResultSpan.Length; i++)
                        {
                            var destInstructionIndex = diffResultSpan.DestIndex + i;
                            var newInstruction = newIlProgram[destInstructionIndex];
                            var oldInstruction = oldIlProgram[diffResultSpan.SourceIndex + i];
                            array.Add(new InstructionModification(newInstruction, destInstructionIndex, ModificationType.Replace, ModificationProgress.None)
                            {
                                BackupInstruction = oldInstruction
                            });
                        }

                        break;
                    case DiffResultSpanStatus.NoChange:
                        break;
                }
            }

            // A single change whose text is null or empty, such as one blank line added or
            // removed, is not counted as a change. An empty array also yields false.
            if (array.Count == 1 && string.IsNullOrEmpty(array[0].Instruction))
            {
                return false;
            }
            return array.Count > 0;
        }

        /// <summary>
        /// Compute ladder changes array needed to change the ILProgram from old state to new state
        /// </summary>
        /// <param name="transactionType">transaction type done by user</param>
        /// <param name="oldIlProgram">program before transaction was done</param>
        /// <param name="newIlProgram">program after transaction was done</param>
        /// <param name="verify">if true, program build from old instructions + array of modification is compared to newProgram to check that array is correct</param>
        /// <param name="lastUsedLabel">last used label in project</param>
        /// <param name="modifiedRungSize">the length of the modified rung. maybe 0 if the rung add or deleted </param>
        /// <returns>array of modification if program can be compared, null if not</returns>
        public static List<InstructionModification> ComputeLadderChanges(TransactionType transactionType, IList<string> oldIlProgram, IList<string> newIlProgram, bool verify,
            int lastUsedLabel, out int modifiedRungSize)
        {
            var modif = new List<InstructionModification>();
            // Labels are numbered after the project's last used label. With lastUsedLabel 12,
            // beginLabel is %L13 and endLabel is %L14. Only the update path uses endLabel.
            var beginLabel = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "%L", lastUsedLabel + 1);
            var endLabel = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "%L", lastUsedLabel + 2);
            // These lengths are taken from the full lists. The update path later overwrites them
            // with the sizes of the changed window.
            var oldDecompositionLength = oldIlProgram.Count;
            var newProgramLength = newIlProgram.Count;
            int newLine;

            switch (transactionType)
            {
                case TransactionType.AddLadderRung:
                    // Each entry's index applies to the program as left by the entries before it.
                    // With a new rung [A, B], the label and then the JMP go to index 0, and A and
                    // B go to 1 and 2. That gives [JMP %L13, A, B, %L13:] ahead of any old lines.
                    // Removing index 0 and then index 2 leaves [A, B].
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), 0, ModificationType.Insert, ModificationProgress.First));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), 0, ModificationType.Insert, ModificationProgress.InProgress));

                    // New instructions go right after the JMP, so the partly built rung always
                    // lies between the JMP and its label.
                    newLine = 1;
                    foreach (var newInstruction in newIlProgram)
                    {
                        modif.Add(new InstructionModification(newInstruction, newLine, ModificationType.Insert, ModificationProgress.InProgress));
                        newLine++;
                    }

                    // The JMP at 0 is removed first. That shifts the label back to index
                    // newProgramLength, where the next entry deletes it.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), 0, ModificationType.Delete, ModificationProgress.InProgress));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), newProgramLength, ModificationType.Delete, ModificationProgress.Last));

                    // An added rung had no previous size, so 0 is reported.
                    modifiedRungSize = 0;
                    break;
                case TransactionType.DeleteLadderRung:
                    // The label goes after the last old line, at index oldDecompositionLength, and
                    // the JMP goes in front of all old lines. This step is marked FirstDeleteRung
                    // rather than First.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), oldDecompositionLength, ModificationType.Insert, ModificationProgress.FirstDeleteRung));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), 0, ModificationType.Insert, ModificationProgress.InProgress));
                    // Each old line is deleted at index 1, just after the JMP. With old [A, B] the
                    // program goes [A, B, %L13:], then [JMP %L13, A, B, %L13:], then [JMP %L13,
                    // %L13:], then [%L13:], and finally [].
                    modif.AddRange(oldIlProgram.Select(oldInstruction => new InstructionModification(oldInstruction, 1, ModificationType.Delete, ModificationProgress.InProgress)));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), 0, ModificationType.Delete, ModificationProgress.InProgress));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), 0, ModificationType.Delete, ModificationProgress.Last));

                    // The number of removed lines is reported as the rung size.
                    modifiedRungSize = oldDecompositionLength;
                    break;
                case TransactionType.UpdateLadderRung:
                    // The update path diffs the normalized lines to find which parts of the rung
                    // changed.
                    var oldProgramDiff = new DiffList(oldIlProgram);
                    var newProgramDiff = new DiffList(newIlProgram);
                    var diffEngine = new DiffEngine();
                    diffEngine.ProcessDiff(oldProgramDiff, newProgramDiff);
                    var diffResult = diffEngine.DiffReport();

                    //if only replace and one change, don't add label and jump
                    if (diffResult.All(d => d.Status == DiffResultSpanStatus.NoChange || d.Status == DiffResultSpanStatus.Replace))
                    {
                        // Shortcut case: the report holds only unchanged spans and exactly one
                        // replace span, of length one. The rung then keeps its length, so a single
                        // in-place Replace is enough and no label or JMP is added.
                        if (diffResult.Count(d => d.Status == DiffResultSpanStatus.Replace) == 1)
                        {
                            if (diffResult.First(d => d.Status == DiffResultSpanStatus.Replace).Length == 1)
                            {
                                var replaceSpan = diffResult.First(d => d.Status == DiffResultSpanStatus.Replace);
                                // No span adds or deletes lines, so the source index is also the
                                // changed line's position in the program being edited. The new
                                // text comes from DestIndex, and the old text is kept as
                                // BackupInstruction.
                                var line = new InstructionModification(newIlProgram.ElementAt(replaceSpan.DestIndex), replaceSpan.SourceIndex, ModificationType.Replace, ModificationProgress.None)
                                {
                                    BackupInstruction = oldIlProgram.ElementAt(replaceSpan.SourceIndex)
                                };
                                modif.Add(line);

                                modifiedRungSize = 1;
                                // This break leaves the switch, so the verification below still
                                // runs for this single replace when verify is true.
                                break;
                            }
                        }
                    }

                    //multiple changes
                    var firstLineModified = -1;
                    // These lists collect the changed window of both programs. The window starts
                    // at the first changed span and leaves out a trailing unchanged span that ends
                    // both programs. Leading unchanged lines are dropped because firstLineModified
                    // is still -1 while they are read.
                    var oldDecompositionWithoutEnd = new List<string>();
                    var newDecompositionWithoutEnd = new List<string>();
                    foreach (var result in diffResult)
                    {
                        switch (result.Status)
                        {
                            case DiffResultSpanStatus.NoChange:
                                // Example: old [a, b, c, d, e] and new [a, X, c, Y, e] give
                                // firstLineModified 1, an old window of [b, c, d] and a new window
                                // of [X, c, Y]. The unchanged c inside the window is kept in both,
                                // and the final e is dropped.
                                if (firstLineModified != -1)
                                {
                                    // The unchanged span that ends both programs is left out.
                                    if (result.SourceIndex + result.Length != oldIlProgram.Count() || result.DestIndex + result.Length != newIlProgram.Count())
                                    {
                                        for(var i = 0; i < result.Length; i++)
                                        {
                                            oldDecompositionWithoutEnd.Add(oldIlProgram.ElementAt(result.SourceIndex + i));
                                            newDecompositionWithoutEnd.Add(newIlProgram.ElementAt(result.DestIndex + i));
                                        }
                                    }
                                }
                                
                                break;
                            case DiffResultSpanStatus.Replace:
                                if (firstLineModified == -1)
                                {
                                    // The first changed span fixes where the window starts.
                                    firstLineModified = result.SourceIndex;
                                }
                                //add all indexes deleted and added
                                for (var i = 0; i < result.Length; i++)
                                {
                                    oldDecompositionWithoutEnd.Add(oldIlProgram.ElementAt(result.SourceIndex + i));
                                    newDecompositionWithoutEnd.Add(newIlProgram.ElementAt(result.DestIndex + i));
                                }

                                break;
                            case DiffResultSpanStatus.DeleteSource:
                                if (firstLineModified == -1)
                                {
                                    firstLineModified = result.SourceIndex;
                                }
                                //add all indexes deleted
                                for (var i = 0; i < result.Length; i++)
                                {
                                    // Deletes feed only the old window and adds only the new one,
                                    // so the two windows can differ in length.
                                    oldDecompositionWithoutEnd.Add(oldIlProgram.ElementAt(result.SourceIndex + i));
                                }

                                break;
                            case DiffResultSpanStatus.AddDestination:
                                if (firstLineModified == -1)
                                {
                                    firstLineModified = result.DestIndex;
                                }
                                //add all indexes added
                                for (var i = 0; i < result.Length; i++)
                                {
                                    newDecompositionWithoutEnd.Add(newIlProgram.ElementAt(result.DestIndex + i));
                                }

                                break;
                        }
                    }

                    //instructions are identical for the first and end lines of program
                    oldIlProgram = oldDecompositionWithoutEnd;
                    // From here on, oldIlProgram and newIlProgram hold only the windows. The
                    // lengths below are the window sizes used in every index that follows.
                    newIlProgram = newDecompositionWithoutEnd;
                    oldDecompositionLength = oldIlProgram.Count;
                    newProgramLength = newIlProgram.Count;

                    // As a result, a multi-line ladder update never returns null.
                    verify = false; //impossible to verify because tagged instructions go to the minimum instruction matching (correct and human readable) with old

                    //original begining
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), firstLineModified, ModificationType.Insert, ModificationProgress.First));
                    // Let f be the window start, n the new window length and o the old window
                    // length. Inserting the begin label and then the JMP at f gives prefix, JMP
                    // begin, begin:, old window, suffix.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), firstLineModified, ModificationType.Insert, ModificationProgress.InProgress));

                    //new decomposition
                    newLine = firstLineModified + 1;
                    // New lines go in at f+1 through f+n, between the JMP and the begin label.
                    foreach (var newInstruction in newIlProgram)
                    {
                        modif.Add(new InstructionModification(newInstruction, newLine, ModificationType.Insert, ModificationProgress.InProgress));
                        newLine++;
                    }

                    //original ending
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", endLabel), firstLineModified + newProgramLength + oldDecompositionLength + 2, ModificationType.Insert, ModificationProgress.InProgress));
                    // The previous entry puts the end label at f+n+o+2, right after the old
                    // window, and this one puts JMP end at f+n+1, after the new lines. With f 1, n
                    // 3 and o 3, the end label goes to index 9, just before the unchanged last
                    // line. The program then reads prefix, JMP begin, new window, JMP end, begin:,
                    // old window, end:, suffix.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", endLabel), firstLineModified + newProgramLength + 1, ModificationType.Insert, ModificationProgress.InProgress));

                    //old decomposition
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), firstLineModified, ModificationType.Delete, ModificationProgress.InProgress));
                    // With JMP begin removed from f, the begin label sits at f+n+1. Deleting it
                    // there moves the old window up to f+n+1, which is why each old line is
                    // deleted at that same index.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), firstLineModified + newProgramLength + 1, ModificationType.Delete, ModificationProgress.InProgress));
                    modif.AddRange(oldIlProgram.Select(oldInstruction => new InstructionModification(oldInstruction, firstLineModified + newProgramLength + 1, ModificationType.Delete, ModificationProgress.InProgress)));
                    // Only JMP end and the end label are left after the new window, and each is
                    // removed in turn at f+n. The program is then prefix, new window, suffix.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", endLabel), firstLineModified + newProgramLength, ModificationType.Delete, ModificationProgress.InProgress));

                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", endLabel), firstLineModified + newProgramLength, ModificationType.Delete, ModificationProgress.Last));

                    // Reports the size of the old window, not of the whole old rung.
                    modifiedRungSize = oldDecompositionLength;
                    break;
                default:
                    // Any other transaction type is rejected here, including the IL ones that
                    // ComputeIlChanges handles.
                    throw new InvalidOperationException(string.Format("transactionType '{0}' invalid", transactionType));
            }

            //verify modifications
            if (verify)
            {
                // ToList makes a copy, so the replay does not edit the caller's list. A mismatch
                // makes the whole result null.
                var verifyResult = VerifyResult(modif, oldIlProgram.ToList(), newIlProgram);
                if (!verifyResult)
                {
                    return null;
                }
            }

            return modif;
        }

        /// <summary>
        /// Compute Decomposition changes array needed to change the ILProgram from old state to new state
        /// </summary>
        /// <param name="transactionType">transaction type done by user</param>
        /// <param name="lineModificationIndex">line where transaction was done</param>
        /// <param name="oldIlDecomposition">decomposition before transaction was done</param>
        /// <param name="newIlDecomposition">decomposition after transaction was done</param>
        /// <param name="verify">if true, program build from old instructions + array of modification is compared to newProgram to check that array is correct</param>
        /// <param name="lastUsedLabel">last used label in project</param>
        /// <param name="modifiedRungSize">the length of the modified rung. maybe 0 if the rung add or deleted </param>
        /// <returns>array of modification if program can be compared, null if not</returns>
        public static List<InstructionModification> ComputeIlChanges(TransactionType transactionType, int lineModificationIndex,
            IList<string> oldIlDecomposition, IList<string> newIlDecomposition, bool verify,
            int lastUsedLabel, out int modifiedRungSize)
        {
            var modif = new List<InstructionModification>();
            var beginLabel = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "%L", lastUsedLabel + 1);
            var endLabel = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "%L", lastUsedLabel + 2);
            var oldDecompositionLength = oldIlDecomposition.Count;
            var newDecompositionLength = newIlDecomposition.Count;

            switch (transactionType)
            {
                case TransactionType.AddIlMultiOp:
                    // This is the ladder-add scaffold shifted to lineModificationIndex. With index
                    // 4 and new [A, B], the label and JMP go to 4 and A and B to 5 and 6. The JMP
                    // is then removed at 4 and the label at 4 + 2 = 6, leaving A and B at 4 and 5,
                    // ahead of the line that was at 4.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), lineModificationIndex, ModificationType.Insert, ModificationProgress.First));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), lineModificationIndex, ModificationType.Insert, ModificationProgress.InProgress));

                    var newLine = lineModificationIndex + 1;
                    foreach (var newInstruction in newIlDecomposition)
                    {
                        modif.Add(new InstructionModification(newInstruction, newLine, ModificationType.Insert, ModificationProgress.InProgress));
                        newLine++;
                    }

                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), lineModificationIndex, ModificationType.Delete, ModificationProgress.InProgress));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), lineModificationIndex + newDecompositionLength, ModificationType.Delete, ModificationProgress.Last));

                    modifiedRungSize = 0;
                    break;
                case TransactionType.DeleteIlMultiOp:
                    // The label goes after the block's last line, at lineModificationIndex +
                    // oldDecompositionLength, and the JMP goes before the block's first line.
                    // Every old line is then deleted at lineModificationIndex + 1, just after the
                    // JMP. Finally the JMP and the label are both removed at
                    // lineModificationIndex.
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), lineModificationIndex + oldDecompositionLength, ModificationType.Insert, ModificationProgress.First));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), lineModificationIndex, ModificationType.Insert, ModificationProgress.InProgress));
                    modif.AddRange(oldIlDecomposition.Select(oldInstruction => new InstructionModification(oldInstruction, lineModificationIndex + 1, ModificationType.Delete, ModificationProgress.InProgress)));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), lineModificationIndex, ModificationType.Delete, ModificationProgress.InProgress));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), lineModificationIndex, ModificationType.Delete, ModificationProgress.Last));

                    // The number of removed lines is reported as the size.
                    modifiedRungSize = oldDecompositionLength;
                    break;
                case TransactionType.UpdateIlMultiOp:
                    // Unlike the ladder update, there is no single-replace shortcut here. Every IL
                    // update builds the label-and-jump scaffold, even when only one line changed.
                    var oldProgramDiff = new DiffList(oldIlDecomposition);
                    var newProgramDiff = new DiffList(newIlDecomposition);
                    var diffEngine = new DiffEngine();
                    diffEngine.ProcessDiff(oldProgramDiff, newProgramDiff);
                    var diffResult = diffEngine.DiffReport();

                    // The window is built exactly as in the ladder update: from the first changed
                    // span up to, but not including, a trailing unchanged span that ends both
                    // decompositions.
                    var firstLineModified = -1;
                    var oldDecompositionWithoutEnd = new List<string>();
                    var newDecompositionWithoutEnd = new List<string>();
                    foreach (var result in diffResult)
                    {
                        switch (result.Status)
                        {
                            case DiffResultSpanStatus.NoChange:
                                if (firstLineModified != -1)
                                {
                                    if (result.SourceIndex + result.Length != oldIlDecomposition.Count() || result.DestIndex + result.Length != newIlDecomposition.Count())
                                    {
                                        for (var i = 0; i < result.Length; i++)
                                        {
                                            oldDecompositionWithoutEnd.Add(oldIlDecomposition.ElementAt(result.SourceIndex + i));
                                            newDecompositionWithoutEnd.Add(newIlDecomposition.ElementAt(result.DestIndex + i));
                                        }
                                    }
                                }

                                break;
                            case DiffResultSpanStatus.Replace:
                                if (firstLineModified == -1)
                                {
                                    firstLineModified = result.SourceIndex;
                                }
                                //add all indexes deleted and added
                                for (var i = 0; i < result.Length; i++)
                                {
                                    oldDecompositionWithoutEnd.Add(oldIlDecomposition.ElementAt(result.SourceIndex + i));
                                    newDecompositionWithoutEnd.Add(newIlDecomposition.ElementAt(result.DestIndex + i));
                                }

                                break;
                            case DiffResultSpanStatus.DeleteSource:
                                if (firstLineModified == -1)
                                {
                                    firstLineModified = result.SourceIndex;
                                }
                                //add all indexes deleted
                                for (var i = 0; i < result.Length; i++)
                                {
                                    oldDecompositionWithoutEnd.Add(oldIlDecomposition.ElementAt(result.SourceIndex + i));
                                }

                                break;
                            case DiffResultSpanStatus.AddDestination:
                                if (firstLineModified == -1)
                                {
                                    firstLineModified = result.DestIndex;
                                }
                                //add all indexes added
                                for (var i = 0; i < result.Length; i++)
                                {
                                    newDecompositionWithoutEnd.Add(newIlDecomposition.ElementAt(result.DestIndex + i));
                                }

                                break;
                        }
                    }

                    //instructions are identical for the first and end lines of program
                    lineModificationIndex += firstLineModified;
                    
                    oldIlDecomposition = oldDecompositionWithoutEnd;
                    newIlDecomposition = newDecompositionWithoutEnd;
                    oldDecompositionLength = oldDecompositionWithoutEnd.Count;
                    newDecompositionLength = newDecompositionWithoutEnd.Count;

                    //original begining
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), lineModificationIndex, ModificationType.Insert, ModificationProgress.First));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), lineModificationIndex, ModificationType.Insert, ModificationProgress.InProgress));

                    //new decomposition
                    newLine = lineModificationIndex + 1;
                    // From here the steps and their index formulas match the ladder update, with
                    // lineModificationIndex in place of firstLineModified and the block's window
                    // lengths as n and o.
                    foreach (var newInstruction in newIlDecomposition)
                    {
                        modif.Add(new InstructionModification(newInstruction, newLine, ModificationType.Insert, ModificationProgress.InProgress));
                        newLine++;
                    }

                    //original ending
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", endLabel), lineModificationIndex + newDecompositionLength + oldDecompositionLength + 2, ModificationType.Insert, ModificationProgress.InProgress));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", endLabel), lineModificationIndex + newDecompositionLength + 1, ModificationType.Insert, ModificationProgress.InProgress));

                    //old decomposition
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", beginLabel), lineModificationIndex, ModificationType.Delete, ModificationProgress.InProgress));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", beginLabel), lineModificationIndex + newDecompositionLength + 1, ModificationType.Delete, ModificationProgress.InProgress));
                    modif.AddRange(oldIlDecomposition.Select(oldInstruction => new InstructionModification(oldInstruction, lineModificationIndex + newDecompositionLength + 1, ModificationType.Delete, ModificationProgress.InProgress)));
                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "JMP {0}", endLabel), lineModificationIndex + newDecompositionLength, ModificationType.Delete, ModificationProgress.InProgress));

                    modif.Add(new InstructionModification(string.Format(CultureInfo.InvariantCulture, "{0}:", endLabel), lineModificationIndex + newDecompositionLength, ModificationType.Delete, ModificationProgress.Last));

                    modifiedRungSize = oldDecompositionLength;
                    break;
                default:
                    throw new InvalidOperationException(string.Format("transactionType '{0}' invalid", transactionType));
            }

            // The IL steps are returned without a VerifyResult replay.
            return modif;
        }
        /// <summary>
        /// Verify correctness of modification by executing them to the old program before comparing it to the new plp
        /// </summary>
        /// <param name="modif">modifications to perform on program</param>
        /// <param name="oldProgram">original program</param>
        /// <param name="newProgram">program wanted</param>
        /// <returns>true if executed modifications' program = newProgram, false if differents</returns>
        private static bool VerifyResult(IEnumerable<InstructionModification> modif, IList<string> oldProgram, IList<string> newProgram)
        {
            // Applies each step to oldProgram in list order, because each index assumes the
            // earlier steps are already done. oldProgram is modified in place.
            foreach (var line in modif)
            {
                switch (line.Type)
                {
                    case ModificationType.Delete:
                        // Delete and Replace need an existing line, so the index must be below
                        // Count. An out-of-range step returns false instead of letting List throw.
                        if (oldProgram.Count <= line.Line)
                        {
                            return false;
                        }
                        oldProgram.RemoveAt(line.Line);
                        break;
                    case ModificationType.Insert:
                        // Insert also accepts an index equal to Count, which appends the line.
                        if (oldProgram.Count < line.Line)
                        {
                            return false;
                        }
                        oldProgram.Insert(line.Line, line.Instruction);
                        break;
                    case ModificationType.Replace:
                        if (oldProgram.Count <= line.Line)
                        {
                            return false;
                        }
                        // Replace overwrites in place, so the line count stays the same.
                        oldProgram[line.Line] = line.Instruction;
                        break;
                }
            }

            // Any difference in line count fails before the lines are compared.
            if (oldProgram.Count != newProgram.Count)
            {
                return false;
            }

            for (var i = 0; i < newProgram.Count; i++)
            {
                // Lines are compared after removing every space, including spaces inside quotes
                // unlike DiffList, and without regard to case. A line that is empty on either side
                // counts as a match, so 'ld %i0.0' matches 'LD %I0.0'.
                var newInstruction = newProgram[i].Replace(" ", "");
                var oldInstruction = oldProgram[i].Replace(" ", "");

                if (!string.IsNullOrEmpty(newInstruction) && !string.IsNullOrEmpty(oldInstruction) && !newInstruction.Equals(oldInstruction, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }

            // Reaching here means the counts agree and every non-empty pair matched.
            return true;
        }
    }
}
