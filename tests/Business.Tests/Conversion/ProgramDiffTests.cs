/*
 * Exercises ProgramComparator on short IL programs. HasChanges is tested as a comparison that
 * ignores spacing. ComputeLadderChanges and ComputeIlChanges are tested for the lists of insert,
 * delete and replace steps that turn old lines into new ones. Most tests apply those steps with
 * Replay to a copy of the old lines and compare the outcome with the new lines, so each step's
 * line index is checked as well as its text.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class ProgramDiffTests
    {
        /// <summary>
        /// A three-line rung used as the old or new program in several tests.
        /// </summary>
        private static readonly string[] Rung = { "LD %I0.0", "AND %I0.1", "ST %Q0.0" };

        [Fact]
        public void ProgramsDifferingOnlyInSpacingHaveNoChanges()
        {
            // Extra or trailing spaces alone count as no change, but a changed operator or a
            // missing line counts as a change.
            Assert.False(ProgramComparator.HasChanges(Rung, new[] { "LD  %I0.0", " AND %I0.1", "ST %Q0.0 " }));
            Assert.True(ProgramComparator.HasChanges(Rung, new[] { "LD %I0.0", "ANDN %I0.1", "ST %Q0.0" }));
            Assert.True(ProgramComparator.HasChanges(Rung, new[] { "LD %I0.0", "ST %Q0.0" }));
        }

        [Fact]
        public void OneChangedLineOfARungIsReplacedInPlace()
        {
            int size;
            var newRung = new[] { "LD %I0.0", "ANDN %I0.1", "ST %Q0.0" };

            // The two rungs have the same length and differ in one line, so the result is a single
            // Replace at index 1 that keeps the old text as its backup.
            List<InstructionModification> changes = ProgramComparator.ComputeLadderChanges(TransactionType.UpdateLadderRung, Rung, newRung, true, 7, out size);

            InstructionModification change = Assert.Single(changes);
            Assert.Equal(ModificationType.Replace, change.Type);
            Assert.Equal(1, change.Line);
            Assert.Equal("ANDN %I0.1", change.Instruction);
            Assert.Equal("AND %I0.1", change.BackupInstruction);
        }

        [Fact]
        public void UpdatedRungIsBypassedByLabelsAndJumpsThatLeaveTheNewRung()
        {
            int size;
            var oldRung = new[] { "LD %I0.0", "AND %I0.1", "AND %I0.3", "ST %Q0.0", "ST %Q0.1" };
            var newRung = new[] { "LD %I0.0", "OR %I0.2", "AND %I0.1", "ANDN %I0.3", "ST %Q0.0", "ST %Q0.1" };

            // The rungs differ in length, 5 old lines against 6 new. The steps open with the label
            // %L8:, insert a JMP %L9, and are flagged First and Last at their ends. Replaying them
            // must still yield exactly the new rung.
            List<InstructionModification> changes = ProgramComparator.ComputeLadderChanges(TransactionType.UpdateLadderRung, oldRung, newRung, true, 7, out size);

            Assert.Equal("%L8:", changes.First().Instruction);
            Assert.Equal(ModificationProgress.First, changes.First().Progress);
            Assert.Equal(ModificationProgress.Last, changes.Last().Progress);
            Assert.Contains(changes, c => c.Instruction == "JMP %L9" && c.Type == ModificationType.Insert);
            Assert.Equal(newRung, Replay(oldRung, changes));
        }

        [Fact]
        public void AddedAndDeletedRungsAreWrittenBehindAJumpAndVerified()
        {
            int size;

            // Adding a rung starts from an empty list and deleting a rung ends with one. Replay
            // must build the rung from nothing in the first case and remove every line in the
            // second.
            List<InstructionModification> added = ProgramComparator.ComputeLadderChanges(TransactionType.AddLadderRung, new List<string>(), Rung, true, 0, out size);
            List<InstructionModification> deleted = ProgramComparator.ComputeLadderChanges(TransactionType.DeleteLadderRung, Rung, new List<string>(), true, 0, out size);

            Assert.Equal(new[] { "%L1:", "JMP %L1" }, added.Take(2).Select(c => c.Instruction));
            Assert.Equal(Rung, Replay(new string[0], added));
            // size is overwritten by the second call, so this 3 is the value reported by the
            // delete computation.
            Assert.Equal(3, size);
            Assert.Empty(Replay(Rung, deleted));
        }

        [Fact]
        public void IlEditIsBypassedAtItsLineInThePlcProgram()
        {
            int size;
            var program = new List<string> { "LD %I0.5", "ST %Q0.5", "LD %I0.0", "AND %I0.1", "ST %Q0.0", "END" };
            var oldLines = new[] { "LD %I0.0", "AND %I0.1", "ST %Q0.0" };
            var newLines = new[] { "LD %I0.0", "AND %I0.2", "AND %I0.1", "ST %Q0.0" };

            // The 2 is the index of the edited lines within the whole program. Replay runs on the
            // full six-line program, and the two leading lines and END must stay as they were.
            List<InstructionModification> changes = ProgramComparator.ComputeIlChanges(TransactionType.UpdateIlMultiOp, 2, oldLines, newLines, true, 3, out size);

            Assert.Equal("%L4:", changes.First().Instruction);
            Assert.Equal(new[] { "LD %I0.5", "ST %Q0.5", "LD %I0.0", "AND %I0.2", "AND %I0.1", "ST %Q0.0", "END" }, Replay(program, changes));
        }

        [Fact]
        public void LinesAddedAfterAnUnchangedLastLineStayAfterIt()
        {
            int size;
            var oldRung = new[] { "LD %I0.2", "AND %M4", "ST %Q0.2" };
            var newRung = new[] { "LD %I0.2", "ANDN %M4", "ST %Q0.2", "ANDN %I0.7", "ST %Q0.4" };

            // Both computations pass false where the other tests pass true. The new rung gains two
            // lines after the unchanged ST %Q0.2, and replay must keep them after it.
            List<InstructionModification> ladder = ProgramComparator.ComputeLadderChanges(TransactionType.UpdateLadderRung, oldRung, newRung, false, 7, out size);
            List<InstructionModification> il = ProgramComparator.ComputeIlChanges(TransactionType.UpdateIlMultiOp, 1, oldRung, newRung, false, 7, out size);

            Assert.Equal(newRung, Replay(oldRung, ladder));
            // For the IL case the rung is framed by one leading line and END, which matches the
            // start index 1 passed above.
            Assert.Equal(new[] { "LD %I0.5" }.Concat(newRung).Concat(new[] { "END" }), Replay(new[] { "LD %I0.5" }.Concat(oldRung).Concat(new[] { "END" }), il));
        }

        /// <summary>
        /// Applies the steps in order to a copy. Each Line is an index into the list as it stands
        /// after the previous step, so a wrong index misplaces later steps. A Delete also asserts
        /// that the removed text matches, and any type other than Insert or Delete is applied as a
        /// replace.
        /// </summary>
        private static List<string> Replay(IEnumerable<string> program, IEnumerable<InstructionModification> changes)
        {
            var lines = program.ToList();
            foreach (InstructionModification change in changes)
            {
                switch (change.Type)
                {
                    case ModificationType.Insert:
                        lines.Insert(change.Line, change.Instruction);
                        break;
                    case ModificationType.Delete:
                        Assert.Equal(change.Instruction, lines[change.Line]);
                        lines.RemoveAt(change.Line);
                        break;
                    default:
                        lines[change.Line] = change.Instruction;
                        break;
                }
            }
            return lines;
        }
    }
}
