using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;
using Xunit.Abstractions;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class FunctionBlockConversionTests
    {
        private const Connections Through = Connections.Left | Connections.Right;
        private readonly ITestOutputHelper _out;
        public FunctionBlockConversionTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void TimerRungConvertsToLadder()
        {
            ConversionRung.OpenProject();
            LadderConversionResult result = ProgramConverter.ConvertILToLadder(new[] { "BLK %TM0", "LD %M0", "IN", "OUT_BLK", "LD Q", "ST %M1", "END_BLK" }, 11, false, null);
            foreach (var e in result.Errors) _out.WriteLine("ERR " + e.Message + " @" + e.InstructionLine);
            foreach (var e in result.LadderEntities) _out.WriteLine(e.Row + "," + e.Column + " " + e.ElementType + " " + e.ElementName + " " + e.Descriptor + " " + e.ChosenConnection);
            Assert.True(result.Success);
        }

        [Fact]
        public void TimerRungConvertsToIl()
        {
            RungController rung = ConversionRung.New();
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, "%M0"),
                new LadderEntity { ElementType = ProgramElementTypes.TimerBlock, Row = 0, Column = 1, Descriptor = "%TM0", ElementName = "TIMER" }
            };
            drawn.AddRange(Enumerable.Range(3, 7).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1"));

            var vms = rung.GenerateViewModels(drawn, false, true);
            foreach (var v in vms) _out.WriteLine(v.GetType().Name + " " + v.ElementType + " c" + v.Column + " w" + v.Width + " h" + v.Height + " " + v.Connections + (v is Controllers.ModuleProgramWorkspace.Ladder.ViewModels.LadderFunctionBlockViewModel f ? " in:" + string.Join("/", f.Inputs) + " out:" + string.Join("/", f.Outputs) : ""));
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(vms, rung.PouController.Pou.ColumnCount, rung, false, false);
            foreach (var e in result.Errors) _out.WriteLine("ERR " + e.Message);
            foreach (var i in result.Instructions) _out.WriteLine(i.Instruction);
            Assert.True(result.Success);
        }

        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor, Connections connections = Through, int row = 0)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = connections };
        }
    }
}
