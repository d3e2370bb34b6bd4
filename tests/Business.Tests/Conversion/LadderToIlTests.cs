/*
 * Draws small one-row and two-row ladder rungs as entities, turns them into view models through a
 * rung controller and converts them to IL. Each test checks the exact instruction list for one
 * shape: series and parallel contacts, a plain coil, an operation block or a comparison block. One
 * test passes two explicit false flags to the converter and checks Success. The others use the
 * converter's default arguments and check that no error message comes back.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class LadderToIlTests
    {
        /// <summary>
        /// Connector flags for a cell joined to both row neighbours; tests add Up or Down to them
        /// where a branch meets another row.
        /// </summary>
        private const Connections Through = Connections.Left | Connections.Right;

        [Fact]
        public void ParallelAndSeriesContactsAndACoilConvertToLoadOrAndThenStore()
        {
            RungController rung = ConversionRung.New();
            // %M0 on row 0 also links down and %M2 on row 1 links left and up, so the two contacts
            // close a parallel branch in column 0, expected as LD then OR. The normally closed
            // contact at column 1 follows in series, expected as ANDN.
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, "%M0", Through | Connections.Down),
                Cell(ProgramElementTypes.ContactNO, 0, "%M2", Connections.Left | Connections.Up, 1),
                Cell(ProgramElementTypes.ContactNC, 1, "%M1")
            };
            // Range(2, 8) fills columns 2 to 9, joining the contact at column 1 to the coil at
            // column 10.
            drawn.AddRange(Enumerable.Range(2, 8).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M3"));

            // Unlike the other tests here, the two trailing flags are passed explicitly as false,
            // and the result is checked through Success rather than through the error list.
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, false, false);

            Assert.True(result.Success);
            Assert.Equal(new[] { "LD %M0", "OR %M2", "ANDN %M1", "ST %M3" }, result.Instructions.Select(i => i.Instruction));
        }

        [Fact]
        public void AContactWiredToACoilConvertsWithTheRoundTripGraphCheckAsTheOnlineSendConvertsIt()
        {
            RungController rung = ConversionRung.New();
            var drawn = Enumerable.Range(1, 9).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)).ToList();
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, "%M0"));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1"));

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

            Assert.Empty(result.Errors.Select(e => e.Message));
            Assert.Equal(new[] { "LD %M0", "ST %M1" }, result.Instructions.Select(i => i.Instruction));
        }

        [Fact]
        public void TwoContactsInParallelToACoilConvertWithTheRoundTripGraphCheck()
        {
            RungController rung = ConversionRung.New();
            var drawn = Enumerable.Range(1, 9).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)).ToList();
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, "%M0", Through | Connections.Down));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, "%M2", Connections.Left | Connections.Up, 1));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M3"));

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

            Assert.Empty(result.Errors.Select(e => e.Message));
            Assert.Equal(new[] { "LD %M0", "OR %M2", "ST %M3" }, result.Instructions.Select(i => i.Instruction));
        }

        [Fact]
        public void AContactWiredToAnOperationBlockConvertsWithTheRoundTripGraphCheck()
        {
            RungController rung = ConversionRung.New();
            // The connectors stop at column 8 because the operation block is placed at column 9.
            var drawn = Enumerable.Range(1, 8).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)).ToList();
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, "%M0"));
            drawn.Add(Cell(ProgramElementTypes.OperateBlock, 9, null));
            // The expression is set after the block is added, through Last(). It must reappear in
            // the IL unchanged inside brackets, as the rung's second line.
            drawn.Last().OperationExpression = "%MW0 := %MW1 + 2";

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

            Assert.Empty(result.Errors.Select(e => e.Message));
            Assert.Equal(new[] { "LD %M0", "[%MW0 := %MW1 + 2]" }, result.Instructions.Select(i => i.Instruction));
        }

        [Fact]
        public void AComparisonWiredToACoilConvertsWithTheRoundTripGraphCheck()
        {
            RungController rung = ConversionRung.New();
            // Connectors start at column 2, after the comparison block placed at column 0, and run
            // to column 9, before the coil.
            var drawn = Enumerable.Range(2, 8).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)).ToList();
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1"));
            drawn.Add(Cell(ProgramElementTypes.CompareBlock, 0, null));
            drawn.Last().ComparisonExpression = "%MW0 > 10";

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

            Assert.Empty(result.Errors.Select(e => e.Message));
            // A comparison that feeds a coil is expected to become a load of the bracketed
            // expression.
            Assert.Equal(new[] { "LD [%MW0 > 10]", "ST %M1" }, result.Instructions.Select(i => i.Instruction));
        }

        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor, Connections connections = Through, int row = 0)
        {
            // Row defaults to 0 and connections to Through, so callers only state what differs for
            // parallel branches.
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = connections };
        }
    }
}
