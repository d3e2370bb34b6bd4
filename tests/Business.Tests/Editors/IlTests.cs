using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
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
            IlLadderController pou = EditorPou.NewIlLadderPou(LanguageType.InstructionList);
            RungController rung = pou.SelectedRung;
            rung.RemoveAllInstructions();

            InstructionLineViewModel load = NewLine(rung);
            load.InstText = "ld   %i0.0";
            InstructionLineViewModel store = NewLine(rung);
            store.InstText = "ST %Q0.0";
            InstructionLineViewModel wrong = NewLine(rung);
            wrong.InstText = "XYZ %Q0.0";

            Assert.Equal(new[] { "LD %I0.0", "ST %Q0.0", "XYZ %Q0.0" }, rung.Entity.InstructionLines.Select(l => l.InstructionLine).ToArray());
            Assert.True(load.IsValid);
            Assert.True(store.IsValid);
            Assert.False(wrong.IsValid);

            pou.ChangeLine(wrong.SerialNumber, store.SerialNumber);
            pou.SwitchIlComment();
            Assert.True(store.IsEditingComment);
            store.Comment = "lamp";
            Assert.Equal("lamp", rung.Entity.InstructionLines[1].Comment);

            rung.SelectIlLine(wrong.SerialNumber, true);
            pou.DeleteInstructions();
            Assert.Equal(2, rung.Entity.InstructionLines.Count);
            TestStart.Container.GetInstance<IUndoManager>().CurrentUndo.Undo();
            Assert.Equal("XYZ %Q0.0", rung.Entity.InstructionLines.Last().InstructionLine);
        }
    }
}
