using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class CodeGenerationTests
    {
        [Fact]
        public void PlacedContactAndCoilGiveTheirIl()
        {
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlLadderPou();
            RungController rung = pou.SelectedRung;
            var contact = (LadderContactOrCoilViewModel)rung.AddNewElement(new LadderProgramElement(ProgramElementTypes.ContactNC), Connections.Left);
            pou.SwitchFloatingState(false);
            pou.UnselectAllLadderItems();
            var coil = (LadderContactOrCoilViewModel)rung.AddNewElement(new LadderProgramElement(ProgramElementTypes.Coil), Connections.Right);
            pou.SwitchFloatingState(false);

            contact.Descriptor = "%i0.1";
            coil.Descriptor = "%q0.2";

            Assert.Equal("N %I0.1", contact.ToIL(false));
            Assert.Equal("ST %Q0.2", coil.ToIL(false));
            Assert.Equal("%I0.1", rung.Entity.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNC).Descriptor);
        }

        [Fact]
        public void BodyCodeOfAPouIsItsRungsInstructions()
        {
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlPou("LD %I0.0", "ST %Q0.0");
            pou.AddNewRungCommandExecute();
            pou.SelectedRung.InsertInstructions(0, new[] { "LDN %I0.1", "ST %Q0.1" });

            pou.GenerateBodyCode();

            Assert.Equal(new[] { "LD %I0.0", "ST %Q0.0", "LDN %I0.1", "ST %Q0.1" }, pou.Pou.BodyCompiledInstructions.ToArray());
        }
    }
}
