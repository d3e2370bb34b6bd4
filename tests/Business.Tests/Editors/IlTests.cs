/*
 * Types IL lines into an empty IL rung with validation switched on, then checks upper-casing, the
 * validity flags, comment editing, deletion and undo of the deletion. NewLine appends a line
 * through the rung's insert command, passing a null line and the current line count as the
 * position, and returns the rung's last line.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class IlTests
    {
        private static InstructionLineViewModel NewLine(RungController rung)
        {
            rung.InsertNewLineCommand.Execute(Tuple.Create((InstructionLineViewModel)null, rung.InstructionLines.Count));
            return rung.InstructionLines.Last();
        }

        [Fact]
        public void TypedLinesAreFormattedValidatedCommentedAndDeleted()
        {
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlPou();
            RungController rung = pou.SelectedRung;

            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            InstructionLineViewModel load, store, wrong;
            // Validation is switched on only while typing so that IsValid gets set. The finally
            // block suspends it again even if a step throws, so the later tests that share the
            // container keep it suspended.
            validation.UserSuspendValidation = false;
            try
            {
                load = NewLine(rung);
                load.InstText = "ld   1";
                store = NewLine(rung);
                store.InstText = "nop";
                wrong = NewLine(rung);
                wrong.InstText = "XYZ %Q0.0";
            }
            finally
            {
                validation.UserSuspendValidation = true;
            }

            // "ld   1" is stored as "LD    1" and "nop" as "NOP", both valid; the unknown "XYZ
            // %Q0.0" is kept as typed but marked invalid.
            Assert.Equal(new bool?[] { true, true, false }, new[] { load.IsValid, store.IsValid, wrong.IsValid });
            Assert.Equal(new[] { "LD    1", "NOP", "XYZ %Q0.0" }, rung.Entity.InstructionLines.Select(l => l.InstructionLine).ToArray());

            // Moving from the wrong line to the store line and switching to comment editing puts
            // the store line into comment mode, and its comment is written to the second entity
            // line.
            pou.ChangeLine(wrong.SerialNumber, store.SerialNumber);
            pou.SwitchIlComment();
            Assert.True(store.IsEditingComment);
            store.Comment = "spare";
            Assert.Equal("spare", rung.Entity.InstructionLines[1].Comment);

            // Every line leaves text and comment editing before the wrong line is selected and
            // deleted.
            foreach (InstructionLineViewModel line in rung.InstructionLines)
            {
                line.IsEditing = false;
                line.IsEditingComment = false;
            }
            rung.SelectIlLine(wrong.SerialNumber, true);
            pou.DeleteInstructions();
            Assert.Equal(2, rung.Entity.InstructionLines.Count);
            // Undoing the delete brings the deleted line back as the rung's last line.
            TestStart.Container.GetInstance<IUndoManager>().CurrentUndo.Undo();
            Assert.Equal("XYZ %Q0.0", rung.Entity.InstructionLines.Last().InstructionLine);
        }
    }
}
