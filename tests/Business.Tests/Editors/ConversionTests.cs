using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class ConversionTests
    {
        private static IlLadderController IlPou(params string[] lines)
        {
            IlLadderController pou = EditorPou.NewIlLadderPou(LanguageType.InstructionList);
            RungController rung = pou.SelectedRung;
            rung.RemoveAllInstructions();
            rung.InsertInstructions(0, lines);
            return pou;
        }

        [Fact]
        public void IlPouConvertsToLadderAndBackToTheSameIl()
        {
            using var view = new EditorView();
            IlLadderController pou = IlPou("LD %I0.0", "AND %I0.1", "ST %Q0.0");
            RungController rung = pou.SelectedRung;

            Assert.True(pou.ConvertSelectedPouExecute(RungController.Languages[RungController.LadderIndex]));
            Assert.True(rung.IsLadderSelected);
            Assert.Equal(2, rung.Entity.LadderElements.Count(e => e.ElementType == ProgramElementTypes.ContactNO));
            Assert.Equal(1, rung.Entity.LadderElements.Count(e => e.ElementType == ProgramElementTypes.Coil));

            Assert.True(pou.ConvertSelectedPouExecute(RungController.Languages[RungController.IlIndex]));
            Assert.False(rung.IsLadderSelected);
            Assert.Equal(new[] { "LD %I0.0", "AND %I0.1", "ST %Q0.0" }, rung.Entity.InstructionLines.Select(l => l.InstructionLine).ToArray());
        }

        [Fact]
        public void BodyCodeOfAPouIsItsRungsInstructions()
        {
            using var view = new EditorView();
            IlLadderController pou = IlPou("LD %I0.0", "ST %Q0.0");
            pou.AddNewRungCommandExecute();
            pou.SelectedRung.RemoveAllInstructions();
            pou.SelectedRung.InsertInstructions(0, new[] { "LDN %I0.1", "ST %Q0.1" });

            pou.GenerateBodyCode();

            Assert.Equal(new[] { "LD %I0.0", "ST %Q0.0", "LDN %I0.1", "ST %Q0.1" }, pou.Pou.BodyCompiledInstructions.ToArray());
        }
    }
}
