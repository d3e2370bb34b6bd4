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
    public class RoundTripGraphTests
    {
        private const Connections Through = Connections.Left | Connections.Right;
        private readonly ITestOutputHelper _out;
        public RoundTripGraphTests(ITestOutputHelper o) { _out = o; }

        private void Dump(string title, IEnumerable<LadderEntity> es)
        {
            _out.WriteLine(title);
            foreach (var e in es.OrderBy(e => e.Row).ThenBy(e => e.Column)) _out.WriteLine($"  r{e.Row} c{e.Column} {e.ElementType} '{e.Descriptor}' {(long)e.ChosenConnection}");
        }

        private void Run(List<LadderEntity> drawn)
        {
            RungController rung = ConversionRung.New();
            ILConversionResult noGraph = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, false, false);
            _out.WriteLine(string.Join(" | ", noGraph.Instructions.Select(i => i.Instruction)));
            LadderConversionResult back = ProgramConverter.ConvertILToLadder(noGraph.Instructions.Select(i => i.Instruction), 30, false, rung);
            Dump("back:", back.LadderEntities);
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);
            _out.WriteLine("errors: " + string.Join(" / ", result.Errors.Select(e => e.Message)));
            _out.WriteLine(string.Join(" | ", result.Instructions.Select(i => i.Instruction)));
        }

        [Fact]
        public void Or()
        {
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, "%M0", Through | Connections.Down),
                Cell(ProgramElementTypes.ContactNO, 0, "%M2", Connections.Left | Connections.Up, 1),
            };
            drawn.AddRange(Enumerable.Range(1, 9).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M3"));
            Run(drawn);
        }

        [Fact]
        public void Operation()
        {
            var drawn = Enumerable.Range(1, 8).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)).ToList();
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, "%M0"));
            drawn.Add(Cell(ProgramElementTypes.OperateBlock, 9, "%MW0 := %MW1 + 2"));
            Run(drawn);
        }

        [Fact]
        public void Compare()
        {
            var drawn = Enumerable.Range(2, 8).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)).ToList();
            drawn.Add(Cell(ProgramElementTypes.CompareBlock, 0, "%MW0 > 10"));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1"));
            Run(drawn);
        }

        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor, Connections connections = Through, int row = 0)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = connections };
        }
    }
}
